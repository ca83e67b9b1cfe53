using AppKit;
using Core.Graphics;
using Foundation;

namespace Client
{
	/// <summary>
	/// Binds an image index, or a node (bound as "self") by its image index, to the image at that index of
	/// an image list.
	/// </summary>
	public class ImageListIndexToImageTransformer : NSValueTransformer
	{
		public ImageListIndexToImageTransformer(ImageList imageList)
		{
			ImageList = imageList;
		}

		/// <summary>
		/// Can be replaced; bound views pick up the new list on their next read.
		/// </summary>
		public ImageList ImageList { get; set; }

		/// <summary>
		/// No image for a missing index, an index outside the list, or no list.
		/// </summary>
		public override NSObject TransformedValue(NSObject value)
		{
			var index = value is IImageNode node ? node.ImageIndex : value is NSNumber number ? number.Int32Value : -1;
			return ImageList == null || index < 0 ? null : ImageList[index].ToNSImage();
		}
	}
}
