/*
 * Edits the taskbar and tray-icon options through two visibility combo boxes and a set of
 * checkboxes, each of which mirrors one boolean in OptionManager.Options. The constructor binds
 * the builder objects and fills both combos with localized UIElementVisibility values,
 * preselecting the stored ones. It then copies each option into its checkbox. Save does the
 * reverse mapping, leaves a visibility option untouched when its combo has no active row, and then
 * asks TrayiconManager to refresh the indicator. The load list and the save list must stay paired
 * field for field, because nothing else links a checkbox to its option.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Gtk;
using Client.Managers;
using TrayiconManager = Client.Managers.TrayiconManager;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class TaskbarUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Index of the list-store column that Save reads the selected row's value from; Save casts
        /// that content to UIElementVisibility, so this must be the column holding the enum value.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Variable Declarations

        [Builder.Object]
        private readonly ComboBox cbTrayiconVisibility;

        [Builder.Object]
        private readonly ListStore storeTrayiconVisibility;

        [Builder.Object]
        private readonly ComboBox cbTaskbarVisibility;

        [Builder.Object]
        private readonly ListStore storeTaskbarVisibility;

        [Builder.Object]
        private readonly CheckButton chkMinimizeOnClose;

        [Builder.Object]
        private readonly CheckButton chkAlwaysRestoreWhenOpeningExternal;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeSessions;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeOpenedSessions;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeAdhocRDP;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeRestore;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeMaximize;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeDataSources;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeVaults;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeQuickConnect;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeExternalTools;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludeMostRecentlyUsed;

        [Builder.Object]
        private readonly CheckButton chkTrayiconIncludePlayList;

        [Builder.Object]
        private readonly CheckButton chkShowOnlyFavoriteInTrayIcon;

        [Builder.Object]
        private readonly CheckButton chkShowCredentialInTrayicon;
        #endregion

        /// <summary>
        /// Each construction calls BuilderHelper.CreateBuilder and hands the result to the private
        /// constructor, which takes its root object and widgets from it.
        /// </summary>
        public TaskbarUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private TaskbarUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("TaskbarUserInterfacePreferencesView"))
        {
            // Binds every Builder.Object field by name; all later lines dereference those fields,
            // so this call must come first.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "taskbar";
            Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butTrayiconTaskbar;

            // Each combo is filled from UIElementVisibility, and the predicate marks the value
            // equal to the stored option, so the combo opens on the current setting.
            this.PopulateLocalized<UIElementVisibility>(cbTaskbarVisibility, value => value == OptionManager.Options.TaskbarVisibility);
            this.PopulateLocalized<UIElementVisibility>(cbTrayiconVisibility, value => value == OptionManager.Options.TrayiconVisibility);

            chkMinimizeOnClose.Active = OptionManager.Options.MinimizeOnClose;
            chkShowOnlyFavoriteInTrayIcon.Active = OptionManager.Options.ShowOnlyFavoriteInTrayIcon;
            chkShowCredentialInTrayicon.Active = OptionManager.Options.ShowCredentialInTrayIcon;
            chkTrayiconIncludeAdhocRDP.Active = OptionManager.Options.TrayiconIncludeAdhocRDP;
            chkTrayiconIncludeMaximize.Active = OptionManager.Options.TrayiconIncludeMaximize;
            chkTrayiconIncludeOpenedSessions.Active = OptionManager.Options.TrayiconIncludeOpenedSessions;
            chkTrayiconIncludeRestore.Active = OptionManager.Options.TrayiconIncludeRestore;
            chkTrayiconIncludeSessions.Active = OptionManager.Options.TrayiconIncludeSessions;
            chkTrayiconIncludeDataSources.Active = OptionManager.Options.TrayiconIncludeDataSources;
            chkTrayiconIncludeVaults.Active = OptionManager.Options.TrayiconIncludeVaults;
            chkTrayiconIncludeQuickConnect.Active = OptionManager.Options.TrayiconIncludeQuickConnect;
            chkTrayiconIncludeExternalTools.Active = OptionManager.Options.TrayiconIncludeExternalTools;
            // The most-recently-used checkbox is backed by the TrayiconIncludeSELROVIA option, and
            // Save writes it back to the same option.
            chkTrayiconIncludeMostRecentlyUsed.Active = OptionManager.Options.TrayiconIncludeSELROVIA;
            chkTrayiconIncludePlayList.Active = OptionManager.Options.TrayiconIncludePlayList;
            chkAlwaysRestoreWhenOpeningExternal.Active = OptionManager.Options.AlwaysRestoreWhenOpeningExternal;
        }

        public bool Save()
        {
            // GetActiveIter returns false when no row is selected; in that case TaskbarVisibility
            // keeps its old value instead of being overwritten.
            if (cbTaskbarVisibility.GetActiveIter(out var iter))
            {
                // The iter comes from the combo but is read against storeTaskbarVisibility, so
                // this relies on that store being the combo's model.
                OptionManager.Options.TaskbarVisibility = (UIElementVisibility)storeTaskbarVisibility.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            // Same rule for the tray icon: an unselected combo leaves TrayiconVisibility
            // unchanged.
            if (cbTrayiconVisibility.GetActiveIter(out var iter2))
            {
                OptionManager.Options.TrayiconVisibility = (UIElementVisibility)storeTrayiconVisibility.GetValue(iter2, COMBOBOX_COLUMN_VALUE);
            }

            OptionManager.Options.ShowOnlyFavoriteInTrayIcon = chkShowOnlyFavoriteInTrayIcon.Active;
            OptionManager.Options.ShowCredentialInTrayIcon = chkShowCredentialInTrayicon.Active;
            OptionManager.Options.TrayiconIncludeAdhocRDP = chkTrayiconIncludeAdhocRDP.Active;
            OptionManager.Options.TrayiconIncludeMaximize = chkTrayiconIncludeMaximize.Active;
            OptionManager.Options.TrayiconIncludeOpenedSessions = chkTrayiconIncludeOpenedSessions.Active;
            OptionManager.Options.TrayiconIncludeRestore = chkTrayiconIncludeRestore.Active;
            OptionManager.Options.TrayiconIncludeSessions = chkTrayiconIncludeSessions.Active;
            OptionManager.Options.TrayiconIncludeDataSources = chkTrayiconIncludeDataSources.Active;
            OptionManager.Options.TrayiconIncludeVaults = chkTrayiconIncludeVaults.Active;
            OptionManager.Options.TrayiconIncludeQuickConnect = chkTrayiconIncludeQuickConnect.Active;
            OptionManager.Options.TrayiconIncludeExternalTools = chkTrayiconIncludeExternalTools.Active;
            OptionManager.Options.TrayiconIncludeSELROVIA = chkTrayiconIncludeMostRecentlyUsed.Active;
            OptionManager.Options.TrayiconIncludePlayList = chkTrayiconIncludePlayList.Active;
            OptionManager.Options.AlwaysRestoreWhenOpeningExternal = chkAlwaysRestoreWhenOpeningExternal.Active;
            OptionManager.Options.MinimizeOnClose = chkMinimizeOnClose.Active;

            // Runs after every option is written, so the refreshed tray indicator reads the saved
            // values rather than the old ones.
            TrayiconManager.RefreshIndicator();

            // Always true; nothing on this page is rejected.
            return true;
        }
    }
}
