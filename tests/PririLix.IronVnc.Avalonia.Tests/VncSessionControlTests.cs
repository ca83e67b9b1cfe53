using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using PririLix.Avalonia.Core;
using PririLix.Core;
using PririLix.IronVnc.Core;
using PririLix.IronVnc.Core.Tests;

namespace PririLix.IronVnc.Avalonia.Tests;

public class VncSessionControlTests
{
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
    public async Task ShowsTheSessionAndSendsAKeyPressAsItsXKeysym()
    {
        using var server = new XvncServer();
        server.Run("xsetroot", "-solid", "#ff8000");
        var xev = server.StartClient(string.Empty, "xev", "-geometry", "200x200+0+0");
        Assert.NotNull(xev.WaitForLine(line => line.StartsWith("MapNotify")));
        var control = new VncSessionControl();
        var window = new Window { Content = control, Width = 400, Height = 300 };
        window.Show();

        await control.ConnectAsync(new VncSessionSettings { ServerAddress = "127.0.0.1", Port = server.Port, Password = XvncServer.Password });
        await WaitUntil(() => control.Renderer?.PresentedFrames > 0);

        // The 320x240 screen fills the 400x300 view; its corner is the orange root window (Skia
        // renders headless frames as RGBA).
        Assert.Equal(SessionState.Connected, control.State);
        await WaitUntil(() => RenderedPixel(window, 390, 290).SequenceEqual(new byte[] { 0xFF, 0x80, 0x00, 0xFF }));

        // (50, 50) in the view is (40, 40) on the server, inside xev's window, which then has the
        // keyboard focus.
        window.MouseMove(new Point(50, 50));
        Assert.NotNull(xev.WaitForLine(line => line.Contains("root:(40,40)")));
        control.Focus();
        window.KeyPress(Key.A, RawInputModifiers.Shift, PhysicalKey.A, "A");
        window.KeyRelease(Key.A, RawInputModifiers.Shift, PhysicalKey.A, "A");
        Assert.NotNull(xev.WaitForLine(line => line.Contains("(keysym 0x41, A)")));
        await control.DisconnectAsync();
        Assert.Equal(SessionState.Idle, control.State);
    }

    [AvaloniaFact]
    public async Task ZoomedViewClicksTheRemotePixelUnderThePointer()
    {
        using var server = new XvncServer();
        var xev = server.StartClient(string.Empty, "xev", "-geometry", "200x200+0+0");
        Assert.NotNull(xev.WaitForLine(line => line.StartsWith("MapNotify")));
        var control = new VncSessionControl { ScaleMode = ScaleMode.Native, ZoomFactor = 2 };
        var window = new Window { Content = control, Width = 400, Height = 300 };
        window.Show();
        await control.ConnectAsync(new VncSessionSettings { ServerAddress = "127.0.0.1", Port = server.Port, Password = XvncServer.Password });
        await WaitUntil(() => control.Renderer?.PresentedFrames > 0);

        // At twice the size the 320x240 screen scrolls; (100, 60) in the view is (50, 30) remotely.
        window.MouseDown(new Point(100, 60), MouseButton.Right);
        window.MouseUp(new Point(100, 60), MouseButton.Right);

        Assert.NotNull(xev.WaitForLine(line => line.Contains("root:(50,30)")));
        Assert.NotNull(xev.WaitForLine(line => line.Contains("button 3,")));
        await control.DisconnectAsync();
    }

    [AvaloniaFact]
    public async Task KeysXkbCannotPlaceGoThroughTheKeyTable()
    {
        using var server = new XvncServer();
        var xev = server.StartClient(string.Empty, "xev", "-geometry", "200x200+0+0");
        Assert.NotNull(xev.WaitForLine(line => line.StartsWith("MapNotify")));
        var control = new VncSessionControl();
        var window = new Window { Content = control, Width = 320, Height = 240 };
        window.Show();
        await control.ConnectAsync(new VncSessionSettings { ServerAddress = "127.0.0.1", Port = server.Port, Password = XvncServer.Password });
        window.MouseMove(new Point(20, 20));
        Assert.NotNull(xev.WaitForLine(line => line.Contains("root:(20,20)")));
        control.Focus();

        // Without a physical key XKB has nothing to look up: F5 is a named key, '/' a table entry.
        window.KeyPress(Key.F5, RawInputModifiers.None, PhysicalKey.None, null);
        window.KeyRelease(Key.F5, RawInputModifiers.None, PhysicalKey.None, null);
        window.KeyPress(Key.OemQuestion, RawInputModifiers.None, PhysicalKey.None, "/");
        window.KeyRelease(Key.OemQuestion, RawInputModifiers.None, PhysicalKey.None, "/");

        Assert.NotNull(xev.WaitForLine(line => line.Contains("(keysym 0xffc2, F5)")));
        Assert.NotNull(xev.WaitForLine(line => line.Contains("(keysym 0x2f, slash)")));
        await control.DisconnectAsync();
    }
}
