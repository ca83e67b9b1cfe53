using Daldevel.Protocols.Core;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// Job 5: a Telnet session against inetutils' telnetd logs in by answering the server's user and
/// password prompts and shows the shell prompt that follows. telnetd runs its login program on a
/// pseudo-terminal; here that program is a short script asking for the test account's name and
/// password, so no system login is involved. telnetd is started the inetd way, on an accepted
/// socket, by python3.
/// </summary>
public class TelnetTests(Servers servers)
{
    private const string Login = """
        #!/bin/sh
        printf 'Welcome\r\nlogin: '
        read user
        stty -echo
        printf 'Password: '
        read password
        stty echo
        printf '\r\n'
        if [ "$user" = "{0}" ] && [ "$password" = "{1}" ]; then printf '{0}-shell$ '; else printf 'Login incorrect\r\n'; fi
        read line
        """;

    private int StartTelnetd()
    {
        string login = Path.Combine(servers.Dir, Guid.NewGuid().ToString("N") + ".sh");
        File.WriteAllText(login, string.Format(Login, Servers.User, servers.Password));
        Servers.Run("chmod", "755 " + login);
        int port = Servers.FreePort();
        string inetd = "import os,socket; s=socket.socket(); s.setsockopt(socket.SOL_SOCKET,socket.SO_REUSEADDR,1); "
            + $"s.bind(('127.0.0.1',{port})); s.listen(5)\n"
            + "while True:\n c,_=s.accept()\n if os.fork()==0:\n  [os.dup2(c.fileno(),f) for f in (0,1,2)]\n"
            + $"  os.execv('/usr/sbin/telnetd',['telnetd','-h','-E','{login}'])\n c.close()";
        servers.Start("python3", $"-c \"{inetd}\"");
        return port;
    }

    private async Task<string> SessionAsync(string password)
    {
        int port = StartTelnetd();
        await Servers.WaitPortAsync(port);

        Upper upper = new(args => { });
        upper.SetString(StringId.HOST, "127.0.0.1");
        upper.SetValue(ValueId.PORT, port);
        upper.SetValue(ValueId.INTERNET_PROTOCOL, (long)NetworkFamilyHint.IPV_ANY);
        upper.SetString(StringId.USER, Servers.User);
        upper.SetString(StringId.PASSWORD, password);
        upper.SetString(StringId.EXPECTED_USER_PROMPT, "login: ");
        upper.SetString(StringId.EXPECTED_PASSWORD_PROMPT, "Password: ");
        Terminal terminal = new(new TerminalBuffer(), upper);
        Telnet telnet = new(terminal, upper);
        telnet.Connect();

        string text = string.Empty;
        for (int i = 0; i < 100 && !text.Contains("-shell$") && !text.Contains("incorrect"); i++)
        {
            await Task.Delay(100);
            lock (terminal.Buffer)
            {
                text = Wait.Screen(terminal);
            }
        }

        telnet.Disconnect();
        return text;
    }

    [Fact]
    public async Task LogsInAndShowsPrompt()
    {
        string text = await SessionAsync(servers.Password);
        Assert.Contains("Welcome", text);
        Assert.EndsWith($"{Servers.User}-shell$", text.TrimEnd());
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        string text = await SessionAsync("wrong");
        Assert.Contains("Login incorrect", text);
        Assert.DoesNotContain("-shell$", text);
    }

    [Fact]
    public async Task EmptyTerminalTypeSubOptionKeepsTheSession()
    {
        using System.Net.Sockets.TcpListener listener = new(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        Upper upper = new(args => { });
        upper.SetString(StringId.HOST, "127.0.0.1");
        upper.SetValue(ValueId.PORT, ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        upper.SetValue(ValueId.INTERNET_PROTOCOL, (long)NetworkFamilyHint.IPV_ANY);
        Terminal terminal = new(new TerminalBuffer(), upper);
        Telnet telnet = new(terminal, upper);
        telnet.Connect();
        using System.Net.Sockets.TcpClient peer = await listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(10));

        // IAC SB TERMINAL-TYPE IAC SE with no body, then a line of text.
        await peer.GetStream().WriteAsync(new byte[] { 0xFF, 0xFA, 0x18, 0xFF, 0xF0, (byte)'H', (byte)'i', (byte)'!' });
        string text = string.Empty;
        for (int i = 0; i < 100 && !text.Contains("Hi!"); i++)
        {
            await Task.Delay(100);
            lock (terminal.Buffer)
            {
                text = Wait.Screen(terminal);
            }
        }

        telnet.Disconnect();
        Assert.Contains("Hi!", text);
    }
}
