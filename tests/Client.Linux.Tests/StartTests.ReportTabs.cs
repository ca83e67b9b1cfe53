using Client.Interfaces;
using Client.Views.Controls;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// The vault's reports in their tabs: a report's tab closed from its header, and the analyzers' tabs with their view.
/// </summary>
public partial class StartTests
{
    /// <summary>
    /// The entries report's tab (no entry behind it) closes from its header's close button as an entry's tab does, with
    /// no error from the button's GTK handler (an uncaught one would end the program).
    /// </summary>
    [Fact]
    public void AReportsTabClosesFromItsHeader()
    {
        RunReport<ConnectionReportDescriptor>();
        var page = gtk.Run(() => (TabPage)EmbeddedViewManager.Children.Last(c => c.EmbeddedView is EmbeddedReportViewerView));
        var errors = WhileCaught(() => gtk.Run(() => Descendants(EmbeddedViewManager.GetTabHeader(page)).OfType<Gtk.Button>().Single().Click()));

        Assert.Empty(errors);
        Assert.DoesNotContain(gtk.Run(() => EmbeddedViewManager.Children), c => c == (IFormConnectionContainer)page);
    }

    /// <summary>
    /// Reports > Entry security analyzer, Password analyzer and Admin > Privileged session monitoring (their actions past
    /// the menu's checks) open tabs showing a view bound to their view model, which lays out with no error.
    /// </summary>
    [Fact]
    public void TheAnalyzersTabsShowTheirView()
    {
        Start();
        var engine = gtk.Run(() => EngineCurrencyManager.CurrentUIEngine);
        var before = gtk.Run(() => EmbeddedViewManager.Children.Length);
        var errors = WhileCaught(() =>
        {
            gtk.Run(() => ActionManager.ShowEntrySecurityAnalyzer(engine));
            gtk.Run(() => ActionManager.ShowPasswordAnalyzer(engine));
            gtk.Run(() => ActionManager.ShowPrivilegedSessionMonitoring(engine));
        });

        Assert.Empty(errors);
        var views = gtk.Run(() => EmbeddedViewManager.Children.Skip(before).Select(c => (Gtk.Widget)c.EmbeddedView).ToArray());
        Assert.Equal(3, views.Length);
        Assert.All(views, v => Assert.IsAssignableFrom<BaseAnalyzerViewModel>(gtk.Run(() => Descendants(v).OfType<AvaloniaWidget>().Single().View?.DataContext)));
        gtk.Run(() => views.Cast<IEmbeddedView>().ToList().ForEach(EmbeddedViewManager.Close));
    }

    // The errors GTK's handlers raise while the action runs and the loop settles after it (kept, so the program goes on).
    List<Exception> WhileCaught(Action action)
    {
        var errors = new List<Exception>();
        GLib.UnhandledExceptionHandler handler = e => { errors.Add((Exception)e.ExceptionObject); e.ExitApplication = false; };
        GLib.ExceptionManager.UnhandledException += handler;
        try
        {
            action();
            gtk.Settle();
        }
        finally
        {
            GLib.ExceptionManager.UnhandledException -= handler;
        }

        return errors;
    }
}
