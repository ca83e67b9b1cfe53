/*
 * Gathers 1Password access for the rest of the program. Entry selection, session start-up and the
 * vault list go to Kernel.OnePasswordService. The two Initialize overloads differ only in how they
 * name the server: by URL text or by an OnePasswordWebEndpoint value. Vaults is read from the
 * service on each access.
 */
using Daldevel.RemoteDesktopManager.Business;
using OnePasswordManagement;
using PasswordManagerAccess.OnePassword;

namespace Daldevel.RemoteDesktopManager.Managers
{
	static class OnePasswordManager
	{
		public static bool IsInitialized => Kernel.LastPassService.IsInitialized;

		public static void Init(CredentialsConnection credentialsConnection) => Kernel.LastPassService.Init(credentialsConnection);


		public static KeychainItem SelectOnePasswordEntry(CredentialsConnection credentialsConnection) => Kernel.OnePasswordService.SelectOnePasswordEntry(credentialsConnection);

		/// <summary>
		/// Both overloads take the same credentials and login method and return the Session the
		/// service gives back.
		/// </summary>
		internal static Session Initialize(string username, string password, string accountKey, string uuid, string url, OnePasswordLoginMethod loginMethod) => Kernel.OnePasswordService.Initialize(username, password, accountKey, uuid, url, loginMethod);

		internal static Session Initialize(string username, string password, string accountKey, string uuid, OnePasswordWebEndpoint endpoint, OnePasswordLoginMethod loginMethod) => Kernel.OnePasswordService.Initialize(username, password, accountKey, uuid, endpoint, loginMethod);

		/// <summary>
		/// The vaults of the last opened session.
		/// </summary>
		internal static VaultInfo[] Vaults => Kernel.OnePasswordService.Vaults;
	}
}
