/*
 * Edits the Dropbox part of a connection. When the nib wakes, the email and token from
 * ConnectionModel.DropBox are loaded into the form, and the status label reports whether a token
 * is stored. The validate button reuses the stored token if the data source accepts it and
 * otherwise asks DropBoxManager for a new one. It then fetches the account to fill in the email
 * and writes the email and token back to the model. OK is refused only for a new connection with
 * no email.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Dropbox.Api;
using Dropbox.Api.Users;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DropBoxConnectionSettingsViewController"), EditorForTypeDescriptor(typeof(DropBoxExplorerConnectionTypeDescriptor))]
    public class DropBoxConnectionSettingsViewController : BaseSettingsViewController
    {
        public DropBoxConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DropBoxConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public DropBoxConnectionSettingsViewController(IConnectionTypeDescriptor descriptor) : base(descriptor, "DropBoxConnectionSettingsViewController", NSBundle.MainBundle)
        {
           
        }

        public string UserToken { get; set; }

        /// <summary>
        /// Token used by validate. It starts empty and load overwrites it with the model's token,
        /// so UserToken and this field match after the nib wakes.
        /// </summary>
        string accessToken = String.Empty;

        public new DropBoxConnectionSettingsView View => (DropBoxConnectionSettingsView)base.View;

        [Outlet]
        private NSTextField lblAccountStatus { get; set; }

        [Outlet]
        private NSTextField txtLocalPath { get; set; }

        [Outlet]
        private NSTextField txtEmail { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // load must run first, because the status branch below tests the UserToken it sets and
            // formats the email it puts into txtEmail.
            load();

            if (string.IsNullOrEmpty(UserToken))
            {
                lblAccountStatus.StringValue = MsgResources.TheAccountNotValidatedYet;
            }
            else
            {
                lblAccountStatus.StringValue = string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, txtEmail.StringValue);
            }
        }

        public override bool OnBeforeOKClick()
        {
            // Only new connections require an email. When an existing connection is edited, the
            // check is skipped and this method returns true.
            if (ConnectionEditMode == ConnectionEditMode.New)
            {
                if (string.IsNullOrEmpty(txtEmail.StringValue))
                {
                    var r = UIManager.ShowErrorMessage(MsgResources.YourDropboxAccountEmailIsRequired);
                    return false;
                }
            }

            return true;
        }

        [Action("butValidate_Click:")]
        void buttValidateClick(NSObject sender)
        {
            validate();
        }

        /// <summary>
        /// The string array is passed as object[] through array covariance, and only its first
        /// element is used.
        /// </summary>
        void folderExplorerClick(string[] folder)
        {
            onFolderSelected(folder);
        }

        /// <summary>
        /// Expects at least one element: folder[0] becomes both the model's LocalPath and the text
        /// field value, and an empty array throws IndexOutOfRangeException.
        /// </summary>
        void onFolderSelected(object[] folder)
        {
            ConnectionModel.DropBox.LocalPath = folder[0].ToString();
            txtLocalPath.StringValue = folder[0].ToString();
        }

        void load()
        {
            UserToken = accessToken = ConnectionModel.DropBox.UserToken;
            txtEmail.StringValue = ConnectionModel.DropBox.Email;
        }

        void validate()
        {
            // A stored token that still validates is reused. Otherwise DropBoxManager supplies a
            // new one, which may be empty.
            if (!DropBoxConnectionDataSource.ValidateAccessToken(accessToken))
            {
                accessToken = DropBoxManager.GetAccessToken();
            }
                       
            // With no token, the method returns without touching the label or the model.
            if (string.IsNullOrEmpty(accessToken))
            {
                return;
            };
          
            
            try
            {
                // Result blocks this thread until the account request finishes, and a failure
                // arrives wrapped in an AggregateException, which is why the catch reports
                // GetBaseException. If GetDropBoxClient returns null, account is null and the next
                // line throws into the same catch.
                var account = DropBoxManager.GetDropBoxClient(accessToken)?.Users.GetCurrentAccountAsync().Result;
                txtEmail.StringValue = account.Email;
                // Email and token are written to the model only after the account call has
                // succeeded, so a failed validation leaves the model unchanged.
                this.ConnectionModel.DropBox.Email = account.Email;
                this.ConnectionModel.DropBox.UserToken = accessToken;

                lblAccountStatus.StringValue = string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, txtEmail.StringValue);
            }
            catch (Exception ex)
            {
                // On failure the label falls back to the not-validated text, and the innermost
                // exception message is shown as a warning.
                lblAccountStatus.StringValue = MsgResources.TheAccountNotValidatedYet;
                UIManager.ShowWarningMessage(ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// Each outlet is disposed and then nulled, and the null checks make a second call do
        /// nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (lblAccountStatus != null)
            {
                lblAccountStatus.Dispose();
                lblAccountStatus = null;
            }

            if (txtLocalPath != null)
            {
                txtLocalPath.Dispose();
                txtLocalPath = null;
            }

            if (txtEmail != null)
            {
                txtEmail.Dispose();
                txtEmail = null;
            }
        }
    }
}
