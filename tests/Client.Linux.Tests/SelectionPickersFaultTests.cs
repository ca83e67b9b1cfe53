using System.Reflection;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The role browser given a user group and a user, then told to hide user groups (as the recipient pickers do once
    /// it is built, with no search typed): the group's row is hidden and the user's stays.
    /// </summary>
    [Fact]
    public void TheRoleBrowserHidesUserGroupsWhenToldAfterItIsBuilt()
    {
        Start();
        var shown = gtk.Run(() =>
        {
            var window = new SecurityRoleBrowserWindow(EngineCurrencyManager.CurrentUIEngine);
            var add = typeof(SecurityRoleBrowserWindow).GetMethod("AddToList", BindingFlags.Instance | BindingFlags.NonPublic)!;
            add.Invoke(window, [new BaseGrantPermissionWindow.UserRoleItem { Name = "Admins", ID = Guid.NewGuid(), IsRole = true }]);
            add.Invoke(window, [new BaseGrantPermissionWindow.UserRoleItem { Name = "Ann", ID = Guid.NewGuid() }]);
            window.HideUserGroups = true;
            var rows = new Dictionary<string, bool>();
            Field<Gtk.ListStore>(window, "storeRoles").Foreach((model, _, iter) =>
            {
                rows[(string)model.GetValue(iter, 1)] = (bool)model.GetValue(iter, 5);
                return false;
            });
            window.Destroy();
            return rows;
        });

        Assert.Equal((false, true), (shown["Admins"], shown["Ann"]));
    }

    /// <summary>
    /// KeePass entries "Corp\Web\site" and "Web\mail": the second one's group "Web" is a top-level folder of its own, not
    /// the folder Web nested under Corp.
    /// </summary>
    [Fact]
    public void AKeePassEntryIsNotFiledUnderANestedFolderOfItsGroupsName()
    {
        Start();
        var topLevel = gtk.Run(() =>
        {
            var window = new SelectKeePassEntryWindow(new KeePassSettings { FilteredAccountList = [new KeePassAccount("1", "Corp\\Web\\site"), new KeePassAccount("2", "Web\\mail")] });
            var names = new List<string>();
            Field<Gtk.TreeStore>(window, "credentialStore").Foreach((model, path, iter) =>
            {
                if (path.Depth == 1)
                {
                    names.Add((string)model.GetValue(iter, 1));
                }

                return false;
            });
            window.Destroy();
            return names;
        });

        Assert.Equal(["Corp", "Web"], topLevel);
    }

    /// <summary>
    /// KeePass entries "Corp\Servers\web" and "Home\Servers\nas": each group keeps its own Servers folder, so each group
    /// holds one entry.
    /// </summary>
    [Fact]
    public void KeePassFoldersOfTheSameNameInTwoGroupsStayApart()
    {
        Start();
        var entries = gtk.Run(() =>
        {
            var window = new SelectKeePassEntryWindow(new KeePassSettings { FilteredAccountList = [new KeePassAccount("1", "Corp\\Servers\\web"), new KeePassAccount("2", "Home\\Servers\\nas")] });
            var counts = new List<string>();
            var store = Field<Gtk.TreeStore>(window, "credentialStore");
            store.Foreach((model, path, iter) =>
            {
                if (path.Depth == 1)
                {
                    var accounts = 0;
                    store.Foreach((_, inner, innerIter) =>
                    {
                        if (inner.IsDescendant(path) && store.GetValue(innerIter, 2) is KeePassAccount)
                        {
                            accounts++;
                        }

                        return false;
                    });
                    counts.Add(model.GetValue(iter, 1) + " " + accounts);
                }

                return false;
            });
            window.Destroy();
            return counts;
        });

        Assert.Equal(["Corp 1", "Home 1"], entries);
    }

    /// <summary>
    /// One favourite folder, "Work\Servers": the folder picker's row Work, chosen, gives "Work", not the nested folder that
    /// made the row.
    /// </summary>
    [Fact]
    public void TheFavouriteFolderPickersIntermediateRowGivesItsOwnPath()
    {
        Start();
        var field = typeof(FavoriteManager).GetField("folderContainer", BindingFlags.Static | BindingFlags.NonPublic)!;
        var kept = gtk.Run(() => field.GetValue(null));
        var chosen = gtk.Run(() =>
        {
            var container = new FavoriteFolderContainer();
            container.Folders.Add(new FavoriteFolder("Work\\Servers"));
            field.SetValue(null, container);
            try
            {
                var window = new SelectFavoriteFolderWindow();
                Field<Client.Views.Controls.ConnectionTreeView>(window, "treeFolders").Selection.SelectPath(new Gtk.TreePath("0:0"));
                var folder = window.CurrentCustomFolder;
                window.Destroy();
                return folder;
            }
            finally
            {
                field.SetValue(null, kept);
            }
        });

        Assert.Equal("Work", chosen);
    }

    /// <summary>An entry picker with nothing selected, a row activated: the picker does not answer OK.</summary>
    [Fact]
    public void TheEntryPickerDoesNotAnswerOkWithNoEntrySelected()
    {
        Start();
        var responses = gtk.Run(() =>
        {
            var answered = new List<int>();
            var window = new SelectEntryWindow();
            window.LoadConnectionList([]);
            window.Response += (_, args) => answered.Add((int)args.ResponseId);
            typeof(SelectEntryWindow).GetMethod("OnRowActivated", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(window, [null, null]);
            window.Destroy();
            return answered;
        });

        Assert.Empty(responses);
    }
}
