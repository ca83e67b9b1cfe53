/*
 * Shows shared settings for hiding tree view entries, for the web browser extension mode and for
 * PAM automatic check-in, each filled from the value stored for the current user. OnOk builds
 * settings from the three check boxes and the PAM combo and saves them together through the
 * dialog's Engine.
 */
using System;

using Client.Helpers;
using Client.Utils;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;

using Gtk;

using ListStore = Gtk.ListStore;

namespace Client.Windows.Select;

public class SharedSettingsWindow : BaseModalDialog
{
    [UI] private readonly CheckButton chkTreeViewHideArchivedEntries;
    [UI] private readonly CheckButton chkTreeViewHideDisabledEntries;
    [UI] private readonly CheckButton chkTreeViewHideExpiredEntries;
    [UI] private readonly ComboBox cbWebBrowserExtensionMode;
    [UI] private readonly ComboBox cbAutoCheckInPAM;

    [UI] private readonly ListStore storeExtensionMode;

    public SharedSettingsWindow() : this(BuilderHelper.CreateBuilder())
    {
    }

    private SharedSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("SharedSettingsWindow"))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        // The user is null when there is no current data source engine, because the ?. stops the
        // chain at that point.
        var user = EngineCurrencyManager.DataSourceEngine?.Context.User.UserEntity;
        // Each value is read by a string key; OnOk uses the same keys when saving.
        chkTreeViewHideArchivedEntries.Active = SharedSettingsManager.GetValue<bool>("TreeViewHideArchivedEntries", user);
        chkTreeViewHideDisabledEntries.Active = SharedSettingsManager.GetValue<bool>("TreeViewHideDisabledEntries", user);
        chkTreeViewHideExpiredEntries.Active = SharedSettingsManager.GetValue<bool>("TreeViewHideExpiredEntries", user);
        // The predicate is true only for the mode equal to the stored value.
        cbWebBrowserExtensionMode.PopulateLocalized<WebBrowserExtensionMode>(mode =>
            mode == SharedSettingsManager.GetValue<WebBrowserExtensionMode>("WebBrowserExtensionMode", user),
            new[] { WebBrowserExtensionMode.SessionOnly });

        cbAutoCheckInPAM.PopulateLocalized<PamAutomaticCheckIn>(
            SharedSettingsManager.GetValue<PamAutomaticCheckIn>("PamAutoCheckIn", user),
            new[] { PamAutomaticCheckIn.OnDisconnect },
            new() { { PamAutomaticCheckIn.Disable, LocalizationManager.GetEnumText(PamAutomaticCheckIn.OnDisconnect) } });
    }

    private void OnOk(object sender, EventArgs args)
    {
        // Settings are created from the current control states and saved in one call.
        SharedSettingsManager.SaveSettings(new[]
        {
            SharedSettingsManager.CreateSetting("TreeViewHideArchivedEntries", chkTreeViewHideArchivedEntries.Active),
            SharedSettingsManager.CreateSetting("TreeViewHideDisabledEntries", chkTreeViewHideDisabledEntries.Active),
            SharedSettingsManager.CreateSetting("TreeViewHideExpiredEntries", chkTreeViewHideExpiredEntries.Active),
            SharedSettingsManager.CreateSetting("PamAutoCheckIn", cbAutoCheckInPAM.GetSelectedValue<PamAutomaticCheckIn>())
        }, Engine);
    }
}
