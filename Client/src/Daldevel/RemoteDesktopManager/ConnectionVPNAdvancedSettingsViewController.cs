/*
 * Backs an advanced VPN settings page whose nib binds to a custom ping host and port. Those values
 * live in key-value-coded properties that raise change notifications, and fixed port bounds are
 * exported by key for the same bindings. When the nib loads, the header view gets its title and
 * image, and releasing the designer outlets disposes the header view.
 */
using System;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ConnectionVPNAdvancedSettingsViewController")]
    public class ConnectionVPNAdvancedSettingsViewController : BaseViewController
    {
        #region Variables

        int _pingCustomPort;

        string _pingCustomHost;

        #endregion

        #region Constructors

        public ConnectionVPNAdvancedSettingsViewController (IntPtr handle) : base (handle)
		{
		}
        [Export("initWithCoder:")]
        public ConnectionVPNAdvancedSettingsViewController(NSCoder coder) : base(coder)
        {
        }
        public ConnectionVPNAdvancedSettingsViewController() : base("ConnectionVPNAdvancedSettingsView", NSBundle.MainBundle)
        {
        }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView headerView { get; set; }

        /// <summary>
        /// Disposes the header view and clears the reference; the null check makes a second call do
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #endregion
        
        #region Properties

        [Export("pingCustomHost")]
        public string PingCustomHost
        {
            get { return _pingCustomHost; }
            set
            {
                // The key passed here must match the Export name, or bound controls observing
                // "pingCustomHost" never see the change.
                this.WillChangeValue("pingCustomHost");
                _pingCustomHost = value;
                this.DidChangeValue("pingCustomHost");
            }
        }

        [Export("pingCustomPort")]
        public int PingCustomPort
        {
            get { return _pingCustomPort; }
            set
            {
                // Same pattern as the host: the assignment is bracketed so observers of
                // "pingCustomPort" are told before and after.
                this.WillChangeValue("pingCustomPort");
                _pingCustomPort = value;
                this.DidChangeValue("pingCustomPort");
            }
        }


        /// <summary>
        /// The port limits are constants exported so bindings can read them by key. Here they run
        /// from 0 to 65535.
        /// </summary>
        [Export("portMax")]
        public int PortMax { get { return 65535; } }
        [Export("portMin")]
        public int PortMin { get { return 0; } }

        /// <summary>
        /// The base view is cast on each read, so a view of another class throws
        /// InvalidCastException here.
        /// </summary>
        public ConnectionVPNAdvancedSettingsView View { get { return (ConnectionVPNAdvancedSettingsView)base.View; } }
        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Outlets are connected by the time AwakeFromNib runs, so headerView can be used here.
            this.headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmConnectionVPNAdvancedSettings_WizardTitle;
            this.headerView.Image = ImageResources.RibbonVPNLarge;
        }

        #endregion
    }
}
