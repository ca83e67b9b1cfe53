using System.Collections.Generic;
using AppKit;
using CoreImage;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Image filters for the macOS views.
	/// </summary>
	public static class ImageHelper
	{
		/// <summary>
		/// A copy of the image with each representation passed through CIColorControls; a null
		/// setting keeps the filter's default. Representations the filter gives no output for are
		/// left out.
		/// </summary>
		public static NSImage ChangeColorControls(NSImage image, float? saturation, float? brightness, float? contrast)
		{
			if (image == null)
			{
				return null;
			}

			var images = new List<NSImageRep>();
			foreach (var imageRep in image.Representations())
			{
				if (imageRep != null)
				{
					var filter = new CIColorControls();
					filter.SetDefaults();
					filter.InputImage = CIImage.FromCGImage(imageRep.CGImage);
					if (saturation.HasValue)
					{
						filter.Saturation = saturation.Value;
					}

					if (brightness.HasValue)
					{
						filter.Brightness = brightness.Value;
					}

					if (contrast.HasValue)
					{
						filter.Contrast = contrast.Value;
					}

					if (filter.OutputImage != null)
					{
						images.Add(NSCIImageRep.FromCIImage(filter.OutputImage));
					}
				}
			}

			var result = new NSImage();
			result.AddRepresentations(images.ToArray());
			return result;
		}
	}
}
