using System.Buffers.Binary;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// The SPICE client against QEMU's SPICE server: the link with its RSA-encrypted ticket, the
/// channels, and the guest's screen decoded into the primary surface.
/// </summary>
public class SpiceTests(Servers servers)
{
    [Fact]
    public async Task SpiceShowsGuestScreen()
    {
        Core.Spice spice = new();
        TaskCompletionSource<(int, int)> resolution = new(TaskCreationOptions.RunContinuationsAsynchronously);
        TaskCompletionSource<int> litPixels = new(TaskCreationOptions.RunContinuationsAsynchronously);
        TaskCompletionSource inputs = new(TaskCreationOptions.RunContinuationsAsynchronously);
        spice.ResolutionChanged += (w, h) => resolution.TrySetResult((w, h));
        spice.InputsReady += () => inputs.TrySetResult();
        spice.FrameReceived += (pixels, width, height, stride) =>
        {
            // BGRA rows: the firmware's text is drawn in grey over black.
            int lit = 0;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    if (pixels[y * stride + x * 4 + 1] > 0x40)
                        lit++;
            if (lit > 0)
                litPixels.TrySetResult(lit);
        };

        try
        {
            spice.Connect("127.0.0.1", servers.SpicePort, servers.SpicePassword);
            // The firmware's text screen, sent as LZ images.
            Assert.Equal((720, 400), await resolution.Task.WaitAsync(TimeSpan.FromSeconds(30)));
            Assert.True(await litPixels.Task.WaitAsync(TimeSpan.FromSeconds(30)) > 100);
            await inputs.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }
        finally
        {
            spice.Disconnect();
        }
    }

    [Fact]
    public async Task SpiceShowsGuestScreenAgainAfterReconnecting()
    {
        Core.Spice spice = new();
        TaskCompletionSource disconnected = new(TaskCreationOptions.RunContinuationsAsynchronously);
        TaskCompletionSource frame = new(TaskCreationOptions.RunContinuationsAsynchronously);
        spice.Disconnected += () => disconnected.TrySetResult();
        spice.FrameReceived += (_, _, _, _) => frame.TrySetResult();

        try
        {
            spice.Connect("127.0.0.1", servers.SpicePort, servers.SpicePassword);
            await frame.Task.WaitAsync(TimeSpan.FromSeconds(30));
            spice.Disconnect();
            await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(30));

            frame = new(TaskCreationOptions.RunContinuationsAsynchronously);
            spice.Connect("127.0.0.1", servers.SpicePort, servers.SpicePassword);
            await frame.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }
        finally
        {
            spice.Disconnect();
        }
    }

    [Fact]
    public void SpiceLzFourBitPaletteCopiesMatchesInBytes()
    {
        // A 8x2 PLT4_LE image, stride 4: row 0 as four literal bytes, row 1 as a match of four
        // bytes at a distance of four bytes.
        byte[] lz = new byte[28 + 7];
        BinaryPrimitives.WriteUInt32LittleEndian(lz.AsSpan(8), 3);
        BinaryPrimitives.WriteUInt32LittleEndian(lz.AsSpan(12), 8);
        BinaryPrimitives.WriteUInt32LittleEndian(lz.AsSpan(16), 2);
        BinaryPrimitives.WriteUInt32LittleEndian(lz.AsSpan(20), 4);
        BinaryPrimitives.WriteUInt32LittleEndian(lz.AsSpan(24), 1);
        new byte[] { 3, 0x10, 0x32, 0x54, 0x76, 0x40, 3 }.CopyTo(lz, 28);
        uint[] palette = Enumerable.Range(0, 16).Select(i => (uint)(i * 0x10)).ToArray();

        using var bitmap = new SpiceCodecs().DecodeLzPlt(lz, palette);

        Assert.NotNull(bitmap);
        for (int x = 0; x < 8; x++)
        {
            Assert.Equal((byte)(x * 0x10), bitmap.GetPixel(x, 0).Blue);
            Assert.Equal((byte)(x * 0x10), bitmap.GetPixel(x, 1).Blue);
        }
    }

    [Fact]
    public async Task SpiceRefusesWrongTicket()
    {
        Core.Spice spice = new();
        bool connected = false;
        TaskCompletionSource disconnected = new(TaskCreationOptions.RunContinuationsAsynchronously);
        spice.Connected += () => connected = true;
        spice.Disconnected += () => disconnected.TrySetResult();
        spice.Connect("127.0.0.1", servers.SpicePort, "wrong");
        await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.False(connected);
    }
}
