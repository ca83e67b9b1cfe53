/*
 * Builds the proxy settings page: a copy of the default proxy reference is held in a field, edited
 * through a modal proxy settings window, and written back to the options and applied globally on
 * Save.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Preferences.SessionsPreferences;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Preferences.GeneralPreferences {
    public class ProxyGeneralSettingsPreferencesView : BasePreferencesView, ISettingPage {

        /// <summary>
        /// Captured when the page is built; the dialog replaces this reference, and Save stores
        /// whichever settings it holds.
        /// </summary>
        private ProxySettings ProxySettings = OptionManager.Options.DefaultProxy;
        public ProxyGeneralSettingsPreferencesView(ConnectionEngine engine) : base(engine) {
            Name = "proxy";
            Title = UIResources.lblProxy;
        }

        public bool Save() {
            OptionManager.Options.DefaultProxy = ProxySettings;
            // Runs after the assignment so the newly saved proxy is the one applied.
            ProxyManager.ApplyProxyGlobaly();
            return true;
        }

        private void ProxySettingsClicked(object sender, System.EventArgs args) {
            // The using block disposes the window on every path out of the handler.
            using (ProxySettingsWindow wnd = new ProxySettingsWindow()) {
                wnd.LoadSettings(ProxySettings);

                // Settings are replaced only when the dialog returns OK and its controls validate;
                // otherwise the previous settings stay.
                if (wnd.Run() == (int)ResponseType.Ok) {
                    if (wnd.CanSaveFromControls()) {
                        ProxySettings = wnd.GetProxySettingsFromControls();
                    }
                }
            }
        }
    }
}
