/*
 * A preferences page for startup behaviour: the window state at launch, the kind of update check,
 * and whether updates are checked at startup. The constructor fills both combos through
 * WidgetUtils, preselecting the current option values. Save reads column 1 of each combo's list
 * store back into OptionManager.Options, and skips any combo that has no active row.
 */
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Client.Views.Preferences.ProxySettingPreferences;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using DaldevelWindow = Client.Views.Controls.DaldevelWindow;
using GtkStyle = Client.Helpers.GtkStyle;

namespace Client.Views.Preferences.GeneralPreferences
{
    public class ApplicationStartGeneralPreferencesView : BasePreferencesView, ISettingPage
    {
        [UI] private readonly Gtk.CheckButton chkCheckUpdates;
        [UI] private readonly Gtk.ComboBox cbWindowState;
        [UI] private readonly Gtk.ComboBox cbUpdates;
        [UI] private readonly Gtk.ListStore windowStateStore;
        [UI] private readonly Gtk.ListStore updateStore;

        public ApplicationStartGeneralPreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ApplicationStartGeneralPreferencesView(Gtk.Builder builder) : base(builder.GetRawOwnedObject("ApplicationStartGeneralPreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name  = "applicationStartGeneralGeneral";
            Title = UIResources.butApplicationStart;
            
            // All StartupFormState values are listed (no exclusions), and only FullScreen gets its
            // label replaced with the UIResources string.
            WidgetUtils.PopulateLocalized(cbWindowState, value => value == OptionManager.Options.StartupFormState, excludedValues: null , overridenStrings: new Dictionary<StartupFormState, string>()
            {
                { StartupFormState.FullScreen, UIResources.lblFullscreen }
            });
            
            // The two AutoUpdateType values in the array are passed in the exclusion position, so
            // they are not offered as choices.
            WidgetUtils.PopulateLocalized(cbUpdates,
                value => value == OptionManager.Options.CheckForUpdateType,
                new [] { AutoUpdateType.StableReleaseOnly , AutoUpdateType.DailyBetaReleaseOnly});

            chkCheckUpdates.Active = OptionManager.Options.CheckForUpdateAtStartup;
        }

        public bool Save()
        {
            // Column 1 must hold the enum value in the layout that PopulateLocalized gives
            // windowStateStore; a different layout would make this cast throw.
            if (cbWindowState.GetActiveIter(out var windowStateIter))
            {
                OptionManager.Options.StartupFormState = (StartupFormState)windowStateStore.GetValue(windowStateIter, 1);
            }

            // If no update type is selected, CheckForUpdateType keeps its previous value.
            if (cbUpdates.GetActiveIter(out var updateIter))
            {
                OptionManager.Options.CheckForUpdateType = (AutoUpdateType)updateStore.GetValue(updateIter, 1);
            }

            OptionManager.Options.CheckForUpdateAtStartup = chkCheckUpdates.Active;

            return true;
        }
    }
}
