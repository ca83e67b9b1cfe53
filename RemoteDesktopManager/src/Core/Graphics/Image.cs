/*
 * Creates an image through ImageFactory and sets its name to the one given.
 */
using System.IO;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Core.Graphics
{
	public static class Image
	{
		public static IImage ImageNamed(string imageName)
		{
			var image = ImageFactory.Create();
		    image.ImageName = imageName;

			return image;
		}
	}
}
