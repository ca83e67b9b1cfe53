/*
 * A panel that highlights whichever action button is under the mouse pointer. A tracking area set
 * up in Initialize delivers mouse-move and mouse-exit events. MouseMoved hit-tests the buttons of
 * the cvActions collection view in window coordinates and stores the match in HoverButton.
 * HoverButton's setter turns the hover flag off on the previous button's cell and on for the new
 * one.
 */
using AppKit;
using Client;
using Client.Controls;
using CoreGraphics;
using Foundation;
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(ActionPanelView))]
    public partial class ActionPanelView : BaseView
	{
		public ActionPanelView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ActionPanelView(NSCoder coder) : base(coder)
		{
		}

		private NSButton _hoverButton;
		/// <summary>
		/// Only ActionButtonCell cells take the hover flag; buttons with other cells are tracked
		/// but not redrawn. Setting the same button again does nothing, so repeated mouse moves
		/// over one button cause no redraws.
		/// </summary>
		private NSButton HoverButton
		{
			get => _hoverButton;
			set
			{
				if (_hoverButton != value)
				{
					if (_hoverButton != null)
					{
						if (_hoverButton.Cell is ActionButtonCell cell)
						{
							cell.Hover = false;
							_hoverButton.NeedsDisplay = true;
						}
					}
                    
					_hoverButton = value;

					if (_hoverButton != null)
					{
						if (_hoverButton.Cell is ActionButtonCell cell)
						{
							cell.Hover = true;
							_hoverButton.NeedsDisplay = true;
						}
					}
				}
			}
		}

		public override void MouseExited(NSEvent theEvent)
		{
			base.MouseExited(theEvent);

			HoverButton = null;
		}

		/// <summary>
		/// Stops at the first button containing the pointer, and clears the hover when none does.
		/// </summary>
		public override void MouseMoved(NSEvent theEvent)
		{
			base.MouseMoved(theEvent);

			var point = theEvent.LocationInWindow;
			var found = false;

			for (int i = 0; !found && i < cvActions.Subviews.Length; i++)
			{
				// Takes each collection item's first subview as its button; items whose first
				// subview is not an NSButton are skipped.
				if (cvActions.Subviews[i].Subviews[0] is NSButton button)
				{
					// Converting to a null view gives window coordinates, the same space as
					// LocationInWindow.
					var rect = button.ConvertRectToView(button.Bounds, null);
                    
					if (rect.Contains(point))
					{
						HoverButton = button;
						found = true;
					}
				}
			}

			if (!found)
			{
				HoverButton = null;
			}
		}

		protected override void Initialize()
		{
			base.Initialize();

			// With InVisibleRect, AppKit ignores the given Frame and tracks the view's visible
			// rectangle, so the area follows resizing.
			AddTrackingArea(new NSTrackingArea(Frame, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect, this, new NSDictionary()));
		}
	}
}
