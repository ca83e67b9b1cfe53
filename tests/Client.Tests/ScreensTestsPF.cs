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
public class ScreensTestsPF : IClassFixture<StartedProgram>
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
}
