/*
 * Holds one custom image as a large and small image pair, together with an MD5 string, a name and
 * an SVG path. Only the two file name properties compute anything: each appends its own resource
 * extension to ImageName.
 */
using Daldevel.RemoteDesktopManager.Properties;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CustomImageSet
	{
		string _imageMD5;
		string _imageName;
		IImage _largeImage;
		IImage _smallImage;
		string _svgImagePath;

		public string ImageMD5
		{
			get { return _imageMD5; }
			set { _imageMD5 = value; }
		}

		public string ImageName
		{
			get { return _imageName; }
			set { _imageName = value; }
		}

		public IImage LargeImage
		{
			get { return _largeImage; }
			set { _largeImage = value; }
		}

		public string LargeImageFileName
		{
			get
			{
				// A null or empty ImageName gives string.Empty, not the extension on its own.
				if (string.IsNullOrEmpty(ImageName))
				{
					return string.Empty;
				}

				return ImageName + Properties.Resources.Ex_ImageLarge_FileExtension;
			}
		}

		public IImage SmallImage
		{
			get { return _smallImage; }
			set { _smallImage = value; }
		}

		public string SmallImageFileName
		{
			get
			{
				// Same guard as LargeImageFileName; only the appended extension resource differs.
				if (string.IsNullOrEmpty(ImageName))
				{
					return string.Empty;
				}

				return ImageName + Properties.Resources.Ex_ImageSmall_FileExtension;
			}
		}

		public string SvgImagePath
		{
			get { return _svgImagePath; }
			set { _svgImagePath = value; }
		}
	}
}
