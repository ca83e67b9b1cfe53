/*
 * Edits the session recording visual indicator mode shown on the tab bar. The constructor fills
 * the combo with localized enum values and selects the stored one, and Save reads the chosen value
 * back from the combo's store.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Preferences.UserInterfacePreferences
{
    public class TabBarUserInterfacePreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Store column holding the enum value behind each localized entry.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region Widgets

#pragma warning disable CS0649, IDE0044
        [UI] private readonly ComboBox cbSessionRecordingVisualIndicatorMode;
        [UI] private readonly ListStore storeSessionRecordingVisualIndicatorMode;
#pragma warning restore CS0649

        #endregion Widgets

        public TabBarUserInterfacePreferencesView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private TabBarUserInterfacePreferencesView(Builder builder) : base(builder.GetRawOwnedObject(nameof(TabBarUserInterfacePreferencesView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Name = "tabbar";
            Title = UIResources.gbTabBar;

            WidgetUtils.PopulateLocalized<SessionRecordingVisualIndicatorMode>(cbSessionRecordingVisualIndicatorMode, value => value == OptionManager.Options.SessionRecordingVisualIndicatorMode);
        }

        public bool Save()
        {
            // With no active row, the stored mode is left as it was and Save still succeeds. The
            // iterator is read against storeSessionRecordingVisualIndicatorMode, so that store has
            // to be the combo's model.
            if (cbSessionRecordingVisualIndicatorMode.GetActiveIter(out var iter))
            {
                OptionManager.Options.SessionRecordingVisualIndicatorMode = (SessionRecordingVisualIndicatorMode)storeSessionRecordingVisualIndicatorMode.GetValue(iter, COMBOBOX_COLUMN_VALUE);
            }

            return true;
        }
    }
}
