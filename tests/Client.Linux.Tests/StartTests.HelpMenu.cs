using Client.Tests;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// Help's About window and the splash window with their art, and Help's web pages in the desktop's browser.
/// </summary>
public partial class StartTests
{
    /// <summary>
    /// Help > About opens the About window with its logo (the application's icon, scaled to 128 pixels); the splash window
    /// the start showed is closed once the program is ready, and a splash window opens with its logo.
    /// </summary>
    [Fact]
    public void TheAboutAndSplashWindowsOpenWithTheirLogo()
    {
        Start();
        var about = Run<AboutWindow>(() => ActionStateManager.AboutState.Command(EngineCurrencyManager.CurrentUIEngine, window));
        Assert.Equal(128, gtk.Run(() => Field<Gtk.Image>(about, "imgLogo").Pixbuf.Width));
        gtk.Run(() => about.Respond(Gtk.ResponseType.Close));

        Assert.True(SpinWait.SpinUntil(() => !gtk.Run(() => Gtk.Window.ListToplevels().Any(w => w is SplashScreenWindow && w.Visible)), TimeSpan.FromSeconds(10)));
        var splash = gtk.Run(() => new SplashScreenWindow(window));
        Assert.True(gtk.Run(() => splash.Visible && Descendants(splash).OfType<Gtk.Image>().Single().Pixbuf != null));
        gtk.Run(splash.Destroy);
    }

    /// <summary>
    /// Help > Product insights hands its page to the desktop's handler (xdg-open, here a script on the PATH that keeps
    /// the address it is handed).
    /// </summary>
    [Fact]
    public void HelpsWebPagesOpenInTheDesktopsBrowser()
    {
        Start();
        string bin = Directory.CreateTempSubdirectory("xdg-").FullName, opened = Path.Combine(bin, "opened"), path = Environment.GetEnvironmentVariable("PATH");
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" > {opened}.part && mv {opened}.part {opened}\n");
        Peers.Run("chmod", "755 " + Path.Combine(bin, "xdg-open"));
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            gtk.Run(() => ActionStateManager.ProductInsightsState.Command(EngineCurrencyManager.CurrentUIEngine, window));
            Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), TimeSpan.FromSeconds(15)));
            Assert.StartsWith("https://", File.ReadAllText(opened));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
            Directory.Delete(bin, true);
        }
    }
}
