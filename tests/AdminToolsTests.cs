/*
 * Drives the admin pages at /admin as a browser does, through the login and post helpers brought
 * in from AdminTests. It then checks the pages that come back, files on disk, and the HTTP status
 * of requests to resources the changed tables guard. xUnit shares one AdminToolsServer per test
 * class, so every test here sees what earlier tests saved on it. Do, Multipart and Paragraphs post
 * forms and read the answers, and Status sends plain requests to the fixture. The realm table walk
 * runs once per realm, with the database run wrapped in SQL cleanup; the monitor tests start
 * servers of their own through Monitoring.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using static fenvozo.Tests.AdminTests;

namespace fenvozo.Tests;

/// <summary>The server of AdminToolsTests: resources that let the realm tests' own names in (a group and an IP range
/// ACL a realm, named after the realm since the admin refuses to remove an ACL any resource names).</summary>
public sealed class AdminToolsServer : IDisposable
{
    /// <summary>
    /// Started once in the constructor and shared by every test of AdminToolsTests; disposing the
    /// fixture stops it.
    /// </summary>
    public readonly Server Server;

    public AdminToolsServer()
    {
        Server = new Server();
        // Each tuple pairs a realm with the directory its protected resource sits under, e.g.
        // "database" with /protected/db/.
        foreach (var (realm, dir) in new[] { ("default", "file"), ("pos", "pos"), ("database", "db") })
        {
            // The value is the realm, then, after the ampersand, the comma-separated ACLs the
            // resource names. Naming group.t9{realm} here keeps that group ACL from being removed,
            // which RealmTablesLetRequestsIn checks before it rewrites this resource.
            Server.Set("resources.ini", $"/protected/{dir}/", $"{realm}&user.alice,group.staff,group.t9{realm}");
            // A resource per realm that is guarded only by the realm's IP range ACL. Range gives
            // each realm its own range, so "pos" yields ip_range.127.0.0.1-127.0.0.8.
            Server.Set("resources.ini", $"/t9/{realm}/", $"{realm}&ip_range.{AdminToolsTests.Range(realm)}");
            Directory.CreateDirectory(Path.Combine(Server.Dir, "wwwroot", "t9", realm));
            // The page under /t9/{realm}/ holds just the realm name, so requests that pass the IP
            // range ACL have something to fetch.
            File.WriteAllText(Path.Combine(Server.Dir, "wwwroot", "t9", realm, "index.html"), realm);
        }
        // Started only after every resource and page above is written.
        Server.Start();
    }

    public void Dispose() => Server.Dispose();
}

/// <summary>
/// Issue 9: the admin's realm tables, realm import and export, file system, configuration archives and monitor, driven
/// as a browser drives /admin (with the login and post helpers of AdminTests). The database realm is shared PostgreSQL:
/// its test uses names of its own (t9...) and removes them.
/// </summary>
public class AdminToolsTests : IClassFixture<AdminToolsServer>
{
    readonly Server server;
    public AdminToolsTests(AdminToolsServer fixture) => server = fixture.Server;

    /// <summary>Posts fields that must not be refused; returns the list the answer shows (option values).</summary>
    static string[] Do(HttpClient client, string fields)
    {
        // A refusal shows up as a nonempty Error on an otherwise normal page; the assertion
        // message carries the posted fields and the error text.
        string page = Post(client, fields);
        Assert.True(Error(page) == "", fields + " -> " + Error(page));
        // Matches both select options, written with optional spaces around "=", and hidden key
        // inputs. Values are HTML-decoded, so an entity-escaped name compares equal to its plain
        // form.
        return Regex.Matches(page, "(?:<option value ?= ?|name=\"key\" value=)\"([^\"]*)\"").Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
    }

    /// <summary>Posts a multipart form as a browser sends it (quoted names, a plain boundary).</summary>
    static string Multipart(HttpClient client, string fields, string fileField, string fileName, byte[] bytes)
    {
        var body = new MemoryStream();
        void Write(string text) => body.Write(Encoding.UTF8.GetBytes(text));
        // Each field must contain "=". It is split at the first one, and the value is sent as
        // given, without URL decoding. A field with no "=" makes IndexOf return -1, and the range
        // slice throws.
        foreach (string field in fields.Split('&'))
            Write($"--t9boundary\r\nContent-Disposition: form-data; name=\"{field[..field.IndexOf('=')]}\"\r\n\r\n{field[(field.IndexOf('=') + 1)..]}\r\n");
        // The file part comes last, after the plain fields; its bytes must not contain the
        // boundary line.
        Write($"--t9boundary\r\nContent-Disposition: form-data; name=\"{fileField}\"; filename=\"{fileName}\"\r\nContent-Type: application/octet-stream\r\n\r\n");
        body.Write(bytes);
        Write("\r\n--t9boundary--\r\n");
        var content = new ByteArrayContent(body.ToArray());
        // Added without validation so the header reaches the server exactly as written.
        content.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=t9boundary");
        var response = client.PostAsync("/admin", content).Result;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return response.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// Joins the text of each &lt;p&gt;...&lt;/p&gt; pair. Without RegexOptions.Singleline, a
    /// paragraph spanning a line break is not matched.
    /// </summary>
    static string Paragraphs(string page) => string.Join("\n", Regex.Matches(page, "<p>(.*?)</p>").Select(m => m.Groups[1].Value));

    HttpStatusCode Status(string uri, string method, string credentials = null) => server.Send(uri, method, credentials).StatusCode;

    internal static string Range(string realm) => "127.0.0.1-127.0.0." + (7 + Array.IndexOf(["default", "pos", "database"], realm));

    /// <summary>
    /// Adds (some through an edit), edits and removes a user, group, computer, access right and two ACLs in a realm,
    /// saves after each round and asks a page the realm guards: a group ACL over a user for Basic auth, an IP range
    /// ACL granting the new right (a method of its own) for the computer.
    /// </summary>
    void RealmTablesLetRequestsIn(string realm, string usersUri)
    {
        // These names match what AdminToolsServer set up for this realm, so the ACLs added below
        // are the ones its resources already name.
        string computersUri = $"/t9/{realm}/", team = "t9" + realm, range = Range(realm), rangeAcl = "ip_range." + range;
        var admin = LogIn(server);
        // Switches the session to the realm; the selected option proves the switch took.
        Assert.Contains($"<option value = \"{realm}\" SELECTED>", Post(admin, $"form=users&action=change&realms={realm}"));
        // Saving returns to the control panel. The default realm is then reloaded, so its test
        // sees the saved tables through a reload. The session is then put back on the realm's
        // users list for the next steps.
        void Save()
        {
            Assert.Equal("Control panel", Heading(Post(admin, "form=acls&action=save")));
            if (realm == "default")
                Do(admin, "form=realms&action=reload&key=default");
            Do(admin, $"form=users&action=change&realms={realm}");
        }

        Do(admin, "form=users&action=add");
        // An empty key makes the entry a new one; the answer lists the added user.
        Assert.Contains("t9dave", Do(admin, "form=user_entry&action=ok&key=&username=t9dave&password=p&vpassword=p"));
        // Markup in every field must come back escaped rather than as raw tags.
        Assert.DoesNotContain("<b>", Post(admin, "form=user_entry&action=ok&key=<b>k&username=<b>u&password=<b>&vpassword=p"));
        Do(admin, "form=user_entry&action=ok&key=&username=t9erin&password=e&vpassword=e");
        Assert.Contains(team, Do(admin, $"form=group_entry&action=ok&key=&group={team}&users=t9erin"));
        Do(admin, $"form=groups&action=edit&key={team}");
        // Saving the group with only t9dave replaces its members, so t9erin leaves the group; the
        // 401 for t9erin below depends on that.
        Do(admin, $"form=group_entry&action=ok&key={team}&group={team}&users=t9dave");
        Do(admin, "form=computer_entry&action=ok&key=&computer=127.0.0.2-127.0.0.9&type=ip_range");
        Do(admin, "form=computers&action=edit&key=127.0.0.2-127.0.0.9");
        // A range typed as a single IP address is refused, and the message names it.
        Assert.Contains("Computer 127.0.0.2-127.0.0.9 is not valid.",
            Error(Post(admin, "form=computer_entry&action=ok&key=127.0.0.2-127.0.0.9&computer=127.0.0.2-127.0.0.9&type=ip_address")));
        // Re-keying the computer to the realm's range replaces the placeholder entry instead of
        // adding a second one, as the next two assertions check.
        var computers = Do(admin, $"form=computer_entry&action=ok&key=127.0.0.2-127.0.0.9&computer={range}&type=ip_range");
        Assert.Contains(range, computers);
        Assert.DoesNotContain("127.0.0.2-127.0.0.9", computers);
        Do(admin, "form=right_entry&action=ok&key=&access_right=T9PROB");
        Do(admin, "form=rights&action=edit&key=T9PROB");
        // Renames the right through its key; the ACL form then offers the new name.
        Assert.Contains("T9PROBE", Do(admin, "form=right_entry&action=ok&key=T9PROB&access_right=T9PROBE"));
        Assert.Contains("T9PROBE", Do(admin, "form=acls&action=add"));
        Do(admin, $"form=acl_entry&action=ok&key=&access_list=group.{team}&access_rights=GET");
        // The range ACL gets a method of its own, so a request with that method passes only
        // through this ACL and not through GET.
        Assert.Contains(rangeAcl, Do(admin, $"form=acl_entry&action=ok&key=&access_list={rangeAcl}&access_rights=T9PROBE"));
        Save();
        Assert.Equal(HttpStatusCode.OK, Status(usersUri, "GET", "t9dave:p"));
        Assert.Equal(HttpStatusCode.Unauthorized, Status(usersUri, "GET", "t9erin:e"));
        Assert.Equal(HttpStatusCode.Unauthorized, Status(usersUri, "HEAD", "t9dave:p"));
        Assert.NotEqual(HttpStatusCode.Unauthorized, Status(computersUri, "T9PROBE"));
        Assert.Equal(HttpStatusCode.Unauthorized, Status(computersUri, "GET"));

        Do(admin, "form=users&action=edit&key=t9dave");
        // After the password change, GET with the old password must fail. The group ACL gains HEAD
        // and the range ACL swaps T9PROBE for GET, all checked after the save.
        Do(admin, "form=user_entry&action=ok&key=t9dave&username=t9dave&password=q&vpassword=q");
        Do(admin, $"form=acls&action=edit&key=group.{team}");
        Do(admin, $"form=acl_entry&action=ok&key=group.{team}&access_list=group.{team}&access_rights=GET&access_rights=HEAD");
        Do(admin, $"form=acl_entry&action=ok&key={rangeAcl}&access_list={rangeAcl}&access_rights=GET");
        Save();
        Assert.Equal(HttpStatusCode.Unauthorized, Status(usersUri, "GET", "t9dave:p"));
        Assert.Equal(HttpStatusCode.OK, Status(usersUri, "HEAD", "t9dave:q"));
        Assert.Equal(HttpStatusCode.OK, Status(computersUri, "GET"));

        // Refused because the fixture's resource still names group.{team}; the error names that
        // resource.
        Assert.Contains($"it is in use in the resource {usersUri}.", Error(Post(admin, $"form=acls&action=remove&key=group.{team}")));
        // Removing the /t9/ resource frees the range ACL. Rewriting the protected resource without
        // group.{team} frees the group ACL.
        Do(admin, $"form=resources&action=remove&key=/t9/{realm}/");
        Do(admin, $"form=resource_entry&action=OK&key={usersUri}&alias={usersUri}&realms={realm}&acls=user.alice&acls=group.staff");
        Do(admin, $"form=users&action=change&realms={realm}");
        // A user who is still a group member can't be removed, so the group goes before its users
        // below.
        Assert.Contains($"in use in the group {team}", Error(Post(admin, "form=users&action=remove&key=t9dave")));
        // Each removal returns the updated list, which must no longer hold the removed entry.
        Assert.DoesNotContain(rangeAcl, Do(admin, $"form=acls&action=remove&key={rangeAcl}"));
        Do(admin, $"form=acls&action=remove&key=group.{team}");
        Assert.DoesNotContain(team, Do(admin, $"form=groups&action=remove&key={team}"));
        Do(admin, "form=users&action=remove&key=t9erin");
        Assert.DoesNotContain("t9dave", Do(admin, "form=users&action=remove&key=t9dave"));
        Assert.DoesNotContain(range, Do(admin, $"form=computers&action=remove&key={range}"));
        Assert.DoesNotContain("T9PROBE", Do(admin, "form=rights&action=remove&key=T9PROBE"));
        Save();
        Assert.Equal(HttpStatusCode.Unauthorized, Status(usersUri, "GET", "t9dave:q"));
        // A new session reads the saved tables afresh, showing the removals were saved and not
        // only held in the first session.
        var fresh = LogIn(server);
        Post(fresh, $"form=users&action=change&realms={realm}");
        Assert.DoesNotContain("t9dave", Do(fresh, "form=navbar&action=Users"));
        Assert.DoesNotContain(rangeAcl, Do(fresh, "form=navbar&action=ACLs"));
    }

    [Fact]
    public void FileRealmTablesAreEditedSavedAndUsedAfterAReload() => RealmTablesLetRequestsIn("default", "/protected/file/");

    [Fact]
    public void PosRealmTablesAreEditedSavedAndUsed() => RealmTablesLetRequestsIn("pos", "/protected/pos/");

    [Fact]
    public void DatabaseRealmTablesAreEditedSavedAndUsed()
    {
        // Deletes every row the realm test could add, children before parents: ACL rights, ACLs
        // and group members, then groups, users, computers and rights. The range literal equals
        // Range("database").
        const string cleanUp = """
            DELETE FROM ACLRights WHERE ACL_ID IN (SELECT ID FROM Select_ACL WHERE ACL IN ('group.t9database', 'ip_range.127.0.0.1-127.0.0.9'))
                OR AccessRight_ID IN (SELECT ID FROM AccessRights WHERE Access_Right LIKE 'T9PROB%');
            DELETE FROM ACL WHERE ID IN (SELECT ID FROM Select_ACL WHERE ACL IN ('group.t9database', 'ip_range.127.0.0.1-127.0.0.9'));
            DELETE FROM GroupMembers WHERE Group_ID IN (SELECT ID FROM Groups WHERE Groupname = 't9database')
                OR User_ID IN (SELECT ID FROM Users WHERE Username IN ('t9dave', 't9erin'));
            DELETE FROM Groups WHERE Groupname = 't9database';
            DELETE FROM Users WHERE Username IN ('t9dave', 't9erin');
            DELETE FROM Computers WHERE Computer IN ('127.0.0.1-127.0.0.9', '127.0.0.2-127.0.0.9');
            DELETE FROM AccessRights WHERE Access_Right LIKE 'T9PROB%';
            """;
        // Runs before the test so rows left by an interrupted run don't collide with the adds, and
        // again in finally so the shared database keeps none of them.
        LogsAndStoresTests.Sql(cleanUp);
        try { RealmTablesLetRequestsIn("database", "/protected/db/"); }
        finally { LogsAndStoresTests.Sql(cleanUp); }
    }

    [Fact]
    public void ARealmsTablesAreExportedInBothFormatsAndImportedIntoAnother()
    {
        var admin = LogIn(server);
        // Opens the export form on the default realm, exports the table with a header line, then
        // downloads it as {table}.txt. The row count is the nonempty lines minus the header. A
        // file with a header plus three lines must therefore be reported as "3 items were
        // exported."; a single row takes the singular wording.
        byte[] Export(string table, string format)
        {
            Do(admin, "form=realms&action=export&key=default");
            string page = Post(admin, $"form=realm_export&action=ok&realm=default&table={table}&file_format={format}&headers=y");
            var download = Send(admin, $"form=realm_export_results&action=export_results&filename={table}.txt");
            Assert.Equal("text/plain", download.Content.Headers.ContentType.MediaType);
            byte[] bytes = download.Content.ReadAsByteArrayAsync().Result;
            int rows = Encoding.UTF8.GetString(bytes).Split('\n', StringSplitOptions.RemoveEmptyEntries).Length - 1;
            Assert.Contains(rows == 1 ? "1 item was exported." : $"{rows} items were exported.", Paragraphs(page));
            return bytes;
        }
        // Imports into the pos realm as a multipart upload; rows is the count expected in the
        // answer, singular for one.
        void Import(string table, string format, byte[] bytes, int rows)
        {
            Do(admin, "form=realms&action=import&key=pos");
            string page = Multipart(admin, $"form=realm_import&action=OK&realm=pos&table={table}&file_format={format}&headers=y", "file_name", table + ".txt", bytes);
            Assert.True(Error(page) == "", Error(page));
            Assert.Contains(rows == 1 ? "1 item was imported" : $"{rows} items were imported", page);
        }

        byte[] users = Export("users", "comma_delimited");
        // Carriage returns are dropped so lines compare equal whether the export ends them with
        // CRLF or LF.
        string[] lines = Encoding.UTF8.GetString(users).Replace("\r", "").Split('\n');
        Assert.Equal("Username,Password", lines[0]);
        Assert.Contains("alice,wonderland", lines);
        byte[] acls = Export("acls", "fixed_length");
        string[] aclLines = Encoding.UTF8.GetString(acls).Replace("\r", "").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Matches("^Type +Name +Access_Right", aclLines[0]);
        // Fixed-length rows have no separator, so each column is cut out between the header
        // positions of its title and the next one.
        int name = aclLines[0].IndexOf("Name"), right = aclLines[0].IndexOf("Access_Right");
        Assert.Contains(aclLines, l => l.StartsWith("group ") && l[name..right].Trim() == "staff" && l[right..].Trim() == "HEAD");
        Assert.Contains(aclLines, l => l.StartsWith("ip_range ") && l[name..right].Trim() == "127.0.0.0-127.255.255.255" && l[right..].Trim() == "GET");
        byte[] groups = Export("groups", "fixed_length");

        // Each count is the file's nonempty lines minus its header line.
        Import("users", "comma_delimited", users, lines.Count(l => l.Length > 0) - 1);
        Import("groups", "fixed_length", groups, Encoding.UTF8.GetString(groups).Split('\n', StringSplitOptions.RemoveEmptyEntries).Length - 1);
        Import("acls", "fixed_length", acls, aclLines.Length - 1);
        // Saving after the three imports stores them in the pos realm, which the requests below
        // then use.
        Assert.Equal("Control panel", Heading(Post(admin, "form=users&action=save")));

        // The imported users and ACLs now guard /protected/pos/. A DELETE only has to pass
        // authorization, while PUT is not granted to the second user.
        Assert.Equal(HttpStatusCode.OK, Status("/protected/pos/", "GET", "alice:wonderland"));
        Assert.NotEqual(HttpStatusCode.Unauthorized, Status("/protected/pos/", "DELETE", "alice:wonderland"));
        Assert.Equal(HttpStatusCode.OK, Status("/protected/pos/", "GET", "bob:builder"));
        Assert.Equal(HttpStatusCode.Unauthorized, Status("/protected/pos/", "PUT", "bob:builder"));
        Post(admin, "form=users&action=change&realms=pos");
        Assert.Contains("ip_range.127.0.0.0-127.255.255.255", Do(admin, "form=navbar&action=ACLs"));

        // lines with more or fewer fields than the table has, in a session never saved
        var other = LogIn(server);
        // A second session, so nothing imported here reaches the saved tables; headers=n makes
        // every line a data line.
        Do(other, "form=realms&action=import&key=pos");
        // Of the two comma-delimited lines, one with a field too many and one with a single field,
        // one item is imported.
        Assert.Contains("1 item was imported", Multipart(other, "form=realm_import&action=OK&realm=pos&table=users&file_format=comma_delimited&headers=n",
            "file_name", "users.txt", Encoding.UTF8.GetBytes("t9x,x,note\nt9y\n")));
        Do(other, "form=realms&action=import&key=pos");
        // A single short line in fixed-length form imports nothing.
        Assert.Contains("0 items were imported", Multipart(other, "form=realm_import&action=OK&realm=pos&table=groups&file_format=fixed_length&headers=n",
            "file_name", "groups.txt", Encoding.UTF8.GetBytes("t9g\n")));
    }

    [Fact]
    public void TheFileSystemIsListedAndItsFilesCreatedUploadedRenamedCopiedMovedDeletedAndDownloaded()
    {
        // The directory lives under the server's own directory and starts empty, so its listing
        // holds just "..".
        string dir = Path.Combine(server.Dir, "fs-t9"), sub = Path.Combine(dir, "newdir");
        Directory.CreateDirectory(dir);
        // Zero, 255, CR LF, high bytes and 26 must all survive the upload, compared byte for byte.
        byte[] bytes = [0, 1, 2, 255, 13, 10, (byte)'x', 0xC3, 0xA9, 26];
        var admin = LogIn(server);
        // Listing keys carry an "I" prefix before the entry name; ".." has none.
        Assert.Contains("Ifs-t9", Do(admin, "form=navbar&action=filesys"));
        Assert.Equal("..", Do(admin, $"form=filesys&action=open&basedir={server.Dir}&key=Ifs-t9").Single());

        Do(admin, $"form=filesys&action=create&basedir={dir}");
        Assert.Contains("Inewdir", Do(admin, $"form=filesys_create&action=ok&basedir={dir}&value=newdir"));
        Assert.True(Directory.Exists(sub));
        Do(admin, $"form=filesys&action=upload&basedir={dir}");
        string upload = $"form=filesys_upload&action=OK&basedir={dir}";
        Assert.True(Error(Multipart(admin, upload, "file", "x.bin", bytes)) == "");
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(dir, "x.bin")));
        // A second upload under the same name is refused and leaves the first file's bytes in
        // place.
        Assert.Contains("File x.bin already exists.", Error(Multipart(admin, upload, "file", "x.bin", [1])));
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(dir, "x.bin")));

        Do(admin, $"form=filesys&action=rename&basedir={dir}&key=Ix.bin");
        // The rename answers with the new listing: ".." first, then the entries with their prefix.
        Assert.Equal(["..", "Inewdir", "Iy.bin"], Do(admin, $"form=filesys_rename&action=ok&basedir={dir}&value=y.bin"));
        Do(admin, $"form=filesys&action=copy&basedir={dir}&key=Iy.bin");
        // Copy takes the target directory as nbasedir and keeps the source file.
        Do(admin, $"form=filesys_copy&action=ok&basedir={dir}&nbasedir={sub}");
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(sub, "y.bin")));
        Assert.True(File.Exists(Path.Combine(dir, "y.bin")));
        // The source now differs from the copy in newdir, so the outcome of each move can be told
        // apart.
        File.WriteAllText(Path.Combine(dir, "y.bin"), "moved");
        Do(admin, $"form=filesys&action=move&basedir={dir}&key=Iy.bin");
        // Moving onto an existing file without overwrite=y is refused, and the target keeps the
        // copied bytes.
        Assert.NotEqual("", Error(Post(admin, $"form=filesys_move&action=ok&basedir={dir}&nbasedir={sub}")));
        Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(sub, "y.bin")));
        Do(admin, $"form=filesys&action=move&basedir={dir}&key=Iy.bin");
        Assert.Equal(["..", "Inewdir"], Do(admin, $"form=filesys_move&action=ok&basedir={dir}&nbasedir={sub}&overwrite=y"));
        Assert.Equal("moved", File.ReadAllText(Path.Combine(sub, "y.bin")));

        // The download is a GET whose key has no "I" prefix and whose basedir is URL-escaped.
        var download = admin.GetAsync($"/admin?form=filesys&action=export&basedir={Uri.EscapeDataString(sub)}&key=y.bin").Result;
        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        Assert.Equal("moved", download.Content.ReadAsStringAsync().Result);

        Do(admin, $"form=filesys&action=delete&basedir={dir}&key=Inewdir");
        // Without subdirectories=y the delete leaves newdir and its file in place. With it, newdir
        // goes and only ".." remains.
        Post(admin, $"form=filesys_delete&action=yes&basedir={dir}");
        Assert.True(File.Exists(Path.Combine(sub, "y.bin")));
        Do(admin, $"form=filesys&action=delete&basedir={dir}&key=Inewdir");
        Assert.Equal([".."], Do(admin, $"form=filesys_delete&action=yes&basedir={dir}&subdirectories=y"));
        Assert.False(Directory.Exists(sub));
    }

    [Fact]
    public void TheConfigurationIsBackedUpChangedAndRestored()
    {
        // The messages file as it stands before the backup; it is the reference both for the
        // archive copy and for the restore.
        string messages = Path.Combine(server.Dir, "config", "messages.ini"), before = File.ReadAllText(messages);
        var admin = LogIn(server);
        Do(admin, "form=archives&action=backup");
        // The entry makes ./archives/t9arch, relative to the server's directory, holding copies of
        // configuration files such as messages.ini and users.ini.
        Assert.Contains("t9arch", Do(admin, "form=archive_entry&action=ok&key=&timestamp=t9arch&directory=./archives/t9arch&description=before"));
        Assert.Equal(before, File.ReadAllText(Path.Combine(server.Dir, "archives", "t9arch", "messages.ini")));
        // Markup in the key, directory and description must come back escaped.
        Assert.DoesNotContain("<b>", Post(admin, "form=archive_entry&action=ok&key=<b>k&timestamp=t9arch&directory=./archives/<b>&description=<b>"));
        Assert.True(File.Exists(Path.Combine(server.Dir, "archives", "t9arch", "users.ini")));

        // Adds a 418 message and saves it, so messages.ini now differs from the archived copy.
        Do(admin, "form=message_entry&key=&error_code=418&title=418 Teapot&message=Short.&action=OK");
        Assert.Equal("Control panel", Heading(Post(admin, "form=messages&action=Save")));
        Assert.Contains("418", File.ReadAllText(messages));

        // Restoring copies the archive back, making messages.ini equal its content from before the
        // change; removing the archive then deletes its directory.
        Assert.Contains("t9arch", Do(admin, "form=archives&action=restore&key=t9arch"));
        Assert.Equal(before, File.ReadAllText(messages));
        Assert.DoesNotContain("t9arch", Do(admin, "form=archives&action=remove&key=t9arch"));
        Assert.False(Directory.Exists(Path.Combine(server.Dir, "archives", "t9arch")));
    }

    /// <summary>A server whose monitor watches the fixture's server and a port nobody listens on, reporting through handler.</summary>
    Server Monitoring(string handler, out string down)
    {
        down = $"http://127.0.0.1:{Server.FreePort()}";
        var own = new Server();
        // handler is appended last, so the handler's own parameters, each after an "&", become
        // further servlet parameters.
        own.Set("servlets.ini", "AdminServlet", "velmeren.fenvozo.admin.AdminServlet?templatesdir=./admin&tempdir=./temp&archivesdir=./archives"
            + "&monitor_interval=30&monitor_timeout=5000&monitor_event_handler=velmeren.fenvozo.admin." + handler);
        own.Set("workgroup.ini", $"http://127.0.0.1:{server.Port}", "admin,admin");
        own.Set("workgroup.ini", down, "admin,admin");
        return own.Start();
    }

    /// <summary>
    /// Maps the first cell of each table row to the second, a server name to its state; a name
    /// shown twice would make ToDictionary throw.
    /// </summary>
    static Dictionary<string, string> States(string page) =>
        Regex.Matches(page, "<tr><td>([^<]*)</td><td>([^<]*)</td>").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);

    [Fact]
    public void TheMonitorShowsEachServersStateAndMailsAboutOneThatIsDown()
    {
        // A minimal SMTP peer on a loopback port the system picks; its port goes into the
        // handler's smtp_port.
        var smtp = new TcpListener(IPAddress.Loopback, 0);
        smtp.Start();
        // Accepts one connection, greets with 220 and records every line. DATA gets 354, and the
        // body is read up to the lone "."; QUIT gets 221 and everything else 250. After QUIT it
        // waits up to 5 s to see whether the client closes.
        var mail = Task.Run(() =>
        {
            using var peer = smtp.AcceptTcpClient();
            var stream = peer.GetStream();
            // Latin1 maps each byte to one char, so no byte of the mail fails to decode.
            var reader = new StreamReader(stream, Encoding.Latin1);
            var writer = new StreamWriter(stream, Encoding.Latin1) { NewLine = "\r\n", AutoFlush = true };
            var said = new StringBuilder();
            writer.WriteLine("220 peer");
            for (string line; (line = reader.ReadLine()) != null;)
            {
                said.AppendLine(line);
                if (line.StartsWith("DATA"))
                {
                    writer.WriteLine("354 go on");
                    while ((line = reader.ReadLine()) != null && line != ".")
                        said.AppendLine(line);
                }
                writer.WriteLine(line.StartsWith("QUIT") ? "221 bye" : "250 ok");
                if (line.StartsWith("QUIT"))
                {
                    stream.ReadTimeout = 5000;
                    said.AppendLine(reader.ReadLine() == null ? "closed after QUIT" : "open after QUIT");
                    break;
                }
            }
            return said.ToString();
        });
        // Stopping the listener in finally also ends a wait in AcceptTcpClient if no mail came.
        try
        {
            using var own = Monitoring("EMailMonitorEventHandler&smtp_host=127.0.0.1&smtp_port="
                + ((IPEndPoint)smtp.LocalEndpoint).Port + "&from=a@l&to=b@l&subject=s", out string down);
            // The login page shows the monitor table, which States reads.
            LogIn(own, out string page);
            var states = States(page);
            Assert.Equal("running", states["local"]);
            Assert.Equal("running", states[$"http://127.0.0.1:{server.Port}"]);
            Assert.Equal("not responding", states[down]);
            // Waits up to 10 s for the whole mail exchange, showing the server log on failure.
            // Then it checks the envelope, the subject, a line naming down as not responding, and
            // a closed connection after QUIT.
            Assert.True(mail.Wait(10000), own.Log);
            Assert.Contains("MAIL FROM: a@l", mail.Result);
            Assert.Contains("RCPT TO: b@l", mail.Result);
            Assert.Contains("Subject: s", mail.Result);
            Assert.Matches(Regex.Escape(down) + ".*not responding", mail.Result);
            Assert.Contains("closed after QUIT", mail.Result);
        }
        finally { smtp.Stop(); }
    }

    [Fact]
    public void AFileHandlerWritesALineForAServerThatIsDown()
    {
        // Writes monitor events to ./logs/monitor.log without rollover, so every line lands in one
        // file.
        using var own = Monitoring("FileMonitorEventHandler&directory=./logs&rollover=none", out string down);
        var admin = LogIn(own);
        // Refreshing the monitor page makes one more check after the login.
        string refreshed = admin.GetStringAsync("/admin?form=monitor&action=refresh").Result;
        Assert.Equal("not responding", States(refreshed)[down]);
        string[] lines = File.ReadAllLines(Path.Combine(own.Dir, "logs", "monitor.log"));
        // After the login and one refresh, exactly two lines name down as not responding, and none
        // name the fixture's port, since that server is running.
        Assert.Equal(2, lines.Count(l => l.Contains(down + ": ") && l.Contains("not responding")));
        Assert.DoesNotContain(lines, l => l.Contains($":{server.Port}"));
    }
}
