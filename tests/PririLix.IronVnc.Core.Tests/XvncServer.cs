using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace PririLix.IronVnc.Core.Tests;

/// <summary>
/// A TigerVNC Xvnc server (Debian's tigervnc-standalone-server) on 127.0.0.1 and a free port, with
/// a password file made by vncpasswd -f and the classic stippled root window (-retro), plus X
/// clients (xev, xclip) run against its display. Everything started is stopped on Dispose.
/// </summary>
internal sealed class XvncServer : IDisposable
{
    public const string Password = "secret12";
    private readonly string _directory = Directory.CreateTempSubdirectory("xvnc-test").FullName;
    private Process _server;
    private readonly List<Process> _clients = new();

    public XvncServer(string securityTypes = "VncAuth", params string[] options)
    {
        var passwordFile = Path.Combine(_directory, "passwd");
        using (var vncpasswd = Start("vncpasswd", "-f"))
        {
            vncpasswd.StandardInput.Write(Password + "\n");
            vncpasswd.StandardInput.Close();
            using var file = File.Create(passwordFile);
            vncpasswd.StandardOutput.BaseStream.CopyTo(file);
            vncpasswd.WaitForExit();
        }

        // Another test run may take the same display or port at the same moment: then Xvnc exits
        // and the next free ones are tried. The log is written under a lock: a stopped attempt's
        // stderr reader may still be handing over lines when the next attempt's reader starts.
        var log = new System.Text.StringBuilder();
        for (var attempt = 0; attempt < 5; attempt++)
        {
            var display = Random.Shared.Next(20, 100);
            if (File.Exists($"/tmp/.X{display}-lock") || File.Exists($"/tmp/.X11-unix/X{display}"))
            {
                continue;
            }

            Display = ":" + display;
            Port = FreePort();
            _server = Start("Xvnc", [Display, "-rfbport", Port.ToString(), "-interface", "127.0.0.1",
                "-rfbauth", passwordFile, "-SecurityTypes", securityTypes, "-geometry", "320x240", "-depth", "24",
                "-retro", "-AlwaysShared", .. options]);
            _server.ErrorDataReceived += (_, e) =>
            {
                lock (log)
                {
                    log.AppendLine(e.Data);
                }
            };
            _server.BeginErrorReadLine();
            var deadline = DateTime.UtcNow.AddSeconds(15);
            while (!_server.HasExited && DateTime.UtcNow < deadline)
            {
                if (File.Exists($"/tmp/.X11-unix/X{display}") && Listening(Port))
                {
                    return;
                }

                Thread.Sleep(50);
            }

            Stop(_server, () => _server.Kill());
        }

        lock (log)
        {
            throw new InvalidOperationException("Xvnc did not start: " + log);
        }
    }

    public int Port { get; private set; }

    public string Display { get; private set; }

    /// <summary>Starts an X client on the server's display with the given input; its output is read line by line.</summary>
    public XClient StartClient(string input, string program, params string[] arguments)
    {
        var process = Start(program, arguments);
        _clients.Add(process);
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        return new XClient(process);
    }

    /// <summary>Runs an X client on the server's display to its end and returns its output.</summary>
    public string Run(string program, params string[] arguments)
    {
        using var process = Start(program, arguments);
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    public void Dispose()
    {
        foreach (var process in _clients)
        {
            Stop(process, () => process.Kill());
        }

        // Asked to stop, Xvnc removes its display's lock file and socket itself.
        Stop(_server, () => kill(_server.Id, 15));
        File.Delete($"/tmp/.X{Display[1..]}-lock");
        File.Delete($"/tmp/.X11-unix/X{Display[1..]}");
        Directory.Delete(_directory, recursive: true);
    }

    private static void Stop(Process process, Action stop)
    {
        try
        {
            stop();
            if (!process.WaitForExit(5000))
            {
                process.Kill();
                process.WaitForExit();
            }
        }
        catch (InvalidOperationException)
        {
        }

        process.Dispose();
    }

    [System.Runtime.InteropServices.DllImport("libc")]
    private static extern int kill(int pid, int signal);

    private Process Start(string program, params string[] arguments)
    {
        var info = new ProcessStartInfo(program, arguments)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.Environment["DISPLAY"] = Display ?? string.Empty;
        return Process.Start(info);
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static bool Listening(int port)
    {
        try
        {
            using var client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }
}

/// <summary>An X client whose standard output is collected for the test to wait on.</summary>
internal sealed class XClient
{
    private readonly BlockingCollection<string> _lines = new();

    public XClient(Process process)
    {
        process.OutputDataReceived += (_, e) =>
        {
            if (e.Data is not null)
            {
                _lines.Add(e.Data);
            }
        };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    /// <summary>The first line from now on that matches, or null after ten seconds.</summary>
    public string WaitForLine(Func<string, bool> match)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (_lines.TryTake(out var line, deadline - DateTime.UtcNow > TimeSpan.Zero ? deadline - DateTime.UtcNow : TimeSpan.Zero))
        {
            if (match(line))
            {
                return line;
            }
        }

        return null;
    }
}
