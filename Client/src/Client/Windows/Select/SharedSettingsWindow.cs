/*
 * Dialog for editing shared settings of the current data source's user: three tree view filters
 * for archived, disabled and expired entries, the web browser extension mode and the PAM automatic
 * check-in choice. The values are read through SharedSettingsManager for the current user when the
 * dialog is built. OK builds settings for the three filters and the check-in choice and saves them
 * in one call through the engine.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.Select
{
    public class SharedSettingsWindow : BaseModalDialog
    {
        #region Controls

        [UI] private readonly CheckButton chkTreeViewHideArchivedEntries;
        [UI] private readonly CheckButton chkTreeViewHideDisabledEntries;
        [UI] private readonly CheckButton chkTreeViewHideExpiredEntries;
        [UI] private readonly ComboBox cbWebBrowserExtensionMode;
        [UI] private readonly ComboBox cbAutoCheckInPAM;
        [UI] private readonly ListStore storeExtensionMode;

        #endregion

        #region Constructors

        public SharedSettingsWindow()
            : this(BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/Options/SharedSettingsWindow.cs"))
        {
        }

        /// <summary>
        /// The root window object is fetched by its builder id, and Autoconnect then binds the [UI]
        /// fields and handlers.
        /// </summary>
        SharedSettingsWindow(Builder builret)
            : base(builret.GetRawOwnedObject("SharedSettingsWindow"))
        {
            builret.Autoconnect(this);

            BuilderHelper.Translate(this);

            // The user is null when there is no data source engine, and it is passed as is to
            // every lookup below.
            var user = EngineCurrencyManager.DataSourceEngine?.Context.User.UserEntity;

            // nameof gives the option property's name as the key, so the read here and the write
            // in OnOk use the same text.
            chkTreeViewHideArchivedEntries.Active = SharedSettingsManager.GetValue<bool>(nameof(OptionManager.Options.TreeViewHideArchivedEntries), user);
            chkTreeViewHideDisabledEntries.Active = SharedSettingsManager.GetValue<bool>(nameof(OptionManager.Options.TreeViewHideDisabledEntries), user);
            chkTreeViewHideExpiredEntries.Active = SharedSettingsManager.GetValue<bool>(nameof(OptionManager.Options.TreeViewHideExpiredEntries), user);
            // The predicate selects the item whose value equals the stored mode.
            cbWebBrowserExtensionMode.PopulateLocalized(mode => mode == SharedSettingsManager.GetValue<WebBrowserExtensionMode>(nameof(WebBrowserExtensionMode), user), new[] { WebBrowserExtensionMode.None }, null);
            // The literal "PamAutoCheckIn" must match the key written in OnOk.
            // This version's choices are ask, never and always (another version hid one and renamed another).
            cbAutoCheckInPAM.PopulateLocalized(SharedSettingsManager.GetValue<PamAutomaticCheckIn>("PamAutoCheckIn", user));
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each setting uses the same key as in the constructor. The whole array is handed to
        /// SaveSettings in one call with the window's engine.
        /// </summary>
        void OnOk(object sender, EventArgs args)
        {
            var settings = new[]
            {
                SharedSettingsManager.CreateSetting<bool>(nameof(OptionManager.Options.TreeViewHideArchivedEntries), chkTreeViewHideArchivedEntries.Active),
                SharedSettingsManager.CreateSetting<bool>(nameof(OptionManager.Options.TreeViewHideDisabledEntries), chkTreeViewHideDisabledEntries.Active),
                SharedSettingsManager.CreateSetting<bool>(nameof(OptionManager.Options.TreeViewHideExpiredEntries), chkTreeViewHideExpiredEntries.Active),
                SharedSettingsManager.CreateSetting<PamAutomaticCheckIn>("PamAutoCheckIn", cbAutoCheckInPAM.GetSelectedValue<PamAutomaticCheckIn>(-1))
            };

            SharedSettingsManager.SaveSettings(settings, Engine);
        }

        #endregion
    }
}
