using System.Reflection;
using Client.Views.Connections.ConnectionSettings;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    [Fact]
    public void TheEntryEditorSavesANewAppleRemoteDesktopEntry()
    {
        Start();

        // The add action's steps once a type is chosen, as in the SSH entry's test.
        var entry = new Connection { ConnectionType = ConnectionType.AppleRemoteDesktop };
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        var editor = NextDialog<BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Studio Mac";
            var ard = Descendants(editor).OfType<ARDConnectionSettingsView>().Single();
            // A new entry's session mode (Virtual) shows as the virtual screen, as the save reads it back.
            Assert.True(Field<Gtk.RadioButton>(ard, "rbConnectToVirtualDisplay").Active);
            Field<Gtk.RadioButton>(ard, "rbShareTheDisplay").Active = true;
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID
            && c.VNC.ARDSessionSelectRequestType == ARDSessionSelectRequestType.ShareTheVirtualScreen)), TimeSpan.FromSeconds(30)));

        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }

    [Fact]
    public void TheEntryEditorSavesTheRdpPageOfANewRdpEntry()
    {
        Start();

        var entry = new Connection { ConnectionType = ConnectionType.RDPConfigured };
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            entry.RepositoryID = EngineCurrencyManager.CurrentUIEngine.RepositoryID;
            entry.IsPrivate = EngineCurrencyManager.CurrentUIEngine.IsPrivate;
            ActionManager.PrepareAddConnection(window, entry);
            ActionManager.AddConnection(entry, true, true, false);
            return false;
        }));
        var editor = NextDialog<BaseConnectionSettingsWindow>();
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Terminal server";
            var rdp = Descendants(editor).OfType<RDPConnectionSettingsView>().Single();
            // A new entry's host mode (None) is its own host: the page keeps the host typed.
            Field<Gtk.Entry>(rdp, "txtHost").Text = "terminal-server";
            Field<Gtk.CheckButton>(rdp, "chkConsole").Active = true;
            Field<Gtk.Button>(editor, "butSave").Click();
        });

        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => ConnectionManager.DataSource.Engine.Connections.Any(c => c.ID == entry.ID && c.Console && c.Url == "terminal-server")), TimeSpan.FromSeconds(30)));

        var warning = NextDialog<Client.Windows.Messages.ActionsMessageDialog>();
        gtk.Run(() => warning.Respond(Gtk.ResponseType.Ok));
    }

    [Fact]
    public void TheSettingsViewFactoryCreatesEveryEntryPageAsTheEditorAsks()
    {
        Start();

        // As the entry editor asks (engine, entry, edit mode), for a new entry of each page's kind; a page's warning is answered.
        var failures = new List<string>();
        foreach (var page in typeof(LinuxClient).Assembly.GetTypes())
        {
            foreach (var kind in page.GetCustomAttributes<EditorForTypeDescriptorAttribute>(false))
            {
                var descriptor = (IConnectionTypeDescriptor)Activator.CreateInstance(kind.TypeDescriptor);
                var entry = new Connection();
                if (descriptor is ConnectionTypeDescriptor typed)
                {
                    entry.ConnectionType = typed.ConnectionType;
                    typed.SetConnectionSubType(entry, typed.SubType);
                }

                var created = new TaskCompletionSource<Gtk.Widget>();
                gtk.Run(() => GLib.Idle.Add(() =>
                {
                    try { created.SetResult(SettingsViewFactories.SettingsView.Create(descriptor, EngineCurrencyManager.CurrentUIEngine, entry, ConnectionEditMode.New)); }
                    catch (Exception e) { created.SetException(e); }
                    return false;
                }));
                while (!((IAsyncResult)created.Task).AsyncWaitHandle.WaitOne(200))
                {
                    gtk.Run(() => Gtk.Window.ListToplevels().OfType<Gtk.Dialog>().Where(d => d.Visible).ToList().ForEach(d => d.Respond(Gtk.ResponseType.Ok)));
                }

                if (created.Task.Exception != null || created.Task.Result?.GetType() != page)
                {
                    failures.Add(page.Name + " for " + kind.TypeDescriptor.Name + ": " + (created.Task.Exception?.GetBaseException().Message ?? created.Task.Result?.GetType().Name));
                }
                else
                {
                    // Closed as its editor would be: a page that listens to the editor's option changes stops listening.
                    gtk.Run(() =>
                    {
                        if (created.Task.Result is Client.Interfaces.IOptionChangeDispatcher listener)
                        {
                            OptionChangeManager.UnregisterDispatcher(listener);
                        }

                        created.Task.Result.Destroy();
                    });
                }
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }
}
