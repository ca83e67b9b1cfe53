/*
 * Tab bar preference page with one combo for the session recording visual indicator mode. The
 * combo is filled from the enum with the stored mode preselected. Save reads the enum straight
 * from the backing list store through the active iterator, not through the combo helper.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class TabBarUserInterfacePreferencesView : BasePreferencesView, ISettingPage, IEngine
    {
        public TabBarUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        TabBarUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject("TabBarUserInterfacePreferencesView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "tabbar";
            Title = UIResources.gbTabBar;

            cbSessionRecordingVisualIndicatorMode.PopulateLocalized<SessionRecordingVisualIndicatorMode>((value) => value == OptionManager.Options.SessionRecordingVisualIndicatorMode);
        }

        [Builder.Object]
        readonly ComboBox cbSessionRecordingVisualIndicatorMode;
        [Builder.Object]
        readonly ListStore storeSessionRecordingVisualIndicatorMode;

        /// <summary>
        /// Index of the list-store column that holds the enum value, which Save reads and casts.
        /// </summary>
        const int COMBOBOX_COLUMN_VALUE = 1;

        public bool Save()
        {
            // With no active row the stored mode is left as it was, and Save still returns true.
            if (cbSessionRecordingVisualIndicatorMode.GetActiveIter(out TreeIter iter))
            {
                OptionManager.Options.SessionRecordingVisualIndicatorMode = (SessionRecordingVisualIndicatorMode)storeSessionRecordingVisualIndicatorMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return true;
        }
    }
}
