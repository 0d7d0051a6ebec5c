/*
 * Starts separate servers configured with each logger and each persistent session store, and
 * checks what ends up in log files, object stores and PostgreSQL. A run stops its server through
 * the command servlet and then inspects what was written, so files and rows are read only after
 * the stop. For tests that restart, Start is called again on the same Server, reusing its
 * directory. Database tests find their rows by a unique marker or session id and delete them in
 * finally blocks. The last test checks the connection pool from inside and outside: the sample
 * page's counters and, through procfs, the sockets the server process holds to PostgreSQL.
 */
using System.Net;
using System.Text;
using Npgsql;

namespace fenvozo.Tests;

/// <summary>
/// Issue 6: each logger of logger.ini, each persistent session store of session.ini across a stop and a new start, and
/// the connection pools of dbpools.ini through the database samples. A stop goes through CommandServlet (a kill would
/// skip the server's stop, which closes the logs and saves the sessions). The database is shared PostgreSQL: each test
/// looks for rows of its own marker or session ids and removes them.
/// </summary>
public class LogsAndStoresTests
{
    /// <summary>A servlet that throws: ConnectionPoolServlet naming a pool dbpools.ini lacks.</summary>
    static readonly string[] Broken =
    {
        "servlets.ini: BrokenPool = com.ms.iis.fenvozo_net.samples.servlets.ConnectionPoolServlet?connection_pool=nosuch",
        "aliases.ini: /broken.html = servlet:BrokenPool",
    };

    /// <summary>
    /// "t6" plus the first 10 hex digits of a new GUID, 12 characters in all. It makes the lines
    /// and rows of one test findable in shared logs and tables.
    /// </summary>
    static string NewMarker() => "t6" + Guid.NewGuid().ToString("N")[..10];

    /// <summary>
    /// The logger setting is appended to the broken-pool overrides, so every logger test can also
    /// produce an error.
    /// </summary>
    static Server Started(string logger) => new Server(Broken.Append("logger.ini: service = " + logger).ToArray()).Start();

    /// <summary>An event (LogServlet logs "hello marker") and an error (a servlet throwing ServletException, 500).</summary>
    static void LogAndFail(Server server, string marker)
    {
        var client = server.Client();
        var logged = client.GetAsync("/samples/log.html?" + marker).Result;
        Assert.Equal(HttpStatusCode.OK, logged.StatusCode);
        Assert.Contains($"[hello {marker}] was sent to the log file", logged.Content.ReadAsStringAsync().Result);
        // The request to the misconfigured pool must answer 500, which puts an error entry in the
        // log alongside the event.
        Assert.Equal(HttpStatusCode.InternalServerError, client.GetAsync("/broken.html?" + marker).Result.StatusCode);
    }

    static void Stop(Server server)
    {
        // HTTP/1.0 without a Host header. The raw reply is expected to be exactly "200\n".
        Assert.Equal("200\n", server.Raw("GET /command?id=admin&pw=admin&action=stop HTTP/1.0\r\n\r\n"));
        // Waits up to 15 seconds for the process to exit. The server log is shown if it does not.
        Assert.True(server.HasExited(15000), server.Log);
    }

    /// <summary>
    /// Opens a new connection for each statement and returns the first column of the first row, or
    /// null when nothing is returned.
    /// </summary>
    internal static object Sql(string sql, params (string name, object value)[] parameters)
    {
        using var connection = new NpgsqlConnection("Host=localhost;Username=fenvozo;Password=fenvozo;Database=fenvozo");
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        return command.ExecuteScalar();
    }

    static long Count(string sql, params (string, object)[] parameters) => Convert.ToInt64(Sql(sql, parameters));

