using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

[assembly: AssemblyFixture(typeof(Daldevel.Protocols.Tests.Servers))]

namespace Daldevel.Protocols.Tests;

/// <summary>
/// The real servers the jobs talk to, from Debian's packages, each started here on 127.0.0.1 on
/// a free port with its own configuration in a temporary folder. Logins use the account
/// "dptest", created when missing and given a fresh password (the tests run as root, as CI does).
/// </summary>
public sealed class Servers : IAsyncLifetime
{
    public const string User = "dptest";

    private readonly List<Process> processes = new();

    public string Dir { get; } = Directory.CreateTempSubdirectory("dptest-").FullName;

    public string Password { get; } = "Pw-" + Guid.NewGuid().ToString("N")[..12];

    /// <summary>
    /// An empty folder owned by the test account, for the file transfer jobs.
    /// </summary>
    public string Home { get; private set; }

    public int SshPort { get; private set; }

    public int FtpPort { get; private set; }

    public int TftpPort { get; private set; }

    public int WebDavPort { get; private set; }

    public string TftpRoot { get; private set; }

    public string WebDavRoot { get; private set; }

    public string KeyPath { get; private set; }

    /// <summary>
    /// A QEMU machine with no disk (its firmware screen) served over SPICE, with this ticket.
    /// </summary>
    public int SpicePort { get; private set; }

    public string SpicePassword { get; } = "Sp-" + Guid.NewGuid().ToString("N")[..8];

    /// <summary>
    /// Hercules' console server, which shows its logo screen to a TN3270 terminal.
    /// </summary>
    public int Tn3270Port { get; private set; }

    public string KnownHostsPath { get; private set; }

    public async ValueTask InitializeAsync()
    {
        DaldevelProtocols.Initialize(noUI: true);
        Run("chmod", "755 " + Dir);
        if (Run("id", User, check: false) != 0)
        {
            Run("useradd", $"-M -d /tmp -s /bin/sh {User}");
        }

        RunInput("chpasswd", $"{User}:{Password}\n");
        Home = Path.Combine(Dir, "home");
        Directory.CreateDirectory(Home);
        Run("chown", $"{User} {Home}");

        KeyPath = Path.Combine(Dir, "id_ed25519");
        Run("ssh-keygen", $"-q -t ed25519 -N \"\" -C test-key -f {KeyPath}");
        File.Copy(KeyPath + ".pub", Path.Combine(Dir, "authorized_keys"));
        Run("chmod", "644 " + Path.Combine(Dir, "authorized_keys"));
        KnownHostsPath = Path.Combine(Dir, "known_hosts");
        DaldevelProtocols.SshKnownHostsPath = KnownHostsPath;

        await StartSshdAsync();
        await StartVsftpdAsync();
        await StartTftpdAsync();
        await StartLighttpdAsync();
        await StartQemuAsync();
        await StartHerculesAsync();
    }

    private async Task StartHerculesAsync()
    {
        Tn3270Port = FreePort();
        string config = Path.Combine(Dir, "hercules.cnf");
        File.WriteAllText(config, $"CPUSERIAL 000611\nCPUMODEL 3090\nMAINSIZE 16\nCNSLPORT 127.0.0.1:{Tn3270Port}\n0700 3270\n");
        Start("hercules", $"-d -f {config}");
        await WaitPortAsync(Tn3270Port);
    }

    private async Task StartQemuAsync()
    {
        SpicePort = FreePort();
        Start("qemu-system-x86_64", $"-nodefaults -display none -vga qxl -m 64 -object secret,id=spice,data={SpicePassword} -spice port={SpicePort},addr=127.0.0.1,password-secret=spice");
        await WaitPortAsync(SpicePort);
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
            write_enable=YES
            pasv_enable=YES
            pasv_address=127.0.0.1
            seccomp_sandbox=NO
            secure_chroot_dir=/var/run/vsftpd/empty
            pam_service_name=vsftpd
            """ + "\n");
        Start("/usr/sbin/vsftpd", config);
        await WaitPortAsync(FtpPort);
    }

    private async Task StartTftpdAsync()
    {
        TftpRoot = Path.Combine(Dir, "tftp");
        Directory.CreateDirectory(TftpRoot);
        Run("chmod", "777 " + TftpRoot);
        TftpPort = FreePort();
        Start("/usr/sbin/in.tftpd", $"--foreground --listen --address 127.0.0.1:{TftpPort} --secure --create --permissive --user nobody {TftpRoot}");
        await Task.Delay(300);
    }

    private async Task StartLighttpdAsync()
    {
        WebDavRoot = Path.Combine(Dir, "dav");
        Directory.CreateDirectory(WebDavRoot);
        WebDavPort = FreePort();
        string users = Path.Combine(Dir, "dav-users");
        File.WriteAllText(users, $"{User}:{Password}\n");
        string config = Path.Combine(Dir, "lighttpd.conf");
        File.WriteAllText(config, $$"""
            server.modules = ("mod_auth", "mod_authn_file", "mod_webdav")
            server.document-root = "{{WebDavRoot}}"
            server.bind = "127.0.0.1"
            server.port = {{WebDavPort}}
            server.errorlog = "{{Dir}}/lighttpd.log"
            webdav.activate = "enable"
            webdav.is-readonly = "disable"
            auth.backend = "plain"
            auth.backend.plain.userfile = "{{users}}"
            auth.require = ("/" => ("method" => "basic", "realm" => "dav", "require" => "valid-user"))
            """);
        Start("/usr/sbin/lighttpd", $"-D -f {config}");
        await WaitPortAsync(WebDavPort);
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
            AuthorizedKeysFile {Dir}/authorized_keys
            StrictModes no
            UsePAM no
            PasswordAuthentication yes
            KbdInteractiveAuthentication no
            AllowTcpForwarding yes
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
        Process process = Process.Start(new ProcessStartInfo(file, arguments)
        {
            RedirectStandardError = true,
            RedirectStandardOutput = true,
        })!;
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

    public static int Run(string file, string arguments, bool check = true)
    {
        return RunInput(file, null, arguments, check);
    }

    public static int RunInput(string file, string input, string arguments = "", bool check = true)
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

    public static string Output(string file, string arguments)
    {
        using Process process = Process.Start(new ProcessStartInfo(file, arguments)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }
}
