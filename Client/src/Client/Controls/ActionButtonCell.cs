/*
 * Draws a toolbar-style button cell: a coloured fill while hovered or pressed, a 32-by-32 icon
 * near the top and the title in a band below it. A disabled cell swaps the icon for a grayscale
 * copy built once from the image's representations. Hover and IsMouseDown are only stored here, so
 * whatever tracks the mouse must set them and trigger a redraw for the fill to change.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using CoreImage;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client.Controls
{
	[Register ("ActionButtonCell")]
	public class ActionButtonCell : NSButtonCell
	{
		NSImage disabledImage;
		bool hover;
		bool isMouseDown;

		public ActionButtonCell ()
		{
		}

		public ActionButtonCell(IntPtr handle) : base(handle)
		{
		}

		public NSImage DisabledImage
		{
			// The copy is built on first read: each representation goes through a Core Image
			// colour filter with saturation 0, and the results go into one new NSImage. It is then
			// kept, so a later change to Image does not show. While Image is null, nothing is
			// cached and null is returned.
			get
			{
				if (disabledImage == null)
				{
					if (this.Image != null)
					{
						var disabledImages = new List<NSImageRep> ();
						foreach (var imageRep in Image.Representations ())
						{
							if (imageRep != null)
							{
								var inputImage = CIImage.FromCGImage (imageRep.CGImage);
								var grayscale = new CIColorControls ();
								grayscale.SetDefaults ();
								grayscale.InputImage = inputImage;
								grayscale.Saturation = 0F;
								if (grayscale.OutputImage != null)
								{
									disabledImages.Add (NSCIImageRep.FromCIImage (grayscale.OutputImage));
								}
							}
						}
						disabledImage = new NSImage ();
						disabledImage.AddRepresentations (disabledImages.ToArray ());
					}
				}
				return disabledImage;
			}
		}

		public bool Hover
		{
			get { return hover; }
			set { this.hover = value; }
		}

		public bool IsMouseDown
		{
			get { return this.isMouseDown; }
			set { this.isMouseDown = value; }
		}

		public override void DrawBezelWithFrame (CGRect frame, NSView controlView)
		{
			// The normal state draws no bezel at all; a fill appears only when the cell is enabled
			// and hovered.
			if (Enabled) {
				if (Hover) {
					if (IsMouseDown) {
						ColorConstants.ClickedRibbonButton.SetFill ();
					} else {
						ColorConstants.HoveredRibbonButton.SetFill ();
					}
					var borderPath = NSBezierPath.FromRect (frame);
					borderPath.LineWidth = 0;
					borderPath.Fill ();
				}
			}
		}

		public override void DrawImage (NSImage image, CGRect frame, NSView controlView)
		{
			if (image == null)
				return;

			// Resize image
			var imageSquareFrame = new CGRect (frame.X, 8, 32, 32);

			if (Enabled) {
				image.Size = new CGSize (32F, 32F);
				image.Draw (imageSquareFrame,
					ObjectHelper.NSZeroRect,
					NSCompositingOperation.SourceOver,
					1F,
					true,
					ObjectHelper.NSDictionaryEmpty);
			} else {
				var disabledImage = DisabledImage;
				if (disabledImage != null)
				{
					disabledImage.Size = new CGSize (32F, 32F);
					disabledImage.Draw (imageSquareFrame,
						ObjectHelper.NSZeroRect,
						NSCompositingOperation.SourceOver,
						1F,
						true,
						ObjectHelper.NSDictionaryEmpty);
				}
			}
		}

		public override CGRect DrawTitle (NSAttributedString title, CGRect frame, NSView controlView)
		{
			frame.Location = new CGPoint(frame.X, 48);
			frame.Size = new CGSize(frame.Width, 28);
			title.DrawString(frame);
			return frame;
		}
	}
}
