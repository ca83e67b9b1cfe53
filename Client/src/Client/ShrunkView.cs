/*
 * Tracks the mouse to mark which BaseRibbonItem subview, and which BaseRibbonButton directly
 * inside it, lies under the pointer. MouseMoved hit-tests in window coordinates and assigns
 * HoveredItem and HoveredButton, whose setters clear Hover on the old target, set it on the new
 * one and request redraws of both. MouseExited clears both, and the tracking area added at
 * construction makes these events arrive.
 */
using System;
using System.Linq;

namespace Client
{
	using AppKit;
	using CoreGraphics;
	using Foundation;
	using Controls;

	public class ShrunkView : NSView
	{
		private BaseRibbonButton hoveredButton;
		private BaseRibbonItem hoveredItem;

		public ShrunkView(CGRect frameRect)
			: base(frameRect)
		{
			this.Initialize();
		}

		public ShrunkView()
		{
			this.Initialize();
		}

		public ShrunkView(NSCoder coder)
			: base(coder)
		{
			this.Initialize();
		}

		public ShrunkView(NSObjectFlag t)
			: base(t)
		{
			this.Initialize();
		}

		public ShrunkView(IntPtr handle)
			: base(handle)
		{
			this.Initialize();
		}

		/// <summary>
		/// Assigning the button that is already hovered does nothing, so repeated moves inside one
		/// button cause no redraws.
		/// </summary>
		private BaseRibbonButton HoveredButton
		{
			get
			{
				return this.hoveredButton;
			}
			set
			{
				if (value != this.hoveredButton)
				{
					if (this.hoveredButton != null)
					{
						this.hoveredButton.Hover = false;
						((NSView)this.hoveredButton).NeedsDisplay = true;
					}
					this.hoveredButton = value;
					if (this.hoveredButton != null)
					{
						this.hoveredButton.Hover = true;
						((NSView)this.hoveredButton).NeedsDisplay = true;
					}
				}
			}
		}
		private BaseRibbonItem HoveredItem
		{
			get
			{
				return this.hoveredItem;
			}
			set
			{
				if (value != this.hoveredItem)
				{
					if (this.hoveredItem != null)
					{
						this.hoveredItem.Hover = false;
						this.hoveredItem.NeedsDisplay = true;
					}
					this.hoveredItem = value;
					if (this.hoveredItem != null)
					{
						this.hoveredItem.Hover = true;
						this.hoveredItem.NeedsDisplay = true;
					}
				}
			}
		}

		public override void MouseExited(NSEvent theEvent)
		{
			base.MouseExited(theEvent);
			this.HoveredItem = null;
			this.HoveredButton = null;
		}

		public override void MouseMoved(NSEvent theEvent)
		{
			base.MouseMoved(theEvent);
			var mouseLocation = theEvent.LocationInWindow;

			bool itemHovered = false;
			bool buttonHovered = false;

			// The loop stops at the first item that contains the point, so where items overlap the
			// earlier subview wins.
			for (int i = 0; !itemHovered && i < this.Subviews.Length; i++)
			{
				var subview = this.Subviews[i] as BaseRibbonItem;
				if (subview != null)
				{
					// Converting to a null view gives window coordinates, which match
					// LocationInWindow.
					var subviewRect = subview.ConvertRectToView(subview.Bounds, null); // base system
					if (subviewRect.Contains(mouseLocation))
					{
						this.HoveredItem = subview;
						itemHovered = true;
						buttonHovered = false;

						// Only buttons that are direct subviews of the hovered item are tested.
						for (int j = 0; !buttonHovered && j < subview.Subviews.Length; j++)
						{
							var buttonView = subview.Subviews[j] as BaseRibbonButton;
							if (buttonView != null)
							{
								var buttonRect = ((NSView)buttonView).ConvertRectToView(((NSView)buttonView).Bounds, null);

								if (buttonRect.Contains(mouseLocation))
								{
									this.HoveredButton = buttonView;
									buttonHovered = true;
								}
							}
						}
					}
				}
			}

			// Clearing after the loops, not before them, avoids switching Hover off and back on
			// for a target still under the pointer.
			if (!itemHovered)
			{
				this.HoveredItem = null;
			}

			if (!buttonHovered)
			{
				this.HoveredButton = null;
			}
		}

		private void Initialize()
		{
			// InVisibleRect makes AppKit track the visible rect whatever frame is passed, so the
			// area follows resizes, and ActiveInActiveApp limits events to times when the app is
			// active.
			this.AddTrackingArea(new NSTrackingArea(this.Frame, NSTrackingAreaOptions.InVisibleRect | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.MouseEnteredAndExited, this, new NSDictionary()));
		}
	}
}
