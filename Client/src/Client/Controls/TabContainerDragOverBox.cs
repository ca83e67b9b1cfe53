/*
 * Provides an NSBox whose drag-destination callbacks and hit testing can each be replaced by an
 * assignable delegate. It also shows a translucent overlay over the half of the box named by
 * Overlay. The overlay is a single static borderless window that all instances share. Setting
 * Overlay moves that window over the chosen half, in screen coordinates, and brings it to the
 * front, or hides it when the value is None.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Client.Controls
{
	[Register("TabContainerDragOverBox")]
	public class TabContainerDragOverBox : NSBox
	{
		public enum OverlayPosition
		{
			None,
			Left,
			Top,
			Right,
			Bottom
		}

		public TabContainerDragOverBox(CGRect frameRect) : base(frameRect)
		{

		}

		public TabContainerDragOverBox()
		{

		}

		public TabContainerDragOverBox(NSCoder coder) : base(coder)
		{

		}

		public TabContainerDragOverBox(NSObjectFlag t) : base(t)
		{

		}

		public TabContainerDragOverBox(IntPtr handle) : base(handle)
		{

		}

		/// <summary>
		/// When a delegate is set, it fully replaces the matching override and the NSBox behaviour
		/// is not called. When it is null, the base method runs.
		/// </summary>
		public Action<NSDraggingInfo> OnConcludeDragOperation { get; set; }
		public Func<NSDraggingInfo, NSDragOperation> OnDraggingEntered { get; set; }
		public Action<NSDraggingInfo> OnDraggingExited { get; set; }
		public Func<NSDraggingInfo, NSDragOperation> OnDraggingUpdated { get; set; }
		public Func<CGPoint, NSView> OnHitTest { get; set; }
		public Func<NSDraggingInfo, bool> OnPerformDragOperation { get; set; }
		public Func<NSDraggingInfo, bool> OnPrepareForDragOperation { get; set; }

		private OverlayPosition FOverlay = OverlayPosition.None;
		public OverlayPosition Overlay
		{
			get
			{
				return this.FOverlay;
			}
			set
			{
				// Acts only on a change, so repeated drag updates with the same side do not move
				// or reorder the window.
				if (value != FOverlay)
				{
					this.FOverlay = value;

					if (Overlay == OverlayPosition.None)
					{
						if (TabContainerDragOverBox.OverlayWindow.IsVisible)
						{
							TabContainerDragOverBox.OverlayWindow.OrderOut(this);
						}
					}
					else
					{
						// The frame is set before the window is brought forward, so the overlay
						// appears at its new place.
						TabContainerDragOverBox.OverlayWindow.SetFrame(OverlayFrame, true);
						if (!TabContainerDragOverBox.OverlayWindow.IsVisible)
						{
							TabContainerDragOverBox.OverlayWindow.OrderFront(this);
						}
					}
				}
			}
		}

		private static readonly NSColor OverlayColor = NSColor.FromCalibratedRgba(0.12941177f, 0.3529412f, 0.6509804f, 0.5f);
		/// <summary>
		/// Starts as a 5×5 placeholder. Its real frame comes from OverlayFrame each time Overlay
		/// changes to a side.
		/// </summary>
		private static readonly NSWindow OverlayWindow = new NSWindow(new CGRect(-10, 10, 5, 5), NSWindowStyle.Borderless, NSBackingStore.Buffered, false);
		static TabContainerDragOverBox()
		{
			OverlayWindow.BackgroundColor = NSColor.Clear;
			OverlayWindow.AlphaValue = 1;
			OverlayWindow.IsOpaque = false;
			// Stays above modal panels. Ignoring mouse events lets the drag keep reaching the
			// views beneath the overlay.
			OverlayWindow.Level = NSWindowLevel.ModalPanel + 1;
			OverlayWindow.IgnoresMouseEvents = true;

			var box = new NSBox();
			box.Frame = new CGRect(0, 0, 5, 5);
			// The filled box resizes with the window, so SetFrame alone reshapes the coloured
			// area.
			box.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			box.BoxType = NSBoxType.Custom;
			box.BorderType = NSBorderType.NoBorder;
			box.FillColor = OverlayColor;
			OverlayWindow.ContentView = box;
		}

		/// <summary>
		/// Computes the chosen half in local coordinates and converts it through window coordinates
		/// to screen coordinates. For a 400×300 frame, Top gives origin (0,150) and size 400×150.
		/// None keeps the placeholder rectangle. The box must be in a window, because Window is
		/// dereferenced.
		/// </summary>
		private CGRect OverlayFrame
		{
			get
			{
				var origin = new CGPoint(-10, 10);
				var size = new CGSize(5, 5);

				switch (Overlay)
				{
					case OverlayPosition.Left:
						origin = new CGPoint(0, 0);
						size = new CGSize(this.Frame.Width / 2, this.Frame.Height);
						break;

					case OverlayPosition.Top:
						origin = new CGPoint(0, this.Frame.Height / 2);
						size = new CGSize(this.Frame.Width, this.Frame.Height / 2);
						break;

					case OverlayPosition.Right:
						origin = new CGPoint(this.Frame.Width / 2, 0);
						size = new CGSize(this.Frame.Width / 2, this.Frame.Height);
						break;

					case OverlayPosition.Bottom:
						origin = new CGPoint(0, 0);
						size = new CGSize(this.Frame.Width, this.Frame.Height / 2);
						break;
				}
				CGPoint baseOrigin = this.ConvertPointToView(origin, null);
				CGPoint screenOrigin = this.Window.ConvertBaseToScreen(baseOrigin);
				return new CGRect(screenOrigin, size);
			}
		}

		public override void ConcludeDragOperation(NSDraggingInfo sender)
		{
			if (OnConcludeDragOperation != null)
			{
				OnConcludeDragOperation(sender);
			}
			else
			{
				base.ConcludeDragOperation(sender);
			}
		}

		public override NSDragOperation DraggingEntered(NSDraggingInfo sender)
		{
			if (OnDraggingEntered != null)
			{
				return OnDraggingEntered(sender);
			}

			return base.DraggingEntered(sender);
		}

		public override void DraggingExited(NSDraggingInfo sender)
		{
			if (OnDraggingExited != null)
			{
				OnDraggingExited(sender);
			}
			else
			{
				base.DraggingExited(sender);
			}
		}

		public override NSDragOperation DraggingUpdated(NSDraggingInfo sender)
		{
			if (OnDraggingUpdated != null)
			{
				return OnDraggingUpdated(sender);
			}

			return base.DraggingUpdated(sender);
		}

		public override NSView HitTest(CGPoint aPoint)
		{
			if (OnHitTest != null)
			{
				return OnHitTest(aPoint);
			}

			return base.HitTest(aPoint);
		}

		public override bool PerformDragOperation(NSDraggingInfo sender)
		{
			if (OnPerformDragOperation != null)
			{
				return OnPerformDragOperation(sender);
			}

			return base.PerformDragOperation(sender);
		}

		public override bool PrepareForDragOperation(NSDraggingInfo sender)
		{
			if (OnPrepareForDragOperation != null)
			{
				return OnPrepareForDragOperation(sender);
			}

			return base.PrepareForDragOperation(sender);
		}
	}
}
