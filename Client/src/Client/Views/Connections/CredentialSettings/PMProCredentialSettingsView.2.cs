/*
 * Edits a connection's PMPro credential settings in a Gtk builder form. The form holds the service
 * URL, port, a token user chosen from a combo box, resource and account, a domain override and two
 * prompt options. The constructor loads the stored credentials into the controls. It fills the
 * combo from tokens returned by PMProManager and selects the stored token's row, or else the first
 * row. Browse and refresh validate the controls and resolve the local auth token for the selected
 * user, then pass a snapshot of the current values to a selection dialog or to PMProManager
 * lookups. Resource and account IDs live in fields, not controls, and are cleared whenever the
 * token user changes.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using Gdk;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using Client.Views.SSH;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Services;


namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.PMProCredentialResolverConnectionTypeDescriptor))]
    public class PMProCredentialSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Index of the combo model column that holds the PMProToken object; column 0 holds the
        /// user name that is shown, as appended in LoadCbUsername.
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
        [Builder.Object] private readonly SizeGroup sgAlwaysPromptList;
        [Builder.Object] private readonly SizeGroup sgAlwaysPromptMyAccount;
        [Builder.Object] private readonly SpinButton sbPort;

        /// <summary>
        /// IDs of the chosen account and resource. They are not shown in any control; they are
        /// loaded from the connection or set by the browse dialog, and cleared on a token change,
        /// on an empty refresh result or when prompting is on at save.
        /// </summary>
        private string pmProAccountID;
        private string pmProResourceID;

        /// <summary>
        /// Auth token sent with Credentials. It is loaded from the connection and then replaced by
        /// ResolveLocalAuthToken whenever a token can be resolved for the selected user.
        /// </summary>
        private string pmProAuthToken;

        /// <summary>
        /// Tokens last fetched for the combo box by LoadCbUsername.
        /// </summary>
        private PMProToken[] availiablePmProTokens;

        public PMProCredentialSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // Account, resource and their IDs are set after the combo is filled. If the
            // selection-change handler runs during filling, its clearing of these values cannot
            // overwrite the stored ones.
            LoadSettings();
        }

        /// <summary>
        /// Builds a new CredentialsConnection from the current controls on each read. It carries
        /// the pmProAuthToken field, so ResolveLocalAuthToken must run first for the token to match
        /// the selected user.
        /// </summary>
        private CredentialsConnection Credentials => new CredentialsConnection
        {
            PMProPort = sbPort.ValueAsInt,
            PMProAccountName = txtAccount.Text,
            PMProAuthToken = pmProAuthToken,
            PMProDomainOverride = txtDomainOverride.Text,
            PMProResourceName = txtResource.Text,
            PMProWebUrl = txtServiceURL.Text,
            PMProAccountID = pmProAccountID,
            PMProResourceID  = pmProResourceID,
            PMProUseMyAccountSettings = chkAlwaysPromptMyAccountSettingsList.Active,
            PromptForCredential = chkPromptList.Active

        };

        private string CurrentToken
        {
            get
            {
                TreeIter iter;
                // Yields null when no row is active. The cast relies on column 1 holding a
                // PMProToken.
                return cbUsername.GetActiveIter(out iter) ? ((PMProToken)cbUsername.Model.GetValue(iter, COLUMN_USERNAME_VALUE)).Token : null;
            }
        }

        /// <summary>
        /// Uses full validation, so resource and account IDs are required unless prompting is on.
        /// When prompting is on, the resource and account text and IDs are blanked in the form
        /// first, so the saved connection stores empty values for them. On failed validation,
        /// connectionToSave is left unchanged.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            if (CanSaveFromControls(false) == false)
                return false;

            if (chkPromptList.Active)
            {
                txtResource.Text = string.Empty;
                txtAccount.Text = string.Empty;
                pmProResourceID = string.Empty;
                pmProAccountID = string.Empty;
            }

            connectionToSave.Credentials.PMProPort = sbPort.ValueAsInt;
            connectionToSave.Credentials.PMProAccountName = txtAccount.Text;
            connectionToSave.Credentials.PMProAuthToken = pmProAuthToken;
            connectionToSave.Credentials.PMProDomainOverride = txtDomainOverride.Text;
            connectionToSave.Credentials.PMProResourceName = txtResource.Text;
            connectionToSave.Credentials.PMProWebUrl = txtServiceURL.Text;
            connectionToSave.Credentials.PMProAccountID = pmProAccountID;
            connectionToSave.Credentials.PMProResourceID = pmProResourceID;
            connectionToSave.Credentials.PMProUseMyAccountSettings = chkAlwaysPromptMyAccountSettingsList.Active;
            connectionToSave.Credentials.PromptForCredential = chkPromptList.Active;

            return true;
        }

        private void LoadSettings()
        {
            txtServiceURL.Text = this.Connection.Credentials.PMProWebUrl;
            sbPort.Value = Connection.Credentials.PMProPort;
            pmProAuthToken = Connection.Credentials.PMProAuthToken;
            chkAlwaysPromptMyAccountSettingsList.Active = this.Connection.Credentials.PMProUseMyAccountSettings;
            chkPromptList.Active = Connection.Credentials.PromptForCredential;

            LoadCbUsername(pmProAuthToken);

            txtAccount.Text = Connection.Credentials.PMProAccountName;
            txtDomainOverride.Text = Connection.Credentials.PMProDomainOverride;
            txtResource.Text = Connection.Credentials.PMProResourceName;

            pmProAccountID = Connection.Credentials.PMProAccountID;
            pmProResourceID = Connection.Credentials.PMProResourceID;

        }

        /// <summary>
        /// Rows are appended to whatever the model already holds. If several tokens match, the last
        /// match stays active. With no match the first row is selected, and an empty list leaves
        /// nothing selected. An exception shows its message and keeps the rows appended before it.
        /// </summary>
        void LoadCbUsername(string currentToken)
        {
            try
            {
                var found = false;

                var list = (Gtk.ListStore)cbUsername.Model;

                availiablePmProTokens = PMProManager.GetPMProTokenComboArray(currentToken);

                foreach (var token in availiablePmProTokens)
                {
                    var iter = list.AppendValues(token.UserName, token);
                    // The match ignores case. A null currentToken matches no row.
                    if (string.Equals(token.Token, currentToken, StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        cbUsername.SetActiveIter(iter);
                    }
                }

                if (!found && list != null && list.GetIterFirst(out var firstIter))
                {
                    cbUsername.SetActiveIter(firstIter);
                }
            }
            catch (Exception e)
            {
                UIManager.ShowErrorMessage(e.Message);
            }
        }


        /// <summary>
        /// With partial set, only the URL and the user are checked, as browse needs. Otherwise the
        /// resource and account IDs are also required unless prompting is on. Example: URL set, a
        /// user selected, prompting off and pmProAccountID empty gives the CredentialIsRequired
        /// message.
        /// </summary>
        private bool CanSaveFromControls(bool partial)
        {
            if (string.IsNullOrEmpty(txtServiceURL.Text))
            {
                UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired);
                return false;
            }

            // No message is shown when no token user is selected and own account settings are not
            // used; the caller just stops.
            if (cbUsername.GetActiveIter(out _ )== false && !chkAlwaysPromptMyAccountSettingsList.Active)
                return false;

            // A selected row whose token is empty still fails here unless own account settings are
            // used.
            if (string.IsNullOrEmpty(CurrentToken) && !chkAlwaysPromptMyAccountSettingsList.Active)
            {
                UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (partial)
                return true;

            if (!chkPromptList.Active)
            {
                if (string.IsNullOrEmpty(pmProResourceID) || string.IsNullOrEmpty(pmProAccountID))
                {
                    UIService.ShowErrorMessage(MsgResources.CredentialIsRequired);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// On a null result the error is shown and the previous pmProAuthToken stays in place.
        /// </summary>
        private bool ResolveLocalAuthToken()
        {
            var authToken = PMProManager.ResolveLocalToken(CurrentToken);

            if (authToken == null)
            {
                UIService.ShowErrorMessage(MsgResources.TheAccesTokenIsMissingForThisWorkstation);
                return false;
            }

            pmProAuthToken = authToken;
            return true;
        }

        //Events
        private void OnAlwaysPromptListToggle(object sender, EventArgs args) => sgAlwaysPromptList.Widgets.ForEach(widget => { widget.Sensitive = !chkPromptList.Active; });

        private void OnAlwaysPromptMyAccountToggle(object sender, EventArgs args) => sgAlwaysPromptMyAccount.Widgets.ForEach(widget => { widget.Sensitive = !chkAlwaysPromptMyAccountSettingsList.Active; });

        /// <summary>
        /// Only partial validation is used, because browsing is how the IDs get set; full
        /// validation would reject the missing IDs before they could be chosen. A cancelled dialog
        /// changes nothing.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            if (CanSaveFromControls(true) == false)
                return;

            if (ResolveLocalAuthToken() == false)
                return;

            var selectPmProEntry = UIService.ShowSelectPMProEntry(Credentials);
            if (!selectPmProEntry.Canceled)
            {
                txtResource.Text = selectPmProEntry.ResourceName;
                pmProResourceID = selectPmProEntry.ResourceID;
                txtAccount.Text = selectPmProEntry.AccountName;
                pmProAccountID = selectPmProEntry.AccountID;
            }
        }

        /// <summary>
        /// The URL is validated before the port is added to its host. Any exception is only logged.
        /// </summary>
        private void OnOpenWebsite(object sender, EventArgs args)
        {
            try
            {
                if (ValidationHelper.IsValidWebUrl(txtServiceURL.Text) == false)
                {
                    UIService.ShowErrorMessage(MsgResources.ThisUrlIsInvalid);
                    return;
                }

                WebBrowserService.OpenBrowser(BusinessHelper.AddPortToHost(txtServiceURL.Text, sbPort.ValueAsInt));
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
            }
        }

        /// <summary>
        /// Full validation requires existing IDs unless prompting is on. Names are looked up with
        /// the current IDs, and an empty name clears the matching ID, so a later save fails
        /// validation unless prompting is on.
        /// </summary>
        private void OnRefresh(object sender, EventArgs args)
        {
            if (CanSaveFromControls(false) == false)
                return;

            if (ResolveLocalAuthToken() == false)
                return;

            txtResource.Text = PMProManager.GetResourceName(Credentials);
            txtAccount.Text = PMProManager.GetAccountName(Credentials);

            if (string.IsNullOrEmpty(txtResource.Text))
                pmProResourceID = string.Empty;

            if (string.IsNullOrEmpty(txtAccount.Text))
                pmProAccountID = string.Empty;
        }

        /// <summary>
        /// A new user invalidates the resource and account picked under the previous token, so both
        /// are cleared. The token is then resolved; a failure only shows its message.
        /// </summary>
        private void OnSelectedTokenChanged(object sender, EventArgs args)
        {
            // With no active row, the own-account widgets are disabled.
            if (cbUsername.GetActiveIter(out _) == false)
                sgAlwaysPromptMyAccount.Widgets.ForEach(widget => { widget.Sensitive = false; });

            pmProAccountID = string.Empty;
            pmProResourceID = string.Empty;
            txtResource.Text = string.Empty;
            txtAccount.Text = string.Empty;

            ResolveLocalAuthToken();

            cbUsername.Sensitive = !chkAlwaysPromptMyAccountSettingsList.Active;
            // Refresh, the resource entry and browse are enabled only when neither option is
            // checked.
            butRefresh.Sensitive = txtResource.Sensitive = butBrowseResource.Sensitive = !chkAlwaysPromptMyAccountSettingsList.Active && !chkPromptList.Active;
        }
    }
}
