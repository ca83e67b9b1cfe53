/*
 * Edits the PAM credential settings of a connection in a Gtk panel. The constructor copies the
 * stored credential fields into the widgets, and SaveInConnection validates them and writes them
 * back. The event handlers keep widget sensitivity in step and let the user pick a privileged
 * account from the server. The picked account is held in two places: its id in
 * selectedPrivilegedAccountId and its display name in txtAccount, and both are written on save.
 * Browsing builds or reuses a data source from the same server URL, My Account Settings and single
 * sign-on choices that saving checks, so the two share the same URL rule.
 */
using Business = Daldevel.RemoteDesktopManager.Business;
using System;
using System.Linq;
using Client.Views.Connections;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIService = Daldevel.RemoteDesktopManager.Services.UIService;
using ConnectionEditMode = Daldevel.RemoteDesktopManager.ConnectionEditMode;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// Editor for the BRAROVAN PAM credential resolver type. Each control maps onto one of the DPS* or
    /// DpsPam* credential fields of the connection.
    /// </summary>
    [EditorForTypeDescriptor(typeof(BRAROVANPamCredentialResolverConnectionTypeDescriptor))]
    public class BRAROVANPamCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Fields

#pragma warning disable CS0169, CS0649
        [Builder.Object] private readonly Entry txtServer;
        [Builder.Object] private readonly CheckButton chkUseActiveBRAROVANDataSourceWhenAvailable;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings;
        [Builder.Object] private readonly CheckButton chkUseDomainSingleSignOn;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Button butBrowseAccount;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptWithList;
        [Builder.Object] private readonly CheckButton chkAllowOTPRetrieval;
