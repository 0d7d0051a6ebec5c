using System.Net;

namespace fenvozo.Tests;

/// <summary>Issue 7: a front server with ClusterRedirector and ClusterProxy over two back ends, all on loopback.</summary>
public class ClusterTests
{
    static Server BackEnd()
    {
        var server = new Server();
        // The page holds its own back end's port, so each response body shows which back end
        // answered.
        File.WriteAllText(Path.Combine(server.Dir, "wwwroot", "who.html"), "backend " + server.Port);
        return server.Start();
    }

    [Fact]
    public void TheRedirectorAndTheProxyUseLiveBackEndsAndPassOverStoppedOnes()
    {
        using Server first = BackEnd(), second = BackEnd();
        string hosts = $"hosts=127.0.0.1:{first.Port},127.0.0.1:{second.Port}&interval=0";
        using var front = new Server(
            $"servlets.ini: ClusterRedirector = velmeren.fenvozo.ClusterRedirector?{hosts}&method=best",
            $"servlets.ini: ClusterProxy = velmeren.fenvozo.ClusterProxy?{hosts}&method=next&retry=3",
            "aliases.ini: /cr = servlet:ClusterRedirector",
            "aliases.ini: /cp = servlet:ClusterProxy").Start();
        var client = front.Client();
        HttpResponseMessage Redirect(Server sticky)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/cr/who.html");
            // A fenvozoServerID cookie naming a back end should keep the client on that back end
            // while it is live.
            if (sticky != null) request.Headers.Add("Cookie", $"fenvozoSessionID=x; fenvozoServerID=127.0.0.1:{sticky.Port}");
            return client.SendAsync(request).Result;
        }
        string Location(Server sticky = null) => Redirect(sticky).Headers.Location?.ToString();
        static string At(Server backEnd) => $"http://127.0.0.1:{backEnd.Port}/who.html";
        string Proxied() => client.GetStringAsync("/cp/who.html").Result;
        // the redirector probes the back ends at most every 50 ms: ask again until a probe has seen the stop
        T Probed<T>(Func<T> ask, T expected) => Server.Until(ask, answer => Equals(answer, expected), 3000);

        // redirector: to a live back end with its cookie, and kept on the back end the client's cookie names
        var redirect = Redirect(null);
        Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
        Assert.Matches($"^http://127.0.0.1:({first.Port}|{second.Port})/who.html$", redirect.Headers.Location.ToString());
        Assert.Contains(redirect.Headers.GetValues("Set-Cookie"), cookie => cookie.StartsWith("fenvozoClusterID=127.0.0.1:"));
        foreach (var backEnd in new[] { first, second })
            Assert.Equal(At(backEnd), Location(backEnd));

        // proxy: a back end's page with its headers, both back ends in turn, a missing page as the back end answers it
        var proxied = client.GetAsync("/cp/who.html").Result;
        Assert.Equal(HttpStatusCode.OK, proxied.StatusCode);
        Assert.Equal("text/html", proxied.Content.Headers.ContentType.MediaType);
        string body = proxied.Content.ReadAsStringAsync().Result;
        Assert.Equal(body.Length, proxied.Content.Headers.ContentLength);
        // With method=next, two requests reach both back ends in either order, so the bodies are
        // compared sorted.
        var bodies = new[] { body, Proxied() };
        Assert.Equal(new[] { first, second }.Select(backEnd => "backend " + backEnd.Port).Order(), bodies.Order());
        Assert.Equal(HttpStatusCode.NotFound, client.GetAsync("/cp/nothere.html").Result.StatusCode);

        // one back end stopped: both go to the other, even for a client whose cookie names the stopped one
        first.Dispose();
        // The cookie still names the stopped back end, so this passes only once a probe has marked
        // it down.
        Assert.Equal(At(second), Probed(() => Location(first), At(second)));
        Assert.Equal(At(second), Location());
        // Repeated so that each request in the rotation, including the one that would go to the
        // stopped back end, lands on the other.
        for (int i = 0; i < 3; i++)
            Assert.Equal("backend " + second.Port, Proxied());

        // none left: 502
        second.Dispose();
        // Probed again, because the redirector can still count the second back end as live until
        // its next probe.
        Assert.Equal(HttpStatusCode.BadGateway, Probed(() => Redirect(null).StatusCode, HttpStatusCode.BadGateway));
        Assert.Equal(HttpStatusCode.BadGateway, client.GetAsync("/cp/who.html").Result.StatusCode);
    }
}
