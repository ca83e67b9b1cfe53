/*
 * Holds read-only offboarding choices: a cancel flag, a vault transfer flag and the vault name,
 * and owner names and IDs kept in separate lists.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IOffboardingResult
	{
		bool Canceled { get; }

		bool TransferVault { get; }

		string VaultName { get; }

		List<string> VaultOwnerName { get; }

		List<string> VaultOwnerID { get; }
	}
}
