/*
 * Read-only view of a Dropbox login: token, secret and bad-token flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IDropBoxUserLogin
	{	
		bool BadToken { get; }
		string Secret { get; }
		string Token { get; }
	}
}
