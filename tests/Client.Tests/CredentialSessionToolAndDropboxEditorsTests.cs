using System.Reflection;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// A credential, a session tool and a Dropbox entry added from the menu's action in the started program: each opens the
/// editor marked for its kind (under either of the kind's names), and is stored in the local data source under the name typed.
/// </summary>
public class CredentialSessionToolAndDropboxEditorsTests : IClassFixture<StartedProgram>
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void EachOpensTheEditorMarkedForItsKindAndIsStoredUnderTheNameTyped()
    {
        var credential = Add("CredDefault");
        var tool = Add("ShellScript");
        var dropbox = Add("DropBoxExplorer");

        Assert.IsType<ConnectionCredentialsViewController>(credential.Editor);
        Assert.IsType<ConnectionSessionToolViewController>(tool.Editor);
        Assert.IsType<ConnectionViewController>(dropbox.Editor);
        var stored = StartedProgram.OnMain(() =>
        {
            var engine = EngineCurrencyManager.DataSourceEngine;
            engine.ConnectionCacheID = null;
            engine.InternalConnectionList.Clear();
            Kernel.ConnectionService.RefreshConnections();
            return Kernel.ConnectionService.Connections.ToArray();
        });
        Assert.Contains(stored, c => c.Name == credential.Name && c.ConnectionType == ConnectionType.CredentialEntry);
        Assert.Contains(stored, c => c.Name == tool.Name && c.ConnectionType == ConnectionType.Tool);
        Assert.Contains(stored, c => c.Name == dropbox.Name && c.ConnectionType == ConnectionType.DropBoxExplorer);
    }

    /// <summary>Clicks the type in the add dialog (by its template), OK, types a name in the editor that opens (and the
    /// account's e-mail the Dropbox page asks for), OK.</summary>
    static (BaseConnectionViewController Editor, string Name) Add(string type)
    {
        BaseConnectionViewController editor = null;
        var name = "Added " + type + " " + Guid.NewGuid();
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is not DialogWindowController dialog)
            {
                return;
            }
            if (dialog.ContentController is AddConnectionViewController add)
            {
                var types = (NSArrayController)typeof(AddConnectionViewController).GetProperty("acTypes", Private)!.GetValue(add)!;
                types.SetSelectedObjects(new[] { types.ArrangedObjects().First(o => ((BindingNode)o).GetContentObject<ConnectionItemView>().DefaultTemplateId == type) });
            }
            else if (dialog.ContentController is ConnectionHostViewController host)
            {
                editor = (BaseConnectionViewController)typeof(ConnectionHostViewController).GetField("editor", Private)!.GetValue(host);
                editor!.ConnectionModel.Name = name;
                if (typeof(ConnectionHostViewController).GetField("settings", Private)!.GetValue(host) is DropBoxConnectionSettingsViewController dropbox)
                {
                    ((NSTextField)typeof(DropBoxConnectionSettingsViewController).GetProperty("txtEmail", Private)!.GetValue(dropbox)!).StringValue = "alice@example.com";
                }
            }
            typeof(DialogWindowController).GetMethod("butDefaultOK_Click", Private)!.Invoke(dialog, new object[] { null });
        });
        try
        {
            StartedProgram.OnMain(() => ActionManager.AddEntry(new VirtualConnectionSource()));
            return (editor, name);
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }
}
