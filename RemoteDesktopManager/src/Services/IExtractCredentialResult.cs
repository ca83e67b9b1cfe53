/*
 * Holds read-only choices for extracting credentials from entries into a new credential entry with
 * a given name.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IExtractCredentialResult
	{
		bool ApplyToAllMatchingSession { get; }

		bool CreateCredentialInSameGroup { get; }

		bool CheckOTPs { get; }

		string NewCredentialEntryName { get; }
	}
}