    /// <summary>The server's connections as PostgreSQL lists them: pg_stat_activity rows whose client port is the local
    /// port of one of the server process's sockets to port 5432.</summary>
    static long DatabaseConnections(Server server)
    {
        // Socket descriptors link to targets like "socket:[12345]". The slice keeps only the inode
        // number between the brackets.
        var sockets = new DirectoryInfo($"/proc/{server.Pid}/fd").GetFiles().Select(fd => fd.LinkTarget)
            .Where(target => target != null && target.StartsWith("socket:[")).Select(target => target[8..^1]).ToHashSet();
        int[] ports = File.ReadLines("/proc/net/tcp").Concat(File.ReadLines("/proc/net/tcp6"))
            .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .Where(fields => fields[2].EndsWith(":1538") && sockets.Contains(fields[9]))
            .Select(fields => Convert.ToInt32(fields[1][(fields[1].IndexOf(':') + 1)..], 16)).ToArray();
        return Count("SELECT count(*) FROM pg_stat_activity WHERE client_port = ANY(@ports)", ("ports", ports));
    }

    [Fact]
    public void ConsoleLoggerPrintsAccessLinesEventsAndErrors()
    {
        string marker = NewMarker();
        using var server = Started("velmeren.fenvozo.ConsoleLogger");
        LogAndFail(server, marker);
        // The question mark is escaped because LogMatches takes a regular expression.
        Assert.True(server.LogMatches($"\"GET /samples/log.html\\?{marker} HTTP/1.1\" 200"), server.Log);
        Assert.Contains($"LogServlet: hello {marker}", server.Log);
        Assert.True(server.LogMatches($"/broken.html\\?{marker}\\s*javax.servlet.ServletException: connection pool nosuch"), server.Log);
    }

    [Fact]
    public void FileLoggerWritesTheAccessLogInItsTemplateWithItsHeaderAndTheEventsAndErrorsLogs()
    {
        string marker = NewMarker();
        using var server = Started("velmeren.fenvozo.FileLogger?directory=./logs&rollover=none&access_log_template=extended&access_log_header_template=extended_header");
        LogAndFail(server, marker);
        // The logs are read only after the stop, since the stop closes them.
        Stop(server);
        string Read(string name) => File.ReadAllText(Path.Combine(server.Dir, "logs", name));
        string access = Read("access.log");
        Assert.StartsWith("#Software: fenvozo/2.2", access);
        Assert.Contains("#Fields: date time c-ip", access);
        // An extended line is date, time, client IP, a dash, method, path and query as separate
        // fields, then the status.
        Assert.Matches($@"\n\d{{4}}-\d\d-\d\d \d\d:\d\d:\d\d 127\.0\.0\.1 - GET /samples/log\.html {marker} 200 ", access);
        Assert.Contains($"GET /broken.html {marker} 500 ", access);
        Assert.Contains($"LogServlet: hello {marker}", Read("events.log"));
        Assert.Matches($@"/broken\.html\?{marker}\s*javax\.servlet\.ServletException: connection pool nosuch", Read("errors.log"));
    }

    [Fact]
    public void FileLoggerRollingOverDailyNamesItsFilesByTheDay()
    {
        string marker = NewMarker();
        using var server = new Server("logger.ini: service = velmeren.fenvozo.FileLogger?directory=./logs&rollover=daily").Start();
        string day = DateTime.Now.ToString("yyyyMMdd");
        server.Get("/samples/log.html?" + marker);
        Stop(server);
        string logs = Path.Combine(server.Dir, "logs");
        // Exactly three files, sorted by name, each prefixed with today's date.
        Assert.Equal(new[] { day + "_access.log", day + "_errors.log", day + "_events.log" },
                     Directory.GetFiles(logs).Select(Path.GetFileName).Order().ToArray());
        // the default template: the console's line
        Assert.Contains($"\"GET /samples/log.html?{marker} HTTP/1.1\" 200", File.ReadAllText(Path.Combine(logs, day + "_access.log")));
    }

