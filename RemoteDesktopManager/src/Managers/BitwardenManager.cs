/*
 * Keeps one opened Bitwarden vault from the PasswordManagerAccess library in static state. Vault
 * is set by signing in with either an API key or an e-mail and master password; the getters return
 * null until it is set. BitwardenSecureStorage persists the library's remember-me values as
 * encrypted entries in an option list. BitwardenTwoFactor answers the library's second-factor
 * callbacks by showing dialogs through the InvokingTask on the invoking thread.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using PasswordManagerAccess.Bitwarden;
using PasswordManagerAccess.Bitwarden.Ui;
using PasswordManagerAccess.Common;
using PasswordManagerAccess.Duo;
using DuoDevice = PasswordManagerAccess.Duo.DuoDevice;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class BitwardenManager
	{
		public static bool IsInitialized => Vault != null;
		
		public static Vault Vault { get; set; }

		private static readonly string encryptionKey = "<ENCRYPTION_KEY>";

		/// <summary>
		/// Passes the custom URL only in Custom host mode and an empty string otherwise. On
		/// failure, an error is shown unless isSilent is set.
		/// </summary>
		public static bool Authenticate(SyncConnection syncConnection, bool isSilent)
		{
			string password = syncConnection.BitwardenPassword;
			string apiKeyClient = syncConnection.BitwardenClientID;
			string apiKeySecret = syncConnection.BitwardenClientSecret;

			if (InitializeAPIKey(apiKeyClient, apiKeySecret, password, syncConnection.BitwardenHostMode == BitwardenHostMode.Custom ? syncConnection.BitwardenCustomUrl : string.Empty, isSilent))
			{
				return true;
			}

			if (!isSilent)
			{
				UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_Bitwarden));
			}

			return false;
		}

		
		public static string GenerateRandomDeviceId()
		{
			return Vault.GenerateRandomDeviceId();
		}

		/// <summary>
		/// Returns null before any successful sign-in.
		/// </summary>
		public static Account[]? GetAccounts()
		{
			if (!IsInitialized)
				return null;
			return Vault.Accounts;
		}

		/// <summary>
		/// The device ID comes from the options. On failure the exception is logged, false is
		/// returned and Vault keeps its previous value. HideWaitProgress runs even in silent mode.
		/// </summary>
		public static bool InitializeAPIKey(string clientId, string clientSecret, string password, string customUrl = "", bool isSilent = false)
		{
			if (!isSilent)
			{
				UIManager.ShowWaitProgress(MsgResources.LoadingAccountList);
			}

			try
			{
				Vault = Vault.Open(new ClientInfoCliApi(clientId, clientSecret, password, OptionManager.OptionExtension.BitwardenDeviceId), customUrl);
				return true;
			}
			catch (Exception e)
			{
				LogManager.LogError(e);
				return false;
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		/// <summary>
		/// Signs in with the account's e-mail and master password. The sign-in runs on a worker
		/// thread while second-factor prompts come back to this one; any exception is logged and
		/// returned as false, keeping the previous vault.
		/// </summary>
		public static bool Initialize(string email, string password, string customUrl = "")
		{
			UIManager.ShowWaitProgress(MsgResources.LoadingAccountList);

			try
			{
				var invokingTask = new Core.InvokingTask();
				Vault? vault = null;
				invokingTask.RunAndWait(() => vault = Vault.Open(new ClientInfoBrowser(email, password, OptionManager.OptionExtension.BitwardenDeviceId), customUrl, new BitwardenTwoFactor(invokingTask), new BitwardenSecureStorage(email)));
				// Assigned only after RunAndWait returns without throwing.
				Vault = vault;
				return true;
			}
			catch (Exception e)
			{
				LogManager.LogError(e);
				return false;
			}
			finally
			{
				UIManager.HideWaitProgress();
			}
		}

		/// <summary>
		/// Gives one entry per account, in account order, with duplicates kept; null when the vault
		/// has no account array.
		/// </summary>
		public static string[]? GetFolders()
		{
			if (IsInitialized)
			{
				Account[]? accounts = Vault.Accounts;
				if (accounts == null)
					return null;
				return accounts.Select(a => a.Folder).ToArray();
			}

			return null;
		}

		public static Organization[]? GetOrganizations()
		{
			if (IsInitialized)
			{
				return Vault.Organizations;
			}

			return null;
		}

		public static Collection[]? GetCollections()
		{
			if (IsInitialized)
			{
				return Vault.Collections;
			}

			return null;
		}

		/// <summary>
		/// An unknown ID gives null rather than throwing.
		/// </summary>
		public static Collection? GetCollection(string collectionId)
		{
			if (!IsInitialized)
			{
				return null;
			}
			return Vault.CollectionsById.GetValueOrDefault(collectionId);
		}

		public static Organization? GetOrganization(string organizationId)
		{
			if (!IsInitialized)
			{
				return null;
			}

			return Vault.OrganizationsById.GetValueOrDefault(organizationId);
		}

		/// <summary>
		/// Stores entries as "identifier|ciphertext" strings in the shared option list, one per
		/// identifier.
		/// </summary>
		public class BitwardenSecureStorage : ISecureStorage
		{
			private readonly string identifier;

			public BitwardenSecureStorage(string identifier)
			{
				this.identifier = identifier;
			}

			public string? LoadString(string name)
			{
				string prefix = identifier;
				List<string> rememberMeList = OptionManager.OptionExtension.BitwardenRememberMeList;

				foreach (string item in rememberMeList)
				{
					if (item.StartsWith(prefix + "|", StringComparison.Ordinal))
					{
						string[] t = item.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
						if (t.Length == 2)
						{
							string value = Managers.EncryptionManager.DecryptBasic(t[1], BitwardenManager.encryptionKey);
							return value;
						}
					}
				}

				return null;
			}

			/// <summary>
			/// Scans from the end and replaces the last entry with this prefix; with no match, a
			/// new entry is appended.
			/// </summary>
			public void StoreString(string name, string value)
			{
				string prefix = identifier;
				List<string> rememberMeList = OptionManager.OptionExtension.BitwardenRememberMeList;

				for (int index = rememberMeList.Count - 1; index >= 0; index--)
				{
					string item = rememberMeList[index];
					if (item.StartsWith(prefix + "|", StringComparison.Ordinal))
					{
						rememberMeList[index] = prefix + "|" + Managers.EncryptionManager.EncryptBasic(value, BitwardenManager.encryptionKey);
						return;
					}
				}

				rememberMeList.Add(prefix + "|" + Managers.EncryptionManager.EncryptBasic(value, BitwardenManager.encryptionKey));
			}
		}

		/// <summary>
		/// Each prompt runs through InvokeAndWait, so the worker thread blocks until the dialog
		/// closes. Close and UpdateDuoStatus do nothing.
		/// </summary>
		public class BitwardenTwoFactor : IUi, IDuoUi
		{
			private readonly Core.InvokingTask invokingTask;

			public BitwardenTwoFactor(Core.InvokingTask invokingTask)
			{
				this.invokingTask = invokingTask;
			}

			/// <summary>
			/// A cancelled dialog returns null.
			/// </summary>
			public DuoChoice? ChooseDuoFactor(DuoDevice[] devices)
			{
				DuoChoice? res = null;

				invokingTask.InvokeAndWait(() =>
				{
					Core.IDuo2FAResult duoResult = UIService.ShowPasswordManagerAccessDuo2FA(devices, true, true, true);
					if (!duoResult.Canceled)
					{
						res = new DuoChoice(duoResult.DuoDevice, duoResult.DuoFactor, duoResult.Remember);
					}
				});

				return res;
			}

			public MfaMethod ChooseMfaMethod(MfaMethod[] availableMethods)
			{
				MfaMethod res = default;

				invokingTask.InvokeAndWait(() =>
				{
					res = UIService.SelectBitwardenMfaMethod(availableMethods);
				});

				return res;
			}

			public void Close()
			{
			}

			/// <summary>
			/// The remember-me option is hidden; a cancel yields an empty code, not null.
			/// </summary>
			public string? ProvideDuoPasscode(DuoDevice device)
			{
				return ProvideTwoFactor(PasswordManagerAccessTwoFactorMode.Duo, false).Code;
			}

			public Passcode? ProvideEmailPasscode(string emailHint)
			{
				return ProvideTwoFactor(PasswordManagerAccessTwoFactorMode.Email);
			}

			public Passcode? ProvideGoogleAuthPasscode()
			{
				return ProvideTwoFactor(PasswordManagerAccessTwoFactorMode.Authenticator);
			}

			public Passcode? ProvideYubiKeyPasscode()
			{
				return ProvideTwoFactor(PasswordManagerAccessTwoFactorMode.YubiKey);
			}

			public void UpdateDuoStatus(DuoStatus status, string? text)
			{
			}

			/// <summary>
			/// A cancel still returns a Passcode, with an empty code and remember set to false.
			/// </summary>
			private Passcode ProvideTwoFactor(PasswordManagerAccessTwoFactorMode mode, bool rememberMeVisible = true)
			{
				string code = string.Empty;
				bool remember = false;

				invokingTask.InvokeAndWait(() =>
				{
					Core.IPasscodeResult result = UIService.ShowPasswordManagementTwoFactorLogin(mode, rememberMeVisible);
					if (!result.Canceled)
					{
						code = result.Result;
						remember = result.Remember;
					}
				});

				return new Passcode(code, remember);
			}
		}
	}
}
