/*
 * Edits the settings of a credential entry that is resolved through PMProManager, keeping values
 * in the widgets plus three private fields (account ID, resource ID, auth token) that the user
 * never types. LoadSettings fills the widgets from Connection.Credentials, and SaveInConnection
 * validates with CanSaveFromControls and copies everything back. The browse, refresh and
 * token-change handlers first swap the auth token for the workstation-local one via
 * ResolveLocalAuthToken. They then query through the Credentials snapshot, which is built fresh
 * from the current widgets on each read. Choosing another token row empties the chosen resource
 * and account, because those belong to the previous token.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using static Daldevel.RemoteDesktopManager.Kernel;
using Client.Services;
using Client.Helpers;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(PMProCredentialResolverConnectionTypeDescriptor))]
    public partial class PMProCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Column index of the PMProToken object in the combo's model; column 0 holds the user name
        /// shown to the user (see LoadCbUsername).
        /// </summary>
        const int COLUMN_USERNAME_VALUE = 1;

        [Builder.Object] private readonly Button butBrowseResource;
        [Builder.Object] private readonly Button butRefresh;
        [Builder.Object] private readonly CheckButton chkPromptList;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptMyAccountSettingsList;
        [Builder.Object] private readonly ComboBox cbUsername;
        [Builder.Object] private readonly Entry txtServiceURL;
        [Builder.Object] private readonly Entry txtResource;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Entry txtDomainOverride;
        /// <summary>
        /// The widgets in this group are enabled or disabled together by OnAlwaysPromptListToggle.
        /// </summary>
        [Builder.Object] private readonly SizeGroup sgAlwaysPromptList;
        /// <summary>
        /// The widgets in this group are enabled or disabled together by
        /// OnAlwaysPromptMyAccountToggle and OnSelectedTokenChanged.
        /// </summary>
        [Builder.Object] private readonly SizeGroup sgAlwaysPromptMyAccount;
        [Builder.Object] private readonly SpinButton sbPort;
        /// <summary>
        /// The account and resource IDs are set only by LoadSettings, OnBrowse and the clearing
        /// paths; the text boxes show names only, so a name without an ID fails full validation.
        /// </summary>
        private string pmProAccountID = null;
        private string pmProResourceID = null;
        /// <summary>
        /// Starts as the stored token and is replaced by ResolveLocalAuthToken whenever a local
        /// token is found.
        /// </summary>
        private string pmProAuthToken = null;
        /// <summary>
        /// Holds the array last appended to the combo by LoadCbUsername.
        /// </summary>
        private PMProToken[] availiablePmProTokens;
        

        /// <summary>
        /// Builds a new object from the widgets on every read, so it always reflects current input.
        /// Unlike SaveInConnection, it does not blank resource and account when prompting with a
        /// list.
        /// </summary>
        private CredentialsConnection Credentials
        {
            get
            {
                return new CredentialsConnection
                {
                    PMProPort = this.sbPort.ValueAsInt,
                    PMProAccountName = this.txtAccount.Text,
                    PMProAuthToken = this.pmProAuthToken,
                    PMProDomainOverride = this.txtDomainOverride.Text,
                    PMProResourceName = this.txtResource.Text,
                    PMProWebUrl = this.txtServiceURL.Text,
                    PMProAccountID = this.pmProAccountID,
                    PMProResourceID = this.pmProResourceID,
                    PMProUseMyAccountSettings = this.chkAlwaysPromptMyAccountSettingsList.Active,
                    PromptForCredential = this.chkPromptList.Active
                };
            }
        }

        private string CurrentToken
        {
            // Returns null when no combo row is active; otherwise it returns the Token of the
            // PMProToken stored in column 1 of the active row.
            get
            {
                TreeIter iter;
                if (!cbUsername.GetActiveIter(out iter))
                    return null;
                return (cbUsername.Model.GetValue(iter, COLUMN_USERNAME_VALUE) as PMProToken).Token;
            }

        }

        public PMProCredentialSettingsView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, BuilderHelper.GetSourceFile())
        {
            // Runs after the base constructor has created the widgets bound by the Builder.Object
            // fields.
            this.LoadSettings();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Full validation: unless prompting with a list, both IDs must already be set.
            if (!CanSaveFromControls(false))
                return false;

            // When the list is prompted at connect time, a stored resource or account would be
            // ignored, so both names and IDs are saved as empty strings. This also empties the
            // visible fields.
            if (this.chkPromptList.Active)
            {
                this.txtResource.Text = string.Empty;
                this.txtAccount.Text = string.Empty;
                this.pmProResourceID = string.Empty;
                this.pmProAccountID = string.Empty;
            }
            
            // Writes the same set of values as the Credentials property, but into the existing
            // Credentials object of the target connection.
            connectionToSave.Credentials.PMProPort = this.sbPort.ValueAsInt;
            connectionToSave.Credentials.PMProAccountName = this.txtAccount.Text;
            connectionToSave.Credentials.PMProAuthToken = pmProAuthToken;
            connectionToSave.Credentials.PMProDomainOverride = this.txtDomainOverride.Text;
            connectionToSave.Credentials.PMProResourceName = this.txtResource.Text;
            connectionToSave.Credentials.PMProWebUrl = this.txtServiceURL.Text;
            connectionToSave.Credentials.PMProAccountID = this.pmProAccountID;
            connectionToSave.Credentials.PMProResourceID = this.pmProResourceID;
            connectionToSave.Credentials.PMProUseMyAccountSettings = chkAlwaysPromptMyAccountSettingsList.Active;
            connectionToSave.Credentials.PromptForCredential = chkPromptList.Active;
            
            return true;
        }


        /// <summary>
        /// The token is loaded before the combo is filled, so LoadCbUsername can preselect the
        /// matching row.
        /// </summary>
        private void LoadSettings()
        {
            txtServiceURL.Text = Connection.Credentials.PMProWebUrl;
            sbPort.Value = Connection.Credentials.PMProPort;
            pmProAuthToken = Connection.Credentials.PMProAuthToken;
            chkAlwaysPromptMyAccountSettingsList.Active = Connection.Credentials.PMProUseMyAccountSettings;
            chkPromptList.Active = Connection.Credentials.PromptForCredential;
            // The account, resource and ID values are assigned only after this call. If
            // OnSelectedTokenChanged runs while the row is being selected, it would empty them.
            LoadCbUsername(pmProAuthToken);
            txtAccount.Text = Connection.Credentials.PMProAccountName;
            txtDomainOverride.Text = Connection.Credentials.PMProDomainOverride;
            txtResource.Text = Connection.Credentials.PMProResourceName;
            pmProAccountID = Connection.Credentials.PMProAccountID;
            pmProResourceID = Connection.Credentials.PMProResourceID;
        }
        /// <summary>
        /// Matching ignores case (a null token matches no row), and the last matching token stays selected. If
        /// nothing matches, the first row is chosen. Any exception is shown as a message.
        /// </summary>
        private void LoadCbUsername(string currentToken)
        {
            try
            {
                bool selected = false;
                // If the model is not a ListStore this is null, and AppendValues below throws;
                // that exception is caught and shown as a message.
                var model = cbUsername.Model as ListStore;
                availiablePmProTokens = PMProManager.GetPMProTokenComboArray(currentToken);
                foreach (PMProToken pmpToken in availiablePmProTokens)
                {
                    // Column 0 holds the displayed user name, and column 1 holds the token object
                    // that CurrentToken reads back.
                    TreeIter newIter = model.AppendValues(new object[] { pmpToken.UserName, pmpToken });
                    if (string.Equals(pmpToken.Token, currentToken, StringComparison.OrdinalIgnoreCase))
                    {
                        selected = true;
                        cbUsername.SetActiveIter(newIter);
                    }
                }
                TreeIter iter;
                if (selected == false && model != null && model.GetIterFirst(out iter))
                    cbUsername.SetActiveIter(iter);
            }
            catch (Exception ex)
            {
                UIManager.ShowErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// partial skips the resource and account check for browsing. With no token row selected and
        /// My Account settings not used it returns false without a message. An empty token is
        /// accepted only when My Account settings are used.
        /// </summary>
        private bool CanSaveFromControls(bool partial)
        {
            // Checks run in this order, and the first failure wins. Example: URL set, a row
            // selected with a non-empty token, partial true: the call returns true without looking
            // at the IDs.
            if (string.IsNullOrEmpty(txtServiceURL.Text))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
                return false;
            }
            
            TreeIter iter;
            if (!cbUsername.GetActiveIter(out iter) && !chkAlwaysPromptMyAccountSettingsList.Active)
            {
                // No message is shown on this path; the caller simply stops.
                return false;
            }
            
            if (string.IsNullOrEmpty(CurrentToken) && !chkAlwaysPromptMyAccountSettingsList.Active)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }
            
            if (!partial)
            {
                if (!this.chkPromptList.Active)
                {
                    if (string.IsNullOrEmpty(this.pmProResourceID) 
                        || string.IsNullOrEmpty(this.pmProAccountID))
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.CredentialIsRequired);
                        return false;
                    }
                }
            }

            return true;
        }

        private bool ResolveLocalAuthToken()
        {
            // Looks up the workstation's own token for the selected one. On null the field keeps
            // its previous value and the caller is told to stop.
            string pmproLocalAuthToken = PMProManager.ResolveLocalToken(CurrentToken);
            if (pmproLocalAuthToken == null)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheAccesTokenIsMissingForThisWorkstation);
                return false;
            }

            // Credentials and SaveInConnection both read this field, so later queries and the
            // saved connection carry the local token.
            pmProAuthToken = pmproLocalAuthToken;
            return true;
        }

        private void OnAlwaysPromptListToggle(object sender, EventArgs args)
        {
            // Disables the resource and account widgets while the list is prompted, since they are
            // cleared on save anyway.
            sgAlwaysPromptList.Widgets.ForEach((Widget widget) =>
             {
                 widget.Sensitive = !this.chkPromptList.Active;
             });
        }

        private void OnAlwaysPromptMyAccountToggle(object sender, EventArgs args)
        {
            sgAlwaysPromptMyAccount.Widgets.ForEach((Widget widget) =>
            {
                widget.Sensitive = !this.chkAlwaysPromptMyAccountSettingsList.Active;
            });
        }
        
        private void OnBrowse(object sender, EventArgs args)
        {
            // Only partial validation, because the resource and account are what the picker is
            // about to choose.
            if (!CanSaveFromControls(true))
                return;

            if (!ResolveLocalAuthToken())
                return;

            // The picker receives a snapshot that already carries the resolved local token. If it
            // is cancelled, names and IDs stay as they were.
            ISelectPMProEntry form = Kernel.UIService.ShowSelectPMProEntry(this.Credentials);

            if (!form.Canceled)
            {
                this.txtResource.Text = form.ResourceName;
                this.pmProResourceID = form.ResourceID;
                this.txtAccount.Text = form.AccountName;
                this.pmProAccountID = form.AccountID;
            }
        }

        private void OnOpenWebsite(object sender, EventArgs args)
        {
            try
            {
                // An invalid URL produces a message. Any exception from opening the browser is
                // only logged silently.
                if (!ValidationHelper.IsValidWebUrl(txtServiceURL.Text))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.ThisUrlIsInvalid);
                    return;
                }

                // The port from the spin button is combined with the host before the browser
                // opens.
                WebBrowserService.OpenBrowser(BusinessHelper.AddPortToHost(txtServiceURL.Text, this.sbPort.ValueAsInt));
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex, true);
            }
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            // Full validation, so both IDs must already exist; the lookups use them through the
            // Credentials snapshot.
            if (!CanSaveFromControls(false))
                return;

            if (!ResolveLocalAuthToken())
                return;

            this.txtResource.Text = PMProManager.GetResourceName(this.Credentials);
            this.txtAccount.Text = PMProManager.GetAccountName(this.Credentials);

            // An empty name clears its ID, so a later save fails with CredentialIsRequired unless
            // the list is prompted.
            if (string.IsNullOrEmpty(this.txtResource.Text))
                this.pmProResourceID = string.Empty;
            
            if (string.IsNullOrEmpty(this.txtAccount.Text))
                this.pmProAccountID = string.Empty;
        }

        private void OnSelectedTokenChanged(object sender, EventArgs args)
        {
            TreeIter iter;
            // With no active row, the My Account widgets are disabled.
            if (!cbUsername.GetActiveIter(out iter))
            {
                this.sgAlwaysPromptMyAccount.Widgets.ForEach((Widget widget) =>
                {
                    widget.Sensitive = false;
                });
            }

            // The previous resource and account belong to the old token, so they are emptied and
            // must be chosen again.
            this.pmProAccountID = string.Empty;
            this.pmProResourceID = string.Empty;
            this.txtResource.Text = string.Empty;
            this.txtAccount.Text = string.Empty;
            // The result is ignored. A missing local token only produces the message, and
            // pmProAuthToken keeps its previous value.
            ResolveLocalAuthToken();
            this.cbUsername.Sensitive = !this.chkAlwaysPromptMyAccountSettingsList.Active;
            // Resource browsing and refresh are available only when neither My Account settings
            // nor list prompting is active.
            this.butRefresh.Sensitive = this.butBrowseResource.Sensitive =
                this.txtResource.Sensitive = !this.chkAlwaysPromptMyAccountSettingsList.Active && !this.chkPromptList.Active;
        }
    }
}
