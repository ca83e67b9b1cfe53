/*
 * Resolves user name and password from 1Password and, in web mode, also the domain and OTP
 * details. Execute runs the base resolver, then either hands off to OpenWeb for web mode or opens
 * a local keychain from the configured database. From that keychain it reads the item chosen in a
 * prompt or given by the stored UUID. OpenWeb collects login data from the user's account settings
 * or from the entry itself, opens a session, then takes the account from a selection dialog or
 * searches the vaults for the stored account ID. Results land in the inherited UserName, Password,
 * Domain and OTPInfo properties, and InjectDynamicValue can preset the UUID and account ID
 * beforehand.
 */
using Core;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using OnePasswordManagement;
using PasswordManagerAccess.OnePassword;
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialOnePasswordResolver : CredentialResolver
	{
		public CredentialOnePasswordResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.LoginPrompt)
		{
		}

		/// <summary>
		/// Only turns prompting off; a null connection is ignored.
		/// </summary>
		public override void ClearPromptParameters(CredentialsConnection credentialConnection)
		{
			if (credentialConnection == null)
			{
				return;
			}
			credentialConnection.PromptForCredential = false;
		}

		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
		{
			if (CredentialResolveMode == CredentialResolveMode.Manual)
			{
				return false;
			}

			base.Execute(credConnection, owner, destination, engine, resolveParameters);

			CredentialsConnection cred = credConnection.Credentials;


			// Web mode skips the local vault path entirely, and OpenWeb's result is returned as
			// is.
			if (cred.OnePasswordMode == OnePasswordModeType.OnePasswordForWeb)
			{
				return OpenWeb(credConnection);
			}

			// An empty database path stops with an error message before any keychain is opened.
			if (string.IsNullOrEmpty(cred.OnePasswordDatabase)) //no vault found
			{
				UIService.ShowErrorMessage(MsgResources.TheOnePasswordVaultDoesntExist);
				return false;
			}

			// A path ending in "opvault", compared after lowercasing, ends resolution with false
			// and shows no message.
			if (cred.OnePasswordDatabase.ToLowerInvariant().EndsWith("opvault", StringComparison.Ordinal))
			{
				return false;
			}

			Keychain keychain = null;
			if (!string.IsNullOrEmpty(cred.OnePasswordDatabase))
			{
				try
				{
					keychain = OnePasswordService.GetKeyChain(cred);
				}
				catch (ArgumentException aex)
				{
					// Only an ArgumentException for the "folder" parameter gets its own message.
					// An ArgumentException for another parameter is swallowed, so keychain stays
					// null and the check below returns false.
					if (aex.ParamName == "folder")
					{
						LogManager.LogDebug(aex);
						ShowMessage(MsgResources.UnableToOpenOnePasswordDataFolder);
						return false;
					}
				}
				catch (Exception ex)
				{
					LogManager.LogDebug(ex);
					return false;
				}
			}


			// Reached when GetKeyChain returned null or threw an ArgumentException for a parameter
			// other than "folder".
			if (keychain == null)
			{
				LogManager.LogDebug("Unable to get KeyChain");
				return false;
			}

			var uuid = string.Empty;
			// The selection dialog appears only when the entry asks for a prompt and the mode is
			// LoginPrompt. A canceled dialog leaves uuid empty, so the lookup below fails and
			// reports the entry as missing. In every other case the stored UUID is used.
			if (cred.PromptForCredential && CredentialResolveMode == CredentialResolveMode.LoginPrompt)
			{
				var selectOnePasswordCredential = UIService.ShowSelectOnePasswordEntry(cred.OnePasswordDatabase, keychain);
				if (!selectOnePasswordCredential.Canceled)
				{
					uuid = selectOnePasswordCredential.UuId;
				}
			}
			else
			{
				uuid = cred.OnePasswordUuid;
			}

			// A failed lookup, including the empty uuid left by a canceled dialog, logs the entry
			// name and shows the possibly-deleted message.
			if (!keychain.TryGetItem(uuid.NullToEmpty(), out var item))
			{
				LogManager.LogDebug("Unable to find credential in 1Password : " + cred.OnePasswordName);
                ShowMessage(MsgResources.UnableToLoadOnePasswordEntryHasItBeenDeleted);
				return false;
			}

			// These diagnostics record the item ID and flags, and not the field values read below.
			LogManager.LogDebug("1Password: ID: " + item.Id);
			LogManager.LogDebug("1Password: EncryptedData is " + (string.IsNullOrEmpty(item.EncryptedData) ? "empty" : "not empty"));
			LogManager.LogDebug("1Password: " + (item.IsFolder ? "is folder" : "is not folder"));
			LogManager.LogDebug("1Password: " + (item.IsDeleted ? "is deleted" : "is not deleted"));

			try
			{
				// Reading the fields can throw CryptographicException, which is shown as a
				// possible password change. Any other exception shows its own message, and both
				// cases fall through to false.
				UserName = item.FindUsername();
				Password = item.FindPassword();
				return true;
			}
			catch (CryptographicException ex)
			{
				LogManager.LogDebug(ex);
				ShowMessage(MsgResources.UnableToDecryptOnePasswordEntryHasThePasswordChanged);
			}
			catch (Exception ex)
			{
				LogManager.LogDebug(ex);
				ShowMessage(ex.Message);
			}

			return false;
		}

		public override bool HasPromptForCredentials(Connection connection)
		{
			// A dynamic value on the connection suppresses the prompt. Otherwise the answer comes
			// from the inherited credentialsConnection field, not from the credentials of the
			// connection argument.
			if (!string.IsNullOrEmpty(connection.CredentialDynamicValue))
			{
				return false;
			}

			return credentialsConnection.OnePasswordAlwaysPromptForPassword;
		}

		public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			// Returns true only when both connections exist, the type supports dynamic values and
			// a non-empty value is found.
			if (owner == null || credentialConnection == null)
			{
				return false;
			}

			if (!CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
			{
				return false;
			}

			var dynamicValue = GetCredentialDynamicValue(owner, destination);

			if (string.IsNullOrEmpty(dynamicValue))
			{
				return false;
			}

			// The same value goes into both the UUID and the account ID, so the local lookup by
			// UUID in Execute and the web lookup by account ID in OpenWeb can each use it.
			// Prompting is switched off so neither path shows a selection dialog.
			credentialConnection.Credentials.OnePasswordUuid = dynamicValue;
			credentialConnection.Credentials.OnePasswordAccountId = dynamicValue;
			credentialConnection.Credentials.PromptForCredential = false;

			return true;
		}

		bool GetOTPInfo(Account.Otp otp)
		{
			// An empty secret returns false and leaves OTPInfo as it was.
			if (!string.IsNullOrEmpty(otp.Secret))
			{
				// A secret that parses as an absolute URI is handled as an OTP string. When no key
				// comes out of it, the method shows an error and returns false, but OTPInfo
				// already holds the parse result.
				if (Uri.TryCreate(otp.Secret, UriKind.Absolute, out var parsedUri))
				{
					OTPInfo = OtpHelper.ParseOTPString(otp.Secret);
					if (OTPInfo == null || string.IsNullOrEmpty(OTPInfo.Key))
					{
						LogManager.LogDebug("Text from QRCode could not be parsed");
						UIManager.ShowErrorMessage(MsgResources.UnableToParseQRCodeData);
                        return false;
					}
				}
				else
				{
					// Any other secret is taken as the raw key, with a 30-second time step and the
					// OTP's name as the account name.
					OTPInfo = new OTPInfo()
					{
						Key = otp.Secret,
						QRCodeAccountName = otp.Name,
						TimeStep = 30,
					};
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true once a matching account has filled the credentials. It throws
		/// UserCancelConnectionException when the user cancels the settings dialog, the in-memory
		/// field setup or the selection dialog. It returns false for missing data, a failed session
		/// or no match.
		/// </summary>
		bool OpenWeb(Connection connection)
		{
			CredentialsConnection credentialConnection = connection?.Credentials;
			if (credentialConnection == null)
				return false;

			string username = string.Empty;
			string password = string.Empty;
			string secretKey = string.Empty;
			OnePasswordLoginMethod loginMethod;
			if (credentialConnection.OnePasswordUseMyAccountSettings)
			{
				var userDataSourceFile = MyAccountSettingsManager.GetUserSettings(CurrentResolverEngine.Context.UserSettings.OnePasswordSaveLocation, CurrentResolverEngine);
				if (userDataSourceFile.OnePasswordLoginMethod == OnePasswordLoginMethod.Password)
				{
					// The settings count as incomplete when the user name or secret key is
					// missing, or when there is no stored password and none is kept in memory.
					// Incomplete settings open the settings dialog in LoginPrompt mode and fail
					// quietly in any other mode.
					if (string.IsNullOrEmpty(userDataSourceFile.OnePasswordUsername)
					    || (string.IsNullOrEmpty(userDataSourceFile.OnePasswordPassword) &&
					        !userDataSourceFile.OnePasswordKeepPasswordInMemory)
					    || string.IsNullOrEmpty(userDataSourceFile.OnePasswordSecretKey))
					{
						if (CredentialResolveMode != CredentialResolveMode.LoginPrompt)
						{
							return false;
						}
						
						//display myaccount settings
						if (!UIService.ShowMyAccountSettings(MyAccountSettingsType.OnePassword, CurrentResolverEngine))
							throw new UserCancelConnectionException();
					}
				}

				loginMethod = userDataSourceFile.OnePasswordLoginMethod;
				username = userDataSourceFile.OnePasswordUsername;
				// Any login method other than Password uses the service account token in the
				// password's place.
				if (loginMethod == OnePasswordLoginMethod.Password)
				{
					password = userDataSourceFile.OnePasswordPassword;
				}
				else
				{
					password = userDataSourceFile.OnePasswordServiceAccountToken;
				}
				secretKey = userDataSourceFile.OnePasswordSecretKey;

				// When the password is kept in memory, the value from the in-memory field store
				// replaces the one read from the settings. Manual mode cannot set those fields up,
				// so it returns false.
				if (userDataSourceFile.OnePasswordKeepPasswordInMemory)
				{
					if (CredentialResolveMode == CredentialResolveMode.Manual)
		                return false;
         
                    if (!InMemoryFieldManager.SetupInMemoryFields(connection))
                        throw new UserCancelConnectionException();
         
                    password = InMemoryFieldManager.GetInMemoryFieldValue(@"CD1047AF-3306-4A9D-9FA3-04259F0AC6CE");
				}
			}
			else
			{
				loginMethod = credentialConnection.OnePasswordLoginMethod;
				username = credentialConnection.OnePasswordUsername;
				if (loginMethod == OnePasswordLoginMethod.Password)
				{
					password = credentialConnection.OnePasswordDatabasePassword;
				}
				else
				{
					password = credentialConnection.OnePasswordServiceAccountToken;
				}


				secretKey = credentialConnection.OnePasswordSecretKey;

				// With always-prompt set, the password typed by the user replaces the stored one.
				// An empty result gives false, and modes other than LoginPrompt fail without
				// prompting.
				if (credentialConnection.OnePasswordAlwaysPromptForPassword)
				{
					if (CredentialResolveMode != CredentialResolveMode.LoginPrompt)
					{
						return false;
					}

					// login: display prompt for password
					password = UIService.ShowLoginPassword(UIResources.gbOnePasswordPassword, ImageResources.GetSvgLargeImage(SvgNames.OnePassword));
						

					if (String.IsNullOrEmpty(password))
						return false;
				}
			}

			// A blank stored UUID is replaced by a freshly generated one for this session; it is
			// not written back to the entry.
			string uuid = String.IsNullOrWhiteSpace(credentialConnection.OnePasswordUuid) ? PasswordManagerAccess.OnePassword.Client.GenerateRandomUuid() : credentialConnection.OnePasswordUuid;

			OnePasswordWebEndpoint endPoint = credentialConnection.OnePasswordWebEndpoint;
			string url = credentialConnection.OnePasswordWebUrl;
			Session session;
			// URL host mode connects to the custom URL; any other host mode uses the selected
			// endpoint.
			if (credentialConnection.OnePasswordWebHostMode == OnePasswordWebHostMode.URL)
			{
				session = OnePasswordService.Initialize(username, password, secretKey, uuid, url, loginMethod);
			}
			else
			{
				session = OnePasswordService.Initialize(username, password, secretKey, uuid, endPoint, loginMethod);
			}

			if (session == null)
			{
				UIService.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_OnePassword));
				return false;
			}

			// In prompt mode the user picks the account, and canceling aborts the whole
			// connection.
			if (credentialConnection.PromptForCredential)
			{
				Account account = null;
				var selectOnePasswordWebResult = UIService.ShowSelectOnePasswordWebEntry(OnePasswordService.Vaults, session);
				if (selectOnePasswordWebResult.Canceled)
				{
                    throw new UserCancelConnectionException();
				}

				account = selectOnePasswordWebResult.Account;
				UserName = account.Username;
				// A username or password field named on the entry overrides the account's own
				// value only when that field holds text.
				if (!string.IsNullOrEmpty(credentialConnection.OnePasswordWebUsernameField))
				{
					var field = account.Fields.FirstOrDefault(f => f.Name == credentialConnection.OnePasswordWebUsernameField);
					if (!string.IsNullOrEmpty(field.Value))
						UserName = field.Value;
				}

				Password = account.Password;
				if (!string.IsNullOrEmpty(credentialConnection.OnePasswordWebPasswordField))
				{
					var field = account.Fields.FirstOrDefault(f => f.Name == credentialConnection.OnePasswordWebPasswordField);
					if (!string.IsNullOrEmpty(field.Value))
						Password = field.Value;
				}
					

			var domainfield = account.Fields.FirstOrDefault(f => f.Name == credentialConnection.OnePasswordWebDomainField);
			if (!string.IsNullOrEmpty(domainfield.Value))
				Domain = domainfield.Value;

				// OTP details come from the account's first OTP, and only when the entry allows
				// OTP retrieval.
				if (credentialConnection.AllowOTPRetrieval)
				{
					Account.Otp otp = account.Otps.FirstOrDefault();
					GetOTPInfo(otp);
				}
				return true;
			}

			// Without a prompt, vaults are scanned in order: every vault when no vault ID is
			// stored, otherwise only the matching one. The first account whose ID equals the
			// stored account ID fills the credentials, and the method returns at once.
			if (OnePasswordService.Vaults.Any())
			{
				foreach (var vault in OnePasswordService.Vaults)
				{
					if (string.IsNullOrEmpty(credentialConnection.OnePasswordVaultID) || vault.Id == credentialConnection.OnePasswordVaultID)
					{
						var account = PasswordManagerAccess.OnePassword.Client.OpenVault(vault, session).Accounts.FirstOrDefault(x => x.Id == credentialConnection.OnePasswordAccountId);
						if (account != null)
						{
							UserName = account.Username;
							if (!string.IsNullOrEmpty(credentialConnection.OnePasswordWebUsernameField))
							{
								var field = account.Fields.FirstOrDefault(f => f.Name == credentialConnection.OnePasswordWebUsernameField);
								if (!string.IsNullOrEmpty(field.Value))
									UserName = field.Value;
							}

							Password = account.Password;
							if (!string.IsNullOrEmpty(credentialConnection.OnePasswordWebPasswordField))
							{
								var field = account.Fields.FirstOrDefault(f => f.Name == credentialConnection.OnePasswordWebPasswordField);
								if (!string.IsNullOrEmpty(field.Value))
									Password = field.Value;
							}

							{
								var field = account.Fields.FirstOrDefault(f => f.Name == credentialConnection.OnePasswordWebDomainField);
								if (!string.IsNullOrEmpty(field.Value))
									Domain = field.Value;
							}

							if (credentialConnection.AllowOTPRetrieval)
							{
								Account.Otp otp = account.Otps.FirstOrDefault();
								GetOTPInfo(otp);
							}
							return true;
						}
					}
				}
			}

			// Reached when no vault holds an account with the stored ID; false is returned without
			// a message.
			return false;
		}
	}
}
