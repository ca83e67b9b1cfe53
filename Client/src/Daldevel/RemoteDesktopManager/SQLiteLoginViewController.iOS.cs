/*
 * Runs a password-only prompt with a fixed header and an Open button: AwakeFromNib sets the
 * header, hides the password view's option and toggle buttons, binds the field continuously to
 * Password, and retitles the OK button when a DialogHost exists. No offline flag is involved, and
 * Password is the only exported value.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.ViewModels.DataSources;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SQLiteLoginViewController")]
    public class SQLiteLoginViewController : BasePasswordViewController
    {
        [Export("password")]
        public string Password { get; set; }

        /// <summary>
        /// The cast throws if the nib root is not a SQLiteLoginView.
        /// </summary>
        public new SQLiteLoginView View
        {
            get
            {
                return (SQLiteLoginView)base.View;
            }
        }

        #region Outlets

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private RDMPasswordView pvPassword { get; set; }

        /// <summary>
        /// Disposes and nulls each outlet still set.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (pvPassword != null)
            {
                pvPassword.Dispose();
                pvPassword = null;
            }
        }

        #endregion

        #region Constructors

        public SQLiteLoginViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SQLiteLoginViewController(NSCoder coder) : base(coder)
        {
        }

        public SQLiteLoginViewController() : base("SQLiteLoginView")
        {
        }
        
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.FrmSQLitePassword_WizardTitle;
            headerView.Image = Daldevel.RemoteDesktopManager.Managers.ImageResources.DataSourceSQLiteLarge;
            pvPassword.ShowOptionButton = false;
            pvPassword.ShowToggleButton = false;
            // The key path must match the exported name password; the option value 1 turns on
            // continuous updates, so Password changes on every keystroke rather than when editing
            // ends.
            pvPassword.TextField.Bind("value".ToNSString(), this, "password", NSDictionary.FromObjectAndKey(NSNumber.FromInt32(1), AppkitConstants.NSContinuouslyUpdatesValueBindingOption));

            if (DialogHost != null)
            {
                DialogHost.OKButton.Title = Daldevel.RemoteDesktopManager.Properties.UIResources.butOpen;
            }
        }

        /// <summary>
        /// Password begins as an empty string after base setup.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            Password = string.Empty;
        }
    }
}
