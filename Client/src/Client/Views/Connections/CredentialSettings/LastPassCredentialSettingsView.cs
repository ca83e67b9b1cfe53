/*
 * Edits LastPass credential settings of a connection through builder-bound Gtk widgets. The
 * constructor loads the stored values into the controls. SaveInConnection validates them, empties
 * the password or title when a prompt replaces them, sets fixed web-browser mode values and writes
 * the controls through CommitDataIntoConnection. OnBrowse commits first so the service starts with
 * the current account name and password, then lets the user pick an entry. The two toggle handlers
 * grey out the password or title rows.
 */
using Localization;
using System;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(LastPassCredentialResolverConnectionTypeDescriptor))]
    public class LastPassCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets

        [Builder.Object]
        private readonly Entry txtEmail;

        [Builder.Object]
        private readonly CheckButton chkAlwaysAskPassword;

        [Builder.Object]
        private readonly Entry txtTitle;

        [Builder.Object]
        private readonly Button butBrowse;

        [Builder.Object]
        private readonly CheckButton chkAlwaysPromptWithList;

        [Builder.Object]
        private readonly SizeGroup sgPassword;

        [Builder.Object]
        private readonly SizeGroup sgTitle;

        private readonly PasswordEntry txtPassword;

        private string uuid;

        #endregion

        public LastPassCredentialSettingsView(ConnectionEngine engine, Connection credentialsConnection, ConnectionEditMode connectionEditMode) : base(engine, credentialsConnection, connectionEditMode)
        {
            Connection = credentialsConnection;
            ConnectionEditMode = connectionEditMode;

            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = Connection
            };

            LoadSettings();
        }

        #region BaseConnectionSettingsView

        /// <summary>
        /// Returns true without writing for any credential type other than LastPass. An empty
        /// email, or an empty password while always-ask is off, shows a validation message and
        /// returns false.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (connectionToSave.Credentials.CredentialType != CredentialResolverConnectionType.LastPass)
                return true;

            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                UIService.ShowValidationMessage(MsgResources.RequiredLastPassAccountName);
                return false;
            }

            if (!chkAlwaysAskPassword.Active && string.IsNullOrEmpty(txtPassword.Password))
            {
                UIService.ShowValidationMessage(MsgResources.RequiredLastPassEntryName);
                return false;
            }

            // The controls are emptied before the commit, so empty values, not the old text, are
            // stored for the prompted fields.
            if (chkAlwaysAskPassword.Active)
            {
                txtPassword.Password = string.Empty;
            }

            if (chkAlwaysPromptWithList.Active)
            {
                txtTitle.Text = string.Empty;
                uuid = string.Empty;
            }

            // These three values are set on every LastPass save, whatever the connection held
            // before.
            connectionToSave.Credentials.WebFillerPort = 9999;
            connectionToSave.Credentials.WebBrowserApplication = WebBrowserApplication.Chrome;
            connectionToSave.Credentials.LastPassMode = LastPassModeType.WebBrowser;
            // Writes to this view's Connection property, the object the constructor received,
            // after the three values above were set on connectionToSave.
            CommitDataIntoConnection();

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copies the five controls into Connection.Credentials as they are, with no validation;
        /// both SaveInConnection and OnBrowse rely on it.
        /// </summary>
        private void CommitDataIntoConnection()
        {
            Connection.Credentials.LastPassAccountName = txtEmail.Text;
            Connection.Credentials.LastPassPassword = txtPassword.Password;
            Connection.Credentials.LastPassAlwaysPromptForPassword = chkAlwaysAskPassword.Active;
            Connection.Credentials.LastPassName = txtTitle.Text;
            Connection.Credentials.LastPassAlwaysPromptWithList = chkAlwaysPromptWithList.Active;
        }

        private void LoadSettings()
        {
            txtEmail.Text = Connection.Credentials.LastPassAccountName;
            txtPassword.Password = Connection.Credentials.LastPassPassword;
            chkAlwaysAskPassword.Active = Connection.Credentials.LastPassAlwaysPromptForPassword;
            txtTitle.Text = Connection.Credentials.LastPassName;
            chkAlwaysPromptWithList.Active = Connection.Credentials.LastPassAlwaysPromptWithList;
        }

        #endregion

        #region EventHandler

        private void OnBrowse(object sender, EventArgs args)
        {
            // we have to commit data into connection because lastpass need access to actual username/password to initialize
            CommitDataIntoConnection();
            // The service gets a clone of the credentials. If it does not report itself
            // initialized, browsing stops with the form unchanged.
            LastPassService.Init(Connection.Credentials.Clone());

            if (!LastPassService.IsInitialized)
            {
                return;
            }

            // A cancelled selection leaves txtTitle and uuid as they were.
            var selectLastPassResult = UIService.ShowSelectLastPassEntry(LastPassService.AccountList(), txtEmail.Text);
            if (selectLastPassResult.Canceled)
            {
                return;
            }

            txtTitle.Text = selectLastPassResult.Name;
            uuid = selectLastPassResult.UuId;
        }

        /// <summary>
        /// An empty result from the generator leaves the current password untouched.
        /// </summary>
        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var result = UIManager.ShowPasswordGenerator();
            if (!string.IsNullOrEmpty(result))
            {
                txtPassword.Password = result;
            }
        }

        private void OnAlwaysAskPasswordToggle(object sender, EventArgs args)
        {
            // Sets Sensitive on every widget in the size group, so the label and input are greyed
            // together.
            sgPassword.Widgets.ForEach(widget => widget.Sensitive = !chkAlwaysAskPassword.Active);
        }

        private void OnAlwaysPromptListToggle(object sender, EventArgs args)
        {
            sgTitle.Widgets.ForEach(widget => widget.Sensitive = !chkAlwaysPromptWithList.Active);
        }

        #endregion
    }
}
