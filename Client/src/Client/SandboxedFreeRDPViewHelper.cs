/*
 * Connects an AppKit view to a sandboxed FreeRDP proxy in both directions: keyboard, mouse and
 * scroll input from the view is forwarded to the proxy, and proxy events (cursor change, dirty
 * rectangle, frame resize, redraw request) update the view. The constructor subscribes to four
 * proxy events, and Dispose(true) unsubscribes them and drops the view, after which handlers that
 * test the view return early. The remote desktop size is read lazily from proxy settings and
 * cached under needDimensions, which RedrawDesktop resets so the next draw or smart resize reads
 * it again. RdpIpcException from proxy calls is caught and passed to OnIpcException instead of
 * propagating.
 */
using System;
using Foundation;
using CoreGraphics;
using ObjCRuntime;

using AppKit;
using CoreAnimation;
using CoreImage;

using Core;
using Daldevel.Proxy;
using Daldevel.FreeRDP.Wrapper;

namespace Client
{
    /// <summary>
    /// Owns the cursor it currently holds and the four proxy subscriptions; call Dispose to release
    /// both, because the finalizer path releases neither.
    /// </summary>
    internal class SandboxedFreeRDPViewHelper : IDisposable
    {
        private readonly SandboxedFreeRDPProxy proxy;

        /// <summary>
        /// Disposed by this helper both when it is replaced through CurrentCursor and in
        /// Dispose(true).
        /// </summary>
        private NSCursor currentCursor;
        internal NSCursor CurrentCursor
        {
            get
            {
                return currentCursor;
            }
            set
            {
                // The previous cursor is disposed before the new one is stored, so a cursor handed
                // to this property becomes owned by the helper.
                if (currentCursor != null)
                {
                    currentCursor.Dispose();
                    currentCursor = null;
                }

                currentCursor = value;

                // Invalidating and resetting the window's cursor rectangles makes AppKit rebuild
                // them; ResetCursorRects below then installs the new cursor over the visible rect.
                // With no window yet, the cursor is only stored.
                if (view.Window != null)
                {
                    view.Window.InvalidateCursorRectsForView(view as NSView);
                    view.Window.ResetCursorRects();
                }
            }
        }

        private ISandboxedFreeRDPView view;

        internal int DesktopHeight { get; private set; }
        internal int DesktopWidth { get; private set; }
        /// <summary>
        /// Set to true by FrameResized and RedrawDesktop, and cleared by DrawDirtyRect once a dirty
        /// rectangle has been prepared and marked for display.
        /// </summary>
        internal bool DoRedraw { get; private set; }
        internal nint PixelBuffer { get { return proxy.PixelBuffer;  } }

        /// <summary>
        /// True at start and after RedrawDesktop; cleared only when both desktop width and height
        /// settings were read without an IPC failure.
        /// </summary>
        private bool needDimensions = true;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first move, drag or scroll is never throttled.
        /// MouseMoved, MouseDragged and ScrollWheel share this one timestamp, so a scroll within 50
        /// ms of a move is dropped too.
        /// </summary>
        private DateTime LatestMouseEvent { get; set; }

        public SandboxedFreeRDPViewHelper(ISandboxedFreeRDPView view, SandboxedFreeRDPProxy proxy)
        {
            this.view = view;
            this.proxy = proxy;

            // Every subscription here must be matched by an unsubscription in Dispose(true), or
            // the proxy keeps this helper and its view alive.
            this.proxy.CursorUpdated += CursorUpdated;
            this.proxy.DrawDirtyRect += DrawDirtyRect;
            this.proxy.FrameResized += FrameResized;
            this.proxy.RedrawDesktop += RedrawDesktop;
        }

        ~SandboxedFreeRDPViewHelper()
        {
            // Dispose(false) does nothing, so a finalized helper leaves its handlers attached to
            // the proxy.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes through the field rather than the CurrentCursor setter, so no window
                // cursor rectangles are touched during teardown.
                if (currentCursor != null)
                {
                    currentCursor.Dispose();
                    currentCursor = null;
                }

                proxy.CursorUpdated -= CursorUpdated;
                proxy.DrawDirtyRect -= DrawDirtyRect;
                proxy.FrameResized -= FrameResized;
                proxy.RedrawDesktop -= RedrawDesktop;

                // The proxy reference is kept; the keyboard handlers test only proxy, so they
                // still dispatch after this point, while mouse handlers return early.
                view = null;
            }
        }

        internal void ApplicationResignActive()
        {
            try
            {
                // Resign-active is forwarded only while the helper still has a view, that is,
                // before Dispose(true).
                if (this.view != null)
                    proxy.ApplicationResignActive();
            }
            catch (RdpIpcException ex)
            {
                HandleIpcException(ex);
            }
        }

