/*
 * Edits the IT portal credential settings of a connection: an API key, a host, and either a fixed
 * account or a list prompt. The constructor loads the stored values and sets the browse button
 * state. The browse handler validates the key and host, opens the account picker and stores the
 * result in SelectedAccount. SaveInConnection prefers that selection over the stored account when
 * writing back. CanSaveFromControls serves both paths and asks for an account only on save.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
using System;
using Client.Views.Connections;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIService = Daldevel.RemoteDesktopManager.Services.UIService;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(ITPortalCredentialResolverConnectionTypeDescriptor))]
    public class ITPortalCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Fields

#pragma warning disable CS0169, CS0649
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Button butBrowse;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptWithList;
#pragma warning restore CS0169, CS0649

        private readonly PasswordEntry txtApiKey;

        private ITPortalCredential selectedAccount;

        #endregion

        #region Properties

        /// <summary>
        /// Setting this property also shows the account name in the text box.
        /// </summary>
        private ITPortalCredential SelectedAccount
        {
            get => this.selectedAccount;
            set
            {
                this.selectedAccount = value;
                this.txtAccount.Text = this.selectedAccount.AccountName;
            }
        }

        #endregion

        #region Constructors

        public ITPortalCredentialSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // Unlike the other inputs, the API key entry is wrapped in code and gets no reveal
            // button.
            this.txtApiKey = new PasswordEntry(this.Builder.GetRawOwnedObject("txtApiKey"));

            this.LoadDataInControls();
            this.SetControlState();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// isSave is false when browsing, so an empty account passes then. For example, with key
        /// and host filled and the account empty, browsing proceeds, while saving shows
        /// AccountIsRequired unless the list prompt is on.
        /// </summary>
        private bool CanSaveFromControls(bool isSave)
        {
            if (String.IsNullOrEmpty(this.txtApiKey.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheAPIKeyIsRequired, this.txtApiKey);
                return false;
            }

            if (String.IsNullOrEmpty(this.txtHost.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHost);
                return false;
            }
            
            if (!this.chkAlwaysPromptWithList.Active & isSave && String.IsNullOrEmpty(this.txtAccount.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.AccountIsRequired, this.txtAccount);
                return false;
            }

            return true;
        }

        #endregion

        #region Override Methods

        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            if (!this.CanSaveFromControls(true))
                return false;

            connectionToSave.Credentials.ITPortalApiKey = this.txtApiKey.Password;
            connectionToSave.Credentials.ITPortalHost = this.txtHost.Text;
            // With no account picked in this session, selectedAccount is null and the stored name
            // and id are kept. With the list prompt on, both are cleared. Validation reads the
            // text box, but the saved name comes from the selection or the stored value.
            connectionToSave.Credentials.ITPortalAccountName = this.chkAlwaysPromptWithList.Active ? String.Empty : this.selectedAccount?.AccountName ?? this.Connection.Credentials.ITPortalAccountName;
            connectionToSave.Credentials.ITPortalAccountID = this.chkAlwaysPromptWithList.Active ? String.Empty : this.selectedAccount?.AccountID ?? this.Connection.Credentials.ITPortalAccountID;
            connectionToSave.Credentials.ITPortalAlwaysPromptPasswordWithList = this.chkAlwaysPromptWithList.Active;

            return true;
        }

        #endregion

        #region Private Methods

        private void LoadDataInControls()
        {
            this.txtHost.Text = this.Connection.Credentials.ITPortalHost;
            this.txtApiKey.Password = this.Connection.Credentials.ITPortalApiKey;
            this.txtAccount.Text = this.Connection.Credentials.ITPortalAccountName;
            this.chkAlwaysPromptWithList.Active = this.Connection.Credentials.ITPortalAlwaysPromptPasswordWithList;
        }

        private void SetControlState()
        {
            // Only the browse button follows the list prompt; the account box keeps its own state.
            this.butBrowse.Sensitive = !this.chkAlwaysPromptWithList.Active;
        }

        #endregion

        #region Events

        private void OnClickedBrowseAccount(object sender, EventArgs args)
        {
            if (!this.CanSaveFromControls(false))
                return;

            try
            {
                // The picker uses the key and host as currently typed, not the saved ones.
                var selectionResult = Kernel.UIService.ShowSelectITPortalEntry(this.txtApiKey.Password, this.txtHost.Text);

                if (selectionResult.Canceled)
                    return;

                this.SelectedAccount = selectionResult.ITPortalCredential;
            }
            catch (Exception ex)
            {
                // Errors from the picker are passed to the log manager, and the current selection
                // is left unchanged.
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }
        }

        private void OnToggledAlwaysPromptWithList(object sender, EventArgs args)
        {
            this.SetControlState();
        }

        #endregion
    }
}
