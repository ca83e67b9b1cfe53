/*
 * Builds the account settings page: Save copies the connection timeout, the RDMO URL and the two
 * staging redirect toggles into the application options. While the URL is edited, a notice label
 * shows whenever the entry differs from the URL it started with.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Messages;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.ApplicationCache;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client.Views.Preferences.DaldevelAccountPreferences {
    public partial class DaldevelAccountPreferencesView : BasePreferencesView, ISettingPage {

        [Builder.Object] private readonly Label lblDODBChanges;
        [Builder.Object] private readonly SpinButton sbConnectionTimeout;
        [Builder.Object] private readonly Entry txtRDMO;
        [Builder.Object] private readonly CheckButton chkRedirectStoreToStaging;
        [Builder.Object] private readonly CheckButton chkRedirectLicenseValidationToStaging;
        [Builder.Object] private readonly SizeGroup sgDev;

        /// <summary>
        /// Baseline URL that OnChanged compares the entry against to decide whether the notice
        /// shows.
        /// </summary>
        private string initialRDMO;

        public DaldevelAccountPreferencesView() : this(BuilderHelper.CreateBuilder()) {}

        public bool Save() {
            OptionManager.Options.DaldevelAccountConnectionTimeout = sbConnectionTimeout.ValueAsInt;
            OptionManager.Options.RDMOUrl = txtRDMO.Text;
            OptionManager.Options.RedirectStoreToStaging = chkRedirectStoreToStaging.Active;
            OptionManager.Options.RedirectLicenseToStaging = chkRedirectLicenseValidationToStaging.Active;
            return true;
        }

        private void OnChanged(object sender, EventArgs args) {
            // If the starting URL is "x", typing "y" shows the notice and typing "x" again hides
            // it; the timeout and staging toggles do not affect it.
            lblDODBChanges.Visible = initialRDMO != txtRDMO.Text;
        }
    }
}
