using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace PririLix.Avocent.Tests;

/// <summary>
/// A test peer on 127.0.0.1 that answers the APCP/AVSP handshake with the frames the client's own
/// codecs read: clear TCP, a 4×2 display in DVC 15-bit mode, then one all-red video frame.
/// </summary>
internal sealed class FakeAppliance : IDisposable
{
    private const uint ApplianceRandom = 0x01020304;
    private readonly TcpListener listener = new(IPAddress.Loopback, 0);

    public FakeAppliance(byte loginStatus)
    {
        listener.Start();
        Run = Task.Run(() => RunAsync(loginStatus));
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
    public Task Run { get; }
    public string Username { get; private set; }
    public string Password { get; private set; }
    /// <summary>The primary channel, left open once the console is established.</summary>
    public NetworkStream Primary { get; private set; }

    private async Task RunAsync(byte loginStatus)
    {
        var primaryClient = await listener.AcceptTcpClientAsync();
        var primary = Primary = primaryClient.GetStream();
        await SetupAsync(primary, 3);
        Expect(await ReadFrameAsync(primary), 0x0201);
        var login = Expect(await ReadFrameAsync(primary), 258);
        Username = System.Text.Encoding.UTF8.GetString(login, 9, login[8]);
        Password = System.Text.Encoding.UTF8.GetString(login, 106, login[105]);
        var clientRandom = BinaryPrimitives.ReadUInt32BigEndian(login.AsSpan(212));
        await primary.WriteAsync(Apcp(0x8201, 12));
        var loginResponse = Avsp(33541, 115);
        loginResponse[8] = loginStatus;
        BinaryPrimitives.WriteUInt32BigEndian(loginResponse.AsSpan(12), ApplianceRandom);
        await primary.WriteAsync(loginResponse);
        if (loginStatus != 0) return;

        Expect(await ReadFrameAsync(primary), 0x0102);
        await primary.WriteAsync(Avsp(0x8430, 10));
        var mouse = Avsp(0x8082, 16);
        mouse[8] = 1;
        await primary.WriteAsync(mouse);
        await primary.WriteAsync(Avsp(0x8410, 8));
        var sessionId = Apcp(0x8102, 16);
        sessionId[15] = 7;
        await primary.WriteAsync(sessionId);

        var video = (await listener.AcceptTcpClientAsync()).GetStream();
        await SetupAsync(video, 4);
        var auth = Expect(await ReadFrameAsync(video), 1);
        if (BinaryPrimitives.ReadUInt32BigEndian(auth.AsSpan(8)) != clientRandom
            || BinaryPrimitives.ReadUInt32BigEndian(auth.AsSpan(12)) != ApplianceRandom)
            throw new InvalidDataException("video channel auth does not carry the login randoms");
        Expect(await ReadFrameAsync(primary), 782);
        Expect(await ReadFrameAsync(primary), 772);
        Expect(await ReadFrameAsync(primary), 769);
        var resolution = Avsp(33286, 16);
        resolution[9] = 4;
        resolution[11] = 2;
        await primary.WriteAsync(resolution);
        await video.WriteAsync(Avsp(132, 16));
        Expect(await ReadFrameAsync(primary), 1027);
        var mode = Avsp(33284, 16);
        mode[8] = 15;
        mode[9] = 1;
        await primary.WriteAsync(mode);

        // One frame, start and end: a direct 15-bit pixel 0x001F, then a fill run of 7.
        byte[] dvc = [0x80, 0x1F, 0x27];
        var frame = Avsp(0x0081, 20 + dvc.Length);
        BinaryPrimitives.WriteUInt32BigEndian(frame.AsSpan(8), 0xDEADBEEF);
        frame[13] = 2;
        frame[15] = 4;
        frame[16] = 0x03;
        dvc.CopyTo(frame, 20);
        await video.WriteAsync(frame);
    }

    private static async Task SetupAsync(NetworkStream stream, byte selector)
    {
        var request = Expect(await ReadFrameAsync(stream), 0x0100);
        if (request[12] != selector) throw new InvalidDataException($"expected channel {selector}, got {request[12]}");
        var response = Apcp(0x8100, 56);
        response[12] = 1;
        response[17] = 0x01; // clear TCP only
        response[53] = selector;
        response[55] = 90;
        await stream.WriteAsync(response);
    }

    public static byte[] Apcp(ushort type, int length)
    {
        var frame = new byte[length];
        BinaryPrimitives.WriteUInt32BigEndian(frame, 0x41504350);
        BinaryPrimitives.WriteUInt32BigEndian(frame.AsSpan(4), (uint)length);
        BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(8), type);
        BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(10), 0x0102);
        return frame;
    }

    public static byte[] Avsp(ushort type, int length)
    {
        var frame = new byte[length];
        BinaryPrimitives.WriteUInt32BigEndian(frame, 0x42454546);
        BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(4), type);
        BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(6), (ushort)length);
        return frame;
    }

    public static ushort TypeOf(byte[] frame) => BinaryPrimitives.ReadUInt16BigEndian(
        frame.AsSpan(BinaryPrimitives.ReadUInt32BigEndian(frame) == 0x41504350 ? 8 : 4));

    private static byte[] Expect(byte[] frame, ushort type) => TypeOf(frame) == type
        ? frame
        : throw new InvalidDataException($"expected message 0x{type:X4}, got 0x{TypeOf(frame):X4}");

    public static async Task<byte[]> ReadFrameAsync(NetworkStream stream)
    {
        var head = new byte[8];
        await stream.ReadExactlyAsync(head);
        var apcp = BinaryPrimitives.ReadUInt32BigEndian(head) == 0x41504350;
        var length = apcp
            ? (int)BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(4))
            : BinaryPrimitives.ReadUInt16BigEndian(head.AsSpan(6));
        var frame = new byte[length];
        head.CopyTo(frame, 0);
        await stream.ReadExactlyAsync(frame.AsMemory(8));
        return frame;
    }

    public void Dispose() => listener.Stop();
}
