/*
 * Declares loading large and small custom images and a color hex string by image name, and saving
 * a connection's image.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface ICustomImageService : IService
	{
		string GetCustomImageColorHex(string imageName);
		Image LoadCustomLargeImage(string imageName);
		Image LoadCustomSmallImage(string imageName);
		void SaveImage(Connection connection, bool cacheOnly = false);
	}
}
