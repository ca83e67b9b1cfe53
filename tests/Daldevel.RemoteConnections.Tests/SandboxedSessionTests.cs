using Daldevel.Rdp.Native;

namespace Daldevel.RemoteConnections.Tests;

/// <summary>
/// The sandboxed helper (FreeRDPSandboxed) sets a session's options one property at a time; they
/// must land in the RDPSettings that Connect reads.
/// </summary>
public class SandboxedSessionTests
{
    [Fact]
    public void HelperPropertiesLandInTheSettingsConnectReads()
    {
        var session = new RDPSession
        {
            Host = "rdp.example.test",
            Port = 3390,
            KeyboardLayout = 0x409,
            BitmapCacheEnabled = false,
            DisableWallpaper = true,
            DisableThemes = true,
            AllowFontSmoothing = true,
        };
        session.Settings.Width = 1280;

        Assert.Equal("rdp.example.test", session.Settings.Host);
        Assert.Equal(3390u, session.Settings.Port);
        Assert.Equal(0x409u, session.Settings.KeyboardLayout);
        Assert.False(session.Settings.BitmapPersistence);
        Assert.Equal(NativeRdp.PERF_DISABLE_WALLPAPER | NativeRdp.PERF_DISABLE_THEMING | NativeRdp.PERF_ENABLE_FONT_SMOOTHING,
            session.Settings.PerformanceFlags);

        session.DisableThemes = false;
        Assert.Equal(NativeRdp.PERF_DISABLE_WALLPAPER | NativeRdp.PERF_ENABLE_FONT_SMOOTHING, session.Settings.PerformanceFlags);
        Assert.False(session.DisableThemes);
        Assert.True(session.AllowFontSmoothing);
        Assert.Equal(1280, session.Settings.Width);
    }
}
