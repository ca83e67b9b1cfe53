/*
 * Tray icon and taskbar preferences page. The constructor builds the widgets from the builder
 * definition, fills both visibility combo boxes through PopulateLocalized with predicates matching
 * the stored UIElementVisibility values, and copies fifteen boolean options into their check
 * boxes. Save reads the selected combo rows back from their list stores, writes every check box to
 * its option, then asks TrayiconManager to refresh the indicator. Loading and saving share only
 * the global OptionManager.Options object; nothing is cached on the page between the two.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class TaskbarUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Index of the list store column that holds the enum value for each combo row; Save casts
        /// what it reads from this column to UIElementVisibility, so both stores must keep the
        /// value in column 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [UI] private readonly ComboBox cbTrayiconVisibility;
        [UI] private readonly ListStore storeTrayiconVisibility;
        [UI] private readonly ComboBox cbTaskbarVisibility;
        [UI] private readonly ListStore storeTaskbarVisibility;
        [UI] private readonly CheckButton chkMinimizeOnClose;
        [UI] private readonly CheckButton chkAlwaysRestoreWhenOpeningExternal;
        [UI] private readonly CheckButton chkTrayiconIncludeSessions;
        [UI] private readonly CheckButton chkTrayiconIncludeOpenedSessions;
        [UI] private readonly CheckButton chkTrayiconIncludeAdhocRDP;
        [UI] private readonly CheckButton chkTrayiconIncludeRestore;
        [UI] private readonly CheckButton chkTrayiconIncludeMaximize;
        [UI] private readonly CheckButton chkTrayiconIncludeDataSources;
        [UI] private readonly CheckButton chkTrayiconIncludeVaults;
        [UI] private readonly CheckButton chkTrayiconIncludeQuickConnect;
        [UI] private readonly CheckButton chkTrayiconIncludeExternalTools;
        [UI] private readonly CheckButton chkTrayiconIncludeMostRecentlyUsed;
        [UI] private readonly CheckButton chkTrayiconIncludePlayList;
        [UI] private readonly CheckButton chkShowOnlyFavoriteInTrayIcon;
        [UI] private readonly CheckButton chkShowCredentialInTrayicon;

        public TaskbarUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private TaskbarUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("TaskbarUserInterfacePreferencesView"))
        {
            // Autoconnect binds the [UI] fields, so it has to run before the constructor touches
            // any of them.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.Name = "taskbar";
            this.Title = UIResources.butTrayiconTaskbar;

            // Each lambda returns true only for the enum value currently stored in the options,
            // singling out the saved setting among the candidates PopulateLocalized offers.
            this.cbTaskbarVisibility.PopulateLocalized(value => value == OptionManager.Options.TaskbarVisibility);
            this.cbTrayiconVisibility.PopulateLocalized(value => value == OptionManager.Options.TrayiconVisibility);

            this.chkMinimizeOnClose.Active = OptionManager.Options.MinimizeOnClose;
            this.chkShowOnlyFavoriteInTrayIcon.Active = OptionManager.Options.ShowOnlyFavoriteInTrayIcon;
            this.chkShowCredentialInTrayicon.Active = OptionManager.Options.ShowCredentialInTrayIcon;
            this.chkTrayiconIncludeAdhocRDP.Active = OptionManager.Options.TrayiconIncludeAdhocRDP;
            this.chkTrayiconIncludeMaximize.Active = OptionManager.Options.TrayiconIncludeMaximize;
            this.chkTrayiconIncludeOpenedSessions.Active = OptionManager.Options.TrayiconIncludeOpenedSessions;
            this.chkTrayiconIncludeRestore.Active = OptionManager.Options.TrayiconIncludeRestore;
            this.chkTrayiconIncludeSessions.Active = OptionManager.Options.TrayiconIncludeSessions;
            this.chkTrayiconIncludeDataSources.Active = OptionManager.Options.TrayiconIncludeDataSources;
            this.chkTrayiconIncludeVaults.Active = OptionManager.Options.TrayiconIncludeVaults;
            this.chkTrayiconIncludeQuickConnect.Active = OptionManager.Options.TrayiconIncludeQuickConnect;
            this.chkTrayiconIncludeExternalTools.Active = OptionManager.Options.TrayiconIncludeExternalTools;
            // The Most Recently Used check box is backed by the TrayiconIncludeSELROVIA option;
            // Save writes it back to the same option, so the pairing must stay identical in both
            // places.
            this.chkTrayiconIncludeMostRecentlyUsed.Active = OptionManager.Options.TrayiconIncludeSELROVIA;
            this.chkTrayiconIncludePlayList.Active = OptionManager.Options.TrayiconIncludePlayList;
            this.chkAlwaysRestoreWhenOpeningExternal.Active = OptionManager.Options.AlwaysRestoreWhenOpeningExternal;
        }

        public bool Save()
        {
            // GetActiveIter returns false when no row is selected, and then the stored
            // TaskbarVisibility is left unchanged rather than reset; the tray icon combo below
            // follows the same rule.
            if (this.cbTaskbarVisibility.GetActiveIter(out var iter))
            {
                // The cast assumes column COMBOBOX_COLUMN_VALUE holds a boxed UIElementVisibility;
                // any other type stored there makes the cast throw.
                OptionManager.Options.TaskbarVisibility = (UIElementVisibility) storeTaskbarVisibility.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            if (this.cbTrayiconVisibility.GetActiveIter(out iter))
            {
                OptionManager.Options.TrayiconVisibility = (UIElementVisibility) storeTrayiconVisibility.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            // Check boxes are written unconditionally, even when unchanged, so every option below
            // ends up equal to the widget state at save time.
            OptionManager.Options.ShowOnlyFavoriteInTrayIcon = this.chkShowOnlyFavoriteInTrayIcon.Active;
            OptionManager.Options.ShowCredentialInTrayIcon = this.chkShowCredentialInTrayicon.Active;
            OptionManager.Options.TrayiconIncludeAdhocRDP = this.chkTrayiconIncludeAdhocRDP.Active;
            OptionManager.Options.TrayiconIncludeMaximize = this.chkTrayiconIncludeMaximize.Active;
            OptionManager.Options.TrayiconIncludeOpenedSessions = this.chkTrayiconIncludeOpenedSessions.Active;
            OptionManager.Options.TrayiconIncludeRestore = this.chkTrayiconIncludeRestore.Active;
            OptionManager.Options.TrayiconIncludeSessions = this.chkTrayiconIncludeSessions.Active;
            OptionManager.Options.TrayiconIncludeDataSources = this.chkTrayiconIncludeDataSources.Active;
            OptionManager.Options.TrayiconIncludeVaults = this.chkTrayiconIncludeVaults.Active;
            OptionManager.Options.TrayiconIncludeQuickConnect = this.chkTrayiconIncludeQuickConnect.Active;
            OptionManager.Options.TrayiconIncludeExternalTools = this.chkTrayiconIncludeExternalTools.Active;
            OptionManager.Options.TrayiconIncludeSELROVIA = this.chkTrayiconIncludeMostRecentlyUsed.Active;
            OptionManager.Options.TrayiconIncludePlayList = this.chkTrayiconIncludePlayList.Active;
            OptionManager.Options.AlwaysRestoreWhenOpeningExternal = this.chkAlwaysRestoreWhenOpeningExternal.Active;
            OptionManager.Options.MinimizeOnClose = this.chkMinimizeOnClose.Active;

            // Runs after all options are written so the indicator is rebuilt from the complete new
            // set of values rather than a partial one.
            TrayiconManager.RefreshIndicator();

            // Always succeeds; nothing on this page is rejected.
            return true;
        }
    }
}
