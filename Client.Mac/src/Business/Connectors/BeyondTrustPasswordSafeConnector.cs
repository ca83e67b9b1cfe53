/*
 * Opens a session through a BeyondTrust Password Safe account by logging in with the entry's API
 * credentials, finding the configured managed account, and reusing or creating an access request
 * for it. The connector then builds a separate RDP or SSH connection from the approved request and
 * opens it through ActionManager. In credential mode it fills in the retrieved password; otherwise
 * it starts a session and uses its ticket as the user name. Every helper call shares one API
 * credential object, and the finally block logs it out on every exit path.
 */
using System;
using System.Web.Services.Protocols;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using FreeRDP;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	/// <summary>
	/// The same descriptor is registered twice, once with each value of the boolean argument.
	/// </summary>
	[ConnectorForConnectionTypeDescriptor(typeof(BeyondTrustPasswordSafeConnectionTypeDescriptor), false)]
	[ConnectorForConnectionTypeDescriptor(typeof(BeyondTrustPasswordSafeConnectionTypeDescriptor), true)]
	public class BeyondTrustPasswordSafeConnector : EmbeddedConnector
	{
		/// <summary>
		/// Returns null whenever the account, request or approval is missing, after showing a
		/// message. It also returns null on any exception. On success it returns the result of
		/// opening the derived connection, relabeled to point back at this entry.
		/// </summary>
		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// A null entry returns null before any login, so no logout is attempted.
			if (connection == null)
			{
				return null;
			}
			BeyondTrustPasswordSafeConsoleConnection beyondTrustPasswordSafeConsoleConnection = connection.BeyondTrustPasswordSafeConsole;
			BeyondTrustPasswordSafeConsoleAccount beyondTrustPasswordSafeConsoleAccount = null;
			// This one object is passed to every helper call, from Login to LogOut, so all calls
			// act on the same API session.
			BeyondTrustPasswordSafeConsoleAPICredential apicredential = new BeyondTrustPasswordSafeConsoleAPICredential
			{
				Host = beyondTrustPasswordSafeConsoleConnection.Host,
				Username = beyondTrustPasswordSafeConsoleConnection.UserName,
				Domain = beyondTrustPasswordSafeConsoleConnection.Domain,
				Password = beyondTrustPasswordSafeConsoleConnection.Password,
				ApplicationAPIKey = beyondTrustPasswordSafeConsoleConnection.ApplicationAPIKey
			};
			ConnectionResult result = null;
            Connection connection2 = null;
            try
            {
                // Login runs while the wait indicator is shown. The account and request calls
                // below only run after it returns.
                UIService.ShowWaitProgress(MsgResources.BeyondTrustPasswordSafeConsoleOpeningSession, delegate ()
                {
                    BeyondTrustPasswordSafeConsoleHelper.Login(apicredential);
                }, null);
                BeyondTrustPasswordSafeConsoleAccount[] managedAccounts = BeyondTrustPasswordSafeConsoleHelper.GetManagedAccounts(apicredential);
                // An account matches only when both SystemID and AccountID equal the entry's
                // values. The loop does not stop at a match, so if several accounts match, the
                // last one is kept.
                foreach (BeyondTrustPasswordSafeConsoleAccount beyondTrustPasswordSafeConsoleAccount2 in managedAccounts)
                {
                    if (beyondTrustPasswordSafeConsoleConnection.SystemID == beyondTrustPasswordSafeConsoleAccount2.SystemID && beyondTrustPasswordSafeConsoleConnection.AccountID == beyondTrustPasswordSafeConsoleAccount2.AccountID)
                    {
                        beyondTrustPasswordSafeConsoleAccount = beyondTrustPasswordSafeConsoleAccount2;
                    }
                }
                // If no managed account matches, a message is shown and null is returned; the
                // finally block still logs out.
                if (beyondTrustPasswordSafeConsoleAccount == null)
                {
                    MessageBox.Show(MsgResources.UnableToFindTheSelectedAccountHasItBeenDeleted, null, null);
                    result = null;
                }
                else
                {
                    // A new RDPConfigured instance is what actually gets opened. It copies the
                    // entry's ID and check-out settings so those rules apply to the opened
                    // session.
                    connection2 = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, false);
                    connection2.ID = connection.ID;
                    connection2.Security.CheckOutCommentMode = connection.Security.CheckOutCommentMode;
                    connection2.Security.AllowOffline = connection.Security.AllowOffline;
                    connection2.Security.CheckOutMode = connection.Security.CheckOutMode;
                    BeyondTrustPasswordSafeConsoleSessionType sessionType = beyondTrustPasswordSafeConsoleConnection.SessionType;
                    string duration;
                    // A positive default release duration is passed through as text, so 60 becomes
                    // "60". A value of 0 or below falls back to "120".
                    if (beyondTrustPasswordSafeConsoleAccount.DefaultReleaseDuration >= 1)
                    {
                        duration = beyondTrustPasswordSafeConsoleAccount.DefaultReleaseDuration.ToString();
                    }
                    else
                    {
                        duration = "120";
                    }
                    string reason = "Launched by Remote Desktop Manager";
                    string protocol = string.Empty;
                    // This relies on the enum order. Values below Ssh are treated as RDP, and Ssh
                    // switches the type to SSHShell. Values above Ssh leave the protocol empty and
                    // keep the instance's RDPConfigured type.
                    if (sessionType >= BeyondTrustPasswordSafeConsoleSessionType.Ssh)
                    {
                        if (sessionType == BeyondTrustPasswordSafeConsoleSessionType.Ssh)
                        {
                            connection2.ConnectionType = ConnectionType.SSHShell;
                            protocol = "SSH";
                        }
                    }
                    else
                    {
                        connection2.ConnectionType = ConnectionType.RDPConfigured;
                        protocol = "RDP";
                    }
                    // Credential mode replaces the protocol sent with the request, whatever the
                    // session type is.
                    if (beyondTrustPasswordSafeConsoleConnection.ConnectionMode == BeyondTrustPasswordSafeConsoleConnectionMode.Credential)
                    {
                        protocol = "Credential";
                    }
                    // An existing latest request for this system and account is reused; a new one
                    // is created only when none is returned.
                    BeyondTrustPasswordSafeConsoleRequest latestRequest = BeyondTrustPasswordSafeConsoleHelper.GetLatestRequest(apicredential, beyondTrustPasswordSafeConsoleAccount.SystemID, beyondTrustPasswordSafeConsoleAccount.AccountID);
                    if (latestRequest == null)
                    {
                        string requestId = BeyondTrustPasswordSafeConsoleHelper.CreateRequest(apicredential, beyondTrustPasswordSafeConsoleAccount.SystemID, beyondTrustPasswordSafeConsoleAccount.AccountID, duration, reason, protocol);
                        // The request list is refreshed before the lookup by the returned id.
                        BeyondTrustPasswordSafeConsoleHelper.RefreshRequests(apicredential);
                        latestRequest = BeyondTrustPasswordSafeConsoleHelper.GetRequest(apicredential, requestId);
                    }
                    // A null request at this point covers both a missing existing request and a
                    // failed creation.
                    if (latestRequest == null)
                    {
                        MessageBox.Show(MsgResources.TheRequestIdIsNullOrEmptyPleaseMakeSureTheAccountHasThePermissionsToMakeARequest, null, null);
                        result = null;
                    }
                    else
                    {
                        // Stores the request id and status on the matched account object.
                        beyondTrustPasswordSafeConsoleAccount.RequestId = latestRequest.RequestId;
                        beyondTrustPasswordSafeConsoleAccount.RequestStatus = latestRequest.Status;
                        connection2.Name = beyondTrustPasswordSafeConsoleAccount.System.SystemName;
                        if (beyondTrustPasswordSafeConsoleConnection.ConnectionMode == BeyondTrustPasswordSafeConsoleConnectionMode.Credential)
                        {
                            // In credential mode the password comes from the request's credential.
                            // Only an Approved status opens a connection; Unknown and every other
                            // status show a message and return null.
                            BeyondTrustPasswordSafeConsoleCredential credential = BeyondTrustPasswordSafeConsoleHelper.GetCredential(apicredential, latestRequest.RequestId);
                            if (credential.Status == BeyondTrustPasswordSafeConsoleRequestStatus.Unknown)
                            {
                                MessageBox.Show(MsgResources.TheRequestStatusIsUnknownPleaseMakeSureTheRemoteHostCanBeAccessed);
                                result = null;
                            }
                            else if (credential.Status != BeyondTrustPasswordSafeConsoleRequestStatus.Approved)
                            {
                                MessageBox.Show(MsgResources.TheRequestIsPendingPleaseWaitUntilItIsApprovedCanceledOrExpires);
                                result = null;
                            }
                            else
                            {
                                string credentialFormatted = credential.CredentialFormatted;
                                connection2.Host = beyondTrustPasswordSafeConsoleAccount.System.SystemName;
                                // The port is copied only when positive; otherwise the instance
                                // keeps its own default.
                                if (beyondTrustPasswordSafeConsoleAccount.Port > 0)
                                {
                                    connection2.HostPort = beyondTrustPasswordSafeConsoleAccount.Port;
                                }
                                connection2.HostDomain = beyondTrustPasswordSafeConsoleAccount.Domain;
                                connection2.HostUserName = beyondTrustPasswordSafeConsoleAccount.Account;
                                connection2.HostPassword = credentialFormatted;
                                ConnectionResult connectionResult = ActionManager.OpenConnection(connection2, openConnectionMode);
                                // The opened result is given a new ID and linked back to the
                                // source entry's ID.
                                result = this.RevertConnectionIDAfterAutoRedirect(connectionResult, connection.ID.ToString());
                            }
                        }
                        else
                        {
                            // In session mode, a session is created for the request. Locked,
                            // Unknown and any other non-Approved status each show a message and
                            // return null.
                            BeyondTrustPasswordSafeConsoleSession beyondTrustPasswordSafeConsoleSession = BeyondTrustPasswordSafeConsoleHelper.CreateSession(apicredential, latestRequest.RequestId, protocol);
                            if (beyondTrustPasswordSafeConsoleSession.Status == BeyondTrustPasswordSafeConsoleRequestStatus.Locked)
                            {
                                MessageBox.Show(MsgResources.TheSessionHasBeenLockedPleaseContactYourAdministrator);
                                result = null;
                            }
                            else if (beyondTrustPasswordSafeConsoleSession.Status == BeyondTrustPasswordSafeConsoleRequestStatus.Unknown)
                            {
                                MessageBox.Show(MsgResources.TheRequestStatusIsUnknownPleaseMakeSureTheRemoteHostCanBeAccessed);
                                result = null;
                            }
                            else if (beyondTrustPasswordSafeConsoleSession.Status != BeyondTrustPasswordSafeConsoleRequestStatus.Approved)
                            {
                                MessageBox.Show(MsgResources.TheRequestIsPendingPleaseWaitUntilItIsApprovedCanceledOrExpires);
                                result = null;
                            }
                            else
                            {
                                // The host and port come from the session, not from the managed
                                // system. The session ticket is then used as the user name.
                                connection2.Host = beyondTrustPasswordSafeConsoleSession.Host;
                                connection2.HostPort = beyondTrustPasswordSafeConsoleSession.Port;
                                if (sessionType < BeyondTrustPasswordSafeConsoleSessionType.Ssh)
                                {
                                    connection2.RDP.UserName = beyondTrustPasswordSafeConsoleSession.Ticket;
                                    ConnectionResult connectionResult2 = ActionManager.OpenConnection(connection2, openConnectionMode);
                                    result = this.RevertConnectionIDAfterAutoRedirect(connectionResult2, connection.ID.ToString());
                                    // Returning here still runs the finally block, so the API
                                    // session is logged out after the connection is opened.
                                    return result;
                                }
                                if (sessionType == BeyondTrustPasswordSafeConsoleSessionType.Ssh)
                                {
                                    connection2.Terminal.Username = beyondTrustPasswordSafeConsoleSession.Ticket;
                                    connection2.Terminal.PrivateKeyPromptForPassPhrase = false;
                                    ConnectionResult connectionResult3 = ActionManager.OpenConnection(connection2, openConnectionMode);
                                    result = this.RevertConnectionIDAfterAutoRedirect(connectionResult3, connection.ID.ToString());
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged at debug level, with no message box, and the method
                // returns null.
                LogManager.LogDebug(ex, false, true);
                result = null;
            }
            finally
            {
                // Runs on every exit path, including the early returns above and a failed Login.
                BeyondTrustPasswordSafeConsoleHelper.LogOut(apicredential);
            }
			return result;
		}

		/// <summary>
		/// No frame is created here; the session is shown by whichever connector ActionManager uses
		/// for the derived connection.
		/// </summary>
		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			return null;
		}

		/// <summary>
		/// Passes null through unchanged. Otherwise it calls NewID on the result and records the
		/// given entry ID as OriginalConnectionID, so the result refers back to the Password Safe
		/// entry rather than the derived connection.
		/// </summary>
		private ConnectionResult RevertConnectionIDAfterAutoRedirect(ConnectionResult connectionResult, string connectionId)
		{
			if (connectionResult == null)
			{
				return null;
			}
			connectionResult.NewID();
			connectionResult.OriginalConnectionID = connectionId;
			return connectionResult;
		}
	}
}
