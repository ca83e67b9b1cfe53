/*
 * Lays out a horizontal strip of item views, paints its background and 1-point border lines, and
 * can show a small close button while the pointer is over it. AddItem sizes each item and parks it
 * at the origin. The real placement happens lazily inside DrawRect, which calls
 * RecalculateItemPositions whenever the bounds or the top/bottom border flags differ from the last
 * layout. Setters that change layout without touching those values reset _lastBounds to a zero
 * rect to force that pass. Key-window notifications registered in CommonInit trigger a redraw so
 * the border colour follows focus; Dispose removes those observers.
 */
using System;
using System.Collections.Generic;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Controls
{
	[Register("RDMToolbar")]
	public class RDMToolbar : NSView
	{
		private NSButton _closeButton;

		/// <summary>
		/// Horizontal paddings used by GetButtonItemSize: side margin before an image, image margin
		/// between image and title, text margin around a title.
		/// </summary>
		internal static readonly float _itemSideMargin = 10f;
		internal static readonly float _itemButtonTextMargin = 10f;
		internal static readonly float _itemButtonImageMargin = 10f;
		private static readonly float _defaultHeight = 24f;

		private RDMToolbarContentAlign _align;
		/// <summary>
		/// Rounded-up x coordinates of item edges, rebuilt from scratch on every layout pass.
		/// </summary>
		private List<NSNumber> _borders;
		private bool _drawBottomBorder;
		private bool _drawTopBorder;
		private nfloat _height;
		private bool _itemDelimiterEnabled;
		/// <summary>
		/// Bounds at the last layout; setting it to a zero rect makes the next DrawRect lay items
		/// out again even if the size did not change.
		/// </summary>
		private CGRect _lastBounds;
		private bool _lastDrawBorder;
		private bool _lastDrawTopBorder;
		private List<NSView> _toolbarItems;
		/// <summary>
		/// Gap left after each item when ItemDelimiterEnabled is true, in both alignment modes.
		/// </summary>
		private readonly static nfloat _toggleMargin = (nfloat)1f;
		private NSColor _backgroundColor;

		private bool _drawSideBorder;

		/// <summary>
		/// Posted by Disable and Enable with no sender; this class only posts them.
		/// </summary>
		public static string CNSplitViewToolbarItemsDisableNotification
		{
			get {
				return ("CNSplitViewToolbarItemsDisableNotification");
			}
		}

		public static string CNSplitViewToolbarItemsEnableNotification
		{
			get {
				return ("CNSplitViewToolbarItemsEnableNotification");
			}
		}

		/// <summary>
		/// Posted when the window is resized, and during a live resize; the buttons then redraw.
		/// </summary>
		public static string CWindowResizeNotification => "CWindowResizeNotification";

		public static string CWindowLiveResizeNotification => "CWindowLiveResizeNotification";

		/// <summary>
		/// How far in from the button's edge its image sits, when the button has a title.
		/// </summary>
		internal static float ImagePosition => _itemButtonImageMargin;

		public NSColor BackgroundColor
		{
			get {
				return this._backgroundColor;
			}
			set {
				this._backgroundColor = value;
			}
		}

		/// <summary>
		/// Layout is not redone here; clearing _lastBounds makes the next DrawRect reposition the
		/// items.
		/// </summary>
		public RDMToolbarContentAlign ContentAlign
		{
			get {
				return this._align;
			}
			set {
				this._align = value;
				this._lastBounds = ObjectHelper.NSZeroRect;
				this.NeedsDisplay = true;
			}
		}

		/// <summary>
		/// No _lastBounds reset is needed: DrawRect compares this flag to _lastDrawBorder and
		/// relays out on change. The top border works the same way via _lastDrawTopBorder.
		/// </summary>
		public virtual bool DrawBottomBorder
		{
			get {
				return this._drawBottomBorder;
			}
			set {
				this._drawBottomBorder = value;
				this.NeedsDisplay = true;
			}
		}

		/// <summary>
		/// The side-border flag is not tracked by DrawRect, so _lastBounds is cleared to force the
		/// 2-point left inset to be applied or removed.
		/// </summary>
		public virtual bool DrawSideBorder
		{
			get {
				return this._drawSideBorder;
			}
			set {
				this._drawSideBorder = value;
				this._lastBounds = ObjectHelper.NSZeroRect;
				this.NeedsDisplay = true;
			}
		}

		public virtual bool DrawTopBorder
		{
			get {
				return this._drawTopBorder;
			}
			set {
				this._drawTopBorder = value;
				this.NeedsDisplay = true;
			}
		}
			
		/// <summary>
		/// The setter neither redraws nor relays out; the new value is used by the next size
		/// calculation, layout pass or close-button placement.
		/// </summary>
		public nfloat Height
		{
			get {
				return this._height;
			}
			set {
				this._height = value;
			}
		}

		public bool ItemDelimiterEnabled
		{
			get {
				return this._itemDelimiterEnabled;
			}
			set {
				this._itemDelimiterEnabled = value;
				this._lastBounds = ObjectHelper.NSZeroRect;
				this.NeedsDisplay = true;
			}
		}

		/// <summary>
		/// Starting x for right-aligned items in ItemDirected layout; items are stacked leftward
		/// from here.
		/// </summary>
		protected virtual nfloat RightOffset
		{
			get {
				return base.Frame.Width;
			}
		}

		public RDMToolbar(IntPtr handle) : base(handle)
		{
			this.CommonInit();
		}

		public RDMToolbar() : base()
		{
			this.CommonInit();
		}

		public RDMToolbar(CGRect frameRect) : base(frameRect)
		{
			this.CommonInit();
		}

		public RDMToolbar(NSCoder coder) : base(coder)
		{
			this.CommonInit();
		}

		/// <summary>
		/// Places a 12x12 button at x 6 with its top edge 6 points below the toolbar's top. It
		/// stays hidden until the tracking area reports the pointer entering. InVisibleRect makes
		/// the tracking area follow the visible rect rather than the frame passed in.
		/// </summary>
		public void AddClosingButton(EventHandler close)
		{
			this._closeButton = new NSButton(new CGRect(6.0f, this.Height - 18f, 12f, 12f));
			this._closeButton.Title = string.Empty;
			this._closeButton.Image = (NSImage)Resources.YosemiteTabCloseFront;
			this._closeButton.AlternateImage = (NSImage)Resources.YosemiteTabCloseFrontPressed;
			this._closeButton.ImagePosition = NSCellImagePosition.ImageOverlaps;
			this._closeButton.BezelStyle = NSBezelStyle.RegularSquare;
			this._closeButton.SetButtonType(NSButtonType.MomentaryChange);
			this._closeButton.Bordered = false;

			this._closeButton.Hidden = true;
			this._closeButton.Activated += close;

			this.AddSubview(this._closeButton);

			this.AddTrackingArea(new NSTrackingArea(base.Frame, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.InVisibleRect, this, new NSDictionary()));
		}

		/// <summary>
		/// The item gets only a size and a zero origin here; its position is assigned at the next
		/// DrawRect.
		/// </summary>
		public void AddItem(NSView item, RDMToolbarItemAlign alignment)
		{
			item.SetToolbarItemAlignment(alignment);
			this._toolbarItems.Add(item);
			this.AddSubview(item);

			CGSize itemSize;
			// Exact type match, so a subclass of RDMToolbarButton is measured by
			// GetStandardItemSize instead.
			if (item.GetType() == typeof(RDMToolbarButton))
			{
				itemSize = this.GetButtonItemSize((RDMToolbarButton)item);
				item.Frame = new CGRect(0, 0, itemSize.Width, itemSize.Height);
			}
			else
			{
				itemSize = this.GetStandardItemSize(item);
				item.Frame = new CGRect(0, 0, itemSize.Width, itemSize.Height);
			}

			// Pins the item to its side while the toolbar resizes between layout passes; Centered
			// layout later overwrites this mask.
			if (item.GetToolbarItemAlignment() == RDMToolbarItemAlign.Left)
			{
				item.AutoresizingMask |= NSViewResizingMask.MaxXMargin;
			}
			else if (item.GetToolbarItemAlignment() == RDMToolbarItemAlign.Right)
			{
				item.AutoresizingMask |= NSViewResizingMask.MinXMargin;
			}

			this._lastBounds = ObjectHelper.NSZeroRect;
			this.NeedsDisplay = true;
		}

		public void Disable()
		{
			NSNotificationCenter.DefaultCenter.PostNotificationName(CNSplitViewToolbarItemsDisableNotification, null);
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			bool active = this.Window.IsKeyWindow;

			if (this.BackgroundColor != null)
			{
				this.BackgroundColor.SetFill();
				NSBezierPath.FromRect(this.Bounds).Fill();
			}

			(active ? ColorConstants.Border : ColorConstants.BorderUnfocused).SetFill();

			if (this.DrawTopBorder)
			{
				// Unflipped coordinates: the top line is the row at Bounds.Y + Height - 1.
				NSBezierPath.FromRect(new CGRect(this.Bounds.X, (this.Bounds.Y + this.Bounds.Height) - 1, this.Bounds.Width, 1f)).Fill();
			}
			if (this.DrawBottomBorder)
			{
				NSBezierPath.FromRect(new CGRect(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, 1f)).Fill();
			}
			if (this.DrawSideBorder)
			{
				NSBezierPath.FromRect(new CGRect(this.Bounds.X, this.Bounds.Y, 1f, this.Bounds.Height)).Fill();
				NSBezierPath.FromRect(new CGRect(this.Bounds.X + this.Bounds.Width - 1, this.Bounds.Y, 1f, this.Bounds.Height)).Fill();
			}
			// Relayout runs during drawing, so item frames change on the draw that first sees new
			// bounds or border flags.
			if (this.Bounds != this._lastBounds || (this.DrawBottomBorder != this._lastDrawBorder || this.DrawTopBorder != this._lastDrawTopBorder))
			{
				this.RecalculateItemPositions();
			}

			this._lastBounds = this.Bounds;
			this._lastDrawBorder = this.DrawBottomBorder;
			this._lastDrawTopBorder = this.DrawTopBorder;
		}

		public void Enable()
		{
			NSNotificationCenter.DefaultCenter.PostNotificationName(CNSplitViewToolbarItemsEnableNotification, null);
		}

		public override void MouseEntered(NSEvent theEvent)
		{
			base.MouseEntered(theEvent);

			if (this._closeButton != null)
			{
				this._closeButton.Hidden = false;
			}
		}

		public override void MouseExited(NSEvent theEvent)
		{
			base.MouseExited(theEvent);

			if (this._closeButton != null)
			{
				this._closeButton.Hidden = true;
			}
		}

		public override void MouseMoved(NSEvent theEvent)
		{
			base.MouseMoved(theEvent);

			if (this._closeButton != null)
			{
				CGPoint loc = theEvent.LocationInWindow;
				// Passing null converts to window coordinates, matching LocationInWindow.
				var rect = this._closeButton.ConvertRectToView(this._closeButton.Bounds, null);

				if (rect.Contains(loc))
				{
					// Comparing names avoids reassigning the same image on every mouse move.
					if (this._closeButton.Image.Name != Resources.YosemiteTabCloseFrontRollover.ImageName)
					{
						this._closeButton.Image = (NSImage)Resources.YosemiteTabCloseFrontRollover;
					}
				}

				if (!rect.Contains(loc))
				{
					if (this._closeButton.Image.Name != Resources.YosemiteTabCloseFront.ImageName)
					{
						this._closeButton.Image = (NSImage)Resources.YosemiteTabCloseFront;
					}
				}
			}
		}

		/// <summary>
		/// No relayout is requested, so the remaining items keep their frames until bounds or
		/// border flags next change.
		/// </summary>
		public void RemoveItem(NSView item)
		{
			this._toolbarItems.Remove(item);
			item.RemoveFromSuperview();
		}

		protected bool ContainsSubView(NSView subview)
		{
			foreach (NSView view in this.Subviews)
			{
				if (view == subview)
				{
					return true;
				}
			}
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			NSNotificationCenter.DefaultCenter.RemoveObserver(this, NSWindow.DidBecomeKeyNotification, null);
			NSNotificationCenter.DefaultCenter.RemoveObserver(this, NSWindow.DidResignKeyNotification, null);

			base.Dispose(disposing);
		}

		/// <summary>
		/// With a side border, left-side placement starts at x 2, clearing the 1-point line plus
		/// one point.
		/// </summary>
		protected void RecalculateItemPositions()
		{
			nfloat right = 0;

			if (this.DrawSideBorder)
			{
				right = 2;
			}

			this._borders.Clear();

			switch (this._align)
			{
				// Left items run rightward from the left edge, right items run leftward from
				// RightOffset, both in list order. Width-sizable items share what the fixed items
				// leave: a 300-wide frame with fixed items of 50 and 70 and one sizable item gives
				// it 180. Delimiter gaps and the side inset are not subtracted.
				case RDMToolbarContentAlign.ItemDirected:
					{
						//Get the left and right width
						nfloat itemRightOffset = this.RightOffset;
						nfloat frameWidth = Frame.Width;
						// Count the width taken by resizeable object. 
						nfloat resisebleComponentWidth = 0;
						_toolbarItems.ForEach(item =>
						{
							// resizeable
							if ((item.AutoresizingMask & NSViewResizingMask.WidthSizable) == NSViewResizingMask.WidthSizable)
							{
								// Counts sizable items; the name says width but it is a count used
								// as the divisor below.
								resisebleComponentWidth++;
							}
							else
							{
								// Make this module aware of the width consumed by the non resisazble item          
								frameWidth -= item.Frame.Width;

							}


						});

						// How much width is left for each resizable object
						nfloat equalReziseableWidth = 0;
						if (resisebleComponentWidth > 0)
						{
							equalReziseableWidth = frameWidth / resisebleComponentWidth;
						}

						// Set Frame for each objects
						_toolbarItems.ForEach(item =>
						{
							var tmpWidth = item.Frame.Width;
							// Each item is shortened by one point per drawn top or bottom border
							// and lifted above the bottom line. With Height 24 and both borders,
							// items are 22 tall at y 1.
							var theight = this.Height - (this.DrawTopBorder ? 1 : 0) - (this.DrawBottomBorder ? 1 : 0);
							item.SetFrameSize(new CGSize(tmpWidth, theight));
							nfloat bottomAdjustment = this.DrawBottomBorder ? 1 : 0;
							if ((item.AutoresizingMask & NSViewResizingMask.WidthSizable) == NSViewResizingMask.WidthSizable)
							{
								item.SetFrameSize(new CGSize(equalReziseableWidth, item.Frame.Height));
							}

							if (item.GetToolbarItemAlignment() == RDMToolbarItemAlign.Left)
							{
								item.AutoresizingMask |= NSViewResizingMask.MaxXMargin;
								item.SetFrameOrigin(new CGPoint(right, bottomAdjustment));
								right += item.Frame.Width + (ItemDelimiterEnabled ? RDMToolbar._toggleMargin : 0);
								// Left-side items record their rounded right edge.
								this._borders.Add(new NSNumber(Math.Ceiling((double)item.Frame.Right)));
							}
							else
							{
								item.AutoresizingMask |= NSViewResizingMask.MinXMargin;
								// Right-side items end at the current offset, so the first
								// right-aligned item in the list sits rightmost.
								item.SetFrameOrigin(new CGPoint(itemRightOffset - item.Frame.Width, bottomAdjustment));
								itemRightOffset -= item.Frame.Width + (ItemDelimiterEnabled ? RDMToolbar._toggleMargin : 0);
								// Right-side items record their rounded left edge minus one.
								this._borders.Add(new NSNumber(Math.Ceiling((double)item.Frame.Left) - 1));
							}

						});


					}
					break;
				// Per-item alignment is ignored here. Total width includes a gap after each item.
				// For example, Bounds 200 and items 40 and 60 with a 1-point gap give 102. The
				// start is ceil(98 / 2) = 49, and the second item goes at 49 + 41 = 90.
				case RDMToolbarContentAlign.Centered:
					{
						// Get items width
						nfloat itemWidth = 0;
						_toolbarItems.ForEach(item =>
						{
							itemWidth += (item.Frame.Width + (ItemDelimiterEnabled ? RDMToolbar._toggleMargin : 0));
						});

						right = (float)Math.Ceiling((Bounds.Width - itemWidth) / 2);

						var borderIndex = 0;

						// Add items one by one
						_toolbarItems.ForEach(item =>
						{

							var tmpWidth = item.Frame.Width;
							var theight = this.Height - (this.DrawTopBorder ? 1 : 0) - (this.DrawBottomBorder ? 1 : 0);
							item.SetFrameSize(new CGSize(tmpWidth, theight));
							nfloat bottomAdjustment = this.DrawBottomBorder ? 1 : 0;
							// Replacing the mask drops WidthSizable and the margin flags, so a
							// later ItemDirected layout treats these items as fixed width.
							item.AutoresizingMask = NSViewResizingMask.NotSizable;
							item.SetFrameOrigin(new CGPoint(right, bottomAdjustment));
							right = right + (float)Math.Ceiling(item.Frame.Width + (ItemDelimiterEnabled ? RDMToolbar._toggleMargin : 0));
							// The list becomes the first item's left edge followed by every item's
							// right edge, in order.
							if (borderIndex == 0)
							{
								this._borders.Insert(borderIndex, new NSNumber(Math.Ceiling((double)item.Frame.Left) - 1));
							}
							this._borders.Insert(borderIndex + 1, new NSNumber(Math.Ceiling((double)item.Frame.Right)));
							borderIndex++;
						});
					}
					break;
			}
		}

		/// <summary>
		/// Shared by all constructors. The border setters also mark the view for display. The
		/// observers call the selector exported on WindowStatusChanged.
		/// </summary>
		private void CommonInit()
		{
			// Init variables
			this.DrawTopBorder = true;
			this.DrawBottomBorder = true;
			this.DrawSideBorder = true;
			this._height = _defaultHeight;
			this._itemDelimiterEnabled = true;
			this._align = RDMToolbarContentAlign.ItemDirected;
			this._toolbarItems = new List<NSView>();
			this._lastBounds = ObjectHelper.NSZeroRect;
			this._borders = new List<NSNumber>();

			// Register for notifications
			NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("windowStatusChanged"), new NSString(NSWindow.DidBecomeKeyNotification), null);
			NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("windowStatusChanged"), new NSString(NSWindow.DidResignKeyNotification), null);
		}

		/// <summary>
		/// Empties the item list but leaves the views in the hierarchy, so later layouts stop
		/// moving them.
		/// </summary>
		private void CursorResetEvent()
		{
			this._toolbarItems.Clear();
			this.NeedsDisplay = true;
		}

		/// <summary>
		/// With title and image, width is 10 + image + 10 + title + 10; for example, image 16 and
		/// title 40 give 86. With image only, it is the larger of 10 + image + 10 and the item's
		/// toolbar width. With title only, it is 10 + title + 10. With neither, it is 0. The result
		/// is then raised to at least the item's toolbar width.
		/// </summary>
		private CGSize GetButtonItemSize(RDMToolbarButton button)
		{
			CGSize imageSize = (button.Image != null) ? button.Image.Size : new CGSize(0.0f, 0.0f);
			CGSize titleSize = (button.AttributedTitle != null) ? button.AttributedTitle.Size : new CGSize(0.0f, 0.0f);
			nfloat width = 0.0f;
			if (titleSize.Width > 0f)
			{
				if (imageSize.Width > 0f)
				{
					width = (((RDMToolbar._itemSideMargin + imageSize.Width) + RDMToolbar._itemButtonImageMargin) + titleSize.Width) + RDMToolbar._itemButtonTextMargin;
				}
			}
			else
			{
				if ((titleSize.Width == 0f) && (imageSize.Width > 0f))
				{
					nfloat tempWidth = (RDMToolbar._itemSideMargin + imageSize.Width) + RDMToolbar._itemSideMargin;
					width = button.GetToolbarItemWidth() > tempWidth ? button.GetToolbarItemWidth() : tempWidth;
				}
			}

			if (titleSize.Width > 0)
			{
				if (imageSize.Width == 0)
				{
					width = RDMToolbar._itemButtonTextMargin + titleSize.Width + RDMToolbar._itemButtonTextMargin;
				}
			}
			width = (width < button.GetToolbarItemWidth()) ? button.GetToolbarItemWidth() : width;
			// Subtracts 2 only when both top and bottom borders are on, otherwise 1, even with no
			// borders; layout later resets the height anyway.
			return new CGSize(width, this.Height - (this.DrawTopBorder && this.DrawBottomBorder ? 2 : 1));
		}

		private CGSize GetStandardItemSize(NSView item)
		{
			var itemWidth = item.GetToolbarItemWidth();
			itemWidth = itemWidth < item.GetToolbarItemWidth() ? item.GetToolbarItemWidth() : itemWidth;
			// Same height rule as buttons; the width comes straight from the item's toolbar width.
			return new CGSize(itemWidth, this.Height - (this.DrawTopBorder && this.DrawBottomBorder ? 2 : 1));
		}

		/// <summary>
		/// Called for both DidBecomeKey and DidResignKey of any window, since the observers pass a
		/// null object.
		/// </summary>
		[Export("windowStatusChanged")]
		private void WindowStatusChanged()
		{
			this.NeedsDisplay = true;
		}
	}
}
