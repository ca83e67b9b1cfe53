/*
 * Forwards LastPass setup and entry picking to Kernel.LastPassService. Init takes a credentials
 * entry, and SelectLastPassEntry returns a LastPass Account for it.
 */
using Daldevel.RemoteDesktopManager.Business;
using PasswordManagerAccess.LastPass;

namespace Daldevel.RemoteDesktopManager.Managers
{
	static class LastPassManager
	{
		public static bool IsInitialized => Kernel.LastPassService.IsInitialized;

		public static void Init(CredentialsConnection credentialsConnection) => Kernel.LastPassService.Init(credentialsConnection);

		public static Account SelectLastPassEntry(CredentialsConnection credentialsConnection) => Kernel.LastPassService.SelectLastPassEntry(credentialsConnection);
	}
}
