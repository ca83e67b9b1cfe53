using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// The preferences window, as the Preferences menu item opens it (ActionManager.ShowOptions), and the data source
/// settings dialog, as ActionManager.EditDataSourceSettings opens it past its licence check (which stays in force).
/// </summary>
public class PreferencesAndDataSourceSettingsTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void ThePreferencesWindowSavesTheGeneralPagesSettingWhenClosed()
    {
        var window = StartedProgram.OnMain(() =>
        {
            ActionManager.ShowOptions();
            return (OptionsWindowController)AppKit.NSApplication.SharedApplication.KeyWindow.WindowController;
        });
        var general = (PagedPreferencesViewController)((List<BasePreferencesViewController>)typeof(OptionsWindowController)
            .GetField("preferencesViewControllers", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(window))![0];
        var page = ((TabPage<BasePreferencesViewController>[])typeof(PagedPreferencesViewController)
            .GetProperty("Pages", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(general))![0].ViewController;

        // The user ticks the General page's "share usage data" box (bound to model.shareUsageData) and closes the window.
        StartedProgram.OnMain(() => page.SetValueForKeyPath(NSNumber.FromBoolean(true), new NSString("model.shareUsageData")));
        StartedProgram.OnMain(() => window.Window.PerformClose(null));

        Assert.True(SerializationManager.LoadObjectFromFile<Option>(Kernel.FileService.CurrentOptionFileName, true).ShareUsageData);
    }

    [Fact]
    public void TheDataSourceSettingsOfflinePageSavesTheExpirationIntoTheDataSource()
    {
        var dataSource = ConnectionManager.DataSource;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController { ContentController: DataSourceSettingsViewController settings } dialog)
            {
                // The user picks the Offline page and sets its expiration field (bound to offlineModeExpiration), then OK.
                var pages = (Dictionary<string, Dictionary<string, BgalvoTecSourceSettingsViewController>>)typeof(DataSourceSettingsViewController)
                    .GetField("allSettings", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(settings)!;
                var offline = pages.Values.SelectMany(p => p.Values).OfType<DataSourceSettingsOfflineTabViewController>().Single();
                offline.SetValueForKeyPath(NSNumber.FromInt32(7), new NSString("dataSourceSettingsModel.offlineModeExpiration"));
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            // EditDataSourceSettings past its licence check.
            Assert.Equal(System.Windows.Forms.DialogResult.OK, StartedProgram.OnMain(() => new DataSourceSettingsViewController(dataSource).RunSheetForController()));
            StartedProgram.OnMain(() => ConnectionManager.RefreshDataSourceSettings());
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.Equal(7, dataSource.GetDataSourceSettings().OfflineModeExpiration);
    }

    [Fact]
    public void TheDataSourceSettingsCustomVariableEditorAcceptsAStoredVariablesName()
    {
        var dataSource = ConnectionManager.DataSource;
        Client.Scaffolds.DataSourceVariableModel variable = null;
        bool? okEnabled = null;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(AppKit.NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController { ContentController: DataSourceSettingsViewController settings } dialog)
            {
                // The Custom Variables page lists a variable stored as the editor stores it ("$SERVER$"); the user
                // selects it and clicks Edit, then closes the settings with Cancel.
                var pages = (Dictionary<string, Dictionary<string, BgalvoTecSourceSettingsViewController>>)typeof(DataSourceSettingsViewController)
                    .GetField("allSettings", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(settings)!;
                var tab = pages.Values.SelectMany(p => p.Values).OfType<DataSourceSettingsCustomVariablesTabViewController>().Single();
                var list = (AppKit.NSArrayController)typeof(DataSourceSettingsCustomVariablesTabViewController)
                    .GetProperty("acCustomVariables", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(tab)!;
                variable = new Client.Scaffolds.DataSourceVariableModel(new DataSourceVariable { Name = "$SERVER$", Value = "srv01" });
                list.AddObject(variable);
                list.SetSelectedObjects(new NSObject[] { variable });
                typeof(DataSourceSettingsCustomVariablesTabViewController).GetMethod("OnEditCustomVariablesClick", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(tab, new object[] { null });
                typeof(DialogWindowController).GetMethod("butDefaultCancel_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
            else if ((notification.Object as AppKit.NSWindow)?.WindowController is DialogWindowController { ContentController: EditDataSourceVariableViewController } editor)
            {
                // The edit dialog opens on the stored variable unchanged: its OK button is enabled, and OK keeps the name.
                okEnabled = editor.OKButton.Enabled;
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(editor, new object[] { null });
            }
        });
        try
        {
            StartedProgram.OnMain(() => new DataSourceSettingsViewController(dataSource).RunSheetForController());
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }

        Assert.True(okEnabled);
        Assert.Equal("$SERVER$", variable.Name);
    }
}
