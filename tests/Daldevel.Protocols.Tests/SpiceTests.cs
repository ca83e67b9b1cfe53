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
