using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using PririLix.Core;
using PririLix.ILo.Protocol;
using PririLix.ILo.Tests;

namespace PririLix.ILo.Avalonia.Tests;

public class ILoSessionControlTests
{
    private const uint Keys = (uint)IrcMessages.Commands.KeyEvents;

    private static async Task WaitUntil(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "Timed out.");
            await Task.Delay(20);
        }
    }

    private static byte[] RenderedPixel(Window window, int x, int y)
    {
        using var frame = window.CaptureRenderedFrame()!;
        using var pixels = frame.Lock();
        var pixel = new byte[4];
        Marshal.Copy(pixels.Address + (y * pixels.RowBytes) + (x * 4), pixel, 0, 4);
        return pixel;
    }

    [AvaloniaFact]
    public async Task HostsTheSessionShowsItsFramesAndSendsPhysicalKeysAsHidUsages()
    {
        await using var peer = new ILoPeer();
        var control = new ILoSessionControl();
        var window = new Window { Content = control, Width = 400, Height = 300 };
        window.Show();

        await control.ConnectAsync(peer.Settings());
        Assert.Equal(SessionState.Connected, control.State);
        for (var login = 0; login < 2; login++)
        {
            await peer.ReceiveAsync(ILoPeer.Video);
        }

        await peer.ReceiveAsync(ILoPeer.Command);

        // A 20 x 15 screen, red in both of its blocks, fills the 400 x 300 view.
        await peer.SendAsync(ILoPeer.Video, [0x01, 20, 0, 15, 0, 0x02, 0, 0, 0, 0, 255, 0x00, 0x7C, 0x02, 1, 0, 0, 0, 255, 0x00, 0x7C, 0x03]);
        await WaitUntil(() => RenderedPixel(window, 390, 290).SequenceEqual(new byte[] { 0xFF, 0x00, 0x00, 0xFF }));

        // The physical key, not the layout's symbol, decides the usage: Q on an AZERTY key A.
        control.Focus();
        window.KeyPress(Key.Q, RawInputModifiers.None, PhysicalKey.A, "q");
        window.KeyRelease(Key.Q, RawInputModifiers.None, PhysicalKey.A, "q");
        Assert.Equal([0, 0, 0x04, 0, 0, 0, 0, 0], await peer.ReceiveAsync(ILoPeer.Video, Keys));
        Assert.Equal(new byte[8], await peer.ReceiveAsync(ILoPeer.Video, Keys));

        await control.DisconnectAsync();
        await peer.LoggedOut.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal(SessionState.Idle, control.State);
        Assert.Null(control.Session);
    }
}
