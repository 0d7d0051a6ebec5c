/*
 * Checks the server's start and stop and how it serves files: types, lengths and dates,
 * conditional and byte-range requests, error pages, kept-alive connections, 100 Continue, request
 * limits, directory listings, a virtual host and content negotiation. Most tests share the running
 * DefaultServer fixture. Tests that kill the server, replace its aliases or switch options on
 * build a Server of their own with extra configuration lines and dispose it. Raw sends request
 * text as written, for pipelining, Expect and oversized lines.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;

namespace fenvozo.Tests;

/// <summary>
/// One server with the default configuration, started when the fixture is built and shared by every
/// FileServerTests test.
/// </summary>
public sealed class DefaultServer : IDisposable
{
    public readonly Server Server = new Server().Start();
    public void Dispose() => Server.Dispose();
}

/// <summary>Issue 2: the server's start and stop, and files over HTTP through FileServlet.</summary>
public class FileServerTests : IClassFixture<DefaultServer>
{
    readonly Server server;
    public FileServerTests(DefaultServer fixture) => server = fixture.Server;

    /// <summary>
    /// Reads the repository's copy of a page, the expected content of what the server serves from
    /// its own directory.
    /// </summary>
    static string WwwFile(string name) => File.ReadAllText(Path.Combine(Server.Repo, "wwwroot", name));

    [Fact]
    public void StartsOnTheConfiguredPortLogsAccessLinesAndStopsOnCtrlC()
    {
        // A server of its own, since this test stops it; the access log line for "GET /" must show
        // status 200.
        using var own = new Server().Start();
        Assert.Contains("fenvozo", own.Get("/"));
        Assert.True(own.LogMatches("\"GET / HTTP/1.1\" 200"), own.Log);
        // Sends SIGINT through the kill command, as Ctrl+C does, so this runs only where kill
        // exists; the server must exit within 15 s.
        Process.Start("kill", "-INT " + own.Pid).WaitForExit();
        Assert.True(own.HasExited(15000), own.Log);
    }

    [Fact]
    public void GetAndHeadOfAFileSendItsTypeLengthAndDate()
    {
        var client = server.Client();
        var get = client.GetAsync("/index.html").Result;
        Assert.Equal(HttpStatusCode.OK, get.StatusCode);
        Assert.Equal("text/html", get.Content.Headers.ContentType.MediaType);
        Assert.Equal(WwwFile("index.html"), get.Content.ReadAsStringAsync().Result);
        // Content-Length must equal the file's size on disk.
        Assert.Equal(new FileInfo(Path.Combine(server.Dir, "wwwroot", "index.html")).Length, get.Content.Headers.ContentLength);
        Assert.NotNull(get.Content.Headers.LastModified);
        // HEAD answers with the same length header but no body.
        var head = client.SendAsync(new HttpRequestMessage(HttpMethod.Head, "/index.html")).Result;
        Assert.Equal(get.Content.Headers.ContentLength, head.Content.Headers.ContentLength);
        Assert.Empty(head.Content.ReadAsByteArrayAsync().Result);
    }

    [Fact]
    public void ConditionalRequestsGiveNotModified()
    {
        var client = server.Client();
        var lastModified = client.GetAsync("/index.html").Result.Content.Headers.LastModified.Value;
        var request = new HttpRequestMessage(HttpMethod.Get, "/index.html");
        // Equal to Last-Modified, the file is not newer, which gives 304. A day earlier it is
        // newer, which gives the whole file. If-Unmodified-Since a day earlier fails, giving 412.
        request.Headers.IfModifiedSince = lastModified;
        Assert.Equal(HttpStatusCode.NotModified, client.SendAsync(request).Result.StatusCode);
        request = new HttpRequestMessage(HttpMethod.Get, "/index.html");
        request.Headers.IfModifiedSince = lastModified.AddDays(-1);
        Assert.Equal(HttpStatusCode.OK, client.SendAsync(request).Result.StatusCode);
        request = new HttpRequestMessage(HttpMethod.Get, "/index.html");
        request.Headers.IfUnmodifiedSince = lastModified.AddDays(-1);
        Assert.Equal(HttpStatusCode.PreconditionFailed, client.SendAsync(request).Result.StatusCode);
    }

    [Fact]
    public void AByteRangeGivesPartialContentWithTheRightBytes()
    {
        string content = WwwFile("index.html");
        var request = new HttpRequestMessage(HttpMethod.Get, "/index.html");
        // Bytes 5 through 14 inclusive are ten bytes. The expected text is compared as characters,
        // which holds only while index.html is single-byte text.
        request.Headers.Range = new System.Net.Http.Headers.RangeHeaderValue(5, 14);
        var response = server.Client().SendAsync(request).Result;
        Assert.Equal(HttpStatusCode.PartialContent, response.StatusCode);
        Assert.Equal($"bytes 5-14/{content.Length}", response.Content.Headers.ContentRange.ToString());
        Assert.Equal(content.Substring(5, 10), response.Content.ReadAsStringAsync().Result);
    }

    [Fact]
    public void MissingFilesMethodsAndUrisGetTheirErrorPages()
    {
        var client = server.Client();
        var missing = client.GetAsync("/no/such/file.html").Result;
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        string page = missing.Content.ReadAsStringAsync().Result;
        Assert.Contains("<h1>404 Not Found</h1>", page);
        Assert.Contains("The requested URL /no/such/file.html was not found", page);
        // DELETE on a file is not allowed.
        Assert.Equal(HttpStatusCode.MethodNotAllowed, client.DeleteAsync("/index.html").Result.StatusCode);
    }

    [Fact]
    public void AUriThatNoAliasMapsGivesNotImplemented()
    {
        using var own = new Server();
        // Replaces the aliases before Start so only /files/ maps; "/index.html" then matches no
        // alias and gets 501.
        File.WriteAllText(Path.Combine(own.Dir, "config", "aliases.ini"), "/files/ = servlet:FileServlet\n");
        own.Start();
        var client = own.Client();
        Assert.Equal(HttpStatusCode.NotImplemented, client.GetAsync("/index.html").Result.StatusCode);
    }

    [Fact]
    public void TwoRequestsShareAConnectionUntilConnectionClose()
    {
        string request = "GET /index.html HTTP/1.1\r\nHost: localhost\r\n\r\n";
        // Both requests go in one write. The second asks for Connection: close, so the server ends
        // the connection and Raw returns both answers: the first kept alive and the last closed.
        string both = server.Raw(request + request.Replace("\r\n\r\n", "\r\nConnection: close\r\n\r\n"), 5000);
        Assert.Equal(2, Regex.Matches(both, "HTTP/1.1 200 OK").Count);
        Assert.Contains("Connection: Keep-Alive", both);
        Assert.EndsWith("</html>\n", both);
        Assert.Contains("Connection: Close", both);
    }

    [Fact]
    public void ExpectContinueGetsContinueBeforeTheResponse()
    {
        // The 100 Continue and its blank line must come before the final 200 on the same
        // connection.
        string response = server.Raw("POST /index.html HTTP/1.1\r\nHost: localhost\r\nExpect: 100-continue\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
        Assert.StartsWith("HTTP/1.1 100 Continue\r\n\r\nHTTP/1.1 200 OK", response);
    }

    [Fact]
    public void AFileChangedOnDiskIsServedNew()
    {
        string path = Path.Combine(server.Dir, "wwwroot", "changing.txt");
        File.WriteAllText(path, "first");
        Assert.Equal("first", server.Get("/changing.txt"));
        File.WriteAllText(path, "second version");
        // Moves the modification time 5 s ahead so it differs from the first version's even if
        // both writes land within the same timestamp.
        File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddSeconds(5));
        Assert.Equal("second version", server.Get("/changing.txt"));
    }

    [Fact]
    public void TooLongARequestLineOrHeaderGetsTheLimitStatus()
    {
        // 9000 characters in the request line must give 414, and in a header 413.
        string tooLong = new string('a', 9000);
        Assert.Matches("^HTTP/1.. 414 ", server.Raw($"GET /{tooLong} HTTP/1.1\r\nHost: localhost\r\n\r\n"));
        Assert.Matches("^HTTP/1.. 413 ", server.Raw($"GET / HTTP/1.1\r\nX-Long: {tooLong}\r\n\r\n"));
    }

    [Fact]
    public void ADirectoryServesItsDefaultPageOrASortableListing()
    {
        // A directory with an index page serves it. /files/ lists names in ascending order by
        // default, and sorting by size descending puts these three files in the opposite order.
        Assert.Contains("<html>", server.Get("/files/withindex/"));
        string listing = server.Get("/files/");
        Assert.True(listing.IndexOf("digits.txt") < listing.IndexOf("hello.html") && listing.IndexOf("hello.html") < listing.IndexOf("notes.txt"), listing);
        string bySize = server.Get("/files/?sort_field_name=Size&sort_descending=y");
        Assert.True(bySize.IndexOf("notes.txt") < bySize.IndexOf("hello.html") && bySize.IndexOf("hello.html") < bySize.IndexOf("digits.txt"), bySize);
    }

    [Fact]
    public void AListingShowsATypeWithTheFileExtensionAsText()
    {
        // A catch-all MIME type whose description holds %extension%; the file's extension "r&d"
        // must show uppercased and HTML-escaped as "R&amp;D file".
        using var own = new Server("mimetypes.ini: * = application/octet-stream&/icons/binary.gif&%extension% file");
        File.WriteAllText(Path.Combine(own.Dir, "wwwroot", "files", "plan.r&d"), "");
        Assert.Contains("<td>R&amp;D file</td>", own.Start().Get("/files/"));
    }

    [Fact]
    public void AVirtualHostAndAFileAliasServeAnotherRoot()
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "/");
        // The Host header selects a virtual host whose root also serves under the /example-host/
        // alias, giving the same page.
        request.Headers.Host = "example.test";
        string page = server.Client().SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        Assert.Contains("virtual host example.test", page);
        Assert.Equal(page, server.Get("/example-host/index.html"));
    }

    [Fact]
    public void ContentNegotiationPicksTheVariantByLanguageCharsetAndEncoding()
    {
        // Negotiation and the Vary header are switched on in a server of its own; greeting.html
        // has variants by language, charset and encoding.
        using var own = new Server("fenvozo.ini: content_negotiation = y", "fenvozo.ini: send_vary = y").Start();
        HttpResponseMessage Ask(params (string name, string value)[] headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/files/negotiation/greeting.html");
            foreach (var (name, value) in headers) request.Headers.TryAddWithoutValidation(name, value);
            return own.Client().SendAsync(request).Result;
        }
        // German is picked for its higher q value, 0.9 against 0.5, and the answer carries a Vary
        // header.
        var german = Ask(("Accept-Language", "fr;q=0.5, de;q=0.9"));
        Assert.Contains("Guten Tag", german.Content.ReadAsStringAsync().Result);
        Assert.Equal("de", german.Content.Headers.ContentLanguage.Single());
        Assert.NotEmpty(german.Headers.Vary);
        var french = Ask(("Accept-Language", "fr"), ("Accept-Charset", "UTF-8"));
        Assert.Equal("utf-8", french.Content.Headers.ContentType.CharSet.ToLower());
        Assert.Contains("ça va", french.Content.ReadAsStringAsync().Result);
        // The gzip variant comes with Content-Encoding gzip and decompresses to the German text.
        var gzip = Ask(("Accept-Language", "de"), ("Accept-Encoding", "gzip"));
        Assert.Equal("gzip", gzip.Content.Headers.ContentEncoding.Single());
        using var unzip = new System.IO.Compression.GZipStream(gzip.Content.ReadAsStream(), System.IO.Compression.CompressionMode.Decompress);
        Assert.Contains("Guten Tag", new StreamReader(unzip).ReadToEnd());
        // No Italian variant exists here, so each request falls back to an English one.
        string Italian(string uri)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.TryAddWithoutValidation("Accept-Language", "it");
            return own.Client().SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }
        // Files added after Start are found: the English variant of a directory index and of SSI
        // pages, plus typed.shtml.html, whose suffix is a type rather than a language.
        Directory.CreateDirectory(Path.Combine(own.Dir, "wwwroot", "files", "english"));
        File.WriteAllText(Path.Combine(own.Dir, "wwwroot", "files", "english", "index.html.en"), "english index");
        File.WriteAllText(Path.Combine(own.Dir, "wwwroot", "ssi", "page.shtml.en"), "english page");
        File.WriteAllText(Path.Combine(own.Dir, "wwwroot", "ssi", "typed.shtml.html"), "typed page");
        Assert.Contains("greeting.html.en", Italian("/files/negotiation/greeting.html"));
        // The extensionless URI is negotiated too.
        Assert.Contains("greeting.html.en", Italian("/files/negotiation/greeting"));
        Assert.Contains("english index", Italian("/files/english/"));
        Assert.Contains("english page", Italian("/ssi/page.shtml"));
        Assert.Contains("typed page", Italian("/ssi/typed.shtml"));
    }
}