#pragma warning restore CS0169, CS0649

        /// <summary>
        /// Id of the chosen privileged account. It is set from the stored credentials on load and
        /// replaced only when a browse returns a non-empty id. Save checks this value, not the
        /// account text box.
        /// </summary>
        private string selectedPrivilegedAccountId;
        #endregion

        #region Constructors

        public BRAROVANPamCredentialSettingsView(ConnectionEngine engine, Business.Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            this.LoadSettings();
        }

        #endregion

        #region Override Methods

        public override bool SaveInConnection(Business.Connection connectionToSave)
        {
            // The server URL may stay blank only when the current data source is BRAROVAN and reusing
            // it is ticked. Every other combination needs a URL.
            if (String.IsNullOrEmpty(this.txtServer.Text) && (!this.Engine.DataSource.IsBrarovan || !this.chkUseActiveBRAROVANDataSourceWhenAvailable.Active))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUrlIsRequired, this.txtServer);
                return false;
            }

            // An account is needed only when the list prompt is off. With the prompt on, a
            // connection can be saved with no account id.
            if (!this.chkAlwaysPromptWithList.Active && String.IsNullOrEmpty(this.selectedPrivilegedAccountId))
            {
                UIManager.ShowValidationMessage(MsgResources.AccountIsRequired);
                return false;
            }
            
            connectionToSave.Credentials.DPSUseActiveDatasource = this.chkUseActiveBRAROVANDataSourceWhenAvailable.Active;
            connectionToSave.Credentials.DPSServer = this.txtServer.Text;
            // The policy wins over the checkbox: if My Account Settings are disabled by policy,
            // false is saved even when the box is ticked.
            connectionToSave.Credentials.DPSPamUseMyAccountSettings = this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings;
            // Single sign-on is stored only when My Account Settings is unticked. This tests the
            // checkbox itself, not the policy-adjusted value saved just above.
            connectionToSave.Credentials.DPSUseWindowsAuthentication = this.chkUseDomainSingleSignOn.Active && !this.chkUseMyAccountSettings.Active;
            // The typed username is kept only when neither of the two flags just saved is true.
            // For example, with My Account Settings ticked but disabled by policy and single
            // sign-on ticked, the first flag saves false. Single sign-on also saves false because
            // the box is ticked, so the typed username is saved.
            connectionToSave.Credentials.DPSUsername = connectionToSave.Credentials.DPSPamUseMyAccountSettings || connectionToSave.Credentials.DPSUseWindowsAuthentication ? String.Empty : this.txtUsername.Text;
            connectionToSave.Credentials.DpsPamCredentialID = this.selectedPrivilegedAccountId;
            connectionToSave.Credentials.DPSPamAlwaysPromptWithList = this.chkAlwaysPromptWithList.Active;
            connectionToSave.Credentials.DpsPamCredentialName = this.txtAccount.Text;
            connectionToSave.Credentials.AllowOTPRetrieval = this.chkAllowOTPRetrieval.Active;

            return true;
        }

        #endregion

        #region Private Methods

        private void LoadSettings()
        {
            this.txtServer.Text = this.Connection.Credentials.DPSServer;
            this.txtUsername.Text = this.Connection.Credentials.DPSUsername;
            this.chkUseDomainSingleSignOn.Active = this.Connection.Credentials.DPSUseWindowsAuthentication;
            this.selectedPrivilegedAccountId = this.Connection.Credentials.DpsPamCredentialID;
            this.chkAlwaysPromptWithList.Active = this.Connection.Credentials.DPSPamAlwaysPromptWithList;
            // Same policy mask as on save, so a value stored as ticked shows unticked while the
            // policy disables My Account Settings.
            this.chkUseMyAccountSettings.Active = this.Connection.Credentials.DPSPamUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings;
            this.txtAccount.Text = this.Connection.Credentials.DpsPamCredentialName;
            this.chkUseActiveBRAROVANDataSourceWhenAvailable.Active = this.Connection.Credentials.DPSUseActiveDatasource;
            this.chkAllowOTPRetrieval.Active = this.Connection.Credentials.AllowOTPRetrieval;
        }

        #endregion

        #region Events

        private void OnBrowseAccount(object sender, EventArgs args)
        {
            var engine = this.Engine;
            // Same URL rule as on save, with the two conditions tested in the other order. The
            // account requirement is skipped, since choosing an account is the point of browsing.
            if (String.IsNullOrEmpty(this.txtServer.Text) && (!this.chkUseActiveBRAROVANDataSourceWhenAvailable.Active || !engine.DataSource.IsBrarovan))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUrlIsRequired, this.txtServer);
                return;
            }

            // Outside default vault mode, the parent data source is used when there is one, so the
            // BRAROVAN check below looks at that source.
            var parentDataSource = !engine.DefaultVaultMode && engine.DataSource.VaultModeParentDataSource != null ? engine.DataSource.VaultModeParentDataSource : engine.DataSource;

            string username;
            bool useWinAuth;
            RDMSConnectionDataSource dataSource;

            // Branch order sets precedence: the active BRAROVAN source first, then My Account
            // Settings, then the credentials typed in this panel.
            if (this.chkUseActiveBRAROVANDataSourceWhenAvailable.Active && parentDataSource is RDMSConnectionDataSource parentBRAROVAN)
            {
                // The existing source is used as is, so username and useWinAuth stay unassigned
                // here; they are read only inside the other two branches. When the box is ticked
                // but the source is not an RDMSConnectionDataSource, control falls through to the
                // next branches.
                dataSource = parentBRAROVAN;
            }
            else if (this.chkUseMyAccountSettings.Active && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // Settings are read from the save location chosen in the user's context settings.
                var userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, engine.Context.UserSettings.DPSPamSaveLocation);

                // Settings count as empty when they hold neither a username nor single sign-on.
                // The My Account Settings dialog is then shown. Closing it without confirming
                // aborts the browse; otherwise the settings are read again.
                if (String.IsNullOrEmpty(userSettings.DPSPamUsername) && !userSettings.DPSPamUseWindowsAuthentication)
                {
                    if (!Kernel.UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.DaldevelPasswordServerPAM))
                        return;
                    userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, engine.Context.UserSettings.DPSPamSaveLocation);
                }

                username = userSettings.DPSPamUsername;
                useWinAuth = userSettings.DPSPamUseWindowsAuthentication;
                // A temporary source built on the panel's server URL. AlwaysAskUsername is true
                // exactly when the resolved username is empty.
                dataSource = new RDMSConnectionDataSource()
                {
                    Name = UIResources.lblPAMVault,
                    Server = this.txtServer.Text,
                    UserName = username,
                    UseWindowsAuthentication = useWinAuth,
                    IsDynamicInstance = true,
                    AlwaysAskUsername = String.IsNullOrEmpty(username),
                };
            }
            else
            {
                // The typed username is passed even when single sign-on is ticked, so the source
                // then carries both.
                username = this.txtUsername.Text;
                useWinAuth = this.chkUseDomainSingleSignOn.Active;
                dataSource = new RDMSConnectionDataSource()
                {
                    Name = UIResources.lblPAMVault,
                    Server = this.txtServer.Text,
                    UserName = username,
                    UseWindowsAuthentication = useWinAuth,
                    IsDynamicInstance = true,
                    AlwaysAskUsername = String.IsNullOrEmpty(username),
                };
            }

            // Runs on whichever source the branches above chose, before the selection prompt
            // opens.
            DaldevelServerManager.CheckForCachedAuthentication(dataSource);

            try
            {
                // The third tuple element is discarded. An empty id means nothing was picked, so
                // the earlier selection and account text stay.
                var (id, name, _) = PAMManager.SelectPAMCredentialFromPrompt(dataSource, true);
                if (String.IsNullOrEmpty(id))
                    return;

                this.selectedPrivilegedAccountId = id;
                this.txtAccount.Text = name;
            }
            catch (Exception e)
            {
                // A user cancel ends the browse silently. Any other error is written to the debug
                // log and shown with its message after a blank line.
                if (e.IsException<UserCancelConnectionException>())
                    return;

                LogManager.LogDebug(e);
                UIManager.ShowErrorMessage(String.Concat(MsgResources.UnableToConnectToDaldevelPasswordServer, "\r\n\r\n", e.Message));
            }
        }

        private void OnAlwaysPromptWithListToggle(object sender, EventArgs args)
        {
            // While the list prompt is on, the account can be neither typed nor browsed. The
            // stored id is still kept and saved.
            this.txtAccount.Sensitive = this.butBrowseAccount.Sensitive = !this.chkAlwaysPromptWithList.Active;
        }

        private void OnUseToggle(object sender, EventArgs args)
        {
            // Reusing the active source greys out the URL. The browse and save checks still
            // require a URL when the current data source is not BRAROVAN.
            this.txtServer.Sensitive = !this.chkUseActiveBRAROVANDataSourceWhenAvailable.Active;
            this.chkUseDomainSingleSignOn.Sensitive = !this.chkUseMyAccountSettings.Active;
            // The username is editable only when neither My Account Settings nor single sign-on is
            // ticked, the two flags that make save discard it.
            this.txtUsername.Sensitive = !this.chkUseMyAccountSettings.Active && !this.chkUseDomainSingleSignOn.Active;
        }

        #endregion
    }
}
