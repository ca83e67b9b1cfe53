using System.Reflection;
using Client.Utils;
using Client.Views.Management;
using Client.Views.Management.User;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A vault's description at 250 characters, and ten accented characters (two UTF-8 bytes each) typed at its end: the
    /// 256-character cap takes back only what was typed, and keeps the description as it was.
    /// </summary>
    [Fact]
    public void TheVaultDescriptionCapRemovesOnlyTheTypedAccentedText()
    {
        Start();
        var description = new string('a', 240) + "0123456789";
        var kept = gtk.Run(() =>
        {
            var page = new VaultGeneralSettingsView(EngineCurrencyManager.CurrentUIEngine, new RepositoryEntity { Name = "Accounting" });
            var buffer = Field<Gtk.TextView>(page, "txtDescription").Buffer;
            buffer.Text = description;
            buffer.PlaceCursor(buffer.EndIter);
            buffer.InsertAtCursor("éééééééééé");
            var text = buffer.Text;
            page.Destroy();
            return text;
        });

        Assert.Equal(description, kept);
    }

    /// <summary>
    /// A user with no stored access hours, for whom the administrator picks selected hours and saves without touching the
    /// times: the saved window starts at midnight and ends at 23:59.
    /// </summary>
    [Fact]
    public void SelectedHoursSavedUntouchedStartAtMidnight()
    {
        Start();
        var user = UserEntity.Create();
        var saved = gtk.Run(() =>
        {
            var page = new UserApplicationAccessSettingsView(user, ConnectionManager.DataSource);
            Assert.True(Field<Gtk.ComboBox>(page, "cbTimeOfDay").SetValue(TimeBasedConnectionUsageHours.SelectedHours));
            Assert.True(page.Save());
            page.Destroy();
            return user.UserSecurity.GetCustomSecurityObject();
        });

        Assert.Equal(("00:00:00", "23:59:00"), (saved.TimeBasedUsageStartTime, saved.TimeBasedUsageEndTime));
    }

    /// <summary>
    /// The security groups' search for a word of another group's description, over a group stored without a description:
    /// that group is hidden, with no error, and the other shown.
    /// </summary>
    [Fact]
    public void TheSecurityGroupSearchPassesOverAGroupWithoutDescription()
    {
        Start();
        var groups = new[] { new GroupInfoEntity { Name = "Operators", Description = null }, new GroupInfoEntity { Name = "Finance", Description = "Ledgers" } };
        var manager = DispatchProxy.Create<ISecurityManager, GroupsOnly>();
        ((GroupsOnly)(object)manager).Groups = groups;
        List<(string, bool)> rows = null;
        var errors = WhileCaught(() => gtk.Run(() =>
        {
            var view = new SecurityGroupsView(manager);
            Field<Gtk.Entry>(view, "txtSearch").Text = "ledger";
            rows = [];
            Field<Gtk.ListStore>(view, "storeSecurityGroups").Foreach((model, _, iter) =>
            {
                rows.Add(((string)model.GetValue(iter, 1), (bool)model.GetValue(iter, 4)));
                return false;
            });
            view.Destroy();
        }));

        Assert.Empty(errors);
        Assert.Equal([("Operators", false), ("Finance", true)], rows);
    }

    /// <summary>A security manager that holds the given groups and answers every other call with its type's default.</summary>
    public class GroupsOnly : DispatchProxy
    {
        public GroupInfoEntity[] Groups;

        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name == nameof(ISecurityManager.GetAllGroupInfos) ? Groups
            : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}
