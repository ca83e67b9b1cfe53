using System.Reflection;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// In the started program (on its local SQLite data source): the FTP entry's editor, and an entry saved as a template
/// then used to add an entry, through the actions the menu items call, acting as the user while the editor is key.
/// </summary>
public class FtpEditorAndTemplateTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void AnFtpEntryOpensInTheEntryEditor()
    {
        // With its host, which the FTP page beside the general page requires.
        var connection = new Connection { Name = "Files", ConnectionType = ConnectionType.Ftp, Ftp = { Host = "files" } };
        ConnectionManager.AddConnection(ConnectionManager.DataSource, connection);

        Assert.True(WhileTheEditorShows(connection.ID, (dialog, editor) =>
        {
            Assert.IsType<ConnectionViewController>(editor);
            Press(dialog, "butDefaultOK_Click");
        }, () => ActionManager.EditConnection(connection)));
    }

    /// <summary>
    /// Both answers to the menu's "local or shared" question: the template is listed in the Add from template menu's
    /// list, and adding from it makes an entry of its kind and host.
    /// </summary>
    [Fact]
    public void AnEntrySavedAsATemplateIsListedAndAddsAnEntry()
    {
        foreach (var local in new[] { true, false })
        {
            var entry = new Connection { Name = "Desk " + local, ConnectionType = ConnectionType.RDPConfigured, Url = "desk" + local };
            ConnectionManager.AddConnection(ConnectionManager.DataSource, entry);

            WhileTheEditorShows(null, (dialog, _) => Press(dialog, "butDefaultOK_Click"),
                () => { ActionManager.SaveAsTemplate([entry], local, string.Empty); return true; });

            var template = Assert.Single(Kernel.TemplateService.Templates.ToArray(), t => t.Url == "desk" + local);
            Assert.Equal(local, template.LocalTemplate);
            Assert.Single(Kernel.ConnectionService.Connections, c => c.Url == "desk" + local);

            Connection added = null;
            WhileTheEditorShows(null, (dialog, editor) =>
            {
                added = editor.Connection;
                Press(dialog, "butDefaultOK_Click");
            }, () => { GlobalManager.ContextMenuManager.AddFromTemplate(template.IDString); return true; });
            Assert.Equal((ConnectionType.RDPConfigured, "desk" + local), (added.ConnectionType, added.Url));
            Assert.Contains(Kernel.ConnectionService.Connections, c => c.ID == added.ID && c.ID != template.ID && c.ID != entry.ID);
        }
    }

    /// <summary>Runs action; when an entry's editor dialog (that entry's, when an ID is given) becomes key, user acts on it.</summary>
    static bool WhileTheEditorShows(Guid? id, Action<DialogWindowController, BaseConnectionViewController> user, Func<bool> action)
    {
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: ConnectionHostViewController host } dialog && (id == null || host.Connection.ID == id))
            {
                shown = true;
                user(dialog, (BaseConnectionViewController)typeof(ConnectionHostViewController).GetField("editor", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(host));
            }
        });
        try
        {
            var result = action();
            Assert.True(shown);
            return result;
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    static void Press(DialogWindowController dialog, string button) =>
        typeof(DialogWindowController).GetMethod(button, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
}
