/*
 * A custom-drawn NSButton for ribbon items. DrawRect paints a background for the toggled, hovered
 * and pressed states, then a square image and a centered title sized from the frame height.
 * Setting Image also builds a desaturated copy that is drawn while the button is disabled. Mouse
 * input is ignored unless IsResponding and Enabled are both true, and PerformClick fires only
 * while Hover is true, on mouse down or mouse up depending on PerformClickOnMouseDown.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using CoreGraphics;
using CoreImage;
namespace Client.Controls
{
	public class BaseRibbonButton : NSButton
	{
		#region Variables Privées

		/// <summary>
		/// Grayscale version of Image, rebuilt on every Image set and drawn instead of Image when
		/// the button is disabled.
		/// </summary>
		private NSImage _disabledImage = null;
		private NSFont _font;
		private bool _isResponding;
		private NSMutableParagraphStyle _paragraphStyle;

		#endregion

		#region Constructeurs

		public BaseRibbonButton(CGRect frameRect)
			: base(frameRect)
		{
			// Every constructor calls Initialize, so the font and paragraph style exist before
			// DrawRect builds its text attributes from them.
			this.IsMouseDown = false;
			this.Initialize();
		}


		public BaseRibbonButton()
		{
			this.IsMouseDown = false;
			this.Initialize();
		}


		public BaseRibbonButton(NSCoder coder)
			: base(coder)
		{
			this.IsMouseDown = false;
			this.Initialize();
		}


		public BaseRibbonButton(NSObjectFlag t)
			: base(t)
		{
			this.IsMouseDown = false;
			this.Initialize();
		}

		public BaseRibbonButton(IntPtr handle)
			: base(handle)
		{
			this.IsMouseDown = false;
			this.Initialize();
		}
		#endregion

		#region Propriétés publiques
		public bool Hover
		{
			get;
			set;
		}


		public override NSImage Image
		{
			get { return base.Image; }
			set
			{
				base.Image = value;
				if (value == null)
				{
					_disabledImage = null;
					return;
				}

				List<NSImageRep> images = new List<NSImageRep>();
				// Each representation goes through CIColorControls with saturation 0, which
				// removes color. Representations whose filter yields no output are left out of the
				// disabled image.
				foreach (NSImageRep rep in value.Representations())
				{
					if (rep != null)
					{
						CIImage img = CIImage.FromCGImage(rep.CGImage);
						CIColorControls filter = new CIColorControls();
						filter.SetDefaults();
						filter.InputImage = img;
						filter.Saturation = 0f;
						if (filter.OutputImage != null)
							images.Add(NSCIImageRep.FromCIImage(filter.OutputImage));
					}
				}
				_disabledImage = new NSImage();
				_disabledImage.AddRepresentations(images.ToArray());
			}
		}

		public bool IsMouseDown
		{
			get;
			private set;
		}


		[Export("isResponding")]
		public bool IsResponding
		{
			get { return _isResponding; }
			set
			{
				// Manual will/did notifications let bindings on the isResponding key observe the
				// change.
				WillChangeValue("isResponding");
				_isResponding = value;
				DidChangeValue("isResponding");
			}
		}


		public bool IsToggleButton
		{
			get;
			set;
		}


		public bool PerformClickOnMouseDown
		{
			get;
			set;
		}


		public bool VerticallyCenteredText
		{
			get;
			set;
		}


		#endregion

		#region Méthodes publiques
		public override void DrawRect(CGRect dirtyRect)
		{

			if (this.State == NSCellStateValue.On)
			{
				if (this.IsToggleButton)
				{
					ColorConstants.ToggledRibbonButton.SetFill();
					NSBezierPath.FromRect(dirtyRect).Fill();
				}
			}

			if (Enabled && (this.Hover || this.Cell.Highlighted))
			{
				//si la souris est enfoncée ou que le bouton est cliqué
				if ((this.Cell.Highlighted && this.PerformClickOnMouseDown) || (this.IsMouseDown && !this.PerformClickOnMouseDown))
				{
					ColorConstants.ClickedRibbonButton.SetFill();
				}
				else
				{
					ColorConstants.HoveredRibbonButton.SetFill();
				}
				NSBezierPath.FromRect(dirtyRect).Fill();
			}

			nfloat imgW = 0;
			if (this.Image != null)
			{
				// Example: a 60-high frame with a title gives imgW = 30 + 2 - 4 = 28, or 56
				// without a title. With a width of 80, the image rect starts at x = (80 - 28) / 2
				// = 26, y = 2.
				imgW = this.Frame.Height - 4;
				if (!string.IsNullOrEmpty(this.Title))
				{
					imgW = (this.Frame.Height / 2) + 2 - 4;
				}

				var pt = new CGRect((this.Frame.Width - imgW) / 2, 2, imgW, imgW);
				NSImage img = null;
				if (Enabled)
				{
					// Drawing a copy keeps the size change below from altering the stored Image.
					img = this.Image.Copy() as NSImage;
				}
				else
				{
					img = this._disabledImage;
				}

				if (img != null)
				{
					img.Size = new CGSize(imgW, imgW);
					img.Draw(pt, new CGRect(), NSCompositingOperation.SourceOver, 1, true, new NSDictionary());
				}
			}

			//image texte
			if (!string.IsNullOrEmpty(this.Title))
			{
				var txtColor = NSColor.ControlText;
				if (!Enabled)
				{
					txtColor = NSColor.DisabledControlText;
				}

				var dict = NSDictionary.FromObjectsAndKeys(new NSObject[] { this._paragraphStyle, this._font, txtColor },
					new NSObject[] { AppkitConstants.NSParagraphStyleAttributeName, AppkitConstants.NSFontAttributeName, AppkitConstants.NSForegroundColorAttributeName });
				var str = new NSString(this.Title);

				var w = this.Frame.Width - 4;
				nfloat h, y;
				if (this.VerticallyCenteredText)
				{
					h = 26;
					y = ((imgW > 0 ? imgW + 4 : this.Frame.Height) - h) / 2;
				}
				else
				{
					// Continuing the example (height 60, imgW 28), the text box gets h = 60 - 4 -
					// 28 - 2 = 26 at y = 32. Centered mode instead uses h = 26 at y = (32 - 26) /
					// 2 = 3.
					h = this.Frame.Height - 4 - imgW - (imgW > 0 ? 2 : 0);
					y = imgW > 0 ? imgW + 4 : 2;
				}

				str.DrawInRect(new CGRect(2, y, w, h), dict);
			}
		}

		public void Initialize()
		{
			this._paragraphStyle = NSParagraphStyle.Default.MutableCopy() as NSMutableParagraphStyle;
			this._paragraphStyle.Alignment = NSTextAlignment.Center;
			this._paragraphStyle.MaximumLineHeight = 12;
			this._paragraphStyle.MinimumLineHeight = 12;

			this._font = NSFont.SystemFontOfSize(10);
		}



		public override void MouseDown(NSEvent theEvent)
		{
			// base.MouseDown is not called, so NSButton's own click tracking does not run; clicks
			// come only from the PerformClick calls here.
			if (!this.IsResponding || !this.Enabled)
				return;

			this.IsMouseDown = true;
			this.NeedsDisplay = true;


			if (this.Hover)
			{
				if (this.PerformClickOnMouseDown)
				{
					this.PerformClick(this);
				}
			}
		}

		public override void MouseUp(NSEvent theEvent)
		{
			if (!this.IsResponding || !this.Enabled)
				return;

			this.IsMouseDown = false;
			this.NeedsDisplay = true;

			if (this.Hover)
			{
				if (!this.PerformClickOnMouseDown)
				{
					this.PerformClick(this);
				}
			}
		}

		#endregion
	}

}