    [Fact]
    public void FileLoggerWithoutARolloverSettingRollsOverWeekly()
    {
        string marker = NewMarker();
        using var server = new Server("logger.ini: service = velmeren.fenvozo.FileLogger?directory=./logs").Start();
        // Sunday has DayOfWeek 0, so this goes back to the last Sunday, or stays on today if it is
        // Sunday. On a Wednesday, for example, it subtracts 3 days.
        string week = DateTime.Now.AddDays(-(int)DateTime.Now.DayOfWeek).ToString("yyyyMMdd");
        server.Get("/samples/log.html?" + marker);
        Stop(server);
        Assert.Contains($"\"GET /samples/log.html?{marker} HTTP/1.1\" 200", File.ReadAllText(Path.Combine(server.Dir, "logs", week + "_access.log")));
    }

    [Fact]
    public void DatabaseLoggerInsertsAccessEventAndErrorRows()
    {
        string marker = NewMarker();
        // Message columns are searched with position over byte arrays, so the marker is passed as
        // UTF-8 bytes.
        var bytes = ("m", (object)Encoding.UTF8.GetBytes(marker));
        // One second earlier than now, so the stop event of this run falls inside the cleanup
        // window.
        var since = DateTime.Now.AddSeconds(-1);
        // Set inside the try block, so the cleanup can read the server's port even after a
        // failure.
        Server server = null;
        void CleanUp()
        {
            Sql("DELETE FROM AccessLog WHERE Request_URI LIKE '%' || @m || '%'", ("m", marker));
            Sql("DELETE FROM EventLog WHERE position(@m IN Message) > 0", bytes);
            Sql("DELETE FROM ErrorLog WHERE position(@m IN Message) > 0", bytes);
            // the server's own start and stop events (only this class logs to the database)
            if (server != null)
                Sql("DELETE FROM EventLog WHERE position(@l IN Message) > 0 OR (Time_Stamp >= @t AND position(@s IN Message) > 0)",
                    ("l", Encoding.UTF8.GetBytes("listening on port " + server.Port)), ("t", since), ("s", Encoding.UTF8.GetBytes("fenvozo/2.2 stopping")));
        }
        // Cleanup runs in finally, so the shared tables lose this test's rows whether the asserts
        // pass or fail.
        try
        {
            // The using declaration disposes the server when the try block ends, which happens
            // before finally runs.
            using var own = server = Started("velmeren.fenvozo.DatabaseLogger?connection_pool=fenvozo");
            LogAndFail(server, marker);
            Stop(server);
            Assert.Equal(1, Count("SELECT count(*) FROM AccessLog WHERE Request_URI = @u AND Status_Code = 200 AND Request_Method = 'GET'",
                                  ("u", "/samples/log.html?" + marker)));
            Assert.Equal(1, Count("SELECT count(*) FROM AccessLog WHERE Request_URI = @u AND Status_Code = 500", ("u", "/broken.html?" + marker)));
            Assert.Equal(1, Count("SELECT count(*) FROM EventLog WHERE position(@m IN Message) > 0",
                                  ("m", Encoding.UTF8.GetBytes("LogServlet: hello " + marker))));
            Assert.Equal(1, Count("SELECT count(*) FROM ErrorLog WHERE position(@m IN Message) > 0 AND position(@e IN Error) > 0",
                                  ("m", Encoding.UTF8.GetBytes("/broken.html?" + marker)),
                                  ("e", Encoding.UTF8.GetBytes("javax.servlet.ServletException: connection pool nosuch"))));
        }
        finally { CleanUp(); }
    }

    [Fact]
    public void PosLoggerKeepsItsEntriesInObjectStoresAcrossARestart()
    {
        string first = NewMarker(), second = NewMarker();
        using var server = Started("velmeren.fenvozo.PosLogger");
        LogAndFail(server, first);
        Stop(server);
        // Latin-1 maps each byte to one character, so ASCII text inside a binary store can be
        // searched as a string.
        string Store(string name) => File.ReadAllText(Path.Combine(server.Dir, "databases", name + ".store"), Encoding.Latin1);
        Assert.True(File.Exists(Path.Combine(server.Dir, "databases", "server.store")));
        Assert.Contains("/samples/log.html?" + first, Store("access"));
        Assert.Contains("LogServlet: hello " + first, Store("events"));
        Assert.Contains("/broken.html?" + first, Store("errors"));
        Assert.Contains("ServletException", Store("errors"));

        // Restarts in the same directory. The entries from before the restart must still be
        // present next to the new ones.
        server.Start();
        server.Get("/samples/log.html?" + second);
        Stop(server);
        Assert.Contains("/samples/log.html?" + first, Store("access"));
        Assert.Contains("/samples/log.html?" + second, Store("access"));
    }

