/*
 * Runs realm checks against one server per test class, with the shipped configuration plus a few
 * extra settings. The fixture copies the layout, writes an extra page and starts the server. It
 * fills the empty object-store realm through the admin pages on first demand. Because of that, any
 * test needing that realm must call PosFilled before it sends. The tests send requests with Basic
 * credentials or a Remote-User header, then check the 401 challenge and the DumpServlet output.
 * They also check the access-log lines in the server's console output.
 */
using System.Net;

namespace fenvozo.Tests;

/// <summary>The shipped configuration, plus a DumpServlet under a computer-only ACL and a page behind an IP range
/// that holds 127.0.0.1 only when addresses are compared as numbers (9.0.0.0 sorts after 127.0.0.1 as text), and a
/// file-realm user let into /protected/file/ whose password holds a colon.</summary>
public sealed class RealmServer : IDisposable
{
    /// <summary>
    /// Server splits each setting at its first colon and the first '=' after it, so "users.ini:
    /// dave = open:sesame" gives file users.ini, key dave and value "open:sesame", colon kept.
    /// </summary>
    public readonly Server Server = new("aliases.ini: /protected/computers/dump.html = servlet:DumpServlet",
        "resources.ini: /protected/computers/dump.html = default&ip_address.127.0.0.1",
        "resources.ini: /protected/computers/wide.html = default&ip_range.9.0.0.0-200.0.0.0",
        "acl.ini: ip_range.9.0.0.0-200.0.0.0 = GET",
        "users.ini: dave = open:sesame", "acl.ini: user.dave = GET",
        "resources.ini: /protected/file/ = default&user.alice,group.staff,user.dave");
    /// <summary>
    /// Lazy runs FillPos at most once for all tests sharing this fixture; with the default
    /// thread-safety mode, an exception it throws is cached and rethrown on every later call.
    /// </summary>
    readonly Lazy<bool> posFilled;

    public RealmServer()
    {
        // The page is written into the copy before the start, and File.WriteAllText throws if the
        // copied wwwroot lacks the protected/computers folder.
        File.WriteAllText(Path.Combine(Server.Dir, "wwwroot", "protected", "computers", "wide.html"), "wide");
        Server.Start();
        // Only the factory is stored here; FillPos runs on the first PosFilled call, once the
        // server is listening.
        posFilled = new Lazy<bool>(FillPos);
    }

    /// <summary>The object-store realm ships empty: fills it as a user does, through the admin's realm pages.</summary>
    public void PosFilled() => _ = posFilled.Value;

    /// <summary>
    /// Logs in as admin with a cookie container so the session survives between posts, points the
    /// users page at the pos realm, then adds users, a group and ACLs and saves; the bool exists
    /// only to give Lazy a value.
    /// </summary>
    bool FillPos()
    {
        var admin = Server.Client(cookies: new CookieContainer());
        // Each post must answer 200 with an empty error div; the failure message carries the
        // fields and the page.
        string Post(string fields)
        {
            var response = AdminTests.Send(admin, fields);
            string page = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK && page.Contains("<div class=\"error\"></div>"), fields + " -> " + page);
            return page;
        }
        Assert.Contains("<h1>Monitor</h1>", Post("form=login&id=admin&pw=admin&action=OK"));
        // The realm is chosen first, so the user, group and ACL entries that follow land in pos.
        Post("form=users&action=change&realms=pos");
        // Each entry splits at ':' and takes parts[1] as the password, so these passwords must
        // hold no colon.
        foreach (string user in new[] { "alice:wonderland", "bob:builder", "carol:secret" })
        {
            string[] parts = user.Split(':');
            Post($"form=user_entry&action=ok&key=&username={parts[0]}&password={parts[1]}&vpassword={parts[1]}");
        }
        Post("form=group_entry&action=ok&key=&group=staff&users=bob");
        // Alice gets every method through "*"; staff and this machine get only GET and HEAD, which
        // is why bob's POST is challenged below.
        Post("form=acl_entry&action=ok&key=&access_list=user.alice&access_rights=*");
        Post("form=acl_entry&action=ok&key=&access_list=group.staff&access_rights=GET&access_rights=HEAD");
        Post("form=acl_entry&action=ok&key=&access_list=ip_address.127.0.0.1&access_rights=GET&access_rights=HEAD");
        // Saving the ACLs leads back to the control panel.
        Assert.Contains("<h1>Control panel</h1>", Post("form=acls&action=save"));
        return true;
    }

    public void Dispose() => Server.Dispose();
}

