/*
 * Drives the server's web administration over HTTP the way a browser would. Each test logs in a
 * client that keeps cookies, posts form fields and checks what comes back: page headings, error
 * text and list entries, all pulled out of the HTML with regular expressions. After a Save, Ini
 * reads the written files under the server's config folder back for the final checks. Most tests
 * share the DefaultServer fixture's server, so their saved edits land in one config folder. The
 * stop and restart tests each start and dispose a server of their own.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace fenvozo.Tests;

/// <summary>
/// Issue 8: the web administration (/admin) as a browser drives it: every post goes to /admin with the session cookie,
/// forms and actions named as the admin/*.tf pages post them. Each test logs in a session of its own; the edits of a
/// session stay in it until "Save" writes every file it changed or "Cancel" drops them.
/// </summary>
public class AdminTests : IClassFixture<DefaultServer>
{
    readonly Server server;
    public AdminTests(DefaultServer fixture) => server = fixture.Server;

    /// <summary>Posts "name=value&amp;..." fields (a value runs to the next '&amp;'; names may repeat) to /admin.</summary>
    internal static HttpResponseMessage Send(HttpClient client, string fields) =>
        client.PostAsync("/admin", new FormUrlEncodedContent(fields.Split('&').Select(field =>
            new KeyValuePair<string, string>(field[..field.IndexOf('=')], field[(field.IndexOf('=') + 1)..])))).Result;

    /// <summary>
    /// Fails the test unless the answer is 200, so answers that redirect, such as Help, are read
    /// through Send instead. Send splits on '&amp;', so a value cannot hold '&amp;'.
    /// FormUrlEncodedContent encodes each value, so a value like "&lt;b&gt;x" reaches the server as
    /// those literal characters.
    /// </summary>
    internal static string Post(HttpClient client, string fields)
    {
        var response = Send(client, fields);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return response.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Logs a new browser in; page is the monitor page the login answers.</summary>
    internal static HttpClient LogIn(Server server, out string page)
    {
        // A fresh CookieContainer per login gives each test its own session cookie, so edits
        // pending in one test's session do not show in another's.
        var client = server.Client(cookies: new CookieContainer());
        // The admin/admin pair must match the password saved in fenvozo.ini; the settings test
        // checks that it is still "admin" after its saves.
        page = Post(client, "form=login&id=admin&pw=admin&action=OK");
        Assert.Contains("<h1>Monitor</h1>", page);
        return client;
    }

    internal static HttpClient LogIn(Server server) => LogIn(server, out _);

    /// <summary>
    /// The lazy match takes the first h1 only. A page with no h1 gives "", so a wrong page fails as
    /// an unequal heading rather than an exception.
    /// </summary>
    internal static string Heading(string page) => Regex.Match(page, "<h1>(.*?)</h1>").Groups[1].Value;

    /// <summary>
    /// Singleline lets the error text span lines; only the first error div is read, and a page
    /// without one gives "".
    /// </summary>
    internal static string Error(string page) => Regex.Match(page, "<div class=\"error\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value;

    /// <summary>The entries of a list page: option value and the text shown (loaded servlets and realms start with "* ").</summary>
    static Dictionary<string, string> Entries(string page) =>
        Regex.Matches(page, "<option value = \"([^\"]*)\"[^>]*>(.*)").ToDictionary(m => WebUtility.HtmlDecode(m.Groups[1].Value),
            m => WebUtility.HtmlDecode(m.Groups[2].Value).Replace('\u00a0', ' ').Trim());

    /// <summary>
    /// Skips comment lines and lines without '='. The key is cut at the first '=', so a value that
    /// itself holds '=' stays whole: "Hello2=velmeren.fenvozo.StatusServlet?a=1&amp;b=2" gives key
    /// Hello2 and the rest as value. A repeated key would make ToDictionary throw. It always reads
    /// the fixture server's folder.
    /// </summary>
    Dictionary<string, string> Ini(string file) =>
        File.ReadAllLines(Path.Combine(server.Dir, "config", file)).Where(l => l.Contains('=') && !l.TrimStart().StartsWith('#'))
            .ToDictionary(l => l[..l.IndexOf('=')].Trim(), l => l[(l.IndexOf('=') + 1)..].Trim());

    [Fact]
    public void OnlyTheRightLoginOpensTheControlPanelAndItsAbout()
    {
        var browser = server.Client(cookies: new CookieContainer());
        // A wrong password answers the login page again, carrying the error.
        string wrong = Post(browser, "form=login&id=admin&pw=wrong&action=OK");
        Assert.Equal("Log in", Heading(wrong));
        Assert.Contains("Invalid username or password.", Error(wrong));
        // The id typed in is echoed back into its field HTML-encoded, so markup in it is never
        // written raw.
        Assert.Contains("value=\"&lt;b&gt;x\"", Post(browser, "form=login&id=<b>x&pw=wrong&action=OK"));
        // The extra url and session_id fields do not carry a failed login anywhere else; the login
        // page still answers.
        Assert.Equal("Log in", Heading(Post(browser, "form=login&id=admin&pw=wrong&action=OK&url=http://elsewhere.test/?a=1&session_id=x")));
        Assert.Equal("/docs/admin_login.html", Send(browser, "form=login&action=Help").Headers.Location.OriginalString);
        // Before login, any other form falls back to the login page, both for this cookie-holding
        // client and for a GET from a client without cookies.
        Assert.Equal("Log in", Heading(Post(browser, "form=server")));
        Assert.Equal("Log in", Heading(server.Client().GetStringAsync("/admin?form=server").Result));

        var right = Send(browser, "form=login&id=admin&pw=admin&action=OK");
        // Logging in sets the default session cookie name; the restart test changes that name on
        // its own server only.
        Assert.Contains(right.Headers.GetValues("Set-Cookie"), c => c.StartsWith("fenvozoSessionID="));
        Assert.Equal("Monitor", Heading(right.Content.ReadAsStringAsync().Result));
        Assert.Equal("Control panel", Heading(Post(browser, "form=monitor&action=Select")));
        // Once logged in, a plain GET of /admin with the session cookie also answers the control
        // panel.
        Assert.Equal("Control panel", Heading(browser.GetStringAsync("/admin").Result));
        string about = Post(browser, "form=cpanel&action=About");
        Assert.Equal("About", Heading(about));
        Assert.Contains("fenvozo/2.2<br>Servlet API 2.2", about);

        // After Log Out, the same cookie no longer opens admin pages.
        Assert.Equal("Log in", Heading(Post(browser, "form=monitor&action=Log Out")));
        Assert.Equal("Log in", Heading(Post(browser, "form=cpanel&action=About")));
    }

    [Fact]
    public void StopEndsTheServer()
    {
        // This test uses a server of its own because stopping would end the shared one; the using
        // disposes it either way.
        using var own = new Server().Start();
        Send(LogIn(own), "form=cpanel&action=Stop");
        Assert.True(own.LogMatches("stopping"), own.Log);
        // Waits up to 15000 ms for the process to end, and shows the log if it has not.
        Assert.True(own.HasExited(15000), own.Log);
    }

    [Fact]
    public void RestartPutsTheSavedSettingsInForce()
    {
        // This test uses its own server because restarting and saving settings here would change
        // the shared server for the other tests.
        using var own = new Server().Start();
        var admin = LogIn(own);
        Assert.Equal(HttpStatusCode.NotFound, own.Client().GetAsync("/hello/hello.html").Result.StatusCode);
        // Adds an alias for /hello; the edit stays pending in this session.
        Assert.Equal("Aliases", Heading(Post(admin, "form=alias_entry&key=&alias=/hello&type=file:&resource=./wwwroot/files&action=OK")));
        // Saving from the session form writes every file this session changed, the alias included,
        // and renames the session cookie to ADMINSID.
        Assert.Equal("Control panel", Heading(Post(admin, "form=session&name=ADMINSID&action=Save")));
        Assert.Equal("Control panel", Heading(Post(admin, "form=server&server_protocol=HTTP/1.0&action=Save")));
        // Saved settings are not in force yet: /hello is still 404 until the restart.
        Assert.Equal(HttpStatusCode.NotFound, own.Client().GetAsync("/hello/hello.html").Result.StatusCode);

        Send(admin, "form=cpanel&action=Restart");
        Assert.True(own.LogMatches("restarting"), own.Log);
        // Retries a raw request while the server restarts, turning socket and IO errors into "".
        // It stops when the status line shows HTTP/1.0, the protocol saved earlier, or after 15000
        // ms. A raw request is used so that the protocol on the status line can be checked.
        string response = Server.Until(() => { try { return own.Raw("GET /hello/hello.html HTTP/1.1\r\nHost: localhost\r\nConnection: close\r\n\r\n"); }
            catch (Exception e) when (e is IOException or System.Net.Sockets.SocketException) { return ""; } }, r => r.StartsWith("HTTP/1.0"), 15000);
        Assert.True(response.StartsWith("HTTP/1.0 200 OK"), response + own.Log);
        // The new cookie name shows that the saved session settings are now in force too.
        Assert.Contains(Send(own.Client(), "form=login&id=admin&pw=admin&action=OK").Headers.GetValues("Set-Cookie"), c => c.StartsWith("ADMINSID="));
    }

    [Fact]
    public void SettingsPagesRefuseBadValuesAndSaveGoodOnes()
    {
        var admin = LogIn(server);
        Assert.Contains("output_buffer_size abc is not valid.", Error(Post(admin, "form=server&output_buffer_size=abc&action=Save")));
        Assert.Contains("Password and its verification do not match.", Error(Post(admin, "form=server&password=x&vpassword=y&action=Save")));
        // Every rejected field is echoed back encoded; the next assertion checks that no raw
        // markup reaches the page at all.
        string marked = Post(admin, "form=logger&log_access=<b>y&log_events=y&log_errors=y&class_file=<b>Logger&parameters=<b>p&ignore_exceptions=<b>e&action=Save");
        Assert.Contains("Log Access &lt;b&gt;y is not valid.", Error(marked));
        Assert.DoesNotContain("<b>", marked);
        // Cancel drops the session's pending edits, including the rejected ones, and returns to
        // the control panel.
        Assert.Equal("Control panel", Heading(Post(admin, "form=server&action=Cancel")));
        Assert.Contains("Port is required.", Error(Post(admin, "form=socket&port=&action=Save")));
        // Uses the fixture's own port, so saving does not move the shared server.
        Assert.Equal("Control panel", Heading(Post(admin, $"form=socket&port={server.Port}&ip_address=*&keep_alive_requests=50&action=Save")));
        Assert.Equal("Control panel", Heading(Post(admin, "form=server&default=start.html, index.html&action=Save")));
        Assert.Equal("Control panel", Heading(Post(admin,
            "form=logger&log_access=n&log_events=y&log_errors=y&class_file=velmeren.fenvozo.ConsoleLogger&parameters=access_log_template=common&action=Save")));

        // output_buffer_size stays 8192 and password stays admin, because the bad values posted
        // earlier were refused and never saved.
        var ini = Ini("fenvozo.ini");
        Assert.Equal("50", ini["keep_alive_requests"]);
        Assert.Equal(server.Port.ToString(), ini["port"]);
        Assert.Equal("start.html, index.html", ini["default"]);
        Assert.Equal("8192", ini["output_buffer_size"]);
        Assert.Equal("admin", ini["password"]);
        var logger = Ini("logger.ini");
        Assert.Equal("n", logger["log_access"]);
        // The logger is saved as the class, then '?', then its parameters.
        Assert.Equal("velmeren.fenvozo.ConsoleLogger?access_log_template=common", logger["service"]);
    }

    [Fact]
    public void WorkGroupServletsAndContextsAreAddedEditedRemovedAndSaved()
    {
        var admin = LogIn(server);
        Assert.Equal("Workgroup Servers", Heading(Post(admin, "form=navbar&action=Work Group")));
        const string entry = "form=workgroup_entry&key=&protocol=http&server_address=localhost&port=9401&username=admin&password=admin&vpassword=admin&action=OK";
        Assert.Contains("http://localhost:9401", Entries(Post(admin, entry)).Keys);
        Assert.Contains("Server http://localhost:9401 already exists.", Error(Post(admin, entry)));
        // Markup in every field of an entry that is not added must not come back raw.
        Assert.DoesNotContain("<b>", Post(admin, "form=workgroup_entry&key=<b>k&protocol=http&server_address=<b>h&port=&username=<b>u&password=<b>&vpassword=<b>&action=OK"));
        Assert.Contains("value=\"9401\"", Post(admin, "form=workgroup&key=http://localhost:9401&action=Edit"));
        // OK with the key of an existing entry replaces it. Only the edited server is listed
        // afterwards, so neither the old key nor the markup entry was kept.
        Assert.Equal(["https://localhost:9402"], Entries(Post(admin,
            "form=workgroup_entry&key=http://localhost:9401&protocol=https&server_address=localhost&port=9402&username=admin&password=pw&vpassword=pw&action=OK")).Keys);

        // Parameters typed one per line (CRLF) are saved joined by '&' after '?', as checked
        // below.
        Assert.Contains("Hello2", Entries(Post(admin,
            "form=servlet_entry&key=&alias=Hello2&class_file=velmeren.fenvozo.StatusServlet&parameters=a=1\r\nb=2&preload=y&action=OK")).Keys);
        Assert.DoesNotContain("LogServlet", Entries(Post(admin, "form=servlets&key=LogServlet&action=Remove")).Keys);
        Assert.Contains("greeting=hello", Post(admin, "form=contexts&key=Samples&action=Edit"));
        Post(admin, "form=servlet_context_entry&key=Samples&alias=Samples&parameters=greeting=hi&action=OK");
        Assert.Contains("Ctx1", Entries(Post(admin, "form=servlet_context_entry&key=&alias=Ctx1&parameters=p=1\r\nq=2&action=OK")).Keys);
        // Saving from the contexts form writes every file the session changed: workgroup,
        // servlets, fenvozo.ini and contexts.
        Assert.Equal("Control panel", Heading(Post(admin, "form=contexts&action=Save")));

        // The only entry left holds the username and password, separated by a comma.
        Assert.Equal(new Dictionary<string, string> { ["https://localhost:9402"] = "admin,pw" }, Ini("workgroup.ini"));
        var servlets = Ini("servlets.ini");
        Assert.Equal("velmeren.fenvozo.StatusServlet?a=1&b=2", servlets["Hello2"]);
        Assert.False(servlets.ContainsKey("LogServlet"));
        // The FileServlet entry is kept untouched; only its class, the part before '?', is
        // compared.
        Assert.Equal("velmeren.fenvozo.FileServlet", servlets["FileServlet"][..servlets["FileServlet"].IndexOf('?')]);
        // preload=y adds the servlet to the comma-separated preload_servlets of fenvozo.ini.
        Assert.Contains("Hello2", Ini("fenvozo.ini")["preload_servlets"].Split(','));
        var contexts = Ini("contexts.ini");
        Assert.Equal("p=1&q=2", contexts["Ctx1"]);
        Assert.Equal("greeting=hi", contexts["Samples"]);
    }

    [Fact]
    public void ServletsAndRealmsAreMarkedLoadedAndLoadOrUnload()
    {
        var admin = LogIn(server);
        // The list marks a loaded servlet with "* ". Requesting /message loads MessageServlet, and
        // Unload and Load toggle the mark.
        Assert.Equal("MessageServlet", Entries(Post(admin, "form=navbar&action=Servlets"))["MessageServlet"]);
        server.Get("/message");
        Assert.Equal("* MessageServlet", Entries(Post(admin, "form=navbar&action=Servlets"))["MessageServlet"]);
        Assert.Equal("MessageServlet", Entries(Post(admin, "form=servlets&key=MessageServlet&action=Unload"))["MessageServlet"]);
        Assert.Equal("* MessageServlet", Entries(Post(admin, "form=servlets&key=MessageServlet&action=Load"))["MessageServlet"]);
        Assert.Contains("Servlet NoSuchServlet was not found", Error(Post(admin, "form=servlets&key=NoSuchServlet&action=Load")));
        // Realms load and unload from their list the same way.
        Assert.Equal("* default", Entries(Post(admin, "form=realms&key=default&action=Load"))["default"]);
        Assert.Equal("default", Entries(Post(admin, "form=realms&key=default&action=Unload"))["default"]);
    }

    [Fact]
    public void AliasesMimeTypesLocalesAndHostsAreDroppedByCancelAndWrittenBySave()
    {
        var admin = LogIn(server);
        // Read before the edit so the file can be compared byte for byte after Cancel.
        string aliases = File.ReadAllText(Path.Combine(server.Dir, "config", "aliases.ini"));
        Assert.Contains("/dropped", Entries(Post(admin, "form=alias_entry&key=&alias=/dropped&type=file:&resource=./wwwroot&action=OK")).Keys);
        Assert.Equal("Control panel", Heading(Post(admin, "form=aliases&action=Cancel")));
        // Cancel writes nothing, and the dropped alias is also gone from the session's list.
        Assert.Equal(aliases, File.ReadAllText(Path.Combine(server.Dir, "config", "aliases.ini")));
        Assert.DoesNotContain("/dropped", Entries(Post(admin, "form=navbar&action=Aliases")).Keys);

        var help = Send(admin, "form=aliases&action=Help");
        // Help answers 302 to the help page at its #entry anchor; the page itself is then fetched
        // to show that it exists.
        Assert.Equal(HttpStatusCode.Found, help.StatusCode);
        Assert.Equal("/docs/admin_aliases.html#entry", help.Headers.Location.OriginalString);
        Assert.Equal(HttpStatusCode.OK, server.Client().GetAsync("/docs/admin_aliases.html").Result.StatusCode);

        Assert.Contains("value=\"StatusServlet\"", Post(admin, "form=aliases&key=/status&action=Edit"));
        // Editing /status with a new alias renames the entry: /state appears and /status is gone.
        var list = Entries(Post(admin, "form=alias_entry&key=/status&alias=/state&type=servlet:&resource=StatusServlet&action=OK"));
        Assert.Contains("/state", list.Keys);
        Assert.DoesNotContain("/status", list.Keys);
        Assert.Contains("Alias /state already exists.", Error(Post(admin, "form=alias_entry&key=&alias=/state&type=file:&resource=./x&action=OK")));
        Assert.DoesNotContain("<b>", Post(admin, "form=alias_entry&key=<b>k&alias=&type=file:&resource=<b>r&action=OK"));
        Assert.Contains("Entry &lt;b&gt;k was not found.", Error(Post(admin, "form=aliases&key=<b>k&action=Edit")));
        Assert.Contains(".abc", Entries(Post(admin, "form=mimetype_entry&key=&extension=.abc&content_type=text/x-abc&icon=/icons/text.gif&type=ABC file&action=OK")).Keys);
        // A markup extension is added, then added again to see the duplicate error encoded, and
        // finally removed so that it is not saved.
        Post(admin, "form=mimetype_entry&key=&extension=.<b>&content_type=text/x-b&action=OK");
        Assert.Contains("Mime Type .&lt;b&gt; already exists.", Error(Post(admin, "form=mimetype_entry&key=&extension=.<b>&content_type=text/x-b&action=OK")));
        Assert.Contains("Extension is required.", Error(Post(admin, "form=mimetype_entry&key=&content_type=text/x-b&action=OK")));
        Post(admin, "form=mimetypes&key=.<b>&action=Remove");
        Assert.DoesNotContain("ja", Entries(Post(admin, "form=locales&key=ja&action=Remove")).Keys);
        Assert.Contains("it", Entries(Post(admin, "form=locale_entry&key=&locale=it&encoding=ISO-8859-1&action=OK")).Keys);
        // The "*" host is refused removal; the saved hosts.ini still maps it to ./wwwroot.
        Assert.Contains("Unable to remove this entry.", Error(Post(admin, "form=hosts&key=*&action=Remove")));
        const string host = "form=host_entry&key=&hostname=other.test&root_directory=./hosts/other.test&action=OK";
        // A host's root folder must exist, checked under the server's folder; once created, the
        // same entry is accepted.
        Assert.Contains("/hosts/other.test does not exist.", Error(Post(admin, host)));
        Directory.CreateDirectory(Path.Combine(server.Dir, "hosts", "other.test"));
        Assert.Contains("other.test", Entries(Post(admin, host)).Keys);
        Assert.Equal("Control panel", Heading(Post(admin, "form=hosts&action=Save")));

        var saved = Ini("aliases.ini");
        Assert.Equal("servlet:StatusServlet", saved["/state"]);
        Assert.False(saved.ContainsKey("/status"));
        Assert.Equal("servlet:FileServlet", saved["/"]);
        // A MIME type is saved as content type, icon and type text, joined by '&'.
        Assert.Equal("text/x-abc&/icons/text.gif&ABC file", Ini("mimetypes.ini")[".abc"]);
        var locales = Ini("locales.ini");
        Assert.Equal("ISO-8859-1", locales["it"]);
        Assert.False(locales.ContainsKey("ja"));
        var hosts = Ini("hosts.ini");
        Assert.Equal("./hosts/other.test", hosts["other.test"]);
        Assert.Equal("./wwwroot", hosts["*"]);
    }

    [Fact]
    public void MessagesPoolsRealmsResourcesAndTemplatesAreEditedAndSaved()
    {
        var admin = LogIn(server);
        Assert.Contains("418", Entries(Post(admin, "form=message_entry&key=&error_code=418&title=418 Teapot&message=Short and stout.&action=OK")).Keys);
        Assert.Contains("404 Not Found", Post(admin, "form=messages&key=404&action=Edit"));
        // The %request_uri% placeholder is stored as typed; messages are saved as title;message.
        Post(admin, "form=message_entry&key=404&error_code=404&title=404 Gone Missing&message=No %request_uri% here.&action=OK");

        const string pool = "form=pool_entry&key=&pool=pg&driver=org.postgresql.Driver&url=jdbc:postgresql://localhost:5432/fenvozo&username=fenvozo&password=fenvozo&init_size=1&max_size=5&timeout=30&action=OK";
        // The verification is appended as its own field, so the same pool is first refused and
        // then accepted.
        Assert.Contains("Password and its verification do not match.", Error(Post(admin, pool + "&vpassword=other")));
        string pools = Post(admin, pool + "&vpassword=fenvozo");
        Assert.Equal("Connnection Pools", Heading(pools));
        Assert.Contains("pg", Entries(pools).Keys);

        // A realm used by a resource cannot be removed, so pos is still in realms.ini after the
        // save.
        Assert.Contains("Unable to remove the realm pos: it is in use in the resource /protected/pos/.", Error(Post(admin, "form=realms&key=pos&action=Remove")));
        Assert.Contains("fr", Entries(Post(admin, "form=realm_entry&key=&realm=fr&class_file=velmeren.fenvozo.FileRealm&parameters=&action=OK")).Keys);

        // Change redraws the resource form with the chosen realm's users and groups as options.
        Assert.Contains("<option value = \"user.alice\">", Post(admin, "form=resource_entry&key=&alias=/files/secret&realms=default&action=Change"));
        // Repeating acls selects several; they are saved after the realm as "realm&acl,acl".
        Assert.Contains("/files/secret", Entries(Post(admin, "form=resource_entry&key=&alias=/files/secret&realms=default&acls=user.alice&acls=group.staff&action=OK")).Keys);
        Assert.DoesNotContain("/protected/db/", Entries(Post(admin, "form=resources&key=/protected/db/&action=Remove")).Keys);
        // A markup alias is added, its duplicate error checked encoded, then removed so that it is
        // not saved.
        Post(admin, "form=resource_entry&key=&alias=/<b>&realms=default&action=OK");
        Assert.Contains("Resource /&lt;b&gt; already exists.", Error(Post(admin, "form=resource_entry&key=&alias=/<b>&action=OK")));
        Post(admin, "form=resources&key=/<b>&action=Remove");

        Assert.Contains("short", Entries(Post(admin, "form=template_entry&key=&name=short&template=%remote_address% %request_uri%&action=OK")).Keys);
        Assert.Equal("Control panel", Heading(Post(admin, "form=templates&action=Save")));

        var messages = Ini("messages.ini");
        Assert.Equal("418 Teapot;Short and stout.", messages["418"]);
        Assert.Equal("404 Gone Missing;No %request_uri% here.", messages["404"]);
        // The username field is saved under the name user.
        Assert.Equal("driver=org.postgresql.Driver&url=jdbc:postgresql://localhost:5432/fenvozo&user=fenvozo&password=fenvozo&init_size=1&max_size=5&timeout=30",
            Ini("dbpools.ini")["pg"]);
        var realms = Ini("realms.ini");
        Assert.Equal("velmeren.fenvozo.FileRealm", realms["fr"]);
        Assert.True(realms.ContainsKey("pos"));
        var resources = Ini("resources.ini");
        Assert.Equal("default&user.alice,group.staff", resources["/files/secret"]);
        Assert.False(resources.ContainsKey("/protected/db/"));
        var templates = Ini("templates.ini");
        Assert.Equal("%remote_address% %request_uri%", templates["short"]);
        // The existing extended_header template keeps its "\n" as the two characters backslash and
        // n in the file.
        Assert.Contains("\\n#Date:", templates["extended_header"]);
    }
}
