/*
 * Holds one lazily created instance of each settings view factory, shared through static
 * properties.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client
{
    public class SettingsViewFactories
    {
        /// <summary>
        /// Each field stays null until its property is first read, which creates the factory and
        /// stores it. Later reads return that same instance.
        /// </summary>
        private static AddOnSettingsViewFactory addOnSettingsView;
        private static OverrideSettingsViewFactory overrideSettingsView;
        private static SettingsViewFactory settingsView;

        public static AddOnSettingsViewFactory AddOnSettingsView
        {
            get { return addOnSettingsView ?? (addOnSettingsView = new AddOnSettingsViewFactory()); }
        }

        public static OverrideSettingsViewFactory OverrideSettingsView
        {
            get { return overrideSettingsView ?? (overrideSettingsView = new OverrideSettingsViewFactory()); }
        }

        public static SettingsViewFactory SettingsView
        {
            get { return settingsView ?? (settingsView = new SettingsViewFactory()); }
        }
    }
}
