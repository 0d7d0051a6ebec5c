using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;

namespace fenvozo.Tests;

/// <summary>
/// A fenvozo server started as users start it: the built fenvozo.dll run in a temporary copy of the
/// repository's runtime layout (config, wwwroot, templates, admin, hosts), on a port of its own.
/// </summary>
public sealed class Server : IDisposable
{
    public static readonly string Repo = FindRepo();
    public readonly string Dir;
    public readonly int Port;
    public readonly StringBuilder Output = new();
    Process process;

    /// <param name="settings">"file.ini: key = value" lines set in the copy before the start (a key missing is appended).</param>
    public Server(params string[] settings)
    {
        // A unique temporary folder for each server, so tests can run side by side.
        Dir = Path.Combine(Path.GetTempPath(), "fenvozo-test-" + Guid.NewGuid().ToString("N")[..8]);
        foreach (string folder in new[] { "config", "wwwroot", "templates", "admin", "hosts" })
            if (Directory.Exists(Path.Combine(Repo, folder)))
                CopyDirectory(Path.Combine(Repo, folder), Path.Combine(Dir, folder));
        Port = FreePort();
        // Set before the caller's settings, so a setting may still override the port.
        Set("fenvozo.ini", "port", Port.ToString());
        foreach (string setting in settings)
        {
            // Splits at the first colon and the first "=" after it. "dbpools.ini: fenvozo =
            // driver=x&url=jdbc:y" gives the file dbpools.ini, the key fenvozo, and the value
            // "driver=x&url=jdbc:y".
            int colon = setting.IndexOf(':'), equals = setting.IndexOf('=', colon);
            Set(setting[..colon].Trim(), setting[(colon + 1)..equals].Trim(), setting[(equals + 1)..].Trim());
        }
    }

    /// <param name="argument">the server's first argument (another base directory or an archive), none when null.</param>
    /// <param name="workingDirectory">where the server runs, the copy when null.</param>
    public Server Start(string argument = null, string workingDirectory = null)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = workingDirectory ?? Dir, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "fenvozo.dll"));
        if (argument != null) info.ArgumentList.Add(argument);
        process = Process.Start(info);
        // The handlers run on pool threads, so appends and Log take the same lock.
        process.OutputDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (Output) Output.AppendLine(e.Data); };
        // Reading starts after the handlers are attached, so no early line is missed.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        WaitForPort();
        return this;
    }

    public void WaitForPort()
    {
        // Polls every 100 ms for up to 30 s. If the process exits, it fails at once with its
        // output.
        for (var watch = Stopwatch.StartNew(); watch.Elapsed < TimeSpan.FromSeconds(30); Thread.Sleep(100))
        {
            if (process.HasExited)
                throw new Exception("server exited: " + Log);
            try { using var client = new TcpClient("127.0.0.1", Port); return; } catch (SocketException) { }
        }
        throw new Exception("server did not listen: " + Log);
    }

    public int Pid => process.Id;

    /// <summary>Waits until the server's console output matches a pattern; returns whether it did.</summary>
    public bool LogMatches(string pattern, int milliseconds = 5000) =>
        Until(() => System.Text.RegularExpressions.Regex.IsMatch(Log, pattern), matched => matched, milliseconds);

    /// <summary>Asks until the answer is done or the time is up; returns the last answer.</summary>
    public static T Until<T>(Func<T> ask, Func<T, bool> done, int milliseconds)
    {
        // Asks once even when the time allowed is 0.
        T answer = ask();
        for (var watch = Stopwatch.StartNew(); !done(answer) && watch.ElapsedMilliseconds < milliseconds; answer = ask())
            Thread.Sleep(50);
        return answer;
    }

    public string Log { get { lock (Output) return Output.ToString(); } }

    public bool HasExited(int milliseconds) => process.WaitForExit(milliseconds);

    /// <summary>Sets key = value in an .ini file of the copy, appending the line when the key is missing.</summary>
    public void Set(string ini, string key, string value)
    {
        string path = Path.Combine(Dir, "config", ini);
        var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        // Skips commented lines and compares the key with the text before the first "=".
        int index = lines.FindIndex(l => !l.TrimStart().StartsWith('#') && l.Contains('=') && l[..l.IndexOf('=')].Trim() == key);
        if (index >= 0) lines[index] = key + " = " + value; else lines.Add(key + " = " + value);
        File.WriteAllLines(path, lines);
    }

    /// <summary>
    /// Cookies are kept only when the caller passes a container.
    /// </summary>
    public HttpClient Client(bool redirects = false, CookieContainer cookies = null) =>
        new(new HttpClientHandler { AllowAutoRedirect = redirects, UseCookies = cookies != null, CookieContainer = cookies ?? new CookieContainer() })
        { BaseAddress = new Uri($"http://127.0.0.1:{Port}") };

    public string Get(string uri) => Client().GetStringAsync(uri).Result;

    /// <summary>Sends a request with Basic credentials ("user:password") and a Remote-User header when given.</summary>
    public HttpResponseMessage Send(string uri, string method = "GET", string credentials = null, string remoteUser = null)
    {
        var request = new HttpRequestMessage(new HttpMethod(method), uri);
        if (credentials != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials)));
        if (remoteUser != null)
            request.Headers.Add("Remote-User", remoteUser);
        return Client().SendAsync(request).Result;
    }

    /// <summary>Sends raw bytes on one connection and reads until the server closes it or nothing comes for a while.</summary>
    public string Raw(string request, int quietMilliseconds = 1500)
    {
        using var client = new TcpClient("127.0.0.1", Port);
        var stream = client.GetStream();
        byte[] bytes = Encoding.Latin1.GetBytes(request);
        stream.Write(bytes);
        stream.ReadTimeout = quietMilliseconds;
        var result = new MemoryStream();
        var buffer = new byte[8192];
        // A read timeout raises IOException, so a quiet spell ends the reply like a close does.
        try { int n; while ((n = stream.Read(buffer)) > 0) result.Write(buffer, 0, n); } catch (IOException) { }
        return Encoding.Latin1.GetString(result.ToArray());
    }

    public void Dispose()
    {
        // Kills the whole process tree. Errors are ignored so Dispose also works after Stop or a
        // failed start.
        try { if (process != null && !process.HasExited) { process.Kill(true); process.WaitForExit(5000); } } catch { }
        try { Directory.Delete(Dir, true); } catch { }
    }

    static string FindRepo()
    {
        // Walks up from the test output folder to the folder holding fenvozo.csproj.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "fenvozo.csproj")))
                return dir.FullName;
        throw new Exception("repository not found");
    }

    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static void CopyDirectory(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
        foreach (string dir in Directory.GetDirectories(from))
            CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
    }
}
