/*
 * A toolbar button that draws its own centered 20-point image, tinted by state, instead of letting
 * NSButton draw images. The Image and AlternateImage setters store into caches and never reach the
 * base button, and DrawRect clears the base images before it draws from the caches. Visible and
 * Hidden are linked, so a button marked not visible stays hidden whatever Hidden is set to, and
 * both raise key-value notifications for bindings.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;

namespace Client
{
	public class QuickToolbarButton: NSButton
	{
		public QuickToolbarButton(CGRect frameRect)
			: base(frameRect)
		{
			this.Initialize();
		}

		public QuickToolbarButton()
		{
			this.Initialize();
		}

		public QuickToolbarButton(NSCoder coder)
			: base(coder)
		{
			this.Initialize();
		}

		public QuickToolbarButton(NSObjectFlag t)
			: base(t)
		{
			this.Initialize();
		}

		public QuickToolbarButton(IntPtr handle)
			: base(handle)
		{
			this.Initialize();
		}

		private NSImage normalCache; // will always contain the Image
		private NSImage alternateCache; //will always contain the AlternateImage

		private bool isToggleButton;
		private bool visible = true;

		[Export("hidden")]
		public override bool Hidden 
		{
			get
			{
				return base.Hidden;
			}
			set
			{
				this.WillChangeValue("hidden");
				// Hidden can be cleared only while Visible is true; for example, with Visible
				// false, setting Hidden to false still hides the base view.
				base.Hidden = value || !this.Visible;
				this.DidChangeValue("hidden");
			}
		}

		public bool IsToggleButton
		{
			get
			{
				return this.isToggleButton;
			}
			set
			{
				this.isToggleButton = value;
			}
		}

		[Export("visible")]
		public bool Visible 
		{
			get
			{
				return this.visible;
			}
			set
			{
				this.WillChangeValue("visible");
				this.visible = value;
				// The field must be stored before this call, because the Hidden setter reads
				// Visible to apply the rule above.
				this.Hidden = !value;
				this.DidChangeValue("visible");
			}
		}

		public override NSImage AlternateImage 
		{
			get 
			{
				return base.AlternateImage;
			}
			set 
			{
				this.alternateCache = value;
			}
		}

		public override NSImage Image 
		{
			get 
			{
				return base.Image;
			}
			set 
			{
				this.normalCache = value;
			}
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			// Clears any images that reached the base button so NSButton never draws them next to
			// the custom image.
			base.Image = null;
			base.AlternateImage = null;

			float imageSize = 20;

			CGRect imageRect = new CGRect((this.Frame.Width - imageSize) / 2, (this.Frame.Height - imageSize) / 2, imageSize, imageSize);

			NSImage img = this.normalCache;
			if (this.IsToggleButton)
			{
				//Toggle button that is ON
				if (this.State == NSCellStateValue.On && this.alternateCache != null)
				{
					img = this.alternateCache;
				}
			}

			if (img != null)
			{
				// Setting Size changes the cached image object itself, so it stays 20 by 20
				// wherever else it is used.
				img.Size = new CGSize(imageSize, imageSize);
			}

			var color = ColorConstants.RibbonTabText;
			// White marks a pressed button, or a toggle that is on but has no alternate image to
			// show it; disabled overrides both.
			if (this.Cell.Highlighted || (this.State == NSCellStateValue.On && (this.IsToggleButton && this.alternateCache == null)))
			{
				color = NSColor.White;
			}

			if (!this.Enabled)
			{
				color = ColorConstants.RibbonQuickToolbarButtonDisabled;
			}

			if (img != null)
			{
				img = img.Tint(color);
				// A zero source rect draws the whole image.
				img.Draw(imageRect, new CGRect(0, 0, 0, 0), NSCompositingOperation.SourceOver, 1, true, new NSDictionary());
			}
		}

		public void Initialize()
		{
		}

		/// <summary>
		/// Only the base images are cleared; the caches keep the images that DrawRect uses.
		/// </summary>
		public void ResetImages()
		{
			base.Image = null;
			base.AlternateImage = null;
		}

		private NSWindow GetRootWindow()
		{
			if (this.Window == null)
			{
				return null;
			}

			if (this.Window.ParentWindow == null)
			{
				return this.Window;
			}

			return this.Window.ParentWindow;
		}
	}
}
