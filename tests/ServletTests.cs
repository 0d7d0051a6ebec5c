/*
 * Runs the servlet samples and the built-in servlets over HTTP and checks the pages, headers and
 * cookies they give back. Most tests share the server of the DefaultServer fixture, so state such
 * as context attributes, page counters and the log carries over between them. Tests that change
 * settings, restart or stop start their own Server and dispose of it through using. ChainingServer
 * starts one server with servlet chaining switched on, shared by ServletChainTests.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace fenvozo.Tests;

/// <summary>Issue 3: servlets by alias and by class name, servlet contexts, sessions, cookies, the built-in servlets and the
/// samples of parts 004-007, on the shipped configuration (samples under /samples, context "Samples").</summary>
public class ServletTests : IClassFixture<DefaultServer>
{
    readonly Server server;
    public ServletTests(DefaultServer fixture) => server = fixture.Server;

    /// <summary>
    /// Reads the body whatever the status; tests check the status themselves where it matters.
    /// </summary>
    static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

    /// <summary>
    /// All Set-Cookie values are joined by newlines, and the result is empty when there are none,
    /// so Assert.Empty can test for their absence.
    /// </summary>
    static string SetCookie(HttpResponseMessage response) =>
        response.Headers.TryGetValues("Set-Cookie", out var values) ? string.Join("\n", values) : "";

    /// <summary>
    /// The id stops at ';' or a newline; with no match Groups[1].Value is empty, which the callers
    /// catch with NotEmpty.
    /// </summary>
    static string SessionId(HttpResponseMessage response) => Regex.Match(SetCookie(response), "fenvozoSessionID=([^;\n]+)").Groups[1].Value;

    [Fact]
    public void AServletByAliasGetsItsInitParametersServletPathAndPathInfo()
    {
        // Past the alias /dump.html the rest of the path becomes the path info, and the query
        // "one+two" is handed on undecoded.
        string page = server.Get("/samples/dump.html/path/info?one+two");
        Assert.Contains("name = DumpServlet<br>", page);
        Assert.Contains("param1(0) = value1<br>", page);
        // The number in parentheses is the value's position, so value2b is param2's second value.
        Assert.Contains("param2(1) = value2b<br>", page);
        Assert.Contains("context path = /samples<br>", page);
        Assert.Contains("servlet path = /dump.html<br>", page);
        Assert.Contains("path info = /path/info<br>", page);
        Assert.Contains("query string = one+two<br>", page);
    }

    [Fact]
    public void ADefaultContextAliasThatNamesNoContextLeavesTheDefaultContext()
    {
        // A default alias that names no context must still serve files; the 10-second timeout
        // fails a hang sooner than HttpClient's default of 100 seconds.
        using var own = new Server("aliases.ini: * = servlet:FileServlet").Start();
        var client = own.Client();
        client.Timeout = TimeSpan.FromSeconds(10);
        Assert.Equal(HttpStatusCode.OK, client.GetAsync("/index.html").Result.StatusCode);
    }

    [Fact]
    public void AServletContextHasItsParametersAttributesRealPathAndTempDir()
    {
        // Each context gets its temp dir under contexts/<context name>/temp in the copy, created
        // by the server.
        string temp = Path.Combine(server.Dir, "contexts", "Samples", "temp");
        string dump = server.Get("/samples/dumpservletcontext.html");
        Assert.Contains("greeting = [hello]", dump);
        Assert.Contains($"javax.servlet.context.tempdir = [{temp}]", dump);
        Assert.True(Directory.Exists(temp));
        Assert.Contains($"real path[/] = {Path.Combine(server.Dir, "wwwroot", "samples")}<br>", server.Get("/samples/dump.html"));

        // Attributes set through the tester stay on the shared server's Samples context until
        // removed.
        server.Get("/samples/servletcontexttester.html?key=color&value=blue&action=Set+Value");
        dump = server.Get("/samples/dumpservletcontext.html");
        Assert.Contains("color = [blue]", dump);
        Assert.Contains("init_key1 = [init_value1]", dump);
        // The value "<i>blue</i>" arrives URL-encoded and must be shown HTML-escaped.
        server.Get("/samples/servletcontexttester.html?key=note&value=%3Ci%3Eblue%3C%2Fi%3E&action=Set+Value");
        Assert.Contains("note = [&lt;i&gt;blue&lt;/i&gt;]", server.Get("/samples/dumpservletcontext.html"));
        // the default context, reached through the invoker, has neither the samples' parameters nor their attributes
        string other = server.Get("/servlet/com.ms.iis.fenvozo_net.samples.servlets.DumpServletContextServlet");
        // Reached through the invoker, the default context has its own temp dir.
        Assert.Contains($"[{Path.Combine(server.Dir, "contexts", "Default", "temp")}]", other);
        Assert.DoesNotContain("greeting", other);
        Assert.DoesNotContain("color", other);
        // Removing the attribute leaves the shared context as it was, and the dump proves it is
        // gone.
        server.Get("/samples/servletcontexttester.html?key=color&action=Remove+Value");
        Assert.DoesNotContain("color", server.Get("/samples/dumpservletcontext.html"));
    }

    [Fact]
    public void TheInvokerRunsAServletByClassNameAndAnUnknownClassIsNotFound()
    {
        // The query "Inv" is the name the servlet greets.
        Assert.Contains("<h1>Hello Inv</h1>", server.Get("/servlet/HelloServlet?Inv"));
        Assert.Equal(HttpStatusCode.NotFound, server.Client().GetAsync("/servlet/NoSuchClass").Result.StatusCode);
    }

    [Fact]
    public void ASessionByCookieIsKeptAndAnUnknownIdGetsANewOne()
    {
        // Client() without a container turns cookies off, so every cookie here is sent by hand.
        var client = server.Client();
        var first = client.GetAsync("/samples/sessiontester.html").Result;
        string id = SessionId(first);
        Assert.NotEmpty(id);
        Assert.Contains("for the first time", Body(first));

        var request = new HttpRequestMessage(HttpMethod.Get, "/samples/sessiontester.html");
        request.Headers.Add("Cookie", "fenvozoSessionID=" + id);
        string second = Body(client.SendAsync(request).Result);
        Assert.Contains("requestedSessionIdFromCookie = [true]", second);
        Assert.Contains("New session not created.", second);
        // The bold count is the number of visits in this session, 2 after the first one.
        Assert.Contains("<B>2</B>", second);

        request = new HttpRequestMessage(HttpMethod.Get, "/samples/sessiontester.html");
        // An unknown id is reported invalid and replaced by a new session with a new id.
        request.Headers.Add("Cookie", "fenvozoSessionID=nosuchsession");
        var unknown = client.SendAsync(request).Result;
        Assert.Contains("requestedSessionIdValid = [false]", Body(unknown));
        Assert.NotEqual(id, SessionId(unknown));
        Assert.NotEmpty(SessionId(unknown));
    }

    [Fact]
    public void ASessionByUrlIsRewrittenIntoLinksAndInvalidatedWhenOfferedByCookie()
    {
        // Sessions go by URL only, and check_session_source makes an id offered any other way
        // invalidate its session.
        using var own = new Server("session.ini: source = url", "session.ini: check_session_source = y").Start();
        var client = own.Client();
        var redirect = client.GetAsync("/samples/sessiontester.html?action=Dump+Session").Result;
        Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
        string location = redirect.Headers.Location.OriginalString;
        // The redirect carries the id in the relative URL and sets no cookie.
        Assert.Matches("^\\./dumpsession\\.html;fenvozoSessionID=\\w+$", location);
        Assert.Empty(SetCookie(redirect));
        string id = location[(location.IndexOf('=') + 1)..];

        // location[2..] drops the leading "./", giving
        // /samples/dumpsession.html;fenvozoSessionID=<id>.
        string dump = own.Get("/samples/" + location[2..]);
        Assert.Contains("requestedSessionIdFromURL = [true]", dump);
        Assert.Contains("<B>2</B>", dump);
        // Links are rewritten with the id only when the request came with one.
        Assert.Contains($"href=\"./sessiontester.html;fenvozoSessionID={id}\"", own.Get("/samples/sessionredirecttester.html;fenvozoSessionID=" + id));
        Assert.Contains("href=\"./sessiontester.html\"", own.Get("/samples/sessionredirecttester.html"));

        // check_session_source = y: the id offered from another source invalidates that session
        var request = new HttpRequestMessage(HttpMethod.Get, "/samples/sessiontester.html");
        request.Headers.Add("Cookie", "fenvozoSessionID=" + id);
        // The id offered by cookie is treated as new, and the URL check that follows shows the old
        // session is gone.
        Assert.Contains("for the first time", Body(client.SendAsync(request).Result));
        string after = own.Get("/samples/sessiontester.html;fenvozoSessionID=" + id);
        Assert.Contains("requestedSessionIdValid = [false]", after);
        Assert.Contains("for the first time", after);
    }

    [Fact]
    public void CookieSamplesCountSetAndRemoveCookies()
    {
        var client = server.Client();
        var request = new HttpRequestMessage(HttpMethod.Get, "/samples/cookiecounter.html");
        // The sample reads the counter 5 from the cookie and sets it to 6.
        request.Headers.Add("Cookie", "cookiecounter=5");
        var counter = client.SendAsync(request).Result;
        Assert.Contains("cookie counter is 5", Body(counter));
        Assert.StartsWith("cookiecounter=6", SetCookie(counter));

        var set = client.GetAsync("/samples/cookietester.html?key=k1&value=v%201&action=Set+Cookie").Result;
        // The value "v 1" is sent back encoded as v%201.
        Assert.StartsWith("k1=v%201", SetCookie(set));
        var remove = client.GetAsync("/samples/cookietester.html?key=k1&action=Remove+Cookie").Result;
        // A removed cookie comes back empty, expiring at the Unix epoch.
        Assert.Matches("^k1=;.*Expires=Thu, 01-Jan-1970", SetCookie(remove));
    }

    [Fact]
    public void StatusServletAnswersWithoutHeadersAndReportsOnRequest()
    {
        // HTTP/1.0 makes the server close the connection, so Raw returns just the digits, proving
        // no status line or headers were sent.
        Assert.Matches(@"^\d+\r?\n$", server.Raw("GET /status HTTP/1.0\r\n\r\n"));
        // time taken, connections, connections in use (socket_source = main), start time
        Assert.Matches(@"^\d+\r?\n\d+\r?\n\d+\r?\n\d{13}\r?\n$", server.Raw("GET /status?report=y HTTP/1.0\r\n\r\n"));
    }

    [Fact]
    public void MessageServletSendsItsMessageWithItsContentType()
    {
        // The content type must be exactly text/html, with no charset added.
        var response = server.Client().GetAsync("/message").Result;
        Assert.Equal("text/html", response.Content.Headers.ContentType.ToString());
        Assert.Equal("<h1>fenvozo</h1>This is MessageServlet.", Body(response));
    }

    [Fact]
    public void RedirectServletFillsItsPlaceholdersAndRedirectsPermanentlyWhenAsked()
    {
        var client = server.Client();
        // A 302 with an absolute location on this server that keeps the query; the moved alias
        // gives a 301 with a relative location.
        var found = client.GetAsync("/redirect/hello.html?World").Result;
        Assert.Equal(HttpStatusCode.Found, found.StatusCode);
        Assert.Equal($"http://127.0.0.1:{server.Port}/samples/hello.html?World", found.Headers.Location.OriginalString);
        var moved = client.GetAsync("/moved/hello.html").Result;
        Assert.Equal(HttpStatusCode.MovedPermanently, moved.StatusCode);
        Assert.Equal("/samples/hello.html", moved.Headers.Location.OriginalString);
    }

    [Fact]
    public void CommandServletChecksTheLoginAndRestartsWithNewSettingsOrStops()
    {
        // Own server, because the test restarts and then stops it.
        using var own = new Server().Start();
        string Command(string query) => own.Raw($"GET /command?{query} HTTP/1.0\r\n\r\n");
        // A wrong password gives 401 and an unknown action 501, each as a bare code and a newline.
        Assert.Equal("401\n", Command("id=admin&pw=wrong&action=stop"));
        Assert.Equal("501\n", Command("id=admin&pw=admin&action=dance"));

        // The change is written into the copy's servlets.ini while the server runs; only the
        // restart rereads it.
        own.Set("servlets.ini", "MessageServlet", "velmeren.fenvozo.MessageServlet?message=after restart");
        Assert.Equal("200\n", Command("id=admin&pw=admin&action=restart"));
        // [\s\S]* lets the pattern span lines; the wait is up to 15 seconds.
        Assert.True(own.LogMatches("restarting[\\s\\S]*listening on port", 15000), own.Log);
        Assert.Equal("after restart", own.Get("/message"));

        Assert.Equal("200\n", Command("id=admin&pw=admin&action=stop"));
        // After stop the process itself must exit.
        Assert.True(own.HasExited(15000), own.Log);
    }

    [Fact]
    public void TheHelloSamplesAnswerWithTheirLanguage()
    {
        var client = server.Client();
        // Each language's sample must also send Content-Language en-US.
        foreach (var (page, text) in new[] { ("cpphello", "C++"), ("cshello", "C#"), ("vbhello", "VB") })
        {
            var response = client.GetAsync($"/samples/{page}.html").Result;
            Assert.Contains($"Hello from {text} .NET Servlet.", Body(response));
            Assert.Equal("en-US", Assert.Single(response.Content.Headers.ContentLanguage));
        }
        Assert.Contains("<h1>Hello World</h1>", server.Get("/samples/hello.html?World"));
    }

    [Fact]
    public void ArgsFormAndHeaderSamplesShowWhatTheRequestCarried()
    {
        // The query is split on '+'; the first word lands at index 1.
        string args = server.Get("/samples/args.html?one+two");
        Assert.Contains("args[1] = [one]", args);
        Assert.Contains("args[2] = [two]", args);

        var client = server.Client();
        // The posted field x shows next to the servlet's init parameter param1.
        string form = Body(client.PostAsync("/samples/dumpform.html", new FormUrlEncodedContent(new Dictionary<string, string> { ["x"] = "1" })).Result);
        Assert.Contains("x(0) = 1<br>", form);
        Assert.Contains("param1(0) = value1<br>", form);

        var request = new HttpRequestMessage(HttpMethod.Get, "/samples/headers.html");
        // The header value must be HTML-escaped in the page.
        request.Headers.Add("X-Test", "<a&b>");
        Assert.Contains("X-Test = [&lt;a&amp;b&gt;]", Body(client.SendAsync(request).Result));
    }

    [Fact]
    public void LogServletWritesItsLineToTheServerLog()
    {
        Assert.Contains("[hello Bob] was sent to the log file", server.Get("/samples/log.html?Bob"));
        // LogMatches polls the console, since the line may be written after the response.
        Assert.True(server.LogMatches("LogServlet: hello Bob"), server.Log);
    }

    [Fact]
    public void PageCounterCountsEachPageApart()
    {
        // Count is empty when the page lacks the phrase, which fails the equality.
        string Count(string page) => Regex.Match(server.Get(page), "accessed <b>(\\d+)</b> times").Groups[1].Value;
        // Counts start at 1 on the shared server, so no other test may fetch these pages; each
        // page keeps its own count, stored in page_counters.dat in the copy.
        Assert.Equal("1", Count("/samples/pagecounter.html"));
        Assert.Equal("2", Count("/samples/pagecounter.html"));
        Assert.Equal("1", Count("/samples/pagecounter2.html"));
        Assert.True(File.Exists(Path.Combine(server.Dir, "samples", "servlets", "page_counters.dat")));
    }

    [Fact]
    public void RedirectAndSimpleFormSamples()
    {
        var redirect = server.Client().GetAsync("/samples/redirect.html").Result;
        Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
        Assert.Equal("./hello.html", redirect.Headers.Location.OriginalString);
        // The name "A<b" comes back escaped.
        Assert.Contains("Hello A&lt;b", server.Get("/samples/simpleform.html?name=A%3Cb"));
    }

    [Fact]
    public void FileUploadTakesAMultipartFileAndRefusesTooLongOrOtherContent()
    {
        var client = server.Client();
        // The file part is "nineteen bytes long", 19 bytes; the CRLF before the closing boundary
        // belongs to the delimiter.
        string body = "--XyZ\r\nContent-Disposition: form-data; name=\"file\"; filename=\"up.txt\"\r\nContent-Type: text/plain\r\n\r\n"
            + "nineteen bytes long\r\n--XyZ--\r\n";
        var content = new ByteArrayContent(Encoding.ASCII.GetBytes(body));
        // TryAddWithoutValidation sets the boundary exactly as the body uses it.
        content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=XyZ");
        Assert.Contains("file = file [up.txt] type [text/plain] 19 bytes", Body(client.PostAsync("/samples/fileupload.html", content).Result));

        // max_content_length = 1 MB (servlets.ini): a 2 MB upload is refused from its Content-Length
        Assert.Matches("^HTTP/1.1 413 ", server.Raw("POST /samples/fileupload.html HTTP/1.1\r\nHost: localhost\r\nConnection: close\r\n"
            + "Content-Type: multipart/form-data; boundary=XyZ\r\nContent-Length: 2097152\r\n\r\n"));
        // A form-urlencoded body is refused with 400.
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["x"] = "1" });
        Assert.Equal(HttpStatusCode.BadRequest, client.PostAsync("/samples/fileupload.html", form).Result.StatusCode);
    }

    [Fact]
    public void EachFileUploadServletKeepsItsOwnLimit()
    {
        // A second instance of FileUploadServlet with a 2048-byte limit shows "2 KB"; reading the
        // default page before and after shows the limits are not shared.
        using var own = new Server("servlets.ini: SmallUploadServlet = com.ms.iis.fenvozo_net.samples.servlets.FileUploadServlet?max_content_length=2048",
            "aliases.ini: /samples/smallupload.html = servlet:SmallUploadServlet").Start();
        Assert.Contains("(at most 1024 KB)", own.Get("/samples/fileupload.html"));
        Assert.Contains("(at most 2 KB)", own.Get("/samples/smallupload.html"));
        Assert.Contains("(at most 1024 KB)", own.Get("/samples/fileupload.html"));
    }
}

/// <summary>servlet_chaining = y with a filter by extension, a servlet chain, a MIME chain, and a connection pool of no
/// connections, so that ConnectionPoolServlet throws UnavailableException.</summary>
public sealed class ChainingServer : IDisposable
{
    /// <summary>
    /// Chaining is switched on with a filter for .dump URLs, a chain from HelloServlet to
    /// DumpServlet, and a MIME chain for the typed message servlet's content type. A pool of
    /// max_size 0 makes the pool servlet unavailable. The server starts in the initializer, once
    /// per test class.
    /// </summary>
    public readonly Server Server = new Server(
        "fenvozo.ini: servlet_chaining = y",
        "aliases.ini: .dump = filter:DumpServlet",
        "aliases.ini: /samples/chain.html = servlet:HelloServlet,DumpServlet",
        "aliases.ini: /samples/message.html = servlet:TypedMessageServlet",
        "aliases.ini: application/x-fenvozo-message = mime:DumpServlet",
        "servlets.ini: TypedMessageServlet = velmeren.fenvozo.MessageServlet?message=typed&content_type=application/x-fenvozo-message",
        "dbpools.ini: fenvozo = driver=org.postgresql.Driver&url=jdbc:postgresql://localhost:5432/fenvozo&user=fenvozo&password=fenvozo&max_size=0").Start();
    public void Dispose() => Server.Dispose();
}

public class ServletChainTests : IClassFixture<ChainingServer>
{
    readonly Server server;
    public ServletChainTests(ChainingServer fixture) => server = fixture.Server;

    [Fact]
    public void AFilterByExtensionRunsItsServletWithTheUrlAsServletPath()
    {
        // The servlet path runs up to the filtered extension, relative to /samples, and what
        // follows becomes the path info.
        string page = server.Get("/samples/a/file.dump/extra");
        Assert.Contains("name = DumpServlet<br>", page);
        Assert.Contains("servlet path = /a/file.dump<br>", page);
        Assert.Contains("path info = /extra<br>", page);
    }

    [Fact]
    public void AServletChainHandsTheResponseHeadersToTheNextServlet()
    {
        // HelloServlet's output goes to DumpServlet, which sees its content type but not its
        // heading. Content-Length must equal the final page's Latin-1 byte count.
        var response = server.Client().GetAsync("/samples/chain.html").Result;
        string page = response.Content.ReadAsStringAsync().Result;
        Assert.Contains("name = DumpServlet<br>", page);
        Assert.Contains("character type = text/html; charset=ISO-8859-1<br>", page);
        Assert.DoesNotContain("<h1>Hello", page);
        Assert.Equal(Encoding.Latin1.GetByteCount(page), response.Content.Headers.ContentLength);
    }

    [Fact]
    public void AMimeChainRunsTheServletNamedForTheContentType()
    {
        // The message servlet's output type matches the MIME alias, so DumpServlet runs on it.
        string page = server.Get("/samples/message.html");
        Assert.Contains("name = DumpServlet<br>", page);
        Assert.Contains("character type = application/x-fenvozo-message<br>", page);
        // output of another type is not chained
        Assert.Equal("<h1>fenvozo</h1>This is MessageServlet.", server.Get("/message"));
    }

    [Fact]
    public void UnavailableExceptionGivesServiceUnavailableWithRetryAfter()
    {
        var client = server.Client();
        // The pool of zero connections throws UnavailableException, answered by 503 and
        // Retry-After of 10 seconds.
        var first = client.GetAsync("/samples/connectionpool.html").Result;
        Assert.Equal(HttpStatusCode.ServiceUnavailable, first.StatusCode);
        Assert.Equal(TimeSpan.FromSeconds(10), first.Headers.RetryAfter.Delta);
        // the servlet stays unavailable for the seconds it gave
        var second = client.GetAsync("/samples/connectionpool.html").Result;
        Assert.Equal(HttpStatusCode.ServiceUnavailable, second.StatusCode);
        // The second answer gives the seconds left, so it lies between 1 and 10.
        Assert.InRange(second.Headers.RetryAfter.Delta.Value.TotalSeconds, 1, 10);
    }
}
