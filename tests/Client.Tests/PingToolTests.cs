using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Tests;

/// <summary>
/// The ping tool: it opens the embedded ping view, which pings the entry's host.
/// </summary>
public class PingToolTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void ThePingToolShowsTheHostsReplyInItsEmbeddedView()
    {
        var entry = new Connection { Name = "Loopback", Host = "127.0.0.1" };
        // The ping timeout is the user's option (none is set in a new application folder).
        var timeout = Kernel.OptionService.PingTimeout;
        Kernel.OptionService.PingTimeout = 1000;
        try { StartedProgram.OnMain(() => SessionToolManager.Ping(entry, PingMode.Ping, false)); }
        finally { Kernel.OptionService.PingTimeout = timeout; }

        var view = StartedProgram.OnMain(() =>
        {
            var ping = EmbeddedViewManager.Children.Select(c => c.EmbeddedView).OfType<EmbeddedPingViewController>().Last();
            // The stand-in sends no appearance: the view is told it appeared, as the window system tells it.
            ping.ViewDidAppear();
            return ping.View.Subviews.OfType<NSTextView>().Single();
        });

        Assert.True(SpinWait.SpinUntil(() => StartedProgram.OnMain(() => view.Value).Contains("Reply from 127.0.0.1"), TimeSpan.FromSeconds(20)), StartedProgram.OnMain(() => view.Value));
    }
}
