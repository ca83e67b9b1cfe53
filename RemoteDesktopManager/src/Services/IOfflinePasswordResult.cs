/*
 * Holds the read-only result of an offline password prompt: canceled, cleared, or a password.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IOfflinePasswordResult
    {
		bool Canceled { get; }

	    bool Cleared { get; }

	    string Password { get; }
	}
}