        internal void FlagsChanged(NSEvent theEvent)
        {
            if (proxy != null)
            {
                try
                {
                    // The whole NSEvent is passed, so modifier changes, key presses and releases
                    // reach the proxy through the same call and any distinction by event type is
                    // left to it.
                    proxy.DispatchKeyboardEvent(theEvent);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void KeyDown(NSEvent theEvent)
        {
            if (proxy != null)
            {
                try
                {
                    proxy.DispatchKeyboardEvent(theEvent);

                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void KeyUp(NSEvent theEvent)
        {
            if (proxy != null)
            {
                try
                {
                    proxy.DispatchKeyboardEvent(theEvent);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void MouseDown(NSEvent theEvent)
        {
            if (this.view == null)
                return;

            // Passing null converts from window coordinates into the view's own coordinate space,
            // which is what the bounds test and the proxy receive.
            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void MouseDragged(NSEvent theEvent)
        {
            // Drags are throttled: if any move, drag or scroll was dispatched within the last 50
            // ms, the event is dropped and the timestamp is left unchanged.
            if (this.view == null || ThrottleEvent(LatestMouseEvent))
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }

                // Stamped after the try, so a failed IPC dispatch still starts a new 50 ms
                // throttle window; events outside the view do not stamp it.
                LatestMouseEvent = DateTime.Now;
            }
        }

        internal void MouseMoved(NSEvent theEvent)
        {
            if (this.view == null || ThrottleEvent(LatestMouseEvent))
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }

                LatestMouseEvent = DateTime.Now;
            }
        }

        internal void MouseUp(NSEvent theEvent)
        {
            if (this.view == null)
                return;

            // Button releases are not throttled, so a press inside the view is always followed by
            // its release when that release also lands inside the bounds.
            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void OtherMouseDown(NSEvent theEvent)
        {
            if (this.view == null)
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void OtherMouseDragged(NSEvent theEvent)
        {
            // Unlike MouseDragged, other-button and right-button drags skip ThrottleEvent and are
            // dispatched for every event.
            if (this.view == null)
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void OtherMouseUp(NSEvent theEvent)
        {
            if (this.view == null)
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void ResetCursorRects()
        {
            if (this.view == null)
                return;

            // Existing rectangles are discarded first so at most one cursor rectangle, covering
            // the visible rect, is ever registered; with a null cursor none is added and AppKit's
            // default applies.
            this.view.DiscardCursorRects();

            if (this.CurrentCursor != null)
                this.view.AddCursorRect(this.view.VisibleRect(), this.CurrentCursor);
        }

        internal void RightMouseDown(NSEvent theEvent)
        {
            if (this.view == null)
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void RightMouseDragged(NSEvent theEvent)
        {
            if (this.view == null)
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void RightMouseUp(NSEvent theEvent)
        {
            if (this.view == null)
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    proxy.DispatchMouseEvent(theEvent.Type, pos, null);
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }
        }

        internal void ScrollWheel(NSEvent theEvent)
        {
            if (this.view == null || ThrottleEvent(LatestMouseEvent))
                return;

            CGPoint pos = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);

            // ensure mouse is inside view bounds
            if (proxy != null && this.view.IsMouseInRect(pos, view.Bounds))
            {
                try
                {
                    // Only the vertical delta is sent, wrapped as an NSNumber; horizontal
                    // scrolling is not forwarded. Scrolls share the 50 ms throttle with mouse
                    // moves.
                    proxy.DispatchMouseEvent(theEvent.Type, pos, NSNumber.FromNFloat(theEvent.DeltaY));
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }

                LatestMouseEvent = DateTime.Now;
            }
        }

        /// <summary>
        /// Fits the view to the smaller of the superview and the remote desktop on each axis and
        /// centers it. Example: superview 1920x1000, desktop 1280x1024 gives width 1280 with
        /// WidthSizable off, height 1000 with HeightSizable on, origin (320, 0).
        /// </summary>
        internal void SmartResize()
        {
            bool smartSizing = false;

            try
            {
                smartSizing = proxy.GetBooleanSetting(FreeRDPSettingsId.SmartSizing);
            }
            catch (RdpIpcException ex)
            {
                // If the setting cannot be read, the view is left untouched.
                HandleIpcException(ex);

                return;
            }

            if (smartSizing == true)
            {
                if (needDimensions && proxy != null)
                {
                    // cache desktop dimensions
                    try
                    {
                        DesktopWidth = (int)proxy.GetInt32Setting(FreeRDPSettingsId.DesktopWidth);
                        DesktopHeight = (int)proxy.GetInt32Setting(FreeRDPSettingsId.DesktopHeight);

                        needDimensions = false;
                    }
                    catch (RdpIpcException ex)
                    {
                        HandleIpcException(ex);

                        // Returning here keeps the view from being sized against unknown or zero
                        // dimensions; needDimensions stays true so the next call retries.
                        return;
                    }
                }

                var superviewSize = view.Superview.Bounds.Size;
                var viewSize = view.Frame.Size;
                nfloat width = viewSize.Width;
                nfloat height = viewSize.Height;

                // enable/disable auto-resizing
                if (superviewSize.Width > DesktopWidth)
                {
                    // disable horizontal autoresizing mask
                    view.AutoresizingMask &= ~NSViewResizingMask.WidthSizable;

                    width = DesktopWidth;
                }
                else if (superviewSize.Width <= DesktopWidth)
                {
                    // enable horizontal autoresizing mask
                    view.AutoresizingMask |= NSViewResizingMask.WidthSizable;

                    width = superviewSize.Width;
                }

                if (superviewSize.Height > DesktopHeight)
                {
                    // disable vertical autoresizing mask
                    view.AutoresizingMask &= ~NSViewResizingMask.HeightSizable;

                    height = DesktopHeight;
                }
                else if (superviewSize.Height <= DesktopHeight)
                {
                    // enable vertical autoresizing mask
                    view.AutoresizingMask |= NSViewResizingMask.HeightSizable;

                    height = superviewSize.Height;
                }

                // update our view's size
                view.SetFrameSize(new CGSize(width, height));

                // keep the view centered
                view.SetFrameOrigin(new CGPoint((superviewSize.Width - width) / 2, (superviewSize.Height - height) / 2));
            }
        }

        private void CursorUpdated(object sender, SandboxedFreeRDPProxy.CursorEventArgs args)
        {
            // Assigned through the property so the previous cursor is disposed and the window's
            // cursor rectangles are rebuilt.
            this.CurrentCursor = args.Cursor;
        }

        private void DrawDirtyRect(object sender, SandboxedFreeRDPProxy.RectangleFEventArgs args)
        {
            // Dimensions are refreshed even when the view is gone; on IPC failure drawing
            // continues with the old values and needDimensions stays true for a retry.
            if (needDimensions && proxy != null)
            {
                // cache desktop dimensions
                try
                {
                    DesktopWidth = (int) proxy.GetInt32Setting(FreeRDPSettingsId.DesktopWidth);
                    DesktopHeight = (int) proxy.GetInt32Setting(FreeRDPSettingsId.DesktopHeight);

                    needDimensions = false;
                }
                catch (RdpIpcException ex)
                {
                    HandleIpcException(ex);
                }
            }

            if (view == null)
                return;

            var rect = args.Rectangle;

            // The image for the rectangle is prepared before the area is marked dirty, so it is
            // ready when AppKit asks the view to draw that area.
            view.PrepareImage(rect);

            view.SetNeedsDisplayInRect(rect);

            this.DoRedraw = false;
        }

        private void FrameResized(object sender, SandboxedFreeRDPProxy.SizeFEventArgs args)
        {
            // Sizes come from the event and are truncated to int, e.g. 1280.7 becomes 1280;
            // needDimensions is not cleared, so a pending settings read may still overwrite them.
            DesktopHeight = (int) args.Size.Height;
            DesktopWidth = (int) args.Size.Width;

            view.SetFrameSize(args.Size);
            DoRedraw = true;
        }

        private void HandleIpcException(RdpIpcException ex)
        {
            // Copied to a local so the delegate cannot become null between the test and the call;
            // with no subscriber the exception is silently dropped.
            var onIpcException = this.OnIpcException;
            if (onIpcException != null)
                onIpcException(ex);
        }

        private void RedrawDesktop(object sender, EventArgs e)
        {
            // Marks the cached desktop size stale so the next DrawDirtyRect or SmartResize rereads
            // it from proxy settings.
            needDimensions = true;

            this.DoRedraw = true;
        }

        private bool ThrottleEvent(DateTime lastEvent)
        {
            // True when the last event is at most 50 ms old: an event 40 ms after the last is
            // dropped, one at 51 ms is dispatched.
            return DateTime.Now.Subtract(lastEvent).TotalMilliseconds <= 50;
        }

        /// <summary>
        /// Raised synchronously from HandleIpcException on the thread that made the failing proxy
        /// call.
        /// </summary>
        public event IpcExceptionHandler OnIpcException;
    }
}