/// <summary>Issue 5: URIs of resources.ini guarded by the file, object-store and database realms (realms.ini), with
/// Basic authentication for user and group ACLs and the client's address for computer ACLs.</summary>
public class RealmTests : IClassFixture<RealmServer>
{
    readonly RealmServer fixture;
    readonly Server server;
    public RealmTests(RealmServer fixture) => (this.fixture, server) = (fixture, fixture.Server);

    HttpResponseMessage Send(string uri, string method = "GET", string credentials = null, string remoteUser = null) =>
        server.Send(uri, method, credentials, remoteUser);

    /// <summary>
    /// Assert.Single fails on no header or on several, so exactly one Basic challenge naming the
    /// realm must come back with the 401.
    /// </summary>
    static void AssertChallenged(HttpResponseMessage response, string realm)
    {
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        Assert.Equal($"Basic realm=\"{realm}\"", Assert.Single(response.Headers.WwwAuthenticate).ToString());
    }

    /// <summary>
    /// The status is checked before the body is read, so a challenge fails here, not on a missing
    /// string.
    /// </summary>
    static string Body(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return response.Content.ReadAsStringAsync().Result;
    }

    [Theory]
    [InlineData("file", "default")]
    [InlineData("db", "database")]
    [InlineData("pos", "pos")]
    public void AProtectedUriLetsInListedUsersAndGroupMembersForTheMethodsTheirAclAllows(string dir, string realm)
    {
        // Only the object-store realm needs filling; the file and database realms come with their
        // users.
        if (realm == "pos")
            fixture.PosFilled();
        string uri = $"/protected/{dir}/";
        // No credentials, a wrong password and carol, who has no ACL entry, are all challenged
        // with the same realm.
        AssertChallenged(Send(uri), realm);
        AssertChallenged(Send(uri, "GET", "alice:wrong"), realm);
        AssertChallenged(Send(uri, "GET", "carol:secret"), realm);

        Assert.Contains($"Protected by the {dir} realm", Body(Send(uri, "GET", "alice:wonderland")));
        // POST gets through only because alice's ACL grants every method.
        Body(Send(uri, "POST", "alice:wonderland"));
        string dump = Body(Send(uri + "dump.html", "GET", "alice:wonderland"));
        Assert.Contains("remote user = alice<br>", dump);
        Assert.Contains("auth type = Basic<br>", dump);

        // Bob has no ACL of his own and gets in through his staff group, for GET and HEAD only.
        Assert.Contains($"Protected by the {dir} realm", Body(Send(uri, "GET", "bob:builder")));
        Body(Send(uri, "HEAD", "bob:builder"));
        Assert.Contains("remote user = bob<br>", Body(Send(uri + "dump.html", "GET", "bob:builder")));
        AssertChallenged(Send(uri, "POST", "bob:builder"), realm);
    }

    /// <summary>
    /// The credentials "dave:open:sesame" must split at the first colon only, giving user dave and
    /// password "open:sesame".
    /// </summary>
    [Fact]
    public void APasswordThatHoldsAColonIsTakenWhole() =>
        Assert.Contains("remote user = dave<br>", Body(Send("/protected/file/dump.html", "GET", "dave:open:sesame")));

