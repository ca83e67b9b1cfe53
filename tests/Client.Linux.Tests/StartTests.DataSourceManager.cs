using Client.Views.Controls;
using Client.Views.DataSources;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

/// <summary>
/// A Hub data source added through File > Data Sources (its Add, the New data source dialog's Hub type and its editor):
/// the data sources the window stores on OK are copies of its rows (Clone, through each kind's Assign).
/// </summary>
public partial class StartTests
{
    [Fact]
    public void TheDataSourceManagerStoresANewHubDataSourcesHostAndUser()
    {
        Start();
        var local = ConnectionManager.DataSource;

        Later(() => UIManager.MainMenuManager.MnuDataSources.Execute(null, EventArgs.Empty));
        var manager = NextDialog<DataSourceOptionsWindow>();
        Later(() => Field<Gtk.Button>(manager, "butAdd").Click());
        var add = NextDialog<AddDataSourceWindow>();
        gtk.Run(() =>
        {
            var types = Field<Gtk.FlowBox>(add, "fbDataSources");
            types.SelectChild(types.Children.OfType<DataSourceEntry>().First(e => e.DataSource is HubConnectionDataSource { IsHubPersonal: false }));
            Field<Gtk.Button>(add, "butOk").Click();
        });
        var editor = NextDialog<DataSourceWindow>();
        gtk.Run(() =>
        {
            var view = Descendants(editor).OfType<HubConnectionView>().Single();
            Field<Gtk.Entry>(view, "txtName").Text = "Team hub";
            Field<Gtk.Entry>(view, "txtUsername").Text = "hubuser@example.test";
            Field<Gtk.Entry>(view, "txtHost").Text = "http://127.0.0.1:9";
            Named(editor, "lblSave").Click();
        });
        Assert.True(SpinWait.SpinUntil(() => gtk.Run(() => !editor.Visible && manager.CurrentDataSource is HubConnectionDataSource), TimeSpan.FromSeconds(10)));

        // OK with the local data source kept current stores the rows without opening the hub.
        gtk.Run(() =>
        {
            manager.CurrentDataSourceId = local.IDString;
            Named(manager, "butOk").Click();
        });
        Switched(() => ConnectionManager.DataSource.ID == local.ID);

        var stored = Assert.Single(gtk.Run(() => Kernel.OptionService.OptionSensitive.DataSourceList.OfType<HubConnectionDataSource>().Where(d => d.Name == "Team hub").ToArray()));
        Assert.Equal(("http://127.0.0.1:9", "hubuser@example.test", true), (stored.HubHost, stored.UserName, stored.UseDefaultDaldevelOnlineCredentials));
    }
}
