using System.Net;
using System.Net.Sockets;
using System.Text;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// The TN3270 engine: Hercules' console server negotiates the session and writes its logo
/// screen; a peer in the test writes a screen with an input field and reads back what the keys
/// typed on the terminal send.
/// </summary>
public class Tn3270Tests(Servers servers)
{
    private static (Terminal, IBM3270Client) Connect(int port, TaskCompletionSource bell = null)
    {
        Upper upper = new(args =>
        {
            if (args.MethodId == Callback.Method.BELL)
            {
                bell?.TrySetResult();
            }
        });
        upper.SetString(StringId.HOST, "127.0.0.1");
        upper.SetValue(ValueId.PORT, port);
        upper.SetValue(ValueId.INTERNET_PROTOCOL, (long)NetworkFamilyHint.IPV_ANY);
        upper.SetValue(ValueId.TIMEOUT, 10_000);
        Terminal terminal = new(new TerminalBuffer(), upper);
        // The 25th row is the status line.
        terminal.SetSize(80, 25);
        IBM3270Client client = new(terminal, upper, null);
        client.Connect();
        return (terminal, client);
    }

    private static async Task<string> ScreenAsync(Terminal terminal, string expected, bool shown = true)
    {
        for (int i = 0; ; i++)
        {
            string text;
            lock (terminal.Buffer)
            {
                text = Wait.Screen(terminal);
            }

            if (text.Contains(expected) == shown || i == 100)
            {
                return text;
            }

            await Task.Delay(100);
        }
    }

    [Fact]
    public async Task ShowsHerculesLogoScreen()
    {
        (Terminal terminal, IBM3270Client client) = Connect(servers.Tn3270Port);
        string text = await ScreenAsync(terminal, "Hercules Version");
        client.Disconnect();
        Assert.Contains("Hercules Version", text);
        Assert.Contains("Host name", text);
    }

    private static readonly Encoding Ebcdic = CodePagesEncodingProvider.Instance.GetEncoding(37);

    /// <summary>
    /// Reads one record, up to IAC EOR.
    /// </summary>
    private static async Task<byte[]> ReadRecordAsync(NetworkStream stream)
    {
        List<byte> record = new();
        byte[] one = new byte[1];
        while (true)
        {
            await stream.ReadExactlyAsync(one).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
            if (one[0] != 0xFF)
            {
                record.Add(one[0]);
                continue;
            }

            await stream.ReadExactlyAsync(one);
            if (one[0] == 0xEF)
            {
                return record.ToArray();
            }

            if (one[0] == 0xFF)
            {
                record.Add(0xFF);
            }
        }
    }

    [Fact]
    public async Task TypedFieldGoesBackWithEnter()
    {
        using System.Net.Sockets.TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        TaskCompletionSource bell = new(TaskCreationOptions.RunContinuationsAsynchronously);
        (Terminal terminal, IBM3270Client client) = Connect(((IPEndPoint)listener.LocalEndpoint).Port, bell);
        using TcpClient peer = await listener.AcceptTcpClientAsync();
        NetworkStream stream = peer.GetStream();

        // Erase/write: "NAME" protected at row 1 column 1, an unprotected field after it with the
        // cursor in it, then a protected field closing it.
        List<byte> screen = new() { 0xFF, 0xFD, 0x18, 0xFF, 0xFD, 0x19, 0xFF, 0xFB, 0x19, 0xF5, 0xC3, 0x11, 0x40, 0x40, 0x1D, 0x60 };
        screen.AddRange(Ebcdic.GetBytes("NAME"));
        screen.AddRange(new byte[] { 0x1D, 0x40, 0x13, 0x11, 0x40, 0x5A, 0x1D, 0x60 });
        screen.AddRange(Ebcdic.GetBytes("END"));
        screen.AddRange(new byte[] { 0xFF, 0xEF });
        await stream.WriteAsync(screen.ToArray());
        Assert.Contains("NAME", await ScreenAsync(terminal, "NAME"));

        // The answers to the negotiation: WILL TERMINAL-TYPE with the type, WILL and DO EOR.
        byte[] answer = new byte[25];
        await stream.ReadExactlyAsync(answer).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        List<byte> negotiation = new() { 0xFF, 0xFB, 0x18, 0xFF, 0xFA, 0x18, 0x00 };
        negotiation.AddRange(Encoding.ASCII.GetBytes("IBM-3278-2"));
        negotiation.AddRange(new byte[] { 0xFF, 0xF0, 0xFF, 0xFB, 0x19, 0xFF, 0xFD, 0x19 });
        Assert.Equal(negotiation.ToArray(), answer);

        terminal.Send("ab1", TerminalModifier.NONE);
        terminal.Send(TerminalKeys.TERMINAL_KEY_ENTER, TerminalModifier.NONE);
        Assert.Contains("ab1", await ScreenAsync(terminal, "ab1"));
        byte[] record = await ReadRecordAsync(stream);

        // Enter, the cursor after the typed text (address 9), then the modified field from its
        // first position (address 6).
        List<byte> expected = new() { 0x7D, 0x40, 0xC9, 0x11, 0x40, 0xC6 };
        expected.AddRange(Ebcdic.GetBytes("ab1"));
        Assert.Equal(expected.ToArray(), record);

        // The keyboard stays locked until the host writes: PF3 now only rings the bell, and the
        // next record is the PF5 typed after the host's write.
        Assert.Contains("X SYSTEM", await ScreenAsync(terminal, "X SYSTEM"));
        terminal.Send(TerminalKeys.TERMINAL_KEY_F3, TerminalModifier.NONE);
        await bell.Task.WaitAsync(TimeSpan.FromSeconds(10));
        await stream.WriteAsync(new byte[] { 0xF1, 0xC2, 0xFF, 0xEF });
        Assert.DoesNotContain("X SYSTEM", await ScreenAsync(terminal, "X SYSTEM", shown: false));
        terminal.Send(TerminalKeys.TERMINAL_KEY_F5, TerminalModifier.NONE);
        Assert.Equal(new byte[] { 0xF5, 0x40, 0xC9 }, (await ReadRecordAsync(stream))[..3]);
        client.Disconnect();
    }

    [Fact]
    public async Task RecordAfterNoOperationIsShown()
    {
        using System.Net.Sockets.TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        (Terminal terminal, IBM3270Client client) = Connect(((IPEndPoint)listener.LocalEndpoint).Port);
        using TcpClient peer = await listener.AcceptTcpClientAsync();
        NetworkStream stream = peer.GetStream();

        // The negotiation, IAC NOP, then an erase/write of "HELLO" at row 1 column 1.
        List<byte> screen = new() { 0xFF, 0xFD, 0x18, 0xFF, 0xFD, 0x19, 0xFF, 0xFB, 0x19, 0xFF, 0xF1, 0xF5, 0xC3, 0x11, 0x40, 0x40 };
        screen.AddRange(Ebcdic.GetBytes("HELLO"));
        screen.AddRange(new byte[] { 0xFF, 0xEF });
        await stream.WriteAsync(screen.ToArray());
        string text = await ScreenAsync(terminal, "HELLO");
        client.Disconnect();
        Assert.Contains("HELLO", text);
    }
}