    [Fact]
    public void UsersTheAdminAddsToTheFileRealmAndSavesTwiceAreKeptAndGetIn()
    {
        // the realm that guards the page, by the name its challenge gives
        string realm = Send("/protected/file/").Headers.WwwAuthenticate.Single().Parameter.Split('"')[1];
        // The realm name is whatever the challenge says; a Parameter of realm="default" splits on
        // quotes into "realm=", "default" and "", so index 1 is the name.
        var admin = AdminTests.LogIn(server);
        // Each round reopens the Users page and saves, so the second save must keep the user the
        // first one added; the second round also edits the existing staff group, keyed by "staff",
        // adding both users.
        foreach (string user in new[] { "one", "two" })
        {
            AdminTests.Post(admin, "form=navbar&action=Users");
            AdminTests.Post(admin, $"form=users&action=change&realms={realm}");
            AdminTests.Post(admin, $"form=user_entry&action=ok&key=&username={user}&password={user}&vpassword={user}");
            if (user == "two")
                AdminTests.Post(admin, "form=group_entry&action=ok&key=staff&group=staff&users=bob&users=one&users=two");
            AdminTests.Post(admin, "form=users&action=save");
        }
        // Reloading the realm makes the saved users known before the requests below.
        AdminTests.Post(admin, $"form=realms&action=reload&key={realm}");
        Assert.Contains("remote user = one<br>", Body(Send("/protected/file/dump.html", "GET", "one:one")));
        Assert.Contains("remote user = two<br>", Body(Send("/protected/file/dump.html", "GET", "two:two")));
    }

    [Fact]
    public void ComputerAclsLetThisMachineInByHostNameAddressAndRangeForTheirMethodsOnly()
    {
        // The pos page's computer ACL lives in the object-store realm, so that realm must be
        // filled first.
        fixture.PosFilled();
        foreach (string page in new[] { "hostname", "ip_address", "ip_range", "db", "pos", "wide" })
        {
            var response = Send($"/protected/computers/{page}.html");
            Assert.True(response.StatusCode == HttpStatusCode.OK, page + ": " + response.StatusCode);
        }
        foreach (string page in new[] { "hostname", "ip_address", "ip_range", "db", "pos", "wide" })
        {
            // Computer ACLs grant GET only, so POST is refused with 401 and, since no user ACL
            // applies, with no Basic challenge.
            var response = Send($"/protected/computers/{page}.html", "POST");
            Assert.True(response.StatusCode == HttpStatusCode.Unauthorized, page + ": " + response.StatusCode);
            Assert.Empty(response.Headers.WwwAuthenticate);
        }
        // denied.html is refused to this machine.
        Assert.Equal(HttpStatusCode.Unauthorized, Send("/protected/computers/denied.html").StatusCode);
    }

    [Fact]
    public void OnlyAUserTheRealmAcceptedIsTheRemoteUser()
    {
        // Neither a Remote-User header nor credentials on a page guarded by address alone make a
        // remote user.
        Assert.Contains("remote user = <br>", Body(Send("/protected/computers/dump.html", remoteUser: "mallory")));
        Assert.Contains("remote user = <br>", Body(Send("/protected/computers/dump.html", "GET", "alice:wonderland")));
        Assert.Contains("remote user = <br>", Body(Send("/samples/dump.html", "GET", "alice:wonderland", "mallory")));
        // A Remote-User header of alice does not rescue a wrong password.
        AssertChallenged(Send("/protected/file/", "GET", "alice:wrong", "alice"), "default");
        // LogMatches polls the console output for up to five seconds; the user field of this 401
        // must be "-".
        Assert.True(server.LogMatches(@"127\.0\.0\.1 - - \[[^\]]*\] ""GET /protected/file/ HTTP/1.1"" 401"), server.Log);
        // No access-log line may name alice or mallory as the user for these requests.
        Assert.DoesNotMatch(@"- (alice|mallory) \[[^\]]*\] ""GET /(samples|protected/computers)/dump.html|- alice \[[^\]]*\] ""GET /protected/file/ HTTP/1.1"" 401", server.Log);
    }
}
