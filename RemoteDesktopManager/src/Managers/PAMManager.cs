/*
 * Runs the client's privileged-account (PAM) workflows: requesting a checkout, approving or
 * denying one, checking an account back in, picking a PAM entry, and opening a connection with
 * brokered credentials. Most public methods check their inputs, show a dialog through
 * Kernel.UIService, write the outcome to a PamSubDataSource through CheckoutPamCredential, and
 * then call Refresh to redraw the PAM views. HandleCheckoutProcess asks a caller-supplied function
 * for the next action and builds and submits a request through GetPamCheckoutFromForm. Any case
 * where the user must stop ends it by throwing UserCancelConnectionException. Support checks defer
 * to server usage policies for Brarovan sources. Automatic check-in after a session closes follows
 * a shared "PamAutoCheckIn" setting that ShowCancelSelection can save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Windows.Forms;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class PAMManager
    {
        public static readonly Guid AllApproversID = new Guid("094199C4-EC56-483A-AEA8-EE32744EA2F6");

        /// <summary>
        /// Builds a checkout request from the settings dialog. Ordinary requests need at least one
        /// approver, while grant checkouts skip that check. An empty approver list and a cancelled
        /// dialog both throw UserCancelConnectionException instead of returning null, so callers
        /// must treat that exception as a normal cancel.
        /// </summary>
        public static PamCheckout GetPamCheckoutFromForm(PamEntryNextAction entryNextAction,  Guid? userID,  DataSourceSettings settings,  PamSubDataSource pamDataSource, bool isForGrantCheckout = false)
        {
            if (entryNextAction.ApproverList.Count == 0 && !isForGrantCheckout)
            {
                UIManager.ShowErrorMessage(MsgResources.NoApproversWereFoundForThisPrivilegedAccount);
                throw new UserCancelConnectionException();
            }

            var result = Kernel.UIService.PromptPamCheckoutSetting(entryNextAction, userID, settings, pamDataSource, isForGrantCheckout);

            if (result.Result == DialogResult.Cancel)
            {
                throw new UserCancelConnectionException();
            }
            
            // The two IDs swap roles with isForGrantCheckout. A normal request stores the picked
            // approver as ApproverID and Guid.Empty as UserID. A grant stores the caller's userID
            // as ApproverID, so userID must be non-null or Value throws, and it stores the person
            // picked in the dialog as UserID. Start and end times are kept only in TimeFrame mode
            // and stay null otherwise.
            return new PamCheckout()
            {
                ApproverID = !isForGrantCheckout ? result.PamUserAccountApprover?.ID ?? Guid.Empty : userID.Value,
                Reason = result.Reason,
                CredentialID = entryNextAction?.CredentialID ?? Guid.Empty,
                TicketNumber = result.TicketNumber,
                Duration = result.Duration,
                DurationMode = result.DurationMode,
                CheckoutDateTime = result.DurationMode == PamCheckoutDurationMode.TimeFrame ? result.StartTimeDuration : null,
                RequestEndTime = result.DurationMode == PamCheckoutDurationMode.TimeFrame ? result.EndTimeDuration : null,
                JitElevationSettings = result.JitSettings,
                UserID = isForGrantCheckout ? result.PamUserAccountApprover?.ID ?? Guid.Empty : Guid.Empty
            };
        }

        /// <summary>
        /// Asks whether to check the account in and returns 0 for yes and 1 for cancel. When "don't
        /// ask again" is ticked, the answer is saved per engine as the shared PamAutoCheckIn
        /// setting: Never for cancel, Always otherwise. It is written as the enum's integer text,
        /// so ProcessAutomaticCheckIn reads it back and stops asking.
        /// </summary>
        private static int ShowCancelSelection(ConnectionEngine engine)
        {
            var result = Kernel.UIService.ShowDontAskAgainYesNoQuestion(UIResources.lblCheckin, ImageResources.GetSvgLargeImage(SvgNames.CheckIn, ImagePaletteType.Original), MsgResources.DoYouWantToCheckInThePAMAccountUsedForThisEntry);

            if (result.DontAskAgain)
            {
                var value = result.Cancel ? PamAutomaticCheckIn.Never : PamAutomaticCheckIn.Always;

                SharedSettingsManager.SaveSettings(new[] {new SharedSetting("PamAutoCheckIn", ((int)value).ToString())}, engine);
            }

            return result.Cancel ? 1 : 0;
        }

        private static void ShowCheckInPAM(PamCheckout pamCheckout, PamSubDataSource dataSource, bool skipConfirmation = false)
        {
            // In Automatic mode the check-in overwrites CheckoutDateTime with the current UTC time
            // before writing the CheckIn status, so the saved record carries that moment.
            void ChangeStatus()
            {
                if (pamCheckout.DurationMode == PamCheckoutDurationMode.Automatic)
                {
                    pamCheckout.CheckoutDateTime = DateTime.UtcNow;
                }
                        ChangePAMCheckoutStatus(pamCheckout, PamCheckoutStatus.CheckIn, dataSource);
            }

            // CheckInOpenedPamAccount passes true here, so automatic check-in never shows the
            // confirmation dialog.
            if (skipConfirmation)
            {
                ChangeStatus();
                return;
            }
            
            // Only Yes checks the account in. Cancel and any other result, such as No, leave the
            // checkout unchanged.
            var response = Kernel.UIService.PromptPamCheckoutApproval(pamCheckout, true, dataSource).Result;

            switch (response)
            {
                case DialogResult.Cancel:
                    return;
                case DialogResult.Yes:
                    ChangeStatus();
                    return;
            }
        }

        /// <summary>
        /// Turns the tree picker's response into a tuple. A cancel yields DialogResult.Cancel with
        /// empty strings, which SelectPAMCredentialFromPrompt treats as no selection.
        /// </summary>
        private static (DialogResult Result, string EntryID, string EntryName) ShowSelectPamEntry(BrokeringTreeItem pamCredentials, ConnectionEngine engine)
        {
            var response = Kernel.UIService.SelectPamEntry(pamCredentials, engine);

            if (response.Canceled)
            {
                return (DialogResult.Cancel, string.Empty, string.Empty);
            }

            return (DialogResult.OK, response.EntryID, response.EntryName);
        }

        /// <summary>
        /// Opens the approval dialog in approve mode; the check-in path passes true to the same
        /// dialog instead. It copies the approver message, duration, mode and both times from the
        /// dialog onto the same pamCheckout object, even when the user cancels. It returns that
        /// mutated object with the dialog result, which ProcessCheckoutRequest uses to choose
        /// approve, deny or nothing.
        /// </summary>
        private static (DialogResult Result, PamCheckout CheckOut) ShowPamCheckOutApproval(PamCheckout pamCheckout, PamSubDataSource dataSource,  bool? isApprove = null)
        {
            var result = Kernel.UIService.PromptPamCheckoutApproval(pamCheckout, false, dataSource);

            pamCheckout.ApproverMessage = result.ApproverMessage;
            pamCheckout.Duration = result.Duration;
            pamCheckout.DurationMode = result.DurationMode;
            pamCheckout.CheckoutDateTime = result.StartTimeDuration;
            pamCheckout.RequestEndTime = result.EndTimeDuration;
            pamCheckout.JitElevationSettings = result.JitSettings;

            return (result.Result, pamCheckout);
        }

        /// <summary>
        /// Picker for data sources without a brokering tree. The user first picks a repository
        /// (team folder) and then an entry inside it. Team folders with a null Id are listed with
        /// Guid.Empty. Cancelling either dialog returns three empty strings.
        /// </summary>
        private static (string EntryID, string EntryName, string RepositoryID) ShowSelectPAMRepositories(PamPagedResult<PamTeamFolderViewModel> pamVaults, PamSubDataSource pamDataSource)
        {
            var response = Kernel.UIService.ShowSelectRepository(pamVaults.Data.Select(pamTeamFolderViewModel => new RepositoryEntity()
            {
                ID = pamTeamFolderViewModel.Id ?? Guid.Empty,
                Name = pamTeamFolderViewModel.Name
            }));

            if (response.Canceled)
            {
               return (string.Empty, string.Empty, string.Empty);
            }

            // Connections are fetched only for the repository just chosen, after the first dialog
            // closes, so the entry list holds that repository's entries only.
            var connections = pamDataSource.GetPamConnections(response.Repository.ID).ToList();

            var selectPamEntryResult = Kernel.UIService.SelectPamHubEntry(connections, response.Repository);

            if (selectPamEntryResult.Canceled)
            {
                return (string.Empty, string.Empty, string.Empty);
            }

            return (selectPamEntryResult.EntryID, selectPamEntryResult.EntryName, selectPamEntryResult.RepositoryID);
        }

        /// <summary>
        /// Sets the reviewer and resubmits the whole checkout through CheckoutPamCredential, the
        /// same call used for status changes. A null data source, null checkout or missing reviewer
        /// returns silently with no message.
        /// </summary>
        public static void AssignCheckoutReviewer(PamCheckout pamCheckout, PamSubDataSource pamDataSource, Guid? reviewerId)
        {
            if (pamDataSource is null)
            {
                return;
            }

            if (pamCheckout is null || !reviewerId.HasValue)
            {
                return;
            }

            pamCheckout.ReviewerID = reviewerId;
            
            pamDataSource.CheckoutPamCredential(pamCheckout);
            
            UIManager.ShowMessage(MsgResources.CheckoutRequestSuccessfullyUpdated);
        }

        /// <summary>
        /// Copies a PAM account view model onto a Connection typed PAMEntry. Missing nullable
        /// values fall back to Guid.Empty, 0, DateTime.MinValue or the default date. Null arguments
        /// leave the connection untouched.
        /// </summary>
        public static void AssignConnection(Connection connection, IPamAccountViewModel pamAccountViewModel)
        {
            if (connection is null || pamAccountViewModel is null)
            {
                return;
            }
            
            connection.ID = pamAccountViewModel.Id ?? Guid.Empty;
            connection.ConnectionType = ConnectionType.PAMEntry;
            connection.Name = pamAccountViewModel.Label;
            // Drops the first segment of the folder path and rejoins the rest with backslashes,
            // accepting either separator. For example, "Vault/Servers/Prod" becomes
            // "Servers\Prod", and a lone "Vault" becomes an empty group. FolderName must be
            // non-null, or Split throws.
            connection.Group = string.Join("\\", pamAccountViewModel.FolderName.Split(new[] { '/', '\\' }).Skip(1));
            connection.ImageName = pamAccountViewModel.ImageName ?? string.Empty;
            connection.Image = pamAccountViewModel.ImageBytes;
            connection.CreationDateTime = pamAccountViewModel.CreatedDateTime.GetValueOrDefault();
            connection.UpdateDateTime = pamAccountViewModel.UpdatedDateTime;
            connection.UpdatedBy = pamAccountViewModel.UpdatedBy;
            connection.Description = pamAccountViewModel.Description;
            // The vault GUID is stored as text in RepositoryID.
            connection.RepositoryID = (pamAccountViewModel.PamVaultId ?? Guid.Empty).ToString();

            // Select(c => c).ToArray() builds a new array instead of sharing the model's
            // collection, and a null Checkouts stays null through the null-conditional operators.
            connection.PAM.Checkouts = pamAccountViewModel.Checkouts?.Select(c => c)?.ToArray();
            connection.PAM.PamType = pamAccountViewModel.CredentialType ?? 0;
            connection.PAM.Id = pamAccountViewModel.Id ?? Guid.Empty;
            connection.PAM.LastPasswordUpdate = pamAccountViewModel.LastPasswordUpdate ?? DateTime.MinValue;
            connection.PAM.Permissions = pamAccountViewModel.Permissions;
            connection.PAM.ScheduleFrequency = pamAccountViewModel.ScheduleFrequency ?? 0;
            connection.PAM.ScheduleFrequencyUnit = pamAccountViewModel.ScheduleFrequencyUnit ?? 0;
            connection.PAM.Username = pamAccountViewModel.Username;
            connection.PAM.ProviderName = pamAccountViewModel.ProviderName;
            connection.PAM.LastHeartbeatDateTime = pamAccountViewModel.LastHeartbeatDateTime;
            connection.PAM.LastHeartbeatSuccessful = pamAccountViewModel.LastHeartbeatSuccessful;
            // EnabledTemplateCommandType is copied into a new array the same way, but without a
            // null-conditional operator, so it must be non-null here.
            connection.PAM.EnabledTemplateCommandType = pamAccountViewModel.EnabledTemplateCommandType.Select(e => e).ToArray();
            connection.PAM.IsOtpConfigured = pamAccountViewModel.IsOtpConfigured;
            connection.PAM.IsUnManaged = pamAccountViewModel.IsUnmanaged;
        }

        /// <summary>
        /// Sends the cancel request while a wait indicator is shown; the using block disposes it
        /// when the call returns or throws. Success requires a non-null result whose Status is
        /// Canceled. A null result or any other status shows an error. Refresh runs in both cases
        /// but is skipped if the call throws.
        /// </summary>
        public static void CancelCheckout(Guid checkoutID, Guid? vaultID, PamSubDataSource dataSource)
        {
            PamCheckout cancelCheckoutRequestResult;

            using (new WaitProgressHandler(MsgResources.Cancelling))
            {
                 cancelCheckoutRequestResult = dataSource.CancelCheckoutRequest(checkoutID, vaultID);
            }

            if (cancelCheckoutRequestResult != null && cancelCheckoutRequestResult.Status == PamCheckoutStatus.Canceled)
            {
                UIManager.ShowMessage(MsgResources.YourCheckoutRequestHasBeenCanceled);
            }
            else
            {
                UIManager.ShowErrorMessage(MsgResources.ThereWasAProblemCancelingYourCheckoutRequest);
            }

            Refresh();
        }

        /// <summary>
        /// Only checkouts in CheckedOut status can be checked in. Null inputs and any other status
        /// return silently without a refresh. After the dialog, Refresh runs whether or not the
        /// user confirmed.
        /// </summary>
        public static void CheckInPAM(PamCheckout pamCheckout, PamSubDataSource dataSource, bool skipConfirmation = false)
        {
            if (pamCheckout is null || dataSource is null)
            {
                return;
            }

            if (pamCheckout.Status is not PamCheckoutStatus.CheckedOut)
            {
                return;
            }

            // The owner, compared by UserID against the user logged into the data source's parent
            // context, may always check in. Anyone else needs CanForceCheckin.
            if (!pamCheckout.ResolvedPermissions.CanForceCheckin && pamCheckout.UserID != dataSource.Parent.Context.User.UserID)
            {
                UIManager.ShowErrorMessage(MsgResources.YouDoNotHaveCheckInPermissionsOnThisPrivilegedAccount);
                
                return;
            }
            
            ShowCheckInPAM(pamCheckout, dataSource, skipConfirmation);

            Refresh();
        }

        /// <summary>
        /// Returns true as soon as one non-private connection supports PAM credentials. Private
        /// connections never count, and an empty array returns false. An unsupported engine data
        /// source returns false before any connection is looked at.
        /// </summary>
        public static bool ConnectionListContainsSupportsPamCredentials(Connection[] connections, ConnectionEngine engine)
        {
            if (!IsSupported(engine.DataSource))
            {
               return false;
            }

            // Server policies are read once before the loop and reused for every connection. When
            // they apply, the connection type descriptor is not consulted. The cast requires such
            // a data source to be an RDMSConnectionDataSource.
            var isBrarovanWithServerPolicy = engine.DataSource.IsBrarovan && engine.DataSource.SupportPAMUsagePolicies;
            WebServerInfo serverPolicies = null;

            if (isBrarovanWithServerPolicy)
            {
                serverPolicies = ((RDMSConnectionDataSource)engine.DataSource).ServerInfo;
            }
            
            foreach (var connection in connections)
            {
                if (connection.IsPrivate)
                {
                    continue;
                }

                if (isBrarovanWithServerPolicy)
                {
                    // This call uses the default Unspecified context and no credential
                    // authorization. Credential entries of Password type and Group entries
                    // therefore count as supported before the policy lists are checked.
                    if (IsConnectionPamSupported(serverPolicies, connection) is PamApplicationContextVerificationResult.Supported)
                    {
                        return true;
                    }

                    continue;
                }
                
                var descriptor = ConnectionTypeManager.Find(connection);
                
                if (descriptor != null && descriptor.SupportPAMCredential)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>The front end's engine-first form: the data source follows from the entry's engine, as below.</summary>
        public static PamApplicationContextVerificationResult ConnectionSupportsPamCredentials(ConnectionEngine engine, Connection connection, PamAvailableApplicationContext applicationContext, bool authorizePamCredentialUsage = false)
            => ConnectionSupportsPamCredentials(connection, null, applicationContext, authorizePamCredentialUsage);

        /// <summary>
        /// When no data source is given, it comes from the connection's engine: the engine's own
        /// source when the engine is the default one, otherwise its VaultModeParentDataSource. A
        /// null result returns PamConnectoinTypePoliciesNotAvailable.
        /// </summary>
        public static PamApplicationContextVerificationResult ConnectionSupportsPamCredentials(Connection connection, BaseConnectionDataSource dataSource = null, PamAvailableApplicationContext applicationContext = PamAvailableApplicationContext.Unspecified, bool authorizePamCredentialUsage = false)
        {
            if (dataSource is null)
            {
                var engine = connection.EngineOrDefault();
                dataSource = engine.IsDefault ? engine.DataSource : engine.DataSource.VaultModeParentDataSource;
            }

            if (dataSource is null)
            {
                return PamApplicationContextVerificationResult.PamConnectoinTypePoliciesNotAvailable;
            }

            // Checking support can log the data source in as a side effect, before its PAM flags
            // are read.
            if (!dataSource.IsLogged)
            {
                dataSource.Login();
            }

            // BRAROVAN sources with usage policies defer to the server policies; others use only the
            // connection type descriptor.
            if (dataSource.SupportPAM && dataSource.Pam.PamEnabled)
            {
                if (dataSource.IsBrarovan && dataSource.SupportPAMUsagePolicies)
                {
                    return IsConnectionPamSupported(((RDMSConnectionDataSource)dataSource).ServerInfo, connection, applicationContext, authorizePamCredentialUsage);
                }
                
                var descriptor = ConnectionTypeManager.Find(connection);

                // A connection type with no descriptor is treated the same as one whose descriptor
                // lacks SupportPAMCredential.
                if (descriptor is null || !descriptor.SupportPAMCredential)
                {
                    return PamApplicationContextVerificationResult.ConnectionTypeUnsupported;
                }
                
                return PamApplicationContextVerificationResult.Supported;
            }

            // Returned when the source lacks PAM or has it disabled, whatever the connection type.
            return PamApplicationContextVerificationResult.DataSourceNoPamUsage;
        }

        /// <summary>
        /// Returns the next action only when the connection may go ahead. Every stopping case shows
        /// a message and throws UserCancelConnectionException. A null nextActionMethod gives a null
        /// next action and so the "not accessible" error.
        /// </summary>
        public static PamEntryNextAction HandleCheckoutProcess(Guid id,  Func<Guid, bool, PamEntryNextAction> nextActionMethod,  Func<PamCheckout, PamCheckout> checkoutMethod, Guid? userID, DataSourceSettings settings, PamSubDataSource pamDataSource, bool isForGrantCheckout = false)
        {
            var nextAction = nextActionMethod?.Invoke(id, isForGrantCheckout);

            if (nextAction == null)
            {
                UIManager.ShowErrorMessage(MsgResources.PrivilegedAccountIsntAccessibleOrDoesntExist);
                throw new UserCancelConnectionException();
            }

            // Because && binds tighter than ||, this matches three cases:
            // ShowCheckoutRequestSettings; WaitingForApproval in SuperApproverOnly mode; or
            // ChangeCheckoutSettings while granting.
            if (nextAction.NextAction == PamEntryAction.ShowCheckoutRequestSettings ||
                nextAction.NextAction == PamEntryAction.WaitingForApproval &&
                nextAction.CheckoutApprovalMode == PamCheckoutApprovalMode.SuperApproverOnly  || nextAction.NextAction == PamEntryAction.ChangeCheckoutSettings && isForGrantCheckout)
            {
                var checkout = GetPamCheckoutFromForm(nextAction, userID, settings, pamDataSource, isForGrantCheckout);
                // checkoutMethod submits the request and must be non-null on this path.
                checkout = checkoutMethod.Invoke(checkout);
                // Only CheckedOut, WaitingForApproval or Approved counts as success. A null result
                // also fails, because property patterns never match null.
                if (checkout is not {Status: PamCheckoutStatus.CheckedOut} && checkout is not { Status: PamCheckoutStatus.WaitingForApproval } && checkout is not { Status: PamCheckoutStatus.Approved })
                {
                    UIManager.ShowErrorMessage(MsgResources.TheCheckOutRequestFailed);
                    throw new UserCancelConnectionException();
                }

                // A grant that comes back Approved or CheckedOut ends the flow with a success
                // message through the cancel exception, so nothing is opened for the grantor. A
                // grant still waiting for approval falls through.
                if (isForGrantCheckout)
                {
                    if (checkout.Status is PamCheckoutStatus.Approved or PamCheckoutStatus.CheckedOut)
                    {
                        UIManager.ShowMessage(MsgResources.TheCheckoutHasBeenSuccessfullyGranted);
                        throw new UserCancelConnectionException();
                    }
                }
                
                // In SuperApproverOnly mode, any status short of CheckedOut means the request was
                // sent but must wait, so the connection stops here.
                if (nextAction.CheckoutApprovalMode == PamCheckoutApprovalMode.SuperApproverOnly && checkout.Status != PamCheckoutStatus.CheckedOut)
                {
                    UIManager.ShowMessage(MsgResources.YourCheckOutRequestHasBeenSent);
                    throw new UserCancelConnectionException();
                }

                // The next action is fetched again after submitting, so the checks below look at
                // the state after the request. This value may be null, and a null passes every
                // check and is returned.
                nextAction = nextActionMethod.Invoke(id, isForGrantCheckout);
            }

            if (nextAction != null && nextAction.NextAction == PamEntryAction.WaitingForApproval &&
                nextAction.CheckoutApprovalMode == PamCheckoutApprovalMode.SuperApproverOnly)
            {
                UIManager.ShowMessage(MsgResources.YourCheckOutRequestIsStillWaitingForApproval);
                throw new UserCancelConnectionException();
            }

            if (nextAction != null && nextAction.NextAction == PamEntryAction.CheckedOut)
            {
                UIManager.ShowMessage(MsgResources.PamAlreadyCheckedOut);
                throw new UserCancelConnectionException();
            }

            if (nextAction != null && nextAction.NextAction == PamEntryAction.LicenseOrModuleIsNotAvailable)
            {
                UIManager.ShowMessage(MsgResources.PamModuleIsNotAvailableOrLicenseIsExpired);
                throw new UserCancelConnectionException();
            }
            
            return nextAction;
        }

        /// <summary>
        /// Returns true when the requested window overlaps no Approved or CheckedOut checkout of
        /// the same credential, leaving out the request itself by ID. On the first overlap it
        /// returns false and outputs that checkout's start and end; otherwise timeframe stays
        /// (null, null). Overlap is inclusive: for a request from 10:00 to 11:00 and an existing
        /// checkout from 11:00 to 12:00, 10:00 &lt;= 12:00 and 11:00 &gt;= 11:00 both hold, so it
        /// counts as a conflict.
        /// </summary>
        public static bool IsCheckoutTimeFrameValid(PamCheckout checkoutRequest, PamSubDataSource dataSource, out (DateTime? checkoutDate, DateTime? endDate) timeframe)
        {
            timeframe = (null, null);

            var (checkoutRequestCheckout, checkoutRequestEnd) = GetCheckoutTimeFrame(checkoutRequest);

            var checkouts = dataSource.GetPamCheckoutForCredential(checkoutRequest.CredentialID).Where(c => c.ID != checkoutRequest.ID && (c.Status == PamCheckoutStatus.Approved || c.Status == PamCheckoutStatus.CheckedOut));

            // isValid turns true when a conflicting checkout is found, and the method returns its
            // negation.
            var isValid = false;

            foreach (var checkout in checkouts)
            {
                var (checkoutDate, endDate) = GetCheckoutTimeFrame(checkout);

                if (checkoutRequestCheckout <= endDate && checkoutRequestEnd >= checkoutDate)
                {
                    timeframe = (checkoutDate, endDate);
                    isValid = true;
                    
                    break;
                }
            }

            return !isValid;
        }

        /// <summary>The front end's engine form: PAM on the engine's data source.</summary>
        public static bool IsSupported(ConnectionEngine engine) => IsSupported(engine?.DataSource);

        /// <summary>
        /// A null argument falls back to ConnectionManager.DataSource, and the engine overload
        /// passes null for a null engine, so both use the global source. With no source at all the
        /// result is false.
        /// </summary>
        public static bool IsSupported(BaseConnectionDataSource dataSource = null)
        {
            if (dataSource == null)
            {
                dataSource = ConnectionManager.DataSource;
            }

            if (dataSource == null)
            {
                return false;
            }

            return dataSource.SupportPAM && dataSource.Pam.PamEnabled;
        }

        /// <summary>
        /// The application protocol picks the type of the connection that is opened. If the entry
        /// already has that type it is cloned; otherwise CloneToOtherType converts it. The brokered
        /// account's credentials and an optional gateway are then applied to that copy before it is
        /// opened.
        /// </summary>
        public static void OpenConnection(Connection connection, Guid? gatewayID, BRAROVANApplicationProtocol? applicationProtocol, PamCredentialForBrokering account, string password)
        {
            Connection openingConnection;
            
            if (applicationProtocol != null)
            {
                switch (applicationProtocol)
                {
                    case BRAROVANApplicationProtocol.Rdp:
                        openingConnection = connection.ConnectionType is ConnectionType.RDPConfigured ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.RDPConfigured);
                        break;
                    case BRAROVANApplicationProtocol.Ssh:
                        openingConnection = connection.ConnectionType is ConnectionType.SSHShell ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.SSHShell);
                        break;
                    case BRAROVANApplicationProtocol.VmwareView:
                        openingConnection = connection.ConnectionType is ConnectionType.VmwareView ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.VmwareView);
                        break;
                    case BRAROVANApplicationProtocol.Vnc:
                        openingConnection = connection.ConnectionType is ConnectionType.VNC ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.VNC);
                        break;
                    case BRAROVANApplicationProtocol.RemoteDesktopServices:
                        openingConnection = connection.ConnectionType is ConnectionType.RemoteDesktopServicesDocker ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.RemoteDesktopServicesDocker);
                        break;
                    case BRAROVANApplicationProtocol.RemoteDesktopServicesJet:
                        openingConnection = connection.ConnectionType is ConnectionType.RemoteDesktopServicesJet ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.RemoteDesktopServicesJet);
                        break;
                    case BRAROVANApplicationProtocol.BrowserHttp:
                        openingConnection = connection.ConnectionType is ConnectionType.Web ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.Web);
                        break;
                    // HTTP and HTTPS both map to Web, and only HTTPS sets ForceHttps.
                    case BRAROVANApplicationProtocol.BrowserHttps:
                        openingConnection = connection.ConnectionType is ConnectionType.Web ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.Web);
                        openingConnection.Web.ForceHttps = true;
                        break;
                    // Plain WsMan picks PSRemoting and leaves UseSSL as cloned. The HTTP and HTTPS
                    // variants pick WSMan and set UseSSL explicitly to false or true.
                    case BRAROVANApplicationProtocol.PowerShellWsMan:
                        openingConnection = connection.ConnectionType is ConnectionType.PowerShell ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.PowerShell);
                        openingConnection.PowerShell.RemoteConsoleConnectionMode = PowerShellRemoteConsoleConnectionMode.PSRemoting;
                        break;
                    case BRAROVANApplicationProtocol.PowerShellWsManHttp:
                        openingConnection = connection.ConnectionType is ConnectionType.PowerShell ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.PowerShell);
                        openingConnection.PowerShell.RemoteConsoleConnectionMode = PowerShellRemoteConsoleConnectionMode.WSMan;
                        openingConnection.PowerShell.UseSSL = false;
                        break;
                    case BRAROVANApplicationProtocol.PowerShellWsManHttps:
                        openingConnection = connection.ConnectionType is ConnectionType.PowerShell ? connection.Clone(true, false) : connection.CloneToOtherType(true, false, ConnectionType.PowerShell);
                        openingConnection.PowerShell.RemoteConsoleConnectionMode = PowerShellRemoteConsoleConnectionMode.WSMan;
                        openingConnection.PowerShell.UseSSL = true;
                        break;
                    // Unlisted protocols, like a null protocol below, keep the entry's own type
                    // but still go through CloneToOtherType.
                    default:
                        openingConnection = connection.CloneToOtherType(true, false, connection.ConnectionType);
                        break;
                }
            }
            else
            {
                openingConnection = connection.CloneToOtherType(true, false, connection.ConnectionType);
            }

            // Credentials are cleared first, then set to the brokered account's username and
            // domain and the supplied password.
            openingConnection.ClearCredential();
            openingConnection.SetUserName(account.Username);
            openingConnection.SetDomain(account.Domain);
            openingConnection.SetPassword(password);

            // With a gateway, the VPN settings are reset and replaced by the Brarovan gateway,
            // whose ID is stored as a string. Without one, the clone keeps its VPN settings.
            if (gatewayID.HasValue)
            {
                openingConnection.ResetVPN();
                openingConnection.VPN.Enabled = true;
                openingConnection.VPN.Application = VPNApplication.BrarovanGateway;
                openingConnection.VPN.DaldevelGatewayID = gatewayID.ToString();
            }

            // The account and folder IDs travel in PamOpenParameters. ProcessAutomaticCheckIn
            // later reads them from the connection watcher to know which account to check in.
            ActionManager.OpenConnection(openingConnection, new OpenConnectionParameter(OpenConnectionMode.Normal)
            {
                PamOpenParameters = new PamOpenParameters(account.ID, account.FolderID, gatewayID, applicationProtocol)
            });
        }

        /// <summary>
        /// Acts only when the watcher's connection was opened with PAM parameters whose data source
        /// is a BaseConnectionDataSource that is ready and online, and only when an account ID is
        /// present.
        /// </summary>
        public static void ProcessAutomaticCheckIn(ConnectionEngine currentEngine, ConnectionWatcher connectionWatcher)
        {
            var pamOpenInfo = connectionWatcher?.ConnectionResult?.OpeningParameters?.PamOpenParameters;

            if (pamOpenInfo is null || pamOpenInfo.DataSource is not BaseConnectionDataSource pamDataSource)
            {
                return;
            }

            if (!pamDataSource.IsReady || pamDataSource.IsOffline)
            {
                return;
            }

            Guid pamAccountID;

            if (pamOpenInfo.AccountID is { } id)
            {
                pamAccountID = id;
            }
            else
            {
                return;
            }

            var pamFolderID = pamOpenInfo.FolderID;

            // If any watcher still holds a connection with the same account ID and folder ID (a
            // null folder matches a null folder), no check-in happens, so the account stays
            // checked out while that session runs.
            if (OpenedConnectionManager.ConnectionWatchers.Count(w => w.ConnectionResult?.OpeningParameters?.PamOpenParameters?.AccountID == pamAccountID && w.ConnectionResult?.OpeningParameters?.PamOpenParameters?.FolderID == pamFolderID) > 0)
            {
                return;
            }

            // Per-user setting: Never does nothing and Always checks in silently. Any other value
            // asks through ShowCancelSelection, where 0 means yes.
            var autoCheckinSetting = SharedSettingsManager.GetValue<PamAutomaticCheckIn>("PamAutoCheckIn", currentEngine.Context.User.UserEntity);

            switch (autoCheckinSetting)
            {
                case PamAutomaticCheckIn.Never:
                    break;
                case PamAutomaticCheckIn.Always:
                    CheckInOpenedPamAccount(pamDataSource, pamAccountID, pamFolderID);
                    break;
                default:
                    if (ShowCancelSelection(currentEngine) == 0)
                    { 
                        CheckInOpenedPamAccount(pamDataSource, pamAccountID, pamFolderID);
                    }
                    break;
            }
        }

        /// <summary>
        /// Hub sources read checkouts from the account record, which needs the folder ID for the
        /// lookup. Other sources query checkouts by credential ID. The first CheckedOut checkout is
        /// checked in without confirmation, but CheckInPAM's permission check still applies and it
        /// refreshes the views.
        /// </summary>
        private static void CheckInOpenedPamAccount(BaseConnectionDataSource pamDataSource, Guid pamAccountID, Guid? pamFolderID)
        {
            PamCheckout[] checkouts;

            if (pamDataSource.IsHub)
            {
                var pamAccount = pamDataSource.Pam.GetPamAccount(pamAccountID, pamFolderID);

                if (pamAccount is null)
                {
                    return;
                }

                checkouts = pamAccount.Checkouts;
            }
            else
            {
                checkouts = pamDataSource.Pam.GetPamCheckoutForCredential(pamAccountID);
            }

            if (ArrayUtils.IsNullOrEmpty(checkouts))
            {
                return;
            }

            var checkedOutCheckout = checkouts.FirstOrDefault(c => c.Status == PamCheckoutStatus.CheckedOut);

            if (checkedOutCheckout is null)
            {
                return;
            }

            CheckInPAM(checkedOutCheckout, pamDataSource.Pam, true);
        }

        /// <summary>
        /// Returns false when nothing was done: null inputs, no approval permission, or a cancelled
        /// dialog. Otherwise it returns true, even when the update failed and an error was shown.
        /// Yes approves and No denies.
        /// </summary>
        public static bool ProcessCheckoutRequest(PamCheckout pamCheckout, PamSubDataSource dataSource, bool? isApprove = null)
        {
            if (pamCheckout is null || dataSource is null)
            {
                return false;
            }

            if (!pamCheckout.ResolvedPermissions.CanApproveCheckoutRequest)
            {
                UIManager.ShowErrorMessage(MsgResources.YouDoNotHaveCheckOutPermissionsOnThisPrivilegedAccount);
                return false;
            }

            (DialogResult result, PamCheckout pamCheckout) pamCheckoutResult = ShowPamCheckOutApproval(pamCheckout, dataSource, isApprove);

            pamCheckout = pamCheckoutResult.pamCheckout;

            var result = pamCheckoutResult.result;

            if (result == DialogResult.Cancel)
            {
                return false;
            }

            // An approval becomes CheckedOut when the mode is Automatic or the start time is at or
            // before now, and Approved for a future start. For example, a 14:00 UTC start checked
            // at 13:00 gives Approved. A null start in TimeFrame mode compares as false, so it
            // also gives Approved.
            PamCheckoutStatus GetActiveOrGrantStatus() => pamCheckout.DurationMode == PamCheckoutDurationMode.Automatic || pamCheckout.CheckoutDateTime <= DateTime.UtcNow ? PamCheckoutStatus.CheckedOut : PamCheckoutStatus.Approved;

            switch (result)
            {
                case DialogResult.Yes:
                {
                    // Automatic checkouts are stamped with the current UTC time as their start
                    // before being saved.
                    if (pamCheckout.DurationMode == PamCheckoutDurationMode.Automatic)
                    {
                        pamCheckout.CheckoutDateTime = DateTime.UtcNow;
                    }

                    try
                    {
                        ChangePAMCheckoutStatus(pamCheckout, GetActiveOrGrantStatus(), dataSource);
                        
                        UIManager.ShowMessage(UIResources.lblCheckOutRequestApproved);
                    }
                    catch (DVLSPAMCheckoutUpdateFailedException e)
                    {
                        UIManager.ShowErrorMessage(e.Message);
                    }
                    break;
                }
                case DialogResult.No:
                    // Denial writes Denied through the same status update as approval.
                    ChangePAMCheckoutStatus(pamCheckout, PamCheckoutStatus.Denied, dataSource);
                    
                    UIManager.ShowMessage(UIResources.lblCheckOutRequestDenied);
                    break;
            }

            Refresh();

            return true;
        }

        /// <summary>
        /// Reloads the PAM connection view and the root dashboard. The checkout, check-in and
        /// cancel paths here call it after changing state.
        /// </summary>
        public static void Refresh()
        {
            UIManager.FrmMain.RefreshPamConnectionView(true, true);
            Kernel.UIService.LoadRootDashboardOverView();
        }

        /// <summary>
        /// Returns the entry ID, name and repository ID as strings, with all empty meaning nothing
        /// was chosen. Brokering-tree sources always return an empty repository ID; other sources
        /// go through the repository picker.
        /// </summary>
        public static (string entryID, string entryName, string repositoryID) SelectPAMCredentialFromPrompt(BaseConnectionDataSource dataSource, bool isBRAROVANCredentialMode = false)
        {
            if (dataSource?.Pam == null)
            {
                return (string.Empty, string.Empty, string.Empty);
            }

            var pamDataSource = dataSource.Pam;

            if (pamDataSource.SupportBrokeringTree)
            {
                BrokeringTreeItem pamEntries;

                try
                {
                    // The wait indicator is hidden in finally, so it closes even if fetching the
                    // tree throws.
                    UIManager.ShowWaitProgress(MsgResources.GettingCredentialsFromDaldevelPasswordServer);

                    pamEntries = pamDataSource.GetPamBrokeringTree(isBRAROVANCredentialMode);
                }
                finally
                {
                    UIManager.HideWaitProgress();
                }

                // The PAM license is checked after the tree is fetched. A failure shows the
                // license message and returns no selection.
                if (!LicenseManager.HasValidPAMLicense(dataSource, out var message))
                {
                    UIManager.ShowErrorMessage(message);
                    return (string.Empty, string.Empty, string.Empty);
                }

                if (pamEntries?.Children != null && pamEntries.Children.Count > 0)
                {
                    var selectedEntryResult = ShowSelectPamEntry(pamEntries, dataSource.Engine);

                    if (selectedEntryResult.Result == DialogResult.OK)
                    {
                        return (selectedEntryResult.EntryID, selectedEntryResult.EntryName, string.Empty);
                    }
                }
                else
                {
                    UIManager.ShowErrorMessage(MsgResources.NoPasswordsFound);
                }
            }
            else
            {
                // Only the first page, of at most 1000 team folders, is requested, so the picker
                // lists no more than that.
                PamPagedResult<PamTeamFolderViewModel> pamVaults = pamDataSource.GetTeamFolders(new PamTeamFolderQueryParameters() { PageSize = 1000});

                return ShowSelectPAMRepositories(pamVaults, pamDataSource);
            }

            return (string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns the same instance when it already is a PamAccountViewModel. Otherwise it fills a
        /// new Connection through AssignConnection and wraps it.
        /// </summary>
        public static PamAccountViewModel ToPamAccountViewModel(IPamAccountViewModel pamAccountViewModel)
        {
            if (pamAccountViewModel is PamAccountViewModel pamAccount)
            {
                return pamAccount;
            }

            var connection = new Connection();
            AssignConnection(connection, pamAccountViewModel);
            return new PamAccountViewModel(connection);
        }

        /// <summary>
        /// Sets the status on the given object before sending the whole checkout, so if the call
        /// throws, the object already holds the new status. Null inputs are ignored.
        /// </summary>
        private static void ChangePAMCheckoutStatus(PamCheckout pamCheckout, PamCheckoutStatus checkoutStatus, PamSubDataSource dataSource)
        {
            if (dataSource is null)
            {
                return;
            }

            if (pamCheckout is null)
            {
                return;
            }

            pamCheckout.Status = checkoutStatus;
            dataSource.CheckoutPamCredential(pamCheckout);
        }
        
        /// <summary>
        /// Both bounds start at now. Automatic mode takes the stored start, or now, and adds
        /// Duration minutes: a 09:00 start with Duration 90 ends at 10:30. TimeFrame mode replaces
        /// each bound only if it is set. Any other mode gives a zero-length window at now, although
        /// the two UtcNow reads can differ by a few ticks.
        /// </summary>
        private static (DateTime checkoutDate, DateTime endTime) GetCheckoutTimeFrame(PamCheckout checkout)
        {
            var checkoutRequestCheckout = DateTime.UtcNow;
            var checkoutRequestEnd = DateTime.UtcNow;
            
            if (checkout.DurationMode == PamCheckoutDurationMode.Automatic)
            {
                checkoutRequestCheckout = checkout.CheckoutDateTime.HasValue ? checkout.CheckoutDateTime.Value : DateTime.UtcNow;
                // Only the computed end is marked as UTC; the start keeps whatever Kind it had.
                checkoutRequestEnd = DateTime.SpecifyKind(checkoutRequestCheckout.Add(new TimeSpan(0, checkout.Duration, 0)), DateTimeKind.Utc);
            }

            if (checkout.DurationMode == PamCheckoutDurationMode.TimeFrame)
            {
                if (checkout.CheckoutDateTime.HasValue)
                {
                    checkoutRequestCheckout = checkout.CheckoutDateTime.Value;
                }

                if (checkout.RequestEndTime.HasValue)
                {
                    checkoutRequestEnd = checkout.RequestEndTime.Value;
                }
            }

            return (checkoutRequestCheckout, checkoutRequestEnd);
        }
        
        /// <summary>
        /// Checks in this order: a shortcut for credential and group entries; missing policy lists;
        /// the application context; and finally the connection type against the allowed types.
        /// </summary>
        private static PamApplicationContextVerificationResult IsConnectionPamSupported(WebServerInfo usagePolicies, Connection connection, PamAvailableApplicationContext applicationContext = PamAvailableApplicationContext.Unspecified,  bool authorizePamAccountCredsUsage = false)
        {
            // Since && binds tighter, this matches a Credential of Password type, any Group, or
            // any Credential when authorizePamAccountCredsUsage is set. These return Supported
            // only for an Unspecified context; with a named context they go through the checks
            // below.
            if ((connection.ConnectionType is ConnectionType.Credential && connection.Credentials.CredentialType is CredentialResolverConnectionType.Password) ||
                connection.ConnectionType is ConnectionType.Group || connection.ConnectionType is ConnectionType.Credential && authorizePamAccountCredsUsage)
            {
                if (applicationContext == PamAvailableApplicationContext.Unspecified)
                {
                    return PamApplicationContextVerificationResult.Supported;
                }
            }

            // A null usagePolicies counts as policies enabled and returns
            // PamConnectoinTypePoliciesNotAvailable. Past this point usagePolicies is non-null.
            if (usagePolicies?.PamUsagePoliciesEnabled ?? true)
            {
                if (usagePolicies?.PamUsageAvailableTypes == null || usagePolicies.PamUsageAvailableApplications == null)
                {
                    return PamApplicationContextVerificationResult.PamConnectoinTypePoliciesNotAvailable;
                }
            }

            // True for an Unspecified context, when policies are disabled, or when the context is
            // in the allowed application list.
            var appContextIsSupported = applicationContext == PamAvailableApplicationContext.Unspecified || !usagePolicies.PamUsagePoliciesEnabled || usagePolicies.PamUsageAvailableApplications.Contains(applicationContext);

            // Client, Gateway and Server contexts return here, so the connection type check below
            // never runs for them. Unspecified, and any other allowed value, go on to it.
            switch (applicationContext)
            {
                case PamAvailableApplicationContext.Unspecified:
                    break;
                case PamAvailableApplicationContext.Client:
                    if (appContextIsSupported){
                        return PamApplicationContextVerificationResult.Supported;
                    }
                    return PamApplicationContextVerificationResult.ClientApplicationContextUnsupported;
                case PamAvailableApplicationContext.Gateway:
                    if (appContextIsSupported){
                        return PamApplicationContextVerificationResult.Supported;
                    }
                    return PamApplicationContextVerificationResult.GatewayApplicationContextUnsupported;
                case PamAvailableApplicationContext.Server:
                    if (appContextIsSupported){
                        return PamApplicationContextVerificationResult.Supported;
                    }
                    return PamApplicationContextVerificationResult.ServerApplicationContextUnsupported;
                default:
                    if (!appContextIsSupported){
                        return PamApplicationContextVerificationResult.PamConnectoinTypePoliciesNotAvailable;
                    }
                    break;
            }

            // Credential entries always pass and disabled policies let every type pass. Cloud
            // entries must match both the type and Sync.SyncType, while other types must match the
            // type alone.
            var connectionTypeSupported = connection.ConnectionType switch
            {
                ConnectionType.Credential => true,
                ConnectionType.Cloud => !usagePolicies.PamUsagePoliciesEnabled || usagePolicies.PamUsageAvailableTypes.Any(x => x.ConnectionType == connection.ConnectionType && x.SyncConnectionType == connection.Sync.SyncType),
                _ => !usagePolicies.PamUsagePoliciesEnabled || usagePolicies.PamUsageAvailableTypes.Any(x => x.ConnectionType == connection.ConnectionType)
            };

            if (connectionTypeSupported)
            {
                return PamApplicationContextVerificationResult.Supported;
            }

            return PamApplicationContextVerificationResult.ConnectionTypeUnsupported;
        }
    }
}
