using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// Viewing a contact opens its tab; viewing another while that tab is open (its asset page still listening for
    /// option changes) opens a second, with no error from the GTK handlers of the editor it is built from.
    /// </summary>
    [Fact]
    public void ViewingContactsOpensTheirTabsWithoutErrors()
    {
        Start();
        var errors = new List<Exception>();
        GLib.UnhandledExceptionHandler handler = e => { errors.Add((Exception)e.ExceptionObject); e.ExitApplication = false; };
        GLib.ExceptionManager.UnhandledException += handler;
        try
        {
            var tabs = gtk.Run(() => EmbeddedViewManager.Children.Length);
            foreach (var name in new[] { "First contact", "Second contact" })
            {
                gtk.Run(() => ActionManager.ViewContact(new Connection { ConnectionType = ConnectionType.Contact, Name = name, OpenEmbedded = true }));
            }

            gtk.Settle();
            Assert.Empty(errors);
            var views = gtk.Run(() => EmbeddedViewManager.Children.Skip(tabs).Select(t => t.EmbeddedView).ToArray());
            Assert.Equal(2, views.Length);
            gtk.Run(() => views.ToList().ForEach(EmbeddedViewManager.Close));
        }
        finally
        {
            GLib.ExceptionManager.UnhandledException -= handler;
        }
    }
}
