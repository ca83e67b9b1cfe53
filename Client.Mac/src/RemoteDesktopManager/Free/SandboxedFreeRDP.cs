/*
 * Connects an AppKit view to a SandboxedFreeRDPClient. Keyboard and mouse events from the view go
 * to the client, and mouse events are first converted to view coordinates and dropped when they
 * fall outside the view's bounds. Client events flow back the other way, updating the cursor,
 * redrawing changed regions and resizing the view frame. Any RdpIpcException from a client call is
 * caught and passed to IpcException subscribers instead of propagating. Dispose unhooks the client
 * events and nulls the view, after which Refresh and the mouse handlers return early.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.MemoryMappedFiles;
using Client;
using CoreGraphics;
using Daldevel.FreeRDP.Wrapper;
using Foundation;

namespace RemoteDesktopManager.Free
{
    class SandboxedFreeRDP : IDisposable
    {
		/// <summary>
		/// Set once in the constructor, which subscribes to four of its events; Dispose removes
		/// those subscriptions.
		/// </summary>
		private readonly SandboxedFreeRDPClient client;
		
		/// <summary>
		/// Owned by this object: it is disposed when replaced through the Cursor setter and in
		/// Dispose(true).
		/// </summary>
		private AppKit.NSCursor cursor;

		/// <summary>
		/// Becomes null after Dispose(true); the null checks in Refresh and the mouse handlers rely
		/// on this.
		/// </summary>
		private ISandboxedFreeRDPView view;

		/// <summary>
		/// Backing delegate for IpcException; the accessors below change it atomically and
		/// RaiseIpcException invokes it.
		/// </summary>
		private IpcExceptionHandler ipcExceptionHandlers;
		
        private int desktopHeight;

        private int desktopWidth;

        private bool doRedraw;

		/// <summary>
		/// Starts true so the first region update or UpdateViewSize reads the desktop size from the
		/// client settings; a successful read clears it and OnConnected sets it again.
		/// </summary>
		private bool refreshDesktopSize = true;

		/// <summary>
		/// Defaults to DateTime.MinValue, so the first throttled mouse or scroll event always
		/// passes IsThrottled.
		/// </summary>
		private DateTime latestMouseEvent;

		internal System.nint PixelBuffer
		{
			get
			{
				return this.client.PixelBuffer;
			}
		}

		internal AppKit.NSCursor Cursor
		{
			get
			{
				return this.cursor;
			}
			// The previous cursor is disposed before the new one is stored, then the window's
			// cursor rectangles are invalidated and reset so AppKit rebuilds them with the new
			// cursor.
			set
			{
				if (this.cursor != null)
				{
					this.cursor.Dispose();
					this.cursor = null;
				}
				this.cursor = value;
				if (this.view.Window != null)
				{
					this.view.Window.InvalidateCursorRectsForView(this.view as AppKit.NSView);
					this.view.Window.ResetCursorRects();
				}
			}
		}

		internal int DesktopHeight
		{
			get
			{
				return this.desktopHeight;
			}
			private set
			{
				this.desktopHeight = value;
			}
		}

		internal int DesktopWidth
		{
			get
			{
				return this.desktopWidth;
			}
			private set
			{
				this.desktopWidth = value;
			}
		}

		/// <summary>
		/// Set true on connect and desktop resize, and set false once a region update has been
		/// drawn.
		/// </summary>
		internal bool DoRedraw
		{
			get
			{
				return this.doRedraw;
			}
			private set
			{
				this.doRedraw = value;
			}
		}

		private DateTime LatestMouseEvent
		{
			get
			{
				return this.latestMouseEvent;
			}
			set
			{
				this.latestMouseEvent = value;
			}
		}

		public event IpcExceptionHandler IpcException
        {
            // Compare-and-swap loop: if another thread changed the delegate between the read and
            // the exchange, CompareExchange returns the newer value and the combine is retried, so
            // no subscription is lost.
            add
            {
                IpcExceptionHandler ipcExceptionHandler = this.ipcExceptionHandlers;
                IpcExceptionHandler ipcExceptionHandler2;
                do
                {
                    ipcExceptionHandler2 = ipcExceptionHandler;
                    ipcExceptionHandler = System.Threading.Interlocked.CompareExchange<IpcExceptionHandler>(ref this.ipcExceptionHandlers, (IpcExceptionHandler)Delegate.Combine(ipcExceptionHandler2, value), ipcExceptionHandler2);
                }
                while (ipcExceptionHandler != ipcExceptionHandler2);
            }
            remove
            {
                IpcExceptionHandler ipcExceptionHandler = this.ipcExceptionHandlers;
                IpcExceptionHandler ipcExceptionHandler2;
                do
                {
                    ipcExceptionHandler2 = ipcExceptionHandler;
                    ipcExceptionHandler = System.Threading.Interlocked.CompareExchange<IpcExceptionHandler>(ref this.ipcExceptionHandlers, (IpcExceptionHandler)Delegate.Remove(ipcExceptionHandler2, value), ipcExceptionHandler2);
                }
                while (ipcExceptionHandler != ipcExceptionHandler2);
            }
		}
		
		/// <summary>
		/// Each handler subscribed here has a matching unsubscribe in Dispose(true); add any new
		/// one to both places.
		/// </summary>
		public SandboxedFreeRDP(ISandboxedFreeRDPView view, SandboxedFreeRDPClient client)
		{
            this.view = view;
			this.client = client;
			this.client.CursorChanged += new SandboxedFreeRDPClient.CursorChangedEventHandler(this.OnCursorChanged);
			this.client.RegionUpdated += new SandboxedFreeRDPClient.RegionUpdatedEventHandler(this.OnRegionUpdated);
			this.client.DesktopResized += new SandboxedFreeRDPClient.DesktopResizedEventHandler(this.OnDesktopResized);
			this.client.Connected += new SandboxedFreeRDPClient.ConnectedEventHandler(this.OnConnected);	
		}
		
		/// <summary>
		/// Dispose(false) does nothing, so the finalizer leaves the client, view and cursor
		/// untouched.
		/// </summary>
		~SandboxedFreeRDP()
        {
            this.Dispose(false);
        }

		public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
		}
		
		public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.cursor != null)
				{
					this.cursor.Dispose();
					this.cursor = null;
                }
                // A new delegate built from the same target and method compares equal to the one
                // added, so these removals detach the constructor's handlers.
                this.client.CursorChanged -= new SandboxedFreeRDPClient.CursorChangedEventHandler(this.OnCursorChanged);
				this.client.RegionUpdated -= new SandboxedFreeRDPClient.RegionUpdatedEventHandler(this.OnRegionUpdated);
				this.client.DesktopResized -= new SandboxedFreeRDPClient.DesktopResizedEventHandler(this.OnDesktopResized);
				this.client.Connected -= new SandboxedFreeRDPClient.ConnectedEventHandler(this.OnConnected);
				this.view = null;
			}
		}

		/// <summary>
		/// Skipped once disposed, because Dispose nulls the view.
		/// </summary>
		internal void Refresh()
		{
            if (this.view != null)
            {
                try
                {
                    this.client.Refresh();
                }
                catch (RdpIpcException ex)
                {
                    this.RaiseIpcException(ex);
                }
            }
		}

		/// <summary>
		/// KeyDown, KeyUp and FlagsChanged all pass the raw event unchanged to the same
		/// SendKeyEvent call.
		/// </summary>
		internal void KeyDown(AppKit.NSEvent theEvent)
		{
			if (this.client != null)
			{
				try
				{
					this.client.SendKeyEvent(theEvent);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
        }

		internal void KeyUp(AppKit.NSEvent theEvent)
		{
			if (this.client != null)
			{
				try
				{
					this.client.SendKeyEvent(theEvent);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
	    }

		internal void FlagsChanged(AppKit.NSEvent theEvent)
		{
			if (this.client != null)
			{
				try
				{
					this.client.SendKeyEvent(theEvent);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
		}

		internal void MouseDown(AppKit.NSEvent theEvent)
		{
            if (view == null) { return; }
            // Passing null converts from window coordinates, so the point is in the view's own
            // space before the bounds test.
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
			{
				try
				{
					// Mouse events carry no extra value; only ScrollWheel passes a third argument.
					this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
		}
		
		internal void MouseMoved(AppKit.NSEvent theEvent)
		{
			// Moves are throttled; see IsThrottled.
			if (this.view == null || this.IsThrottled(this.LatestMouseEvent)) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				try
				{
					this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
				// The timestamp is updated only after a send attempt inside the bounds, even if
				// that attempt threw, so events outside the view do not reset the throttle window.
				this.LatestMouseEvent = DateTime.Now;
			}
		}

		internal void MouseDragged(AppKit.NSEvent theEvent)
		{
			if (this.view == null || this.IsThrottled(this.LatestMouseEvent)) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				try
				{
                    this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
				this.LatestMouseEvent = DateTime.Now;
			}
		}

		/// <summary>
		/// Button releases are not throttled, so a release is never dropped by a preceding move.
		/// </summary>
		internal void MouseUp(AppKit.NSEvent theEvent)
		{
            if (view == null) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				
					try
					{
						this.client.SendMouseEvent(theEvent.Type, rect, null);
					}
					catch (RdpIpcException ex)
					{
						this.RaiseIpcException(ex);
					}
				}
		}

		internal void RightMouseDown(AppKit.NSEvent theEvent)
		{
            if (view == null) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				try
				{
					this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
		}

		internal void RightMouseUp(AppKit.NSEvent theEvent)
		{
            if (view == null) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				try
				{
					this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
		}

		internal void OtherMouseDown(AppKit.NSEvent theEvent)
		{
            if (view == null) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				try
				{
					this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
		}

		/// <summary>
		/// Replaces all cursor rectangles with a single one covering the visible part of the view;
		/// with no cursor set, none is added.
		/// </summary>
		internal void ResetCursorRects()
		{
            if (view == null) { return; }
            this.view.DiscardCursorRects();
            if (this.Cursor != null)
            {
                this.view.AddCursorRect(this.view.VisibleRect(), this.Cursor);
            }
		}

		internal void OtherMouseUp(AppKit.NSEvent theEvent)
		{
            if (view == null) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				try
				{
					this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
		}

		internal void RightMouseDragged(AppKit.NSEvent theEvent)
		{
            if (view == null) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				try
				{
					this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
		}

		internal void OtherMouseDragged(AppKit.NSEvent theEvent)
		{
            if (view == null) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				try
				{
					this.client.SendMouseEvent(theEvent.Type, rect, null);
				}
				catch (RdpIpcException ex)
				{
					this.RaiseIpcException(ex);
				}
			}
		}

		/// <summary>
		/// Shares LatestMouseEvent with MouseMoved and MouseDragged, so a scroll within 50 ms of a
		/// sent move is dropped, and the reverse also holds.
		/// </summary>
		internal void ScrollWheel(AppKit.NSEvent theEvent)
		{
            if (view == null || this.IsThrottled(this.LatestMouseEvent)) { return; }
            CGPoint rect = this.view.ConvertPointFromView(theEvent.LocationInWindow, null);
            if ((this.client != null) && this.view.IsMouseInRect(rect, this.view.Bounds))
            {
				
					try
					{
						// Only the vertical delta is sent, boxed as an NSNumber.
						this.client.SendMouseEvent(theEvent.Type, rect, NSNumber.FromNFloat(theEvent.DeltaY));
					}
					catch (RdpIpcException ex)
					{
						this.RaiseIpcException(ex);
					}
					this.LatestMouseEvent = DateTime.Now;
				}
		}

		/// <summary>
		/// Runs only when the client's boolean setting 1551 is true; otherwise the frame is left
		/// unchanged.
		/// </summary>
		internal void UpdateViewSize()
		{
			bool flag = false;
			try
			{
                flag = this.client.GetBoolSetting(1551);
			}
			catch (RdpIpcException ex)
			{
				this.RaiseIpcException(ex);
				return;
			}
			if (flag)
			{
                if (refreshDesktopSize && (this.client != null))
                {
                    try
					{
						// Settings 129 and 130 supply the cached width and height; on failure the
						// flag stays set so a later call retries.
						this.DesktopWidth = (int)this.client.GetUInt32Setting(129);
						this.DesktopHeight = (int)this.client.GetUInt32Setting(130);
						refreshDesktopSize = false;
					}
					catch (RdpIpcException ex)
					{
						this.RaiseIpcException(ex);
						return;
					}
                    
                }
				// The frame is clamped to the desktop size on each axis and centred in the
				// superview. Example: superview 1200x800 with desktop 1024x768 gives frame
				// 1024x768 at origin (88,16), and autoresizing is turned off on both axes. A
				// superview of 800x600 gives frame 800x600 at (0,0), with both axes sizable.
				CGSize b = this.view.Superview.Bounds.Size;
				System.nfloat nfloat = this.view.Frame.Size.Width;
				System.nfloat nfloat2 = this.view.Frame.Size.Height;
				// Equality falls into the else branch, so a superview exactly the desktop size
				// keeps the view resizable.
				if (b.Width > (System.nfloat)this.DesktopWidth)
				{
					this.view.AutoresizingMask &= ~AppKit.NSViewResizingMask.WidthSizable;
					nfloat = (System.nfloat)this.DesktopWidth;
				}
				else if (b.Width <= (System.nfloat)this.DesktopWidth)
				{
                    this.view.AutoresizingMask |= AppKit.NSViewResizingMask.WidthSizable;
					nfloat = b.Width;
				}
				if (b.Height > (System.nfloat)this.DesktopHeight)
				{
					this.view.AutoresizingMask &= ~AppKit.NSViewResizingMask.HeightSizable;
					nfloat2 = (System.nfloat)this.DesktopHeight;
				}
				else if (b.Height <= (System.nfloat)this.DesktopHeight)
				{
                    this.view.AutoresizingMask |= AppKit.NSViewResizingMask.HeightSizable;
					nfloat2 = b.Height;
				}
				this.view.SetFrameSize(new CGSize(nfloat, nfloat2));
                this.view.SetFrameOrigin(new CGPoint((b.Width - nfloat) / 2f, (b.Height - nfloat2) / 2f));
			}
		}

		/// <summary>
		/// Assigning through the property disposes the old cursor and resets the cursor rectangles.
		/// </summary>
		private void OnCursorChanged(object sender, SandboxedFreeRDPClient.CursorChangedEventArgs e)
		{
			this.Cursor = e.Cursor;
		}

		private void OnRegionUpdated(object sender, SandboxedFreeRDPClient.RegionUpdatedEventArgs e)
		{
			// Same lazy size read as in UpdateViewSize. If the read fails, the region is still
			// drawn below, and the flag stays set so the next update retries.
			if (this.refreshDesktopSize)
			{
				if (this.client != null)
				{
					try
					{
						this.DesktopWidth = (int)this.client.GetUInt32Setting(129);
						this.DesktopHeight = (int)this.client.GetUInt32Setting(130);
						refreshDesktopSize = false;
					}
					catch (RdpIpcException ex)
					{
						this.RaiseIpcException(ex);
					}
				}
			}
			if (this.view == null)
			{
				return;
			}
			CGRect r = e.Rect;
			// The image for the rectangle is prepared before the rectangle is marked dirty, so the
			// next draw finds it ready.
			this.view.PrepareImage(r);
			this.view.SetNeedsDisplayInRect(r);
            DoRedraw = false;
		}

		/// <summary>
		/// The cast to int truncates fractional sizes. refreshDesktopSize is not changed, so the
		/// cached values come from this event until the next connect.
		/// </summary>
		private void OnDesktopResized(object sender, SandboxedFreeRDPClient.DesktopResizedEventArgs e)
		{
			this.DesktopHeight = (int)e.Size.Height;
			this.DesktopWidth = (int)e.Size.Width;
            this.view.SetFrameSize(e.Size);
            DoRedraw = true;
		}

		private void RaiseIpcException(RdpIpcException exception)
		{
			// Copying to a local first means a concurrent removal between the null check and the
			// call cannot leave a null delegate to invoke.
			IpcExceptionHandler ipcExceptionHandler = this.ipcExceptionHandlers;
			if (ipcExceptionHandler != null)
			{
				ipcExceptionHandler(exception);
			}
		}

		private void OnConnected(object sender, EventArgs e)
		{
			this.refreshDesktopSize = true;
			DoRedraw = true;
		}

		/// <summary>
		/// Returns true when the last sent event was at most 50 ms ago. Example: a last event at t
		/// and a new one at t+30 ms gives true, so the new one is dropped; at t+60 ms it gives
		/// false and the event is sent.
		/// </summary>
		private bool IsThrottled(DateTime lastEvent)
		{
			return DateTime.Now.Subtract(lastEvent).TotalMilliseconds <= 50.0;
        }
    }
}
