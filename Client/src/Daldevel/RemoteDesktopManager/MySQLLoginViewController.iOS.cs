/*
 * Runs a password prompt that serves either as a data-source login or, when IsOfflinePrompt is
 * true, as an offline-security prompt; that flag only picks the OK button title, header image and
 * header title. Its exported properties are reachable by key-value coding, and AwakeFromNib binds
 * the password field to Password. IsOfflinePrompt is read only in AwakeFromNib, so it must be set
 * before the nib awakes.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.ViewModels.DataSources;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("MySQLLoginViewController")]
    public class MySQLLoginViewController : BasePasswordViewController
    {
        [Export("isOfflinePrompt")]
        public bool IsOfflinePrompt { get; set; }

        [Export("password")]
        public string Password { get; set; }

        [Export("schema")]
        public string Schema { get; set; }

        [Export("userName")]
        public string UserName { get; set; }

        [Export("userNameEditable")]
        public bool UserNameEditable { get; set; }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the loaded root view is not a
        /// MySQLLoginView.
        /// </summary>
        public new MySQLLoginView View
        {
            get
            {
                return (MySQLLoginView)base.View;
            }
        }

        #region Outlets

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes and clears each outlet still set, so a second call skips what was already
        /// released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
        }

        #endregion

        #region Constructors

        public MySQLLoginViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public MySQLLoginViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The base receives the interface name MySQLLoginView; View expects that interface's root
        /// to be this view type.
        /// </summary>
        public MySQLLoginViewController() : base("MySQLLoginView")
        {
        }
        
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowOptionButton = false;
            pvPassword.ShowToggleButton = false;
            // Continuous updates push every keystroke into Password through key-value coding, so
            // the "password" key must match the exported property.
            pvPassword.TextField.Bind(new NSString("value"), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            if (DialogHost != null)
            {
                // Example: IsOfflinePrompt true gives butGoOffline, false gives butLogin; without
                // a DialogHost no button is retitled.
                DialogHost.OKButton.Title = IsOfflinePrompt ? Properties.UIResources.butGoOffline : Properties.UIResources.butLogin;
            }

            hvHeaderView.Image = IsOfflinePrompt ? Daldevel.RemoteDesktopManager.Managers.ImageResources.RibbonGoOfflineLarge : Daldevel.RemoteDesktopManager.Managers.ImageResources.DataSourceMySQLLarge;
            hvHeaderView.Title = IsOfflinePrompt ? Daldevel.RemoteDesktopManager.Properties.UIResources.FrmOfflineSecurity_WizardTitle : Daldevel.RemoteDesktopManager.Properties.UIResources.FrmMySQLLogin_WizardTitle;
        }

        /// <summary>
        /// Password starts as an empty string, not null, after base setup.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Password = string.Empty;
        }
    }
}
