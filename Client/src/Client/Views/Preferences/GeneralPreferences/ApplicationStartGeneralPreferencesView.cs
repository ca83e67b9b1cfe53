/*
 * Builds the startup settings page: the constructor fills the startup window state and update-type
 * combo boxes with localized values and preselects the stored options, and Save reads the active
 * rows back. Column 1 of each combo's list store holds the enum value that gets cast and saved.
 * The update-at-startup checkbox maps directly to its option.
 */
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.GeneralPreferences {
    public class ApplicationStartGeneralPreferencesView : BasePreferencesView, ISettingPage {
        /// <summary>
        /// These readonly fields start as null and are filled by builder.Autoconnect in the
        /// constructor.
        /// </summary>
        [UI] readonly CheckButton chkCheckUpdates = null;
        [UI] readonly ComboBox cbWindowState = null;
        [UI] readonly ComboBox cbUpdates = null;
        [UI] readonly ListStore windowStateStore = null;
        [UI] readonly ListStore updateStore = null;

        public ApplicationStartGeneralPreferencesView() : this(BuilderHelper.CreateBuilder()) { }

        private ApplicationStartGeneralPreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(ApplicationStartGeneralPreferencesView))) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "applicationStartGeneralGeneral";
            Title = UIResources.lblApplicationStart;

            // Preselects the stored window state; the dictionary supplies the label used for
            // Fullscreen.
            cbWindowState.PopulateLocalized(value => value == OptionManager.Options.StartupFormState, null,
                new Dictionary<StartupFormState, string> { { StartupFormState.Fullscreen, UIResources.lblFullscreen } });
            // Preselects the stored update type.
            cbUpdates.PopulateLocalized(value => value == OptionManager.Options.CheckForUpdateType,
                new[] { AutoUpdateType.NotificationOnly, AutoUpdateType.DownloadAndInstall });

            chkCheckUpdates.Active = OptionManager.Options.CheckForUpdateAtStartup;
        }

        public bool Save() {

            // The casts assume each combo uses the matching store as its model with the enum in
            // column 1; without an active row the option is left unchanged.
            if (cbWindowState.GetActiveIter(out TreeIter iter)) {
                OptionManager.Options.StartupFormState = (StartupFormState)windowStateStore.GetValue(iter, 1);
            }

            if (cbUpdates.GetActiveIter(out TreeIter updateIter)) {
                OptionManager.Options.CheckForUpdateType = (AutoUpdateType)updateStore.GetValue(updateIter, 1);
            }

            // Saved whatever the combo selections are.
            OptionManager.Options.CheckForUpdateAtStartup = chkCheckUpdates.Active;
            return true;
        }
    }
}
