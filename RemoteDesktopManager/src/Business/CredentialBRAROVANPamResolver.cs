/*
 * Resolves an entry's username, domain, password and OTP data from a PAM vault, taking the user
 * through a checkout request when access must first be asked for. Execute chooses the vault login
 * name and builds a data source for the vault server. It then checks the license and that the
 * owning connection allows PAM, and finds the credential id from a selection list or the stored
 * id. It asks the server for the next action on that credential, submits a checkout if needed, and
 * sets the resolver's credential properties only when the state is CheckedOut. InjectDynamicValue
 * and ClearPromptParameters store an id and clear the prompt flags, so a later Execute uses that
 * id without the list.
 */
#nullable enable
using System;
using System.Windows.Forms;
using Core;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Unlike the vault resolver, stopping cases after the initial mode check end in
    /// UserCancelConnectionException rather than a false return.
    /// </summary>
    public class CredentialBRAROVANPamResolver : CredentialResolver
    {
         
        public CredentialBRAROVANPamResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ForceCredential)
        {

        }

        /// <summary>
        /// Clears both prompt flags, so the entry neither asks for credentials nor shows the PAM
        /// list; a null argument is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection? credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.PromptForCredential = false;
            credentialConnection.DPSPamAlwaysPromptWithList = false;
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters? resolveParameters = null, OpenConnectionParameter? openConnectionParameters = null)
        {
            // In NoCredentialResolution mode it returns before base.Execute runs, so nothing is
            // prompted or set.
            if (CredentialResolveMode == CredentialResolveMode.NoCredentialResolution)
            {
                return false;
            }

            // The base result is ignored; the resolved values come from the steps below.
            base.Execute(credConnection, owner, destination, engine, resolveParameters);

            var credentialsConnection = credConnection.Credentials;
            
            string pamGlobalUsername;

            // The vault login name comes from personal account settings when the entry opts in and
            // policy allows them, otherwise from the entry itself.
            if (credentialsConnection.DPSPamUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                var userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.DPSPamSaveLocation, engine);

                // With no saved username, the settings dialog opens and the settings are read
                // again only if it is confirmed; closing it cancels the connection.
                if (string.IsNullOrEmpty(userSettings.DPSPamUsername))
                {
                    if (Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.DaldevelPasswordServer, engine))
                    {
                        userSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.DPSPamSaveLocation, engine);
                    }
                    else
                    {
                        throw new UserCancelConnectionException();
                    }
                }

                pamGlobalUsername = userSettings.DPSPamUsername;
            }
            else
            {
                pamGlobalUsername = credentialsConnection.DPSUsername;
            }

            // The data source is built anew on each call from the entry's server and proxy options
            // plus the chosen username.
            var dataSourceLogin = new RDMSConnectionDataSource()
            {
                Name = UIResources.gbPamVault,
                Server = credentialsConnection.DPSServer,
                UsePreAuthenticationProxy = credentialsConnection.DPSUsePreAuthenticationProxy,
                UsePreAuthenticatedUserForBRAROVANConnection = credentialsConnection.DPSUsePreAuthenticatedUserForBRAROVANConnection,
                UserName = pamGlobalUsername,
                IsDynamicInstance = true
            };

            // An empty name, including one still empty after the settings dialog, makes the data
            // source ask for the username.
            if (string.IsNullOrEmpty(pamGlobalUsername))
            {
                dataSourceLogin.AlwaysAskUsername = true;
            }

            DataSourceSettings settings;

            // The disabler covers only the settings read and is disposed as soon as the block
            // ends.
            using (new RepositoryChangeDisabler())
            {
                settings = dataSourceLogin.GetDataSourceSettings();
            }

            DaldevelServerManager.CheckForCachedAuthentication(dataSourceLogin);

            // The license check receives the data source and supplies the message shown on
            // failure.
            if (!LicenseManager.HasValidPAMLicense(dataSourceLogin, out var message))
            {
                UIManager.ShowErrorMessage(message);
                throw new UserCancelConnectionException();
            }

            // The support check runs only when an owner is given; it prefers the inheriting
            // connection and uses application context 0 when none is passed. Every result but Ok
            // shows a specific message and cancels, and unlisted results get the generic one.
            if (owner != null)
            {
                var supportState = PAMManager.ConnectionSupportsPamCredentials(resolveParameters?.InheritingConnection ?? owner, dataSourceLogin, resolveParameters?.ApplicationContext ?? 0);

                switch (supportState)
                {
                    // Support
                    case PamApplicationContextVerificationResult.Ok:
                        break;

                    case PamApplicationContextVerificationResult.ConnectionNotSupported:
                        UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAMOnThisEntryType);
                        throw new UserCancelConnectionException();

                    case PamApplicationContextVerificationResult.ManagementToolNotSupported:
                        UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAMWithManagementTools);
                        throw new UserCancelConnectionException();

                    case PamApplicationContextVerificationResult.RemoteManagementNotSupported:
                        UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAMWithRemoteManagement);
                        throw new UserCancelConnectionException();

                    case PamApplicationContextVerificationResult.DaldevelLoginCredentialNotSupported:
                        UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAMWithDaldevelWebLogin);
                        throw new UserCancelConnectionException();

                    case PamApplicationContextVerificationResult.PamNotSupported:
                        UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAM);
                        throw new UserCancelConnectionException();

                    default:
                        UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredWhileFetchingThePAMCredentials);
                        throw new UserCancelConnectionException();
                }
            }

            try
            {
                // new Guid() equals Guid.Empty, so if neither branch sets an id, for example with
                // the list prompt off and no stored id, the empty check below reports the error.
                Guid pamCredentialId = new Guid();

                if (credentialsConnection.DPSPamAlwaysPromptWithList)
                {
                    // Item1 holds the chosen id as text, and an empty value means the list was
                    // closed. A malformed id makes Guid.Parse throw, which the catch below reports
                    // as a server error.
                    var selectedItemId = PAMManager.SelectPAMCredentialFromPrompt(dataSourceLogin);

                    if (string.IsNullOrEmpty(selectedItemId.Item1))
                    {
                        throw new UserCancelConnectionException();
                    }

                    pamCredentialId = Guid.Parse(selectedItemId.Item1);

                }
                else if(!string.IsNullOrEmpty(credentialsConnection.DpsPamCredentialID))
                {
                    pamCredentialId = Guid.Parse(credentialsConnection.DpsPamCredentialID);
                }

                if (pamCredentialId == Guid.Empty)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindTheEntryInDPSPleaseMakeSureYourSettingsAreValid);
                    throw new UserCancelConnectionException();
                }

                // A null Pam sub-source also gives a null action and the "not accessible" message.
                var nextAction = dataSourceLogin.Pam?.GetPamNextActionWithoutConnection(pamCredentialId);

                if (nextAction == null)
                {
                    UIManager.ShowErrorMessage(MsgResources.PrivilegedAccountIsntAccessibleOrDoesntExist);
                    throw new UserCancelConnectionException();
                }

                // A checkout is requested when access must be asked for, or when an earlier
                // request expired and approval is automatic. An expired request under admin
                // approval instead reaches the "still waiting" message further down.
                if (nextAction.NextAction == PamEntryAction.RequestAccess || (nextAction.NextAction == PamEntryAction.RequestAccessExpired && nextAction.CheckoutApprovalMode == PamCheckoutApprovalMode.AutoApprove))
                {
                    // The checkout dialog is shown before the approver list is checked.
                    var askCheckoutResult = Kernel.UIService.PromptPamCheckoutSetting(nextAction, dataSourceLogin.Context?.User?.UserID, settings, dataSourceLogin.Pam);

                    if (nextAction.ApproverList.Count == 0)
                    {
                        UIManager.ShowErrorMessage(MsgResources.NoApproversWereFoundForThisPrivilegedAccount);
                        throw new UserCancelConnectionException();
                    }

                    if (askCheckoutResult.Result == DialogResult.Cancel)
                    {
                        throw new UserCancelConnectionException();
                    }

                    // When no approver is chosen, Guid.Empty is sent as the approver id.
                    var request = new PamCheckout()
                    {
                        ApproverID = askCheckoutResult.PamUserAccountApprover?.ID ?? Guid.Empty,
                        Duration = askCheckoutResult.Duration,
                        Reason = askCheckoutResult.Reason,
                        CredentialID = nextAction.CredentialID,
                        CheckoutDateTime = askCheckoutResult.StartTimeDuration,
                        RequestEndTime = askCheckoutResult.EndTimeDuration,
                        DurationMode = askCheckoutResult.DurationMode,
                        JitElevationSettings = askCheckoutResult.JitSettings,
                        TicketNumber = askCheckoutResult.TicketNumber
                    };

                    var checkoutResult = dataSourceLogin?.Pam?.CheckoutPamCredential(request);

                    // The nested checks let only Ok, CheckoutPermissionAccepted and LimitReached
                    // go on; a null result or any other status fails the request.
                    if (checkoutResult == null || checkoutResult.Status != PamCheckoutStatus.Ok)
                    {
                        if (checkoutResult == null || checkoutResult.Status != PamCheckoutStatus.CheckoutPermissionAccepted)
                        {
                            if (checkoutResult == null || checkoutResult.Status != PamCheckoutStatus.LimitReached)
                            {
                                UIManager.ShowErrorMessage(MsgResources.TheCheckOutRequestFailed);
                                throw new UserCancelConnectionException();
                            }
                        }
                    }

                    // Under admin approval an Ok status means the request is pending and no
                    // credential is available yet, so the user is told and the connection stops.
                    if (nextAction.CheckoutApprovalMode == PamCheckoutApprovalMode.AdminApprove && checkoutResult?.Status == PamCheckoutStatus.Ok)
                    {
                        UIManager.ShowMessage(string.Format(MsgResources.YourCheckOutRequestHasBeenSent));
                        throw new UserCancelConnectionException();
                    }

                    // Queried again so the checks below see the state after checkout. If this
                    // yields null, none of them apply and true is returned with no values set.
                    nextAction = dataSourceLogin?.Pam?.GetPamNextActionWithoutConnection(pamCredentialId);
                }

                // Each blocking state below shows an informational message and cancels the
                // connection.
                if (nextAction != null && nextAction.NextAction == PamEntryAction.RequestAccessExpired && nextAction.CheckoutApprovalMode == PamCheckoutApprovalMode.AdminApprove)
                {
                    UIManager.ShowMessage(MsgResources.YourCheckOutRequestIsStillWaitingForApproval);
                    throw new UserCancelConnectionException();
                }

                if (nextAction != null && nextAction.NextAction == PamEntryAction.AlreadyCheckedOut)
                {
                    UIManager.ShowMessage(MsgResources.PamAlreadyCheckedOut);
                    throw new UserCancelConnectionException();
                }

                if (nextAction != null && nextAction.NextAction == PamEntryAction.PamOrMfaNotAvailable)
                {
                    UIManager.ShowMessage(MsgResources.PamModuleIsNotAvailableOrLicenseIsExpired);
                    throw new UserCancelConnectionException();
                }

                // Only a checked-out credential fills the resolver's properties.
                if (nextAction != null && nextAction.NextAction == PamEntryAction.CheckedOut)
                {
                    // If the sub-source is not an RDMSPamSubDataSource, entryInfo is null.
                    // Username, domain and the account and folder ids are then null, and the usage
                    // flags are false, but the password is still fetched through Pam.
                    var entryInfo = (dataSourceLogin?.Pam as RDMSPamSubDataSource)?.GetPamCredentialsForBrokeringById(nextAction.CredentialID.ToString());

                    UserName = entryInfo?.Username;
                    Domain = entryInfo?.Domain;
                    Password = dataSourceLogin?.Pam?.GetPamPassword(nextAction.CredentialID.ToString()).FromSecureString();
                    // Both insecure use and password viewing follow the entry's
                    // CanReadSensitiveData permission.
                    CanUseInsecure = entryInfo?.CanReadSensitiveData ?? false;
                    CanViewPassword = entryInfo?.CanReadSensitiveData ?? false;
                    CanUsePassword = entryInfo != null;

                    var otpResult = dataSourceLogin?.Pam.GetOTPInfo(nextAction.CredentialID);

                    // OTP data is copied only when present and not empty; otherwise the existing
                    // value stays.
                    if (otpResult?.OTPInfo?.IsEmpty() == false)
                    {
                        OTPInfo = otpResult.OTPInfo;
                    }

                    PAMAccountID = entryInfo?.ID;
                    PAMFolderID = entryInfo?.FolderID;
                }

                return true;
            }
            catch (Exception e)
            {
                // Cancellations, which the error helper recognises through its exception check,
                // are rethrown unchanged. Any other error is logged, shown with its message
                // appended, and turned into a cancellation.
                if (ErrorManager.IsException<UserCancelConnectionException>(e))
                {
                    throw;
                }

                LogManager.LogDebug(e);
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDaldevelPasswordServer + "\r\n\r\n" + e.Message);
                throw new UserCancelConnectionException();
            }
        }

        /// <summary>
        /// Reads the list-prompt flag from the resolver's own credentials, not from the connection
        /// argument. A connection that carries a dynamic value never prompts, since
        /// InjectDynamicValue supplies the id then.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }

            return credentialsConnection.DPSPamAlwaysPromptWithList;
        }

        /// <summary>
        /// Needs an owner, a connection and a credential type that supports dynamic values; an
        /// empty dynamic value also gives false.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection? owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            var dynamicInjectedValue = GetCredentialDynamicValue(owner, destination);

            if (string.IsNullOrEmpty(dynamicInjectedValue))
            {
                return false;
            }

            // The stored id is replaced and both prompt flags are cleared, so Execute takes the
            // stored-id branch without showing the list.
            credentialConnection.Credentials.DpsPamCredentialID = dynamicInjectedValue;
            credentialConnection.Credentials.PromptForCredential = false;
            credentialConnection.Credentials.DPSPamAlwaysPromptWithList = false;

            return true;

        }
    }
}
