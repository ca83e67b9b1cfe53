using Core.Graphics;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// The core's images as AppKit images and back: an AppKit image goes into the core wrapped as its
	/// source; a core image comes out as that image, from its bytes, or by name.
	/// </summary>
	public static class DrawingImageExtensions
	{
		public static NSImage ToNSImage(this IImage image)
		{
			switch (image)
			{
				case null:
					return null;
				case NSImageSource nativeSource:
					return nativeSource.Image;
				case Daldevel.Drawing.Image drawingImage when drawingImage.Data != null:
					return new NSImage(NSData.FromArray(drawingImage.Data));
				case Daldevel.Drawing.Image drawingImage when drawingImage.Source != null:
					return drawingImage.Source.ToNSImage();
				case Daldevel.Drawing.Image drawingImage:
					return drawingImage;
				default:
					return NSImage.ImageNamed(image.ImageName);
			}
		}

		public static Daldevel.Drawing.Image ToImage(this NSImage image)
		{
			return image == null ? null : new Daldevel.Drawing.Image(new NSImageSource(image));
		}

		/// <summary>
		/// The core image (an IImage) of an AppKit image, as ToImage makes it: what the core's image lists hold.
		/// </summary>
		public static Daldevel.Drawing.Image ToIImage(this NSImage image)
		{
			return image.ToImage();
		}

		/// <summary>
		/// Draws a core image into rect of the current graphics context, as its AppKit image.
		/// </summary>
		public static void Draw(this Daldevel.Drawing.Image image, CoreGraphics.CGRect rect)
		{
			image.ToNSImage()?.Draw(rect);
		}

		/// <summary>
		/// Adds an AppKit image to an image list.
		/// </summary>
		public static void Add(this ImageCollection images, NSImage image)
		{
			images.Add(image.ToImage());
		}

		/// <summary>
		/// An AppKit image as the source of a core image.
		/// </summary>
		private sealed class NSImageSource : IImage
		{
			public NSImageSource(NSImage image)
			{
				Image = image;
				ImageName = image.Name;
			}

			public NSImage Image { get; }

			public string ImageName { get; set; }

			public IImage Copy()
			{
				return new NSImageSource(Image) { ImageName = ImageName };
			}

			public void Dispose()
			{
			}
		}
	}
}
