using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Client.Tests;

/// <summary>
/// The peers the opened entries talk to (sshd, telnetd, vsftpd, tftpd-hpa, lighttpd's WebDAV over this folder), from Debian's packages, each started on 127.0.0.1 on a free port with its
/// configuration in a temporary folder (as Daldevel.Protocols' tests start them). Logins use the local account
/// "cltest" (not Daldevel.Protocols' tests' account, whose password those tests set at the same time), created when
/// missing and given a fresh password (the tests run as root, as CI does); the Linux program's tests, which run at the same
/// time, set their own account.
/// </summary>
public sealed class Peers : IAsyncLifetime
{
    public static string User { get; set; } = "cltest";

    /// <summary>
    /// Each test process keeps its own known_hosts: Daldevel.Protocols holds the file with no sharing while the view asks
    /// whether to trust sshd's key, and the two programs' tests open entries side by side.
    /// </summary>
    static Peers() => Daldevel.Protocols.DaldevelProtocols.SshKnownHostsPath = Path.Combine(Directory.CreateTempSubdirectory("known-hosts-").FullName, "known_hosts");

    private readonly List<Process> processes = new();

    public string Dir { get; } = Directory.CreateTempSubdirectory("peers-").FullName;

    public string Password { get; } = "Pw-" + Guid.NewGuid().ToString("N")[..12];

    public int SshPort { get; private set; }

    public int TelnetPort { get; private set; }

    public int FtpPort { get; private set; }

    public int TftpPort { get; private set; }

    public int WebDavPort { get; private set; }

    public async ValueTask InitializeAsync()
    {
        Run("chmod", "755 " + Dir);
        if (Run("id", User, check: false) != 0)
        {
            Run("useradd", $"-M -d /tmp -s /bin/sh {User}");
        }

        Run("chpasswd", "", $"{User}:{Password}\n");
        await StartSshdAsync();
        await StartTelnetdAsync();
        await StartVsftpdAsync();
        TftpPort = FreePort();
        Start("/usr/sbin/in.tftpd", $"-L -a 127.0.0.1:{TftpPort} -s {Dir}");
        await StartLighttpdAsync();
    }

    private async Task StartLighttpdAsync()
    {
        WebDavPort = FreePort();
        string config = Path.Combine(Dir, "lighttpd.conf");
        File.WriteAllText(config, $"""
            server.document-root = "{Dir}"
            server.bind = "127.0.0.1"
            server.port = {WebDavPort}
            server.modules = ("mod_webdav")
            webdav.activate = "enable"
            """ + "\n");
        Start("/usr/sbin/lighttpd", $"-D -f {config}");
        await WaitPortAsync(WebDavPort);
    }

    private async Task StartVsftpdAsync()
    {
        Directory.CreateDirectory("/var/run/vsftpd/empty");
        FtpPort = FreePort();
        string config = Path.Combine(Dir, "vsftpd.conf");
        File.WriteAllText(config, $"""
            listen=YES
            listen_ipv6=NO
            listen_address=127.0.0.1
            listen_port={FtpPort}
            background=NO
            anonymous_enable=NO
            local_enable=YES
            pasv_enable=YES
            pasv_address=127.0.0.1
            seccomp_sandbox=NO
            secure_chroot_dir=/var/run/vsftpd/empty
            pam_service_name=vsftpd
            """ + "\n");
        Start("/usr/sbin/vsftpd", config);
        await WaitPortAsync(FtpPort);
    }

    /// <summary>
    /// inetutils' telnetd, started the inetd way (on each accepted socket) by python3; its login program is a short
    /// script asking for the account's name and password, then running a shell.
    /// </summary>
    private async Task StartTelnetdAsync()
    {
        string login = Path.Combine(Dir, "login.sh");
        File.WriteAllText(login, $"""
            #!/bin/sh
            printf 'login: '
            read user
            stty -echo
            printf 'Password: '
            read password
            stty echo
            printf '\r\n'
            if [ "$user" = "{User}" ] && [ "$password" = "{Password}" ]; then PS1='shell$ ' exec /bin/sh -i; else printf 'Login incorrect\r\n'; fi
            """ + "\n");
        Run("chmod", "755 " + login);
        TelnetPort = FreePort();
        string inetd = "import os,socket; s=socket.socket(); s.setsockopt(socket.SOL_SOCKET,socket.SO_REUSEADDR,1); "
            + $"s.bind(('127.0.0.1',{TelnetPort})); s.listen(5)\n"
            + "while True:\n c,_=s.accept()\n if os.fork()==0:\n  [os.dup2(c.fileno(),f) for f in (0,1,2)]\n"
            + $"  os.execv('/usr/sbin/telnetd',['telnetd','-h','-E','{login}'])\n c.close()";
        Start("python3", $"-c \"{inetd}\"");
        await WaitPortAsync(TelnetPort);
    }

    private async Task StartSshdAsync()
    {
        string hostKey = Path.Combine(Dir, "ssh_host_ed25519_key");
        Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f {hostKey}");
        Directory.CreateDirectory("/run/sshd");
        SshPort = FreePort();
        string config = Path.Combine(Dir, "sshd_config");
        File.WriteAllText(config, $"""
            Port {SshPort}
            ListenAddress 127.0.0.1
            HostKey {hostKey}
            PidFile {Dir}/sshd.pid
            StrictModes no
            UsePAM no
            PasswordAuthentication yes
            KbdInteractiveAuthentication no
            Subsystem sftp internal-sftp
            """);
        Start("/usr/sbin/sshd", $"-D -e -f {config}");
        await WaitPortAsync(SshPort);
    }

    public async ValueTask DisposeAsync()
    {
        foreach (Process process in processes)
        {
            try
            {
                process.Kill(true);
                await process.WaitForExitAsync();
            }
            catch (InvalidOperationException)
            {
                // Already gone.
            }
        }

        Directory.Delete(Dir, true);
    }

    public Process Start(string file, string arguments)
    {
        Process process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardError = true, RedirectStandardOutput = true })!;
        process.ErrorDataReceived += (_, _) => { };
        process.OutputDataReceived += (_, _) => { };
        process.BeginErrorReadLine();
        process.BeginOutputReadLine();
        processes.Add(process);
        return process;
    }

    public static int FreePort()
    {
        using TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public static async Task WaitPortAsync(int port)
    {
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using TcpClient client = new();
                await client.ConnectAsync(IPAddress.Loopback, port);
                return;
            }
            catch (SocketException)
            {
                await Task.Delay(100);
            }
        }

        throw new TimeoutException($"Nothing listens on port {port}");
    }

    public static int Run(string file, string arguments, string input = null, bool check = true)
    {
        using Process process = Process.Start(new ProcessStartInfo(file, arguments)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        if (input != null)
        {
            process.StandardInput.Write(input);
        }

        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (check && process.ExitCode != 0)
        {
            throw new InvalidOperationException($"{file} {arguments} failed: {output}");
        }

        return process.ExitCode;
    }

    public static int Run(string file, string arguments, bool check) => Run(file, arguments, null, check);
}
