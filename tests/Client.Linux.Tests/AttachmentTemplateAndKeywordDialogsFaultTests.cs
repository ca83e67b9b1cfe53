using System.Reflection;
using Client.Views;
using Client.Views.SystemSettings.PasswordManagementSystemSettings;
using Client.Windows;
using Client.Windows.Messages;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The forbidden password list exported to a folder no file can be written to (/proc) shows an error, instead of the
    /// write's exception leaving the save panel's callback.
    /// </summary>
    [Fact]
    public void ExportingTheForbiddenPasswordsToAReadOnlyFolderShowsAnError()
    {
        Start();
        var page = gtk.Run(() => new ForbiddenPasswordsSystemSettingsView(ConnectionManager.DataSource));
        Later(() => Field<Gtk.Button>(page, "butExport").Click());
        var panel = NextDialog<Gtk.FileChooserDialog>();
        var errors = WhileCaught(() =>
        {
            gtk.Run(() =>
            {
                panel.SetCurrentFolder("/proc");
                panel.CurrentName = "forbidden.txt";
                panel.Respond(Gtk.ResponseType.Accept);
            });
            SpinWait.SpinUntil(() => gtk.Run(() => Gtk.Window.ListToplevels().OfType<ActionsMessageDialog>().Any(d => d.Visible)), TimeSpan.FromSeconds(10));
        });

        Assert.Empty(errors);
        var message = NextDialog<ActionsMessageDialog>();
        Assert.Contains("forbidden.txt", gtk.Run(() => string.Join(" ", Descendants(message).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => message.Respond(Gtk.ResponseType.Ok));
        gtk.Run(page.Destroy);
    }

    /// <summary>An attachment's title cleared in its dialog is refused on OK, as an empty title, instead of saved.</summary>
    [Fact]
    public void AnAttachmentsTitleClearedInItsDialogIsRefused()
    {
        Start();
        var response = 0;
        Later(() =>
        {
            using var dialog = new AttachmentWindow(new AttachmentItem { Title = "Notes", Filename = "notes.txt" }, false, null);
            response = dialog.Run();
        });
        var attachment = NextDialog<AttachmentWindow>();
        gtk.Run(() => Field<Gtk.Entry>(attachment, "txtTitle").Text = string.Empty);
        Later(() => typeof(AttachmentWindow).GetMethod("OnButOk", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(attachment, [null, EventArgs.Empty]));

        var message = NextDialog<ActionsMessageDialog>();
        Assert.Contains(MsgResources.TheTitleIsRequired, gtk.Run(() => string.Join(" ", Descendants(message).OfType<Gtk.Label>().Select(l => l.Text))));
        gtk.Run(() => message.Respond(Gtk.ResponseType.Ok));
        gtk.Run(() => attachment.Respond(Gtk.ResponseType.Cancel));
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => response) != 0, TimeSpan.FromSeconds(10)));
        Assert.Equal((int)Gtk.ResponseType.Cancel, response);
    }

    /// <summary>A double-click on a template folder's row (which holds no template) edits nothing and raises nothing.</summary>
    [Fact]
    public void DoubleClickingATemplateFolderRowEditsNothing()
    {
        Start();
        TemplatesView view = null;
        Later(() => view = new TemplatesView(ConnectionManager.DataSource));
        // Loading the templates checks the registration; its warnings are closed as at the start.
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() =>
        {
            Gtk.Window.ListToplevels().OfType<ActionsMessageDialog>().FirstOrDefault(d => d.Visible)?.Respond(Gtk.ResponseType.Ok);
            return view != null;
        }), TimeSpan.FromSeconds(30)), "open: " + gtk.Run(() => string.Join(", ", Gtk.Window.ListToplevels().Where(w => w.Visible).Select(w => w.GetType().Name))));
        var errors = WhileCaught(() => gtk.Run(() =>
        {
            var template = new Connection { Name = "Lab server", ConnectionType = ConnectionType.SSHShell };
            template.Template.Folder = "Lab";
            template.Template.Description = string.Empty;
            view.Templates = [template];
            var tree = (Gtk.TreeView)typeof(TemplatesView).GetProperty("CurrentTree", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
            tree.Selection.SelectPath(new Gtk.TreePath("0"));
            tree.ActivateRow(new Gtk.TreePath("0"), tree.Columns[0]);
        }));

        gtk.Run(view.Destroy);
        Assert.Empty(errors);
    }

    /// <summary>The keyword checked while the search shows only it is the one checked, not the list's first.</summary>
    [Fact]
    public void AKeywordCheckedWhileTheSearchFiltersTheListIsTheOneChecked()
    {
        Start();
        Keyword alpha = new("alpha", false), beta = new("beta", false);
        gtk.Run(() =>
        {
            var window = new AddKeywordWindow([alpha, beta]);
            // The search field's text, applied as its handler does.
            Field<Gtk.SearchEntry>(window, "txtSearch").Text = "beta";
            Field<Gtk.TreeModelFilter>(window, "filterKeywords").Refilter();
            typeof(AddKeywordWindow).GetMethod("OnToggle", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, [null, new Gtk.ToggledArgs { Args = ["0"] }]);
            window.Destroy();
        });

        Assert.Equal((false, true), (alpha.Enabled, beta.Enabled));
    }

    /// <summary>Deleting the new folder's name, with the folder to be created, turns OK off.</summary>
    [Fact]
    public void DeletingTheNewFoldersNameTurnsOkOff()
    {
        Start();
        var ok = gtk.Run(() =>
        {
            var window = new AddFromTemplateGroupWindow("Lab server", "Servers", "Lab");
            Field<Gtk.Entry>(window, "txtFolderName").DeleteText(0, -1);
            var sensitive = Field<Gtk.Button>(window, "butOk").Sensitive;
            window.Destroy();
            return sensitive;
        });

        Assert.False(ok);
    }
}
