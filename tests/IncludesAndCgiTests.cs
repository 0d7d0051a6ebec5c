/*
 * Drives the shipped sample site through the shared default server and checks server-side
 * includes, servlet tags, CGI scripts and serving from a zip archive. Most tests send HTTP
 * requests and match the returned page text. Some write extra pages into the server's wwwroot and
 * fetch them at once, so edge cases need no shipped file. Tests that need other settings start
 * their own Server and dispose it, leaving the fixture's server untouched.
 */
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace fenvozo.Tests;

/// <summary>Issue 4: server-side includes, servlet tags, CGI and a layout read from a zip archive, on the shipped pages.</summary>
public class IncludesAndCgiTests : IClassFixture<DefaultServer>
{
    /// <summary>
    /// The fixture's one started server is shared by every test here, so files written into its
    /// directory stay there for later tests.
    /// </summary>
    readonly Server server;
    public IncludesAndCgiTests(DefaultServer fixture) => server = fixture.Server;

    [Fact]
    public void AnShtmlPageEchoesIncludesAndReportsSizesAndDates()
    {
        // The %20 in the query must come back decoded as a space in the echoed query.
        var response = server.Client().GetAsync("/ssi/index.shtml?a=b%20c").Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("text/html", response.Content.Headers.ContentType.MediaType);
        string page = response.Content.ReadAsStringAsync().Result;
        Assert.Contains("Document: /ssi/index.shtml", page);
        Assert.Contains("Query: a=b c", page);
        Assert.Contains("<b>text of included.html</b>", page);
        Assert.Contains("<i>text of virtual.html</i>", page);
        // The included file's size is asserted as 29 bytes, and the next line expects that to
        // round to 0 kilobytes.
        Assert.Contains("in bytes: 29", page);
        Assert.Contains("in kilobytes: 0", page);
        Assert.Matches(@"last modified: \d\d\.\d\d\.\d{4}", page);
        Assert.Contains("Missing file: [an error occurred while processing this directive]", page);
        // No directive may survive unprocessed, including the one naming a missing file.
        Assert.DoesNotContain("<!--#", page);

        string ssi = Path.Combine(server.Dir, "wwwroot", "ssi");
        File.WriteAllText(Path.Combine(ssi, "open.shtml"), "before<!-- not closed");
        // An unclosed comment is not a directive, so the page comes back byte for byte.
        Assert.Equal("before<!-- not closed", server.Get("/ssi/open.shtml"));
        File.WriteAllText(Path.Combine(ssi, "percent.shtml"), "<!--#config timefmt=\"%d.%\" --><!--#flastmod file=\"included.html\" -->");
        // With the format "%d.%", the test expects the lone trailing percent sign to print
        // nothing, leaving digits and a dot.
        Assert.Matches(@"^\d+\.$", server.Get("/ssi/percent.shtml"));
        File.WriteAllText(Path.Combine(ssi, "quotes.shtml"), "<!--#config timefmt=\"it's o'clock %d\" --><!--#flastmod file=\"included.html\" -->");
        // Apostrophes inside the double-quoted format are kept literally.
        Assert.Matches(@"^it's o'clock \d+$", server.Get("/ssi/quotes.shtml"));
        // a request header reaches the environment with the HTTP_ prefix, whatever its name begins with
        File.WriteAllText(Path.Combine(ssi, "header.shtml"), "<!--#echo var=\"HTTP_HTTPS_NOTE\" -->");
        var request = new HttpRequestMessage(HttpMethod.Get, "/ssi/header.shtml");
        // The header name "Https-Note" becomes HTTP_HTTPS_NOTE once the prefix is added,
        // upper-cased and with the dash turned into an underscore.
        request.Headers.Add("Https-Note", "yes");
        Assert.Equal("yes", server.Client().SendAsync(request).Result.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void ExecIsRefusedWhenShellIsOffAndRunsCommandsAndCgiWhenOn()
    {
        // The default server has shell off, so the exec directives print only their error text,
        // neither command output nor the CGI's lines.
        string refused = server.Get("/ssi/exec.shtml");
        Assert.Contains("Unable to execute echo command output", refused);
        Assert.DoesNotContain("command output\n", refused);
        Assert.DoesNotContain("script=", refused);

        // Own server with shell enabled. The using declaration stops it at the end of the test.
        using var shell = new Server("fenvozo.ini: shell = y").Start();
        string page = shell.Get("/ssi/exec.shtml");
        Assert.Contains("command output\n/ssi/exec.shtml\n", page);
        Assert.Contains("script=/cgi-bin/hello.cgi", page);
        // The CGI's header lines must be stripped before its body is placed in the page.
        Assert.DoesNotContain("Content-Type: text/plain", page);
    }

    [Fact]
    public void ServletTagsAreReplacedByTheServletsOutput()
    {
        var response = server.Client().GetAsync("/servlettag/index.jhtml").Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("text/html", response.Content.Headers.ContentType.MediaType);
        string page = response.Content.ReadAsStringAsync().Result;
        Assert.Contains("This is MessageServlet.", page);
        Assert.Contains("Hello from a servlet tag", page);
        Assert.DoesNotContain("<servlet", page);
        Assert.DoesNotContain("<param", page);
        // StatusServlet's report (socket_source = main): time taken, connections, connections in use, start time
        string report = Regex.Match(page, "<pre>(.*)</pre>", RegexOptions.Singleline).Groups[1].Value;
        // Four whitespace-separated integers, the last one exactly 13 digits long.
        Assert.Matches(@"^\s*\d+\s+\d+\s+\d+\s+\d{13}\s*$", report);

        File.WriteAllText(Path.Combine(server.Dir, "wwwroot", "servlettag", "empty.jhtml"), "<servlet name=MessageServlet><param name=x value=></servlet>");
        // A param with an empty value still parses, and the servlet tag is replaced by the
        // servlet's output alone.
        Assert.Equal("<h1>fenvozo</h1>This is MessageServlet.", server.Get("/servlettag/empty.jhtml"));
    }

    [Fact]
    public void ACgiScriptRunsByGetAndByPostAndAMissingOneIsNotFound()
    {
        var client = server.Client();
        var get = client.GetAsync("/cgi-bin/hello.cgi?a=1&b=2").Result;
        Assert.Equal(HttpStatusCode.OK, get.StatusCode);
        Assert.Equal("text/plain", get.Content.Headers.ContentType.MediaType);
        Assert.Equal("hello", get.Headers.GetValues("X-CGI").Single());
        string output = get.Content.ReadAsStringAsync().Result;
        Assert.Contains("method=GET\n", output);
        Assert.Contains("query=a=1&b=2\n", output);

        var form = new StringContent("x=1&y=hello", Encoding.ASCII, "application/x-www-form-urlencoded");
        // The path after the script name becomes the script's path_info, and "q" its query.
        string posted = client.PostAsync("/cgi-bin/hello.cgi/extra/path?q", form).Result.Content.ReadAsStringAsync().Result;
        Assert.Contains("method=POST\n", posted);
        Assert.Contains("path_info=/extra/path\n", posted);
        // "x=1&y=hello" is 11 ASCII bytes.
        Assert.Contains("content_length=11\n", posted);
        Assert.Contains("body=x=1&y=hello\n", posted);
        // a body larger than the pipes goes to the script while its output is read
        string large = new string('z', 300 * 1024);
        posted = server.Client().PostAsync("/cgi-bin/hello.cgi", new StringContent(large, Encoding.ASCII, "text/plain")).Result.Content.ReadAsStringAsync().Result;
        Assert.Contains("body=" + large + "\n", posted);

        Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/cgi-bin/missing.cgi").Result.StatusCode);
    }

    [Fact]
    public void ACgiScriptEndsWhenTheClientLeavesBeforeItsOutput()
    {
        // the client sends a large body for the script to echo, reads none of the answer and leaves
        using (var client = new System.Net.Sockets.TcpClient("127.0.0.1", server.Port) { LingerState = new(true, 0) })
        {
            var stream = client.GetStream();
            // Once the server stops reading, the write blocks; after 2 seconds it fails with
            // IOException, which is swallowed.
            stream.WriteTimeout = 2000;
            // 32 << 20 = 33,554,432 bytes.
            string body = new string('z', 32 << 20);
            try { stream.Write(Encoding.ASCII.GetBytes($"POST /cgi-bin/hello.cgi HTTP/1.1\r\nHost: localhost\r\nContent-Length: {body.Length}\r\n\r\n{body}")); } catch (IOException) { }
        }
        // Concatenates each server thread's children file from procfs. An empty result means the
        // server has no child process left.
        string Children() => string.Concat(Directory.GetDirectories($"/proc/{server.Pid}/task").Select(task => File.ReadAllText(Path.Combine(task, "children"))));
        // Polls for up to 5 seconds until the script has ended, then asserts the last value read.
        Assert.Equal("", Server.Until(Children, children => children == "", 5000));
    }

    [Fact]
    public void TheCgiLocationAndStatusHeadersSetTheResponse()
    {
        var client = server.Client();
        var redirect = client.GetAsync("/cgi-bin/hello.cgi?redirect").Result;
        Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
        // EndsWith, so both an absolute and a relative Location pass.
        Assert.EndsWith("/ssi/index.shtml", redirect.Headers.Location.ToString());
        var forbidden = client.GetAsync("/cgi-bin/hello.cgi?forbidden").Result;
        Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
        Assert.Equal("not for you", forbidden.Content.ReadAsStringAsync().Result.Trim());
        // a status of HTTP/1.1 goes out as given (config/messages.ini lists them all)
        Assert.Equal(HttpStatusCode.Created, client.GetAsync("/cgi-bin/hello.cgi?created").Result.StatusCode);
    }

    [Fact]
    public void TheServerReadsItsLayoutAndFilesFromAZipArchive()
    {
        // Created without being started, so its directory can be packed into an archive first.
        using var zipped = new Server();
        string run = Path.Combine(zipped.Dir, "run");
        Directory.CreateDirectory(run);
        using (var zip = ZipFile.Open(Path.Combine(run, "site.zip"), ZipArchiveMode.Create))
            foreach (string folder in new[] { "config", "wwwroot", "templates" })
                foreach (string entry in Directory.GetFiles(Path.Combine(zipped.Dir, folder), "*", SearchOption.AllDirectories))
                    zip.CreateEntryFromFile(entry, Path.GetRelativePath(zipped.Dir, entry).Replace('\\', '/'));
        zipped.Start("site.zip", run);
        var client = zipped.Client();
        var file = client.GetAsync("/files/hello.html").Result;
        Assert.Equal(HttpStatusCode.OK, file.StatusCode);
        // Compared byte for byte with the repository's copy of the file.
        Assert.Equal(File.ReadAllBytes(Path.Combine(Server.Repo, "wwwroot", "files", "hello.html")), file.Content.ReadAsByteArrayAsync().Result);
        Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/files/nothere.txt").Result.StatusCode);
    }
}
