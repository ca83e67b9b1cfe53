using System.Runtime.InteropServices;

namespace Gtk.Extras.Tests;

public class GdkTests(GtkDisplay display)
{
    [Fact]
    public void DefaultSeatGrabsTheKeyboardForASessionWindow()
    {
        var window = display.Run(() => display.Show(new DrawingArea()));
        display.Settle();
        var status = display.Run(() =>
        {
            var seat = window.Display.DefaultSeat;
            var grabbed = seat.Grab(window.Window, Gdk.SeatCapabilities.Keyboard, true, null, null, null);
            seat.Ungrab();
            window.Destroy();
            return grabbed;
        });
        Assert.Equal(Gdk.GrabStatus.Success, status);
    }

    [Fact]
    public void MonitorsDescribeTheScreenAWindowIsOn()
    {
        var window = display.Run(() => display.Show(new Label("screen")));
        display.Settle();
        var (count, geometry, atWindow, type) = display.Run(() =>
        {
            var gdk = window.Display;
            var result = (gdk.NMonitors, gdk.GetMonitor(0).Geometry, gdk.GetMonitorAtWindow(window.Window).Workarea, gdk.NativeType.ToString());
            window.Destroy();
            return result;
        });
        Assert.Equal(1, count);
        Assert.Equal((1280, 1024), (geometry.Width, geometry.Height));
        Assert.Equal(geometry, atWindow);
        Assert.Equal("GdkX11Display", type);
    }

    [Fact]
    public void SmoothScrollEventsCarryTheirDeltas()
    {
        // GdkEventScroll: direction at 44, delta_x and delta_y at 72 and 80.
        var deltas = display.Run(() =>
        {
            var raw = gdk_event_new(31);
            Marshal.WriteInt32(raw, 44, 4);
            Marshal.WriteInt64(raw, 72, BitConverter.DoubleToInt64Bits(2));
            Marshal.WriteInt64(raw, 80, BitConverter.DoubleToInt64Bits(-1.5));
            var scroll = new Gdk.EventScroll(raw);
            var result = (scroll.Direction, scroll.DeltaX, scroll.DeltaY);
            gdk_event_free(raw);
            return result;
        });
        Assert.Equal((Gdk.ScrollDirection.Smooth, 2.0, -1.5), deltas);
    }

    [DllImport("libgdk-3.so.0")] private static extern IntPtr gdk_event_new(int type);
    [DllImport("libgdk-3.so.0")] private static extern void gdk_event_free(IntPtr evnt);
}
