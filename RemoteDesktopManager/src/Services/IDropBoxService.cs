/*
 * Exposes the Dropbox API key and app secret, and a path helper returning a string.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IDropBoxService : IService
	{
		string ApiKey { get; }
		string AppSecret { get; }

		string FixupPath(string path);
    }
}
