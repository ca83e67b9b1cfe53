/*
 * Read-only result of a Dropbox login: cancel flag, token and secret.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IDropBoxLoginResult
	{
		bool Canceled { get; }
		string Secret { get; }
		string Token { get; }
	}
}
