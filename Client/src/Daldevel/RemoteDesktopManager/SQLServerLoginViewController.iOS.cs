/*
 * Runs the same kind of password prompt for this data source, or for offline security when
 * IsOfflinePrompt is true. The flag picks the OK button title, header image and header title in
 * AwakeFromNib and is read nowhere else, so it must be set before the nib awakes. Password is
 * bound to the field continuously. Database, UserName and UserNameEditable are exposed to
 * key-value coding; this class itself only resets UserName.
 */
using Foundation;
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SQLServerLoginViewController")]
    public class SQLServerLoginViewController : BasePasswordViewController
    {
        #region Properties

        [Export("database")]
        public string Database { get; set; }

        [Export("password")]
        public string Password { get; set; }

        [Export("isOfflinePrompt")]
        public bool IsOfflinePrompt { get; set; }

        [Export("userName")]
        public string UserName { get; set; }

        [Export("userNameEditable")]
        public bool UserNameEditable { get; set; }

        /// <summary>
        /// Typed View; the cast throws if the nib's root view is another type.
        /// </summary>
        public new SQLServerLoginView View
        {
            get
            {
                return (SQLServerLoginView)base.View;
            }
        }

        #endregion

        #region Outlets

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Each outlet is disposed then nulled, so repeated calls do nothing further.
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

        public SQLServerLoginViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SQLServerLoginViewController(NSCoder coder) : base(coder)
        {
        }

        public SQLServerLoginViewController() : base("SQLServerLoginView")
        {
        }
        
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvPassword.ShowOptionButton = false;
            pvPassword.ShowToggleButton = false;

            // The key path "password" must match the exported property name for the continuous binding to
            // update it.
            pvPassword.TextField.Bind(new NSString("value"), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Only a present DialogHost gets its OK button retitled; the header setup below runs
            // either way.
            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = IsOfflinePrompt ? Properties.UIResources.butGoOffline : Properties.UIResources.butLogin;
            }

            // Image and title switch on the same flag as the button, so offline mode shows
            // RibbonGoOfflineLarge with FrmOfflineSecurity_WizardTitle.
            hvHeaderView.Image = IsOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceSQLServerLarge;
            hvHeaderView.Title = IsOfflinePrompt ? Properties.UIResources.FrmOfflineSecurity_WizardTitle : Properties.UIResources.FrmSQLServerLogin_WizardTitle;
        }

        /// <summary>
        /// After base setup, Password and UserName start as empty strings rather than null;
        /// Database is left as it is.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Password = string.Empty;
            UserName = string.Empty;
        }
    }
}
