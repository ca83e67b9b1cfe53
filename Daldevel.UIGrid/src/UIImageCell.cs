/*
 * Shows an NSImage centred and scaled proportionally inside a grid cell, 18 points square by
 * default. The chosen width goes to the base cell, while the height is kept separately for the
 * Height override.
 */
using AppKit;
using CoreGraphics;
using Foundation;


namespace Daldevel.UIGrid
{
	public class UIImageCell : UIControlCell
	{

		#region Constants
		private const float IMAGE_SIZE = 18;
		#endregion

		#region Member Variables
		/// <summary>
		/// Defaults to IMAGE_SIZE so the single-argument constructor reports an 18-point height
		/// without assigning it.
		/// </summary>
		private readonly float imageHeight = IMAGE_SIZE;
		#endregion

		#region Constructors
		public UIImageCell(NSImage image)
			: base(IMAGE_SIZE)
		{
			this.Initialize(image);
		}
		public UIImageCell(NSImage image, float imageSize) : base(imageSize)
		{
			this.imageHeight = imageSize;
			this.Initialize(image);
		}
		/// <summary>
		/// Note the order: height comes before width, and only width reaches the base cell.
		/// </summary>
		public UIImageCell(NSImage image, float imageHeight, float imageWidth)
			: base(imageWidth)
		{
			this.imageHeight = imageHeight;
			this.Initialize(image);
		}
		#endregion

		#region Properties
		public override float Height { get { return this.imageHeight; } }
		#endregion

		#region Private Methods
		private void Initialize(NSImage image)
		{
			this.NativeImage = new NSImageView
			{
				Image = image,
				ImageAlignment = NSImageAlignment.Center,
				ImageFrameStyle = NSImageFrameStyle.None,
				ImageScaling = NSImageScale.ProportionallyUpOrDown,
				TranslatesAutoresizingMaskIntoConstraints = false,
			};

			this.TopPadding = 6;
			this.RightPadding = 8;
		}
		#endregion

		#region Native UI Elements
		public NSImageView NativeImage { get; private set; }
		public override NSControl NativeControl { get { return this.NativeImage; } }
		public override NSView NativeView { get { return this.NativeImage; } }
		#endregion
	}
}
