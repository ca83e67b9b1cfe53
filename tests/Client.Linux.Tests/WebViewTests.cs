using Client.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;
using Gtk.Extras.Tests;

namespace Client.Linux.Tests;

/// <summary>
/// The program's web view over WebKitGTK (the native wrapper's stand-in, stubs/WebView): a page's script posts to a
/// handler registered by name, and the handler reads the message, as the onboarding dialog's handlers do.
/// </summary>
public class WebViewTests(GtkDisplay gtk)
{
    [Fact]
    public void APagesScriptMessageReachesTheHandlerRegisteredForIt()
    {
        string message = null;
        var window = gtk.Run(() =>
        {
            // The view reads the options and the system service as it is made; a start registers them, else these.
            if (Kernel.OptionService == null)
            {
                ServiceContainer.Register(typeof(IOptionService), new Daldevel.RemoteDesktopManager.Mac.OptionService());
                ServiceContainer.Register(typeof(ISystemService), new Daldevel.RemoteDesktopManager.Mac.SystemService());
            }

            var view = new WebView();
            view.RegisterScriptMessageHandler("navigateListener", (_, result) => message = WebView.GetJavascriptResultMessage(result));
            view.LoadHtml("<script>window.webkit.messageHandlers.navigateListener.postMessage('LocalDataSource//1');</script>");
            return gtk.Show(view);
        });

        Assert.True(SpinWait.SpinUntil(() => { gtk.Settle(); return message != null; }, TimeSpan.FromSeconds(30)));
        Assert.Equal("LocalDataSource//1", message);
        gtk.Run(window.Destroy);
    }
}
