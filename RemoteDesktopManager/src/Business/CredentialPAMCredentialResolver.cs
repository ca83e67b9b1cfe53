/*
 * Resolves credentials through PAM. It first checks that PAM is supported and allowed for the
 * inheriting connection or the owner in the given application context, then runs the base resolver
 * and reads the account from the data source's PAM service. One path drives a checkout process and
 * loads the credential, password, OTP details and permissions by the returned credential ID. The
 * other asks for a brokered connection and, when that is canceled, inspects the account's
 * checkouts to explain why or to submit a new checkout request. Apart from Manual mode, which
 * returns false, failures throw UserCancelConnectionException instead of returning false.
 */
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using PasswordManagerAccess.OnePassword;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialPAMCredentialResolver : CredentialResolver
	{
		public CredentialPAMCredentialResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.LoginPrompt)
		{
		}

		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
		{
			if (CredentialResolveMode == CredentialResolveMode.Manual)
			{
				return false;
			}


            // Unsupported PAM is logged and cancels the connection rather than returning false.
            if (!PAMManager.IsSupported())
            {
	            LogManager.LogDebug("PamCredentialResolver :: PAM not supported");
                throw new UserCancelConnectionException();
            }

            // The inheriting connection is checked in place of the owner when one is given, and
            // the context defaults to ConnectionOpen.
            var verification = PAMManager.ConnectionSupportsPamCredentials(resolveParameters?.InheritingConnection ?? owner, null, resolveParameters?.ApplicationContext ?? PamAvailableApplicationContext.ConnectionOpen);

			// Each incompatible result shows its own message and cancels, and any unlisted result
			// gets a generic message. Only Success continues; case order doesn't matter, so the
			// default placed before Success still only catches unmatched values.
			switch (verification)
			{
				case PamApplicationContextVerificationResult.DataSourceNotCompatible:
					UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAMOnThisEntryType);
					throw new UserCancelConnectionException();
				case PamApplicationContextVerificationResult.DataSourceNotCompatibleManagement:
					UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAMWithManagementTools);
					throw new UserCancelConnectionException();
				case PamApplicationContextVerificationResult.DataSourceNotCompatibleRemote:
					UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAMWithRemoteManagement);
					throw new UserCancelConnectionException();
				case PamApplicationContextVerificationResult.DataSourceNotCompatibleBrarovan:
					UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAMWithDaldevelWebLogin);
					throw new UserCancelConnectionException();
				case PamApplicationContextVerificationResult.NotCompatible:
					UIManager.ShowErrorMessage(MsgResources.TheDataSourceDoesNotSupportTheUseOfPAM);
					throw new UserCancelConnectionException();
				default:
					UIManager.ShowErrorMessage(MsgResources.AnUnknownErrorOccuredWhileFetchingThePAMCredentials);
					throw new UserCancelConnectionException();
				case PamApplicationContextVerificationResult.Success:
					base.Execute(credConnection, owner, destination, engine, resolveParameters);

					AnalyticsManager.AddCredentialConnectionEvent("PAM-Mode");

					var dataSource = engine.DataSource.Pam;
					// The IsBRAROVAN flag on the PAM data source selects between the
					// checkout-process path and the brokered-connection path.
					if (dataSource.IsBRAROVAN)
					{
                        // HandleCheckoutProcess receives callbacks to fetch the next action and to
                        // submit a checkout. Credentials are read only when it returns a next
                        // action of Credentials; otherwise control falls through to the cancel at
                        // the end.
                        var nextAction = PAMManager.HandleCheckoutProcess(credConnection.PamCredentialID.ToGuid(), (credentialPamId, _) => dataSource.GetPamNextAction(credentialPamId),
                            checkout => dataSource.CheckoutPamCredential(checkout),
							dataSource.User?.ID, engine.DataSourceSettings,dataSource);

                        if (nextAction != null && nextAction.NextAction == PamEntryAction.Credentials)
                        {
	                        var pamCredential = dataSource.GetPamCredentialsForBrokeringById(nextAction.CredentialID.ToString());

                            UserName = pamCredential?.Username;
							Domain = pamCredential?.Domain;
							// Every value is null-guarded. Without a credential record the
							// password and OTP stay null and CanUsePassword is false, yet true is
							// still returned.
							Password = pamCredential != null ? (dataSource?.GetPamPassword(nextAction.CredentialID.ToString())).FromSecureString() : null;
							var otp = pamCredential != null ? dataSource.GetOTPInfo(nextAction.CredentialID) : null;

							if (otp?.OTPInfo?.IsEmpty() == false)
                            {
	                            OTPInfo = otp.OTPInfo;
                            }

							PAMAccountID = pamCredential?.ID;
							PAMFolderID = pamCredential?.FolderID;
							PAMDataSource = engine.DataSource;
							// Insecure use and password viewing both follow CanReadSensitiveData
							// and default to false.
							CanUseInsecure = pamCredential?.CanReadSensitiveData ?? false;
							CanViewPassword = pamCredential?.CanReadSensitiveData ?? false;
							CanUsePassword = pamCredential != null;
							return true;
                        }
					}
					else
					{
						Connection connection = null;
						var credentialVaultId = credConnection.PamCredentialVaultID.ToGuid();
						var credentialId = credConnection.PamCredentialID.ToGuid();

						try
						{
							// A UserCancelConnectionException from brokering makes the handler
							// inspect the account's checkouts to decide what to tell the user.
							connection = dataSource.GetPamConnectionForBrokering(credConnection);
						}
						catch (UserCancelConnectionException)
						{
                            var userId = dataSource.User.ID;
                            var pamEntry = dataSource.GetPamAccount(credentialId, credentialVaultId);

                            bool pendingCheckout = false;
							bool alreadyCheckedout = false;
							bool notCheckedOut = false;
							// The loop stops at the first checkout matching any of the three
							// cases, so checkout order decides which flag is set. For example,
							// checkouts of [this user Pending, another user Approved] set only
							// pendingCheckout.
							foreach (PamCheckout checkout in pamEntry.Checkouts)
							{
								if (checkout.UserID == userId && checkout.Status == PamCheckoutStatus.Pending)
								{
									pendingCheckout = true;
									break;
								}
								if(checkout.UserID == userId && checkout.Status == PamCheckoutStatus.Approved)
								{
									notCheckedOut = true;
									break;
								}
								if (checkout.UserID != userId && checkout.Status == PamCheckoutStatus.Approved)
								{
									alreadyCheckedout = true;
									break;
								}
							}

							// Another user's approval is reported before a pending request, and
							// either one cancels.
							if (alreadyCheckedout)
							{
								UIManager.ShowMessage(MsgResources.TheLinkedPAMAccountHasAlreadyBeenCheckedOutbyAnotherUser);
								throw new UserCancelConnectionException();
							}
							if (pendingCheckout)
							{
								UIManager.ShowMessage(MsgResources.RequestPendingPleaseAwaitApprovalBeforeResubmitting);
								throw new UserCancelConnectionException();
							}
							// With no approved checkout for this user, a pending request built
							// from the next action is sent and the connection is canceled to await
							// approval. If this user already holds an approved checkout, the
							// handler exits without throwing and connection stays null.
							if (!notCheckedOut)
							{
								var nextAction = dataSource.GetPamNextAction(pamEntry);
								var checkout = PAMManager.GetPamCheckoutFromForm(nextAction, userId, engine.DataSourceSettings, dataSource);
								// Missing entry IDs are sent as Guid.Empty.
								checkout.CredentialID = pamEntry.Id ?? Guid.Empty;
								checkout.CredentialName = pamEntry.Label;
								checkout.VaultId = pamEntry.FolderId ?? Guid.Empty;
								checkout.Status = PamCheckoutStatus.Pending;
								checkout.ResetPasswordOnCheckin = pamEntry.ResetPasswordOnCheckin;
								dataSource.CheckoutPamCredential(checkout);
								UIManager.ShowMessage(MsgResources.RequestSentPleaseAwaitApproval);
								throw new UserCancelConnectionException();
							}
						}


						// Covers both a null brokering result and the approved-checkout exit from
						// the handler above.
						if(connection == null)
							throw new UserCancelConnectionException();

						var connParams = connection.PAM;
						
						UserName = connParams.Username;
						// A null domain becomes empty. The recorded account and folder IDs are the
						// ones parsed from the credential entry, not values from the brokered
						// connection.
						Domain = connParams.Domain ?? string.Empty;
						Password = ActionManager.ResolvePassword(connParams.Password);
						PAMAccountID = credentialId;
						PAMFolderID = credentialVaultId;
						return true;
					}
					

					// Reached only when the checkout process returns no Credentials action.
					throw new UserCancelConnectionException();
            }
		}
	}
}
