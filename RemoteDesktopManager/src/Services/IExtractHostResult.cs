/*
 * Holds read-only choices for extracting host data into a new host entry, plus a cancel flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IExtractHostResult
	{
		bool ApplyToAllMatchingSession { get; }

		string NewHostEntryName { get; }

		bool CreateInSameGroup { get; }

		bool Canceled { get; }

	}
}
