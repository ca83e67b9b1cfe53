using System.Net;
using System.Net.Sockets;
using System.Text;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// The TN5250 engine against a peer in the test: a 5250 record writes a prompt and an input
/// field and asks for the modified fields; the keys typed on the terminal come back with Enter.
/// </summary>
public class Tn5250Tests
{
    private static readonly Encoding Ebcdic = CodePagesEncodingProvider.Instance.GetEncoding(37);

    [Fact]
    public async Task TypedFieldGoesBackWithEnter()
    {
        using System.Net.Sockets.TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        Upper upper = new(args => { });
        upper.SetString(StringId.HOST, "127.0.0.1");
        upper.SetValue(ValueId.PORT, ((IPEndPoint)listener.LocalEndpoint).Port);
        upper.SetValue(ValueId.INTERNET_PROTOCOL, (long)NetworkFamilyHint.IPV_ANY);
        upper.SetValue(ValueId.TIMEOUT, 10_000);
        Terminal terminal = new(new TerminalBuffer(), upper);
        IBM5250Client client = new(terminal, upper);
        client.Connect();
        using TcpClient peer = await listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(10));
        NetworkStream stream = peer.GetStream();

        // Clear unit; write to display: "USER" at row 1, an input field of 10 at column 7 with
        // the cursor in it; read modified fields.
        List<byte> data = new() { 0x04, 0x40, 0x04, 0x11, 0x00, 0x18, 0x11, 0x01, 0x01, 0x20 };
        data.AddRange(Ebcdic.GetBytes("USER"));
        data.AddRange(new byte[] { 0x1D, 0x40, 0x00, 0x24, 0x00, 0x0A, 0x13, 0x01, 0x07, 0x04, 0x52, 0x00, 0x00 });
        List<byte> record = new() { 0, (byte)(10 + data.Count), 0x12, 0xA0, 0, 0, 0x04, 0, 0, 0x03 };
        record.AddRange(data);
        record.AddRange(new byte[] { 0xFF, 0xEF });
        await stream.WriteAsync(new byte[] { 0xFF, 0xFD, 0x18 }.Concat(record).ToArray());

        byte[] negotiation = new byte[19];
        await stream.ReadExactlyAsync(negotiation).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Contains("IBM-3179-2", Encoding.ASCII.GetString(negotiation));

        string text = string.Empty;
        for (int i = 0; i < 100 && !text.Contains("USER"); i++)
        {
            await Task.Delay(100);
            lock (terminal.Buffer)
            {
                text = Wait.Screen(terminal);
            }
        }

        terminal.Send("ab1\r", TerminalModifier.NONE);
        byte[] reply = new byte[21];
        await stream.ReadExactlyAsync(reply).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        lock (terminal.Buffer)
        {
            text = Wait.Screen(terminal);
        }

        client.Disconnect();
        Assert.StartsWith(" USER ab1", text);
        // Header (Put/Get), cursor at row 1 column 10, Enter, then the field at row 1 column 7.
        List<byte> expected = new() { 0x00, 0x13, 0x12, 0xA0, 0, 0, 0x04, 0, 0, 0x03, 0x01, 0x0A, 0xF1, 0x11, 0x01, 0x07 };
        expected.AddRange(Ebcdic.GetBytes("ab1"));
        expected.AddRange(new byte[] { 0xFF, 0xEF });
        Assert.Equal(expected.ToArray(), reply);
    }
}
