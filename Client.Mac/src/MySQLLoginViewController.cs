/*
 * Drives a MySQL login prompt that also serves as an offline-mode prompt. AwakeFromNib reads
 * IsOfflinePrompt to choose the OK button title, the header image and the header title, so that
 * flag has to be set before the nib is awakened. The password control's text field is bound to the
 * password key, and Initialize starts Password as an empty string.
 */
using System;
using AppKit;
using Foundation;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Controls;
using Core.Types;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MySQLLoginViewController")]
	public partial class MySQLLoginViewController : BasePasswordViewController
	{
        #region Fields

        bool isOfflinePrompt;
        string password;
        string schema;
        string userName;
        bool userNameEditable;

        #endregion

        #region Constructors

        public MySQLLoginViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public MySQLLoginViewController(NSCoder coder) : base(coder)
        {
        }

        public MySQLLoginViewController() : base("MySQLLoginView")
        {
        }

        #endregion

        #region Properties

        [Export("isOfflinePrompt")]
        public bool IsOfflinePrompt
        {
            get { return this.isOfflinePrompt; }
            set { this.isOfflinePrompt = value; }
        }

        [Export("password")]
        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        [Export("schema")]
        public string Schema
        {
            get { return this.schema; }
            set { this.schema = value; }
        }

        [Export("userName")]
        public string UserName
        {
            get { return this.userName; }
            set { this.userName = value; }
        }

        [Export("userNameEditable")]
        public bool UserNameEditable
        {
            get { return this.userNameEditable; }
            set { this.userNameEditable = value; }
        }

        public new MySQLLoginView View
        {
            get
            {
                return (MySQLLoginView)base.View;
            }
        }

        #endregion

        #region Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The password control's option and toggle buttons are hidden, leaving only the text
            // field for input.
            this.pvPassword.ShowOptionButton = false;
            this.pvPassword.ShowToggleButton = false;
            // The continuously-updates option pushes each keystroke into Password instead of
            // waiting for editing to end, so the value is current whenever OK is pressed.
            this.pvPassword.TextField.Bind(new NSString("stringValue"), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            // Without a dialog host there is no OK button to retitle, and only the header below is
            // configured.
            if (this.DialogHost != null)
            {
                this.DialogHost.OKButton.Title = this.IsOfflinePrompt ? UIResources.butGoOffline : UIResources.butLogin;
            }

            // Offline and login prompts differ only in these texts and images: with
            // IsOfflinePrompt true the header shows the go-offline image and offline security
            // title.
            this.hvHeaderView.Image = this.IsOfflinePrompt ? ImageResources.RibbonGoOfflineLarge : ImageResources.DataSourceMySQLLarge;
            this.hvHeaderView.Title = this.IsOfflinePrompt ? UIResources.FrmOfflineSecurity_WizardTitle : UIResources.FrmMySQLLogin_WizardTitle;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Starting from an empty string rather than null gives the bound text field a defined
            // value before the user types.
            this.Password = string.Empty;
        }

        #endregion
	}
}
