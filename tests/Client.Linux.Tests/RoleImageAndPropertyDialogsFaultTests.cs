using System.Reflection;
using Client.Utils;
using Client.Windows;
using Client.Windows.ImageManagement;
using Client.Windows.Management.Role;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A role's members listed by membership (members first), and the tick of the first row clicked: the member on that
    /// row leaves the role, and the user on the row below it stays out.
    /// </summary>
    [Fact]
    public void TheRoleListSortedByMembershipTicksTheClickedRowsUser()
    {
        Start();
        var alice = new RoleAssignment { UserId = Guid.NewGuid(), Name = "Alice" };
        var bob = new RoleAssignment { UserId = Guid.NewGuid(), Name = "Bob", IsMember = true };
        var dataSource = ConnectionManager.DataSource;
        var security = typeof(BaseConnectionDataSource).GetProperty(nameof(BaseConnectionDataSource.Security))!;
        var kept = security.GetValue(dataSource);
        gtk.Run(() =>
        {
            security.SetValue(dataSource, new RoleUsers { Users = [alice, bob] });
            try
            {
                var window = new RoleInfoAssignWindow(UserEntity.Create(), dataSource);
                Field<Gtk.TreeModelSort>(window, "sortModel").SetSortColumnId(0, Gtk.SortType.Ascending);
                var tick = Field<Gtk.TreeView>(window, "tvUserGroups").Columns.SelectMany(c => c.Cells).OfType<Gtk.CellRendererToggle>().First();
                GLib.Signal.Emit(tick, "toggled", "0");
                window.Destroy();
            }
            finally
            {
                security.SetValue(dataSource, kept);
            }
        });

        Assert.Equal((false, false), (alice.IsMember, bob.IsMember));
    }

    /// <summary>A security layer that lists the given users in a role.</summary>
    public class RoleUsers : SecuritySubDataSource
    {
        public RoleAssignment[] Users;

        public override RoleAssignment[] GetRoleAssignments(Guid roleId, UserEntity[] users = null) => Users;
    }

    /// <summary>
    /// A mandatory user name kept between 2 and 10 characters, changed to the password, which takes no length limit: it is
    /// saved with no limit.
    /// </summary>
    [Fact]
    public void AMandatoryPropertyWithoutLengthIsSavedWithNoLimit()
    {
        Start();
        var saved = gtk.Run(() =>
        {
            var window = new MandatoryPropertySettingsWindow([], ConnectionType.RDPConfigured, new MandatoryPropertyEntity(MandatoryProperty.Username, 2, 10));
            Assert.True(Field<Gtk.ComboBox>(window, "cbProperty").SelectValue<MandatoryPropertyEntity>(e => e.Property == MandatoryProperty.Password));
            Field<Gtk.Button>(window, "butOk").Click();
            var entity = window.MandatoryPropertyEntity;
            window.Destroy();
            return entity;
        });

        Assert.Equal((MandatoryProperty.Password, 0, 0), (saved.Property, saved.MinimumLength, saved.MaximumLength));
    }

    /// <summary>
    /// Two shared images in the same folder of a folder: the image manager's folder tree (built as its refresh builds it,
    /// from the images the vault holds) shows each folder once, under its parent.
    /// </summary>
    [Fact]
    public void TheImageManagerShowsASharedFolderOnce()
    {
        Start();
        EntryImageManagementWindow window = null;
        Exception error = null;
        gtk.Run(() => GLib.Idle.Add(() =>
        {
            try
            {
                window = new EntryImageManagementWindow();
            }
            catch (Exception e)
            {
                error = e;
            }

            return false;
        }));

        // The manager's reload of the vault checks the registration again when the entries changed; its warning is closed
        // as at the start.
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() =>
        {
            Gtk.Window.ListToplevels().OfType<Client.Windows.Messages.ActionsMessageDialog>().FirstOrDefault(d => d.Visible)?.Respond(Gtk.ResponseType.Ok);
            return window != null || error != null;
        }), TimeSpan.FromSeconds(30)));
        Assert.Null(error);
        // The shared images are the system vault's.
        var engine = gtk.Run(() => EngineCurrencyManager.DataSourceEngine.DataSource.GlobalVaultDataSource.Engine);
        var folders = new List<string>();
        gtk.Run(() =>
        {
            engine.LoadImageCache(
            [
                new Connection { ConnectionType = ConnectionType.Image, Name = "Flag one", Group = "Icons\\Flags" },
                new Connection { ConnectionType = ConnectionType.Image, Name = "Flag two", Group = "Icons\\Flags" },
            ]);
            try
            {
                typeof(EntryImageManagementWindow).GetMethod("LoadFolders", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(window, null);
                Field<Gtk.TreeStore>(window, "storeFolders").Foreach((model, path, iter) =>
                {
                    folders.Add(path.Depth + " " + model.GetValue(iter, 1));
                    return false;
                });
            }
            finally
            {
                engine.LoadImageCache(null);
                window.Destroy();
            }
        });

        Assert.Equal(["1 " + gtk.Run(() => Daldevel.RemoteDesktopManager.Properties.UIResources.lblAll), "2 Icons", "3 Flags"], folders);
    }

    /// <summary>An image already in the system vault, met by a migration: the question opens and answers the copy chosen.</summary>
    [Fact]
    public void TheDuplicateImageQuestionAnswersTheChoice()
    {
        Start();
        var answer = gtk.Run(() =>
        {
            using var window = new MigrateCustomImageDuplicateWindow(new Gdk.Pixbuf(Gdk.Colorspace.Rgb, true, 8, 16, 16), "Icons");
            GLib.Idle.Add(() =>
            {
                Field<Gtk.Button>(window, "butCreateCopy").Click();
                return false;
            });
            return window.Run();
        });

        Assert.Equal((int)ImageMigrationHelper.EImageDuplicateAction.CreateCopy, answer);
    }
}
