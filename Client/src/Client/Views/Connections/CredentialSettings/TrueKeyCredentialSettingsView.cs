/*
 * Edits the True Key credential settings of a connection. The constructor builds the password
 * entry and fills the widgets from the connection's credentials. SaveInConnection validates the
 * widgets and writes them back. OnBrowseAccount lets the user pick an account from a dialog. The
 * account ID entry is filled only by that dialog, and both account entries are blanked on save
 * when the prompt-with-list box is checked, so a saved connection holds either a picked account or
 * an empty one.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(TrueKeyCredentialResolverConnectionTypeDescriptor))]
    public class TrueKeyCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object]
        private readonly Entry       txtEmail;
        [Builder.Object]
        private readonly Entry       txtAccount;
        [Builder.Object]
        private readonly Entry       txtAccountID;
        [Builder.Object]
        private readonly CheckButton chkPromptList;
        [Builder.Object]
        private readonly SizeGroup   sgAccount;

        private readonly Controls.PasswordEntry txtPassword;

        #endregion

        #region Constructors

        public TrueKeyCredentialSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode) {
            // The visibility button is built only for its effect on the raw builder object and is
            // kept in no field; the password entry below gets the same button through GetObject.
            new Controls.PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butPasswordVisibility"));
            this.txtPassword = new Controls.PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), this.Builder.GetObject("butPasswordVisibility") as Button) {
                TouchConnection = this.Connection
            };

            // Loading comes last because txtPassword must exist before its Password can be set.
            this.LoadSettings();
        }

        #endregion

        #region Override Methods

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Email and password are checked before the account, so a form missing all three shows
            // only the email and password message; each failure returns false before anything is
            // written to connectionToSave.
            if (string.IsNullOrEmpty(this.txtEmail.Text) || string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIService.ShowErrorMessage(MsgResources.TheEmailAndPasswordAreRequired);
                return false;
            }
            else if (!chkPromptList.Active && string.IsNullOrEmpty(this.txtAccount.Text))
            {
                UIService.ShowErrorMessage(MsgResources.ATrueKeyAccountMustBeSelected);
                return false;
            }
            else if (chkPromptList.Active)
            {
                 // With the list prompt on, both account entries are emptied here, so the
                 // assignments below store an empty title and ID rather than an earlier selection.
                 this.txtAccount.Text = this.txtAccountID.Text = string.Empty;
            }

            connectionToSave.Credentials.TrueKeyEmail = this.txtEmail.Text;
            connectionToSave.Credentials.TrueKeyPassword = this.txtPassword.Password;
            connectionToSave.Credentials.TrueKeyAccountTitle = this.txtAccount.Text;
            connectionToSave.Credentials.TrueKeyAccountID = this.txtAccountID.Text;
            connectionToSave.Credentials.TrueKeyAlwaysPromptWithList = this.chkPromptList.Active;

            return true;
        }

        #endregion

        #region Methods

        private void LoadSettings()
        {
            this.txtEmail.Text = this.Connection.Credentials.TrueKeyEmail;
            this.txtPassword.Password = this.Connection.Credentials.TrueKeyPassword;
            this.txtAccount.Text = this.Connection.Credentials.TrueKeyAccountTitle;
            this.txtAccountID.Text = this.Connection.Credentials.TrueKeyAccountID;
            this.chkPromptList.Active = this.Connection.Credentials.TrueKeyAlwaysPromptWithList;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            // Each widget in the sgAccount size group is sensitive only while the list prompt is
            // unchecked.
            this.sgAccount.Widgets.ForEach((widget) => { widget.Sensitive = !this.chkPromptList.Active; });
        }

        private void OnBrowseAccount(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(this.txtEmail.Text) || string.IsNullOrEmpty(this.txtPassword.Password))
            {
                UIService.ShowErrorMessage(MsgResources.TheEmailAndPasswordAreRequired);
                return;
            }

            // The typed email and password go into this view's own Connection rather than a save
            // target, because the selection dialog reads them from Connection.Credentials; they
            // stay there even when the dialog is cancelled.
            this.Connection.Credentials.TrueKeyEmail = this.txtEmail.Text;
            this.Connection.Credentials.TrueKeyPassword = this.txtPassword.Password;

            var result = UIService.ShowSelectTrueKeyEntry(this.Connection.Credentials);

            // A cancelled dialog, or one closed with no selected account, leaves both account
            // entries unchanged.
            if (result.Canceled)
            {
                return;
            }

            if (result.SelectedAccount == null)
            {
                return;
            }

            this.txtAccount.Text = result.SelectedAccount.Name;
            // The ID is kept in the entry as its ToString text, which SaveInConnection copies into
            // TrueKeyAccountID.
            this.txtAccountID.Text = result.SelectedAccount.Id.ToString();
        }

        #endregion
    }
}
