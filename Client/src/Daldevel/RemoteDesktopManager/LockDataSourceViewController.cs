/*
 * Password dialog for locking or unlocking a data source, with the two cases chosen by whether a
 * stored hash is passed in. To lock, the password is typed twice and the two entries must match.
 * To unlock, only one field is shown, and the MD5 of the entry must equal the stored hash. Both
 * fields are key-value coded properties that the secure text fields bind to, and OnBeforeOKClick
 * does the checking when OK is pressed.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LockDataSourceViewController")]
    public class LockDataSourceViewController : BasePasswordViewController
    {
        #region Outlets

#pragma warning disable 0169
        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private NSTextField lblReenterPassword { get; set; }

        [Outlet]
        private NSSecureTextField stfPassword { get; set; }

        [Outlet]
        private NSSecureTextField stfPassword2 { get; set; }

        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (stfPassword != null)
            {
                stfPassword.Dispose();
                stfPassword = null;
            }

            if (stfPassword2 != null)
            {
                stfPassword2.Dispose();
                stfPassword2 = null;
            }

            if (lblReenterPassword != null)
            {
                lblReenterPassword.Dispose();
                lblReenterPassword = null;
            }
        }
#pragma warning restore 0169

        #endregion

        /// <summary>
        /// The stored hash to check against in unlock mode; null or empty means lock mode.
        /// </summary>
        readonly string _verifyPassword;

        [Export("password")]
        public NSString Password
        {
            get { return _password; }
            set
            {
                // Change notifications are sent only when the value actually changes.
                if (_password != value)
                {
                    WillChangeValue("password");
                    _password = value;
                    DidChangeValue("password");
                }
            }
        }

        [Export("password2")]
        public NSString Password2
        {
            get { return _password2; }
            set
            {
                if (_password2 != value)
                {
                    WillChangeValue("password2");
                    _password2 = value;
                    DidChangeValue("password2");
                }
            }
        }

        public LockDataSourceViewController(IntPtr ptr) : base(ptr)
        {
        }

        /// <summary>
        /// With no argument, the dialog opens in lock mode.
        /// </summary>
        public LockDataSourceViewController(string verifyPassword = null) : base("LockDataSourceView")
        {
            _verifyPassword = verifyPassword;
        }

        public LockDataSourceView View => (LockDataSourceView)base.View;

        NSString _password;
        NSString _password2;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmLockDataSource_WizardTitle;
            headerView.Image = ImageResources.RibbonLockLarge;

            DialogHost.OKButton.Bind("Enabled".ToNSString(), this, "self", new NSDictionary());

            // Lock mode keeps both fields; unlock mode hides the confirmation field because only
            // one entry is checked.
            if (string.IsNullOrEmpty(_verifyPassword))
            {
                DialogHost.OKButton.Title = UIResources.butLock;
            }
            else
            {
                DialogHost.OKButton.Title = UIResources.butUnlock;
                lblReenterPassword.Hidden = true;
                stfPassword2.Hidden = true;
            }
        }

        public override bool OnBeforeOKClick()
        {
            if (!string.IsNullOrEmpty(_verifyPassword))
            {
                // Compares the MD5 of the typed password with the stored hash string; a mismatch
                // shows a message and keeps the dialog open.
                if (_verifyPassword != Kernel.UnsafeEncryptionService.CalculateMD5(Password))
                {
                    DialogHelper.ShowValidationMessage(View.Window, MsgResources.InvalidPasswordEntered);
                    return false;
                }
            }
            else
            {
                // In lock mode the two entries must match before the dialog closes.
                if (Password != Password2)
                {
                    DialogHelper.ShowValidationMessage(View.Window, MsgResources.YourPasswordsDonTMatch);
                    return false;
                }
            }

            return true;
        }
    }
}