    static readonly Dictionary<string, string> Stores = new()
    {
        ["file"] = "velmeren.fenvozo.FileSessionStore?subdir=./session_store",
        ["database"] = "velmeren.fenvozo.DatabaseSessionStore?connection_pool=fenvozo",
        ["pos"] = "velmeren.fenvozo.PosSessionStore?object_store=./databases/sessions.store",
    };

    static string SessionFile(Server server, string id) => Path.Combine(server.Dir, "contexts", "Samples", "session_store", id + ".ser");

    /// <summary>
    /// Without a name, counts the Sessions rows for the id. With a name, counts the stored values
    /// by that name, joining SessionData through the sessions' internal ID.
    /// </summary>
    static long SessionRows(string id, string name = null) => name == null
        ? Count("SELECT count(*) FROM Sessions WHERE Session_ID = @id", ("id", id))
        : Count("SELECT count(*) FROM SessionData d JOIN Sessions s ON d.Session_ID = s.ID WHERE s.Session_ID = @id AND d.Name = @n", ("id", id), ("n", name));

    static void RemoveSessionRows(IEnumerable<string> ids)
    {
        foreach (string id in ids)
        {
            // Data rows are removed before their session row, since they refer to it by its
            // internal ID.
            Sql("DELETE FROM SessionData WHERE Session_ID IN (SELECT ID FROM Sessions WHERE Session_ID = @id)", ("id", id));
            Sql("DELETE FROM Sessions WHERE Session_ID = @id", ("id", id));
        }
    }

    /// <summary>GETs the session tester setting color = blue; returns the page.</summary>
    static string SetColor(Server server, CookieContainer cookies)
    {
        // A shared CookieContainer carries the session cookie from one request to the next, and
        // across restarts.
        var response = server.Client(cookies: cookies).GetAsync("/samples/sessiontester.html?key=color&value=blue").Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return response.Content.ReadAsStringAsync().Result;
    }

    static string SessionId(Server server, CookieContainer cookies) =>
        cookies.GetCookies(new Uri($"http://127.0.0.1:{server.Port}/"))["fenvozoSessionID"]?.Value;

    [Theory]
    [InlineData("file")]
    [InlineData("database")]
    [InlineData("pos")]
    public void APersistentStoreKeepsASessionAcrossAStopAndAStart(string store)
    {
        var cookies = new CookieContainer();
        string id = null;
        try
        {
            using var server = new Server("session.ini: session_store = " + Stores[store]).Start();
            Assert.Contains("for the first time", SetColor(server, cookies));
            // The second visit in the same session reports a count of 2.
            Assert.Contains("<B>2</B>", SetColor(server, cookies));
            id = SessionId(server, cookies);
            Stop(server);
            switch (store)
            {
                case "file":
                    Assert.Contains("blue", File.ReadAllText(SessionFile(server, id), Encoding.Latin1));
                    break;
                case "database":
                    Assert.Equal(1, SessionRows(id, "color"));
                    break;
                case "pos":
                    string bytes = File.ReadAllText(Path.Combine(server.Dir, "databases", "sessions.store"), Encoding.Latin1);
                    Assert.Contains(id, bytes);
                    Assert.Contains("blue", bytes);
                    break;
            }

            server.Start();
            string page = SetColor(server, cookies);
            Assert.Contains("New session not created.", page);
            // The count continues at 3 after the restart, and the cookie's id stays the same.
            Assert.Contains("<B>3</B>", page);
            Assert.Equal(id, SessionId(server, cookies));
        }
        finally
        {
            // The file and pos stores live in the server's own directory, so only the database
            // needs cleaning.
            if (store == "database" && id != null)
                RemoveSessionRows(new[] { id });
        }
    }

