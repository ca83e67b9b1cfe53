/*
 * Resizable, unmovable window that floats over a view of a parent window and matches that view's
 * screen position and height. The constructor clamps the width to the view's width, places the
 * window and subscribes to the parent's move notification, so AdjustPosition runs again whenever
 * the parent moves; Dispose removes that observer. MouseMoved locks the width when the pointer is
 * nearer the left edge and frees it otherwise, so only the right edge resizes. Listeners learn of
 * each reposition through DidAdjustPosition and of losing key status through DidLoseFocus.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.SessionLayers;
using Foundation;
using ObjCRuntime;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.SessionLayers.SessionSockets;
using Daldevel.Utils.Mac;

namespace Client.Controls
{
    public class FloatingTreeWindow : BaseWindow, IUnfitForSheetWindow
    {
        private readonly NSWindow parent;
        private readonly NSView underlyingView;
        /// <summary>
        /// Token from the notification center, kept so Dispose can unregister it. It is then set to
        /// null so a second Dispose does nothing.
        /// </summary>
        private NSObject moveObserver;

        public event EventHandler DidAdjustPosition;

        public event EventHandler DidLoseFocus;

        public FloatingTreeWindow(NSWindow parent, NSView underlyingView, float initialWidth)
        {
            this.Initialize();

            this.parent = parent;
            this.underlyingView = underlyingView;

            // Example: an initial width of 400 over a view 300 wide becomes 300.
            if (initialWidth > this.underlyingView.Frame.Width)
            {
                initialWidth = (float)this.underlyingView.Frame.Width;
            }

            // The view's bounds in window coordinates. Its Y added to the parent frame's Y gives
            // the screen Y of the view's bottom edge.
            var r = underlyingView.ConvertRectToView(this.underlyingView.Bounds, null);

            // The left edge lines up with the parent window's left edge, not with the view's own
            // X.
            this.SetFrame(new CGRect(this.parent.Frame.X, this.parent.Frame.Y + r.Y, initialWidth, underlyingView.Frame.Height), this.IsVisible);

            this.MaxSize = new CGSize(this.underlyingView.Frame.Width, this.MaxSize.Height);
            this.MinSize = new CGSize(50, this.MinSize.Height);

            // Only move notifications from the parent trigger Updated. Other changes need a direct
            // call to AdjustPosition.
            this.moveObserver = NSNotificationCenter.DefaultCenter.AddObserver(new NSString("NSWindowDidMoveNotification"), this.Updated, this.parent);
        }

        public FloatingTreeWindow(NSCoder coder) : base(coder)
        {
            this.Initialize();
        }

        public FloatingTreeWindow(NSObjectFlag t)
        {
            this.Initialize();
        }

        public FloatingTreeWindow(IntPtr handle) : base(handle)
        {
            this.Initialize();
        }

        public FloatingTreeWindow(CGRect contentRect, NSWindowStyle style, NSBackingStore bufferingType, bool deferCreation) : base(contentRect, style, bufferingType, deferCreation)
        {
            this.Initialize();
        }

        public FloatingTreeWindow(CGRect contentRect, NSWindowStyle style, NSBackingStore bufferingType, bool deferCreation, NSScreen screen) : base(contentRect, style, bufferingType, deferCreation, screen)
        {
            this.Initialize();
        }

        public override bool CanBecomeKeyWindow => true;

        public void AdjustPosition()
        {
            var w = this.Frame.Width;
            if (w > this.underlyingView.Frame.Width)
            {
                w = this.underlyingView.Frame.Width;
            }

            var r = this.underlyingView.ConvertRectToView(this.underlyingView.Bounds, null);

            // The minimum and maximum heights both equal the view's height, so the user can resize
            // only horizontally.
            this.MaxSize = new CGSize(this.MaxSize.Width, this.underlyingView.Frame.Height);
            this.MinSize = new CGSize(this.MinSize.Width, this.underlyingView.Frame.Height);

            this.SetFrame(new CGRect(this.parent.Frame.X, this.parent.Frame.Y + r.Y, w, this.underlyingView.Frame.Height), this.IsVisible);
            this.DidAdjustPosition?.Invoke(this, EventArgs.Empty);
        }

        public override void MouseMoved(NSEvent theEvent)
        {
            // Converts the pointer to screen coordinates so it can be compared with the window
            // frame.
            var p = this.ConvertRectToScreen(new CGRect(theEvent.LocationInWindow, new CGSize(0, 0))).Location;

            var frame = this.Frame;
            var x = Math.Abs(p.X - frame.X);
            var x2 = Math.Abs(frame.X + frame.Width - p.X);

            // Example: with frame X 100 and width 200, a pointer at 110 gives 10 against 190, so
            // the width is pinned to its current value. At 290 it gives 190 against 10, so the
            // width may range from 50 up to the view's width.
            if (x <= x2)
            {
                this.MaxSize = new CGSize(this.Frame.Width, this.MaxSize.Height);
                this.MinSize = new CGSize(this.Frame.Width, this.MinSize.Height);
            }
            else
            {
                this.MaxSize = new CGSize(this.underlyingView.Frame.Width, this.MaxSize.Height);
                this.MinSize = new CGSize(50, this.MinSize.Height);
            }

            base.MouseMoved(theEvent);
        }

        public override void ResignKeyWindow()
        {
            base.ResignKeyWindow();

            DidLoseFocus?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (this.moveObserver != null)
            {
                NSNotificationCenter.DefaultCenter.RemoveObserver(this.moveObserver);
                this.moveObserver = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Every constructor calls this. Mouse-moved events must be enabled for MouseMoved to run
        /// the edge check.
        /// </summary>
        private void Initialize()
        {
            this.AcceptsMouseMovedEvents = true;
            this.StyleMask = NSWindowStyle.Resizable;
            this.HasShadow = false;
            this.IsMovable = false;
        }

        private void Updated(NSNotification r)
        {
            this.AdjustPosition();
        }
    }
}
