/*
 * Edits the TeamPass credential settings of a connection: host, username, API key or personal key,
 * and the chosen account. Properties and bindings read and write ConnectionModel.Credentials
 * directly, so edits reach the model as they are made. OnBeforeOKClick checks the required fields
 * before the dialog closes. The browse action opens SelectTeamPassEntryViewController as a sheet
 * and copies the picked entry's name and ID into the model.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using System;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(TeamPassCredentialResolverConnectionTypeDescriptor))]
    [Register("TeamPassCredentialSettingsViewController")]
    public class TeamPassCredentialSettingsViewController : BaseSettingsViewController
    {
        #region Properties
        /// <summary>
        /// The key-value name is alwaysPromptWitList, so nib bindings must use exactly that
        /// spelling; it maps to the TeamPassAlwaysPromptWithList credential flag.
        /// </summary>
        [Export("alwaysPromptWitList")]
        public bool AlwaysPromptWithList
        {
            get { return ConnectionModel.Credentials.TeamPassAlwaysPromptWithList; }
            set { ConnectionModel.Credentials.TeamPassAlwaysPromptWithList = value; }
        }

        /// <summary>
        /// Exported for key-value binding; AwakeFromNib binds the API key field's enabled state to
        /// the negation of this value.
        /// </summary>
        [Export("usePersonalCredentials")]
        public bool UsePersonalCredentials
        {
            get { return ConnectionModel.Credentials.TeamPassUsePersonalCredential; }
            set { ConnectionModel.Credentials.TeamPassUsePersonalCredential = value; }
        }

        #endregion

        #region Outlet

        [Outlet]
        NSButton chkUsePersonalCredentials { get; set; }

        [Outlet]
        Client.Controls.RDMPasswordView pvApiKey { get; set; }

        [Outlet]
        NSTextField txtHost { get; set; }

        [Outlet]
        NSTextField txtUsername { get; set; }
        #endregion

        #region Constructors
        public TeamPassCredentialSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public TeamPassCredentialSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public TeamPassCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) :
            base(descriptor, nameof(TeamPassCredentialSettingsViewController), NSBundle.MainBundle)
        {
        }
        #endregion

        public TeamPassCredentialSettingsView View => (TeamPassCredentialSettingsView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            pvApiKey.ShowToggleButton = true;
            pvApiKey.ShowOptionButton = false;

            // Binds the text field value to TeamPassApiKey on the credentials object with no
            // options, so typing updates the model.
            pvApiKey.TextField.Bind("value", ConnectionModel.Credentials, nameof(ConnectionModel.Credentials.TeamPassApiKey), ObjectHelper.NSDictionaryEmpty);
            // The NSNegateBoolean transformer disables the API key field while personal
            // credentials are on, because browsing then uses the user-level key.
            pvApiKey.TextField.Bind("enabled", this, nameof(UsePersonalCredentials), NSDictionary.FromObjectsAndKeys(new NSObject[] { AppkitConstants.NSNegateBooleanTransformerName }, new NSObject[] { AppkitConstants.NSValueTransformerNameBindingOption }));
        }

        /// <summary>
        /// Checks run in the order host, API key, username, account; the first missing field shows
        /// a warning and returns false, which keeps the dialog open.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.TeamPassHost))
            {
                UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
                return false;
            }
            // An empty API key is accepted only when personal credentials are on.
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.TeamPassApiKey))
            {
                if (!UsePersonalCredentials)
                {
                    UIManager.ShowWarningMessage(MsgResources.TheAPIKeyIsRequired);
                    return false;
                }
            }
            if (string.IsNullOrEmpty(ConnectionModel.Credentials.TeamPassUsername))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }
            // A fixed account is required only when the list is not shown on every connect.
            if (!AlwaysPromptWithList)
            {
                if (String.IsNullOrEmpty(ConnectionModel.Credentials.TeamPassAccount))
                {
                    UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                    return false;
                }
            }

            // When the list is shown each time, any stored account name and ID are cleared, so
            // none is saved with this setting.
            if (ConnectionModel.Credentials.TeamPassAlwaysPromptWithList)
            {
                ConnectionModel.Credentials.TeamPassAccount = string.Empty;
                ConnectionModel.Credentials.TeamPassAccountID = string.Empty;
            }

            return true;
        }

        [Action("butBrowse_Click:")]
        void Click(NSObject sender)
        {
            // Reads the controls rather than the model, using the user-level TeamPassApiKey when
            // the personal checkbox is on and otherwise the key typed in this dialog.
            var apikey = chkUsePersonalCredentials.State == NSCellStateValue.On ? DataSourceService.UserSettings.TeamPassApiKey : pvApiKey.TextField.StringValue;

            var controller = new SelectTeamPassEntryViewController(txtHost.StringValue, apikey, txtUsername.StringValue);

            // Only an OK result on a leaf entry updates the account; choosing a folder or the root
            // leaves the stored name and ID unchanged.
            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
            {
                if (controller.SelectedCredential.Leaf)
                {
                    ConnectionModel.Credentials.TeamPassAccount = controller.SelectedCredential.Name;
                    ConnectionModel.Credentials.TeamPassAccountID = controller.SelectedCredential.ID;
                }
            }
        }

        void ReleaseDesignerOutlets()
        {
            if (pvApiKey != null)
            {
                pvApiKey.Dispose();
                pvApiKey = null;
            }

            if (txtHost != null)
            {
                txtHost.Dispose();
                txtHost = null;
            }

            if (txtUsername != null)
            {
                txtUsername.Dispose();
                txtUsername = null;
            }

            if (chkUsePersonalCredentials != null)
            {
                chkUsePersonalCredentials.Dispose();
                chkUsePersonalCredentials = null;
            }
        }
    }
}