    /// <summary>A stored session whose last access is older than its timeout is dropped, with its file or rows, when next asked for.</summary>
    [Theory]
    [InlineData("file")]
    [InlineData("database")]
    public void AnExpiredStoredSessionIsGoneAtTheNextRequest(string store)
    {
        var cookies = new CookieContainer();
        // Holds both the old id and the replacement id, so the finally block can remove rows for
        // both.
        var ids = new List<string>();
        try
        {
            using var server = new Server("session.ini: session_store = " + Stores[store]).Start();
            SetColor(server, cookies);
            string id = SessionId(server, cookies);
            ids.Add(id);
            Stop(server);
            if (store == "file")
            {
                // the file: the stand-in's stream header (4 bytes), the id (a tag, a 4-byte length, the bytes), creation time,
                // last accessed time (8 bytes each, big-endian): make the last access 0
                byte[] bytes = File.ReadAllBytes(SessionFile(server, id));
                // For an id of n characters, the last-access time starts at byte 17 + n. With a
                // 20-character id, bytes 37 to 44 are zeroed.
                Array.Clear(bytes, 4 + 1 + 4 + id.Length + 8, 8);
                File.WriteAllBytes(SessionFile(server, id), bytes);
            }
            else
                Sql("UPDATE Sessions SET Last_Accessed_Time = 0 WHERE Session_ID = @id", ("id", id));

            server.Start();
            Assert.Contains("for the first time", SetColor(server, cookies));
            ids.Add(SessionId(server, cookies));
            // The expired session is replaced by a new one with a different id.
            Assert.NotEqual(id, ids[1]);
            if (store == "file")
                Assert.False(File.Exists(SessionFile(server, id)));
            else
                Assert.Equal(0, SessionRows(id));
        }
        finally
        {
            if (store == "database")
                RemoveSessionRows(ids);
        }
    }

    [Fact]
    public void TheSamplesListTheEmployeesThroughAPoolThatGivesConnectionsBackAndReapsIdleOnes()
    {
        // The pool opens 2 connections at first, allows up to 10, and treats a connection idle for
        // 2000 ms as timed out. The server checks the pool every second.
        using var server = new Server(
            "dbpools.ini: fenvozo = driver=org.postgresql.Driver&url=jdbc:postgresql://localhost:5432/fenvozo&user=fenvozo&password=fenvozo&init_size=2&max_size=10&timeout=2000",
            "fenvozo.ini: connection_pool_interval = 1").Start();
        var client = server.Client();
        var response = client.GetAsync("/samples/connectionpool.html").Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        string page = response.Content.ReadAsStringAsync().Result;
        Assert.Contains("<td>Nancy J. Davolio</td><td>Sales Representative</td><td>nancy.davolio@example.com</td>", page);
        Assert.Contains("in use while listing = 1<br>", page);
        Assert.Contains("in use = 0<br>", page);
        Assert.Contains("size = 2<br>", page);

        // the connection the page uses stays fresh; the other one, idle past its timeout, is closed
        page = Server.Until(() => client.GetStringAsync("/samples/connectionpool.html").Result, p => p.Contains("size = 1<br>"), 10000);
        Assert.Contains("size = 1<br>", page);
        // PostgreSQL must also show just one connection from the server process.
        Assert.Equal(1, Server.Until(() => DatabaseConnections(server), count => count == 1, 5000));

        response = client.GetAsync("/samples/listemployees.html").Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        page = response.Content.ReadAsStringAsync().Result;
        // Splitting on the row start gives one more part than there are rows, so 4 means four
        // employee rows.
        Assert.Equal(4, page.Split("<tr><td>").Length - 1);
        Assert.Contains("<td>Steven B. Buchanan</td>", page);
        Assert.Contains("andrew.fuller@example.com", page);
    }
}
