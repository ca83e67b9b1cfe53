using System.Text.RegularExpressions;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// Job 1: an SSH login with a password or a key, a command run in the shell and its output read
/// back; a wrong password is refused.
/// </summary>
public class SshTests(Servers servers)
{
    private SshNullTerminal NewSession()
    {
        SshNullTerminal ssh = new() { Host = "127.0.0.1", Port = servers.SshPort, User = Servers.User, Timeout = 20 };
        ssh.SshServerAuthentication += (_, _, _) => SshServerAuthenticationResponse.AuthorizeOneTime;
        return ssh;
    }

    private static async Task<string> RunAsync(SshNullTerminal ssh, string command)
    {
        using CancellationTokenSource timeout = new(TimeSpan.FromSeconds(30));
        Stream stream = await ssh.ConnectStreamAsync("dumb", 80, 24).WaitAsync(timeout.Token);
        ShellStream shell = new(stream);
        byte[] line = System.Text.Encoding.UTF8.GetBytes(command + "\n");
        await stream.WriteAsync(line, timeout.Token);
        return await shell.ExpectAsync(new Regex("out-[0-9]+"), timeout.Token);
    }

    [Fact]
    public async Task PasswordLoginRunsCommand()
    {
        SshNullTerminal ssh = NewSession();
        ssh.Password = new SecretString(servers.Password);
        string output = await RunAsync(ssh, "echo out-$((40+2))");
        ssh.Dispose();
        Assert.Contains("out-42", output);
    }

    [Fact]
    public async Task KeyLoginRunsCommand()
    {
        SshNullTerminal ssh = NewSession();
        ssh.SshKeyPath = servers.KeyPath;
        string output = await RunAsync(ssh, "echo out-$((6*7))");
        ssh.Dispose();
        Assert.Contains("out-42", output);
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        SshNullTerminal ssh = NewSession();
        ssh.Password = new SecretString("wrong-password");
        ssh.Interactive += (_, interactive) => interactive.SetResponseCancelConnection();
        using CancellationTokenSource timeout = new(TimeSpan.FromSeconds(60));
        await Assert.ThrowsAsync<System.Security.Authentication.AuthenticationException>(
            () => ssh.ConnectStreamAsync("dumb", 80, 24).WaitAsync(timeout.Token));
    }
}
