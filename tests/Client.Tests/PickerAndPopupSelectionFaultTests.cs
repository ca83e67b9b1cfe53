using System.Reflection;
using AppKit;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client.Tests;

/// <summary>
/// A picker confirmed with nothing chosen, and pop-ups bound by their selected object that must show the
/// value the page loaded.
/// </summary>
public class PickerAndPopupSelectionFaultTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheCyberArkHostPickerConfirmedWithNothingChosenHandsOnNoHost()
    {
        var selectHost = typeof(CyberArkDashboardManager).GetMethod("SelectHost", BindingFlags.Static | BindingFlags.NonPublic)!;
        var shown = false;
        var observer = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.DidBecomeKeyNotification, notification =>
        {
            if ((notification.Object as NSWindow)?.WindowController is DialogWindowController { ContentController: SelectCyberArkHostViewController } dialog)
            {
                shown = true;
                typeof(DialogWindowController).GetMethod("butDefaultOK_Click", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(dialog, new object[] { null });
            }
        });
        try
        {
            var (host, connection) = ((string, Connection))selectHost.Invoke(null, new object[] { null, new[] { "server7.example" }, false })!;

            Assert.True(shown);
            Assert.Equal((null, null), (host, connection));
        }
        finally
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(observer);
        }
    }

    [Fact]
    public void TheServiceNowFilterPopupShowsTheLoadedMode()
    {
        var mode = StartedProgram.OnMain(() =>
        {
            var settings = MyAccountSettingsManager.GetUserSettings(EngineCurrencyManager.CurrentUIEngine, MyAccountSettingsSaveLocation.Local);
            var before = settings.ServiceNowFilterMode;
            settings.ServiceNowFilterMode = TicketingServiceFilterModes.Incident;
            try
            {
                var page = new ServiceNowMyAccountSettingsViewController(EngineCurrencyManager.CurrentUIEngine);
                _ = page.View;
                return page.ValueForKey(new NSString("ticketingServiceFilterModes")) as EnumValueModel;
            }
            finally
            {
                settings.ServiceNowFilterMode = before;
            }
        });

        Assert.Equal((int)TicketingServiceFilterModes.Incident, mode?.Value);
    }

    [Fact]
    public void TheTerminalKeyMapPopupsShowTheEditedMapsKeyAndModifier()
    {
        var (key, modifier) = StartedProgram.OnMain(() =>
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            var map = new TerminalCustomKeyMap { Key = TerminalCustomKeyMapKey.Comma, Modifier = TerminalCustomKeyMapModifier.Alt };
            var edit = new TerminalKeyMapEditViewController(engine, new TerminalCustomKeyMapModel(engine, map));
            _ = edit.View;
            return (edit.ValueForKey(new NSString("customKeyMap")) as EnumValueModel, edit.ValueForKey(new NSString("customKeyModifier")) as EnumValueModel);
        });

        Assert.Equal(((int)TerminalCustomKeyMapKey.Comma, (int)TerminalCustomKeyMapModifier.Alt), (key?.Value, modifier?.Value));
    }
}
