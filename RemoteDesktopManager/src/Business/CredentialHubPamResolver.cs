/*
 * Resolves a connection's credentials from an entry in a hub PAM vault. Execute picks the
 * username, either from account settings or from the connection, and makes sure a signed-in hub
 * client exists. It then checks the PAM license and the vault, and fetches the entry either by its
 * stored ID or from a list the user picks from. If the entry is checked out, its username, domain,
 * password and permission flags are copied into the inherited resolver properties. Otherwise the
 * attempt is refused or a checkout request is filed, and every failure ends as
 * UserCancelConnectionException. InjectDynamicValue swaps the stored entry ID for a dynamic value.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Task = System.Threading.Tasks.Task;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialHubPamResolver : CredentialResolver
    {
        /// <summary>
        /// Fixes the resolve mode at WhenNoCredentialEntry; Execute still returns false at once
        /// when the mode is Never.
        /// </summary>
        public CredentialHubPamResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection,
            CredentialResolveMode.WhenNoCredentialEntry)
        {
        }

        /// <summary>
        /// Turning off the list prompt makes the next Execute fetch the entry by its stored ID
        /// instead of showing the selection dialog; a null argument is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.DaldevelHubAlwaysPromptWithList = false;
        }

        /// <summary>
        /// Returns true only after credentials are set and false only in Never mode; any other
        /// failure, including a decline, leaves through the catch block as
        /// UserCancelConnectionException.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner,
            CredentialRepositoryDestination destination, Managers.ConnectionEngine engine,
            CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            if (CredentialResolveMode == CredentialResolveMode.Never)
            {
                return false;
            }

            // The base call gets no open-connection parameters, and its return value is not used.
            base.Execute(credConnection, owner, destination, engine, resolveParameters, null);
            var credentialConnection = credConnection.Credentials;
            string userName;

            // Account settings win over the connection's stored username unless policy disables
            // them.
            if (credentialConnection.DaldevelHubUseMyAccountSettings &&
                !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var settings =
                    MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.HubPamSaveLocation, engine);

                // Cancels when the stored username is empty and the settings dialog is not
                // confirmed.
                if (string.IsNullOrEmpty(settings.HubPamUsername) &&
                    !UIService.ShowMyAccountSettings(MyAccountSettingsType.PAM, engine))
                {
                    throw new UserCancelConnectionException();
                }

                userName = settings.HubPamUsername;
            }
            else
            {
                userName = credentialConnection.DaldevelHubUsername;
            }

            try
            {
                // A null client means there is no session for this server and user, so a web login
                // runs first; the client is fetched again below, after any login, for the license
                // check.
                var hasHubClient =
                    DaldevelHubCredentialManager.GetHubClient(credentialConnection.DaldevelHubServer, userName);

                if (hasHubClient == null)
                {
                    var hubWebAuth = new HubCredentialWebAuthentication(credentialConnection.DaldevelHubServer,
                        userName);
                    // The HttpClient is disposed at the end of this if block, after the server
                    // configuration is read and the login has run.
                    using var client = new HttpClient();
                    var hubClient = new HubClient(hubWebAuth.Host, client);

                    var serverConfiguration = hubClient.GetServerConfiguration();
                    hubWebAuth.Login(serverConfiguration, false);

                    // A login that ends without a session counts as a cancel.
                    if (!hubWebAuth.IsLogged)
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                var hubHubClient = DaldevelHubCredentialManager.GetHubClient(credentialConnection.DaldevelHubServer,
                    userName);

                if (!LicenseManager.HasValidPAMLicense(null, out var message, hubHubClient))
                {
                    UIManager.ShowErrorMessage(message);
                    throw new UserCancelConnectionException();
                }

                var hubVault = DaldevelHubCredentialManager.GetVault(credentialConnection.DaldevelHubServer,
                    userName, credentialConnection.DaldevelHubVaultID.ToGuid());

                if (hubVault == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                    throw new UserCancelConnectionException();
                }

                Connection hubEntry;
                bool canViewPassword;
                bool canUsePassword;
                bool isAccessible;
                bool isCheckedOut;
                bool hasPendingRequest;
                bool isCheckedOutByAnotherUser;

                // Both branches fill the same seven values; the list branch uses the picked
                // entry's ID instead of the stored DaldevelHubEntryID, while the vault ID stays
                // the stored one.
                if (!credentialConnection.DaldevelHubAlwaysPromptWithList)
                {
                    (hubEntry, canViewPassword, canUsePassword, isAccessible, isCheckedOut, hasPendingRequest,
                        isCheckedOutByAnotherUser) = DaldevelHubCredentialManager.GetConnection(
                        credentialConnection.DaldevelHubServer,
                        userName, credentialConnection.DaldevelHubVaultID.ToGuid(),
                        credentialConnection.DaldevelHubEntryID.ToGuid(), true);
                }
                else
                {
                    var selectionResult = UIService.ShowSelectDaldevelHubEntry(
                        credentialConnection.DaldevelHubServer, userName, hubVault, false, true);

                    if (selectionResult.Canceled)
                    {
                        throw new UserCancelConnectionException();
                    }

                    (hubEntry, canViewPassword, canUsePassword, isAccessible, isCheckedOut, hasPendingRequest,
                        isCheckedOutByAnotherUser) = DaldevelHubCredentialManager.GetConnection(
                        credentialConnection.DaldevelHubServer,
                        userName, credentialConnection.DaldevelHubVaultID.ToGuid(),
                        selectionResult.SelectedEntry.ID, true);
                }

                // A null entry ends the attempt here, so hubEntry is non-null below.
                if (hubEntry == null)
                {
                    UIManager.ShowMessage(MsgResources.UnableToRetrieveCredentialsPleaseCheckTheApplicationLogsForMoreInformation);
                    throw new UserCancelConnectionException();
                }

                // A checkout held by another user is tested before the user's own checkout, so no
                // request is filed for an entry someone else holds.
                if (isCheckedOutByAnotherUser)
                {
                    UIManager.ShowMessage(MsgResources.TheLinkedPAMAccountHasAlreadyBeenCheckedOutbyAnotherUser);
                    throw new UserCancelConnectionException();
                }

                // Without an active checkout the connection never proceeds: a pending request
                // blocks a new one, or else a new request is filed and the attempt ends as a
                // cancel, so the user connects again once it is approved.
                if (!isCheckedOut)
                {
                    if (hasPendingRequest)
                    {
                        UIManager.ShowMessage(MsgResources.RequestPendingPleaseAwaitApprovalBeforeResubmitting);
                        throw new UserCancelConnectionException();
                    }

                    var pamCheckoutSettings = new PamEntryNextAction();
                    // 60 is only the default offered in the checkout prompt; the request uses the
                    // duration the prompt returns.
                    pamCheckoutSettings.CheckoutDefaultTime = 60;
                    pamCheckoutSettings.CredentialLabel = hubEntry.Name;
                    pamCheckoutSettings.IsSelfApproveCheckoutRequestAllowed = true;
                    pamCheckoutSettings.ApproverList = DaldevelHubCredentialManager.GetApproversList(
                        credentialConnection.DaldevelHubServer, userName,
                        credentialConnection.DaldevelHubVaultID.ToGuid(), hubEntry.ID);

                    // The prompt needs a hub data source for the current user ID and PAM context;
                    // when the engine's source is not a hub, a new HubConnectionDataSource
                    // supplies them.
                    var dataSource = engine.DataSource.IsHub ? engine.DataSource : new HubConnectionDataSource();

                    var checkOutResult = UIService.PromptPamCheckoutSetting(pamCheckoutSettings,
                        dataSource.Context.User?.UserID, engine.DataSourceSettings, dataSource.Pam);

                    if (checkOutResult.Result == DialogResult.Cancel)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // For example, a duration of 30 entered in the prompt gives RequestedMinutes
                    // and ExpiresInMinutes both 30, and with no approver picked ApproverIdToNotify
                    // is Guid.Empty.
                    var result = new CheckoutApprovalRequest
                    {
                        Id = Guid.NewGuid(),
                        EntryId = hubEntry.ID,
                        RequestedMinutes = checkOutResult.Duration,
                        ExpiresInMinutes = checkOutResult.Duration,
                        RequesterMessage = checkOutResult.Reason,
                        VaultId = hubEntry.RepositoryID.ToGuid(),
                        EntryName = hubEntry.Name,
                        Status = CheckoutApprovalRequestStatus.Pending,
                        ApproverIdToNotify = checkOutResult.PamUserAccountApprover?.ID ?? Guid.Empty
                    };

                    DaldevelHubCredentialManager.CreateCheckoutRequest(result,
                        credentialConnection.DaldevelHubServer, userName);

                    UIManager.ShowMessage(MsgResources.RequestSentPleaseAwaitApproval);
                    throw new UserCancelConnectionException();
                }

                // CanUseInsecure follows the view permission, not the use permission.
                CanUseInsecure = canViewPassword;
                CanViewPassword = canViewPassword;
                CanUsePassword = canUsePassword;

                UserName = hubEntry?.PAM.Username;
                Domain = hubEntry?.PAM.Domain;
                Password = hubEntry?.PAM.Password;
            }
            catch (Exception e)
            {
                // Cancels thrown inside the try are caught here too; only other exceptions get the
                // extra debug log, and every exception is rethrown as a new
                // UserCancelConnectionException.
                if (e is not UserCancelConnectionException)
                {
                    LogManager.LogDebug(e);
                }

                LogManager.LogDebugErrorWithoutErrorHandling(e);
                throw new UserCancelConnectionException();
            }

            return true;
        }

        /// <summary>
        /// A non-empty dynamic value means the entry ID comes from it, so no list prompt is
        /// reported; otherwise the answer is the list flag of the resolver's own
        /// credentialsConnection, not of the connection passed in.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.DaldevelHubAlwaysPromptWithList;
        }

        /// <summary>
        /// Returns false with no change when either connection is null, the credential type lacks
        /// dynamic-value support, or no value is found; otherwise the value replaces the stored hub
        /// entry ID.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner,
            CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null ||
                !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var dynamicValue = GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(dynamicValue))
            {
                return false;
            }

            credentialConnection.Credentials.DaldevelHubEntryID = dynamicValue;

            return true;
        }
    }
}
