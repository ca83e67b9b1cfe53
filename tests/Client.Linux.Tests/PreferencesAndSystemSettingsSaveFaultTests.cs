using Client.Utils;
using Client.Views.Preferences.SessionTypePreferences;
using Client.Views.Preferences.UserInterfacePreferences;
using Client.Views.SystemSettings.AdvancedSystemSettings;
using Client.Views.SystemSettings.ApplicationSystemSettings;
using Client.Views.SystemSettings.GeneralSystemSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Enums;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// The RDP preferences page, another authentication level picked and saved: the options hold that level.
    /// </summary>
    [Fact]
    public void TheRdpPreferencesSaveThePickedAuthenticationLevel()
    {
        Start();
        var before = gtk.Run(() => Kernel.OptionService.Options.RDPAuthenticationLevel);
        var picked = before == AuthentificationLevel.DontConnect ? AuthentificationLevel.WarnMe : AuthentificationLevel.DontConnect;
        try
        {
            var saved = gtk.Run(() =>
            {
                var page = new RDPSessionTypePreferencesView();
                Assert.True(Field<Gtk.ComboBox>(page, "cbAuthenticationLevel").SetValue(picked));
                Assert.True(page.Save());
                page.Destroy();
                return Kernel.OptionService.Options.RDPAuthenticationLevel;
            });

            Assert.Equal(picked, saved);
        }
        finally
        {
            gtk.Run(() => Kernel.OptionService.Options.RDPAuthenticationLevel = before);
        }
    }

    /// <summary>
    /// The tree view preferences opened a second time in the program, with the Windows-style navigation option on: the
    /// page shows it on, as the first did.
    /// </summary>
    [Fact]
    public void TheTreeViewPreferencesOpenedAgainShowTheSavedNavigationStyle()
    {
        Start();
        var before = gtk.Run(() => Kernel.OptionService.Options.WindowsStyleTreeNavigation);
        try
        {
            var shown = gtk.Run(() =>
            {
                Kernel.OptionService.Options.WindowsStyleTreeNavigation = true;
                new TreeViewUserInterfacePreferencesView().Destroy();
                var page = new TreeViewUserInterfacePreferencesView();
                var active = Field<Gtk.CheckButton>(page, "chkWindowsStyleTreeNavigation").Active;
                page.Destroy();
                return active;
            });

            Assert.True(shown);
        }
        finally
        {
            gtk.Run(() => Kernel.OptionService.Options.WindowsStyleTreeNavigation = before);
        }
    }

    /// <summary>
    /// The dashboard system settings, the session tabs mode picked and saved: the settings hold that mode.
    /// </summary>
    [Fact]
    public void TheDashboardSettingsSaveThePickedMode()
    {
        Start();
        var settings = new DataSourceSettings();
        Assert.True(gtk.Run(() =>
        {
            var page = new DashboardSystemSettingsView(EngineCurrencyManager.CurrentUIEngine);
            Assert.True(Field<Gtk.ComboBox>(page, "cbDashboardConfigurationMode").SetValue(DashboardConfigurationMode.SessionTabs));
            var result = page.Save(settings);
            page.Destroy();
            return result;
        }));

        Assert.Equal(DashboardConfigurationMode.SessionTabs, settings.DashboardConfigurationMode);
    }

    /// <summary>
    /// The ticketing service settings with a saved filter, cleared with the clear button and saved: no filter is kept.
    /// </summary>
    [Fact]
    public void TheTicketingSettingsSaveAClearedFilterAsNone()
    {
        Start();
        var settings = new DataSourceSettings
        {
            TicketingServiceType = TicketingServiceType.Jira,
            TicketingServiceServerUri = "https://tickets.example",
            TicketingServiceUsername = "helpdesk",
            TicketingServicePassword = "secret",
            TicketingServiceFilterID = "10042",
            TicketingServiceFilterName = "Open incidents",
        };
        Assert.True(gtk.Run(() =>
        {
            var page = new TicketingServiceSystemSettingsView(new SettingsOnly(settings));
            Field<Gtk.Button>(page, "butClear").Click();
            var result = page.Save(settings);
            page.Destroy();
            return result;
        }));

        Assert.Equal((string.Empty, string.Empty), (settings.TicketingServiceFilterID, settings.TicketingServiceFilterName));
    }

    /// <summary>
    /// The user template settings, drag and drop unticked, then the centralized user type picked (which locks the box)
    /// and saved: the template allows drag and drop, as a centralized template loads.
    /// </summary>
    [Fact]
    public void TheUserTemplateSettingsSaveACentralizedTemplateWithDragAndDrop()
    {
        Start();
        var settings = new DataSourceSettings();
        Assert.True(gtk.Run(() =>
        {
            var page = new UserTemplateSystemSettingsView(ConnectionManager.DataSource);
            Field<Gtk.CheckButton>(page, "chkAllowDragAndDrop").Active = false;
            Assert.True(Field<Gtk.ComboBox>(page, "cbUserType").SetValue(UserType.Centralized));
            var result = page.Save(settings);
            page.Destroy();
            return result;
        }));

        Assert.True(settings.UserTemplatesArray.Single().CustomSecurity.AllowDragAndDrop);
    }

    /// <summary>A data source that holds the given settings and nothing else.</summary>
    public class SettingsOnly(DataSourceSettings settings) : BaseConnectionDataSource
    {
        public override DataSourceCategory DataSourceCategory => default;
        public override DataSourceType DataSourceType => default;
        public override DataSourceUsage DataSourceUsage => default;
        public override string SvgName => string.Empty;
        public override string TypeName => string.Empty;
        public override bool DeleteConnection(Connection connection) => false;
        public override Connection[] GetConnections(ConnectionEngine engine = null) => [];
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null) => null;
        public override DataSourceSettings GetDataSourceSettings() => settings;
    }
}
