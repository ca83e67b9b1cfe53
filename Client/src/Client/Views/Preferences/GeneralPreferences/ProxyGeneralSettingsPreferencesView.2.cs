/*
 * A preferences page that keeps a working copy of the default proxy settings. The copy is replaced
 * only when the proxy dialog is confirmed and its input is valid. Save stores the copy in the
 * options and then applies the proxy globally.
 */
using System;
using System.Net.Http;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Client.Views.Preferences.ProxySettingPreferences;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Client.Views.Preferences.GeneralPreferences.ProxySettingsWindow;
using DaldevelWindow = Client.Views.Controls.DaldevelWindow;
using Window = Gtk.Window;

namespace Client.Views.Preferences.GeneralPreferences
{
    public class ProxyGeneralSettingsPreferencesView : BasePreferencesView, ISettingPage
    {
        /// <summary>
        /// Read once, when the page is created. The dialog returns a new object, so cancelling it
        /// leaves this reference unchanged.
        /// </summary>
        ProxySettings ProxySettings = OptionManager.Options.DefaultProxy;

        public ProxyGeneralSettingsPreferencesView() : base()
        {
            Name  = "proxy";
            Title = UIResources.lblProxy;
        }

        public bool Save()
        {
            OptionManager.Options.DefaultProxy = ProxySettings;
            // Runs after the options are updated, so the global apply sees the new settings.
            ProxyManager.ApplyProxyGlobaly();
            return true;
        }
        
        private void ProxySettingsClicked(object sender, EventArgs args)
        {
            using (var win = new ProxySettingsWindow())
            {
                win.LoadSettings(ProxySettings);
                
                // Both conditions must hold. CanSaveFromControls shows its own validation message
                // when it fails, and the using block disposes the window either way.
                if (win.Run() == (int)Gtk.ResponseType.Ok && win.CanSaveFromControls())
                {
                    ProxySettings = win.GetProxySettingsFromControls();
                }
            }
        }
    }
}
