/*
 * Hosts a remote desktop inside an AppKit view whose session runs in another process, reached
 * through an IPC server object. Every keyboard, mouse, scroll and cursor event is passed to that
 * server unchanged. Painting uses a bitmap context built over the server's shared pixel buffer.
 * PrepareImage rebuilds that context when the server flags a redraw, and DrawRect only shows what
 * PrepareImage last built. Loss of focus is reported both when the view resigns first responder
 * and when the whole app resigns active.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using ObjCRuntime;

namespace Client {
	internal class SandboxedFreeRDPView : NSView, ISandboxedFreeRDPView, INSView {
		private readonly SandboxedFreeRDPViewOuterProcessServer ipcServer;
		private readonly NSObject appResignActiveObserver;
		/// <summary>
		/// Null until PrepareImage sees a non-zero buffer; reset to null whenever the server flags
		/// a redraw.
		/// </summary>
		private CGBitmapContext image;

		public event IpcExceptionHandler OnIpcException {
			add { ipcServer.OnIpcException += value; }
			remove { ipcServer.OnIpcException -= value; }
		}

		public SandboxedFreeRDPView (Connection connection) {
			ipcServer = new SandboxedFreeRDPViewOuterProcessServer (this, connection);
			// The returned token is kept so Dispose can unregister the block.
			appResignActiveObserver = NSNotificationCenter.DefaultCenter.AddObserver (new NSString ("NSApplicationDidResignActiveNotification"), delegate (NSNotification notification) { ipcServer.BroadcastLostFocus (); });
		}

		public void SmartResize () {
			ipcServer.SmartResize ();
		}

		public override bool AcceptsFirstResponder () {
			return true;
		}

		public override bool ResignFirstResponder () {
			ipcServer.BroadcastLostFocus ();
			return base.ResignFirstResponder ();
		}

		public override void DrawRect (CGRect dirtyRect) {
			CGContext c = NSGraphicsContext.CurrentContext.GetCGContext ();
			if (image != null) {
				c.SaveState ();
				// Clipping keeps painting to the dirty area while the image is still positioned
				// against the full bounds.
				c.ClipToRect (dirtyRect);
				using (CGImage i = image.ToImage ()) {
					// The desktop is stretched to the view bounds, so a desktop size different
					// from the view is scaled rather than cropped.
					c.DrawImage (new CGRect (0, 0, Bounds.Width, Bounds.Height), i);
				}
				c.RestoreState ();
			}
			else {
				ColorConstants.DefaultBackground.SetFill ();
				c.FillRect (dirtyRect);
			}
		}

		public override void FlagsChanged (NSEvent theEvent) {
			ipcServer.SendModifierKeys (theEvent);
		}

		public override void KeyDown (NSEvent theEvent) {
			ipcServer.SendKeyDown (theEvent);
		}

		public override void KeyUp (NSEvent theEvent) {
			ipcServer.SendKeyUp (theEvent);
		}

		public override void MouseDown (NSEvent theEvent) {
			ipcServer.SendMouseDown (theEvent);
		}

		public override void MouseDragged (NSEvent theEvent) {
			ipcServer.SendMouseDragged (theEvent);
		}

		public override void MouseMoved (NSEvent theEvent) {
			ipcServer.SendMouseMove (theEvent);
		}

		public override void MouseUp (NSEvent theEvent) {
			ipcServer.SendMouseUp (theEvent);
		}

		public override void OtherMouseDown (NSEvent theEvent) {
			ipcServer.SendOtherMouseDown (theEvent);
		}

		public override void OtherMouseDragged (NSEvent theEvent) {
			ipcServer.SendOtherMouseDragged (theEvent);
		}

		public override void OtherMouseUp (NSEvent theEvent) {
			ipcServer.SendOtherMouseUp (theEvent);
		}

		public override bool PerformKeyEquivalent (NSEvent theEvent) {
			// Shortcuts that ShortcutManager filters keep their normal AppKit handling instead of
			// reaching the remote session.
			if (ShortcutManager.IsFilteredEvent (theEvent)) {
				return base.PerformKeyEquivalent (theEvent);
			}
			// Other key equivalents go out as key downs only while this view has focus; returning
			// false lets other responders try them.
			if (this.IsFirstResponder ()) {
				ipcServer.SendKeyDown (theEvent);
				return true;
			}
			return false;
		}

		public void PrepareImage (CGRect dirtyRect) {
			// A flagged redraw drops the old context so the next step wraps the buffer again with
			// the server's current width and height.
			if (ipcServer.DoRedraw && image != null) {
				image.Dispose ();
				image = null;
			}

			if (ipcServer.Buffer != IntPtr.Zero && image == null) {
				CreateImageWithBuffer ();
			}
		}

		/// <summary>
		/// Cursor choice is left to the server whenever AppKit asks the view to rebuild its cursor
		/// rects.
		/// </summary>
		[Export ("resetCursorRects")]
		public override void ResetCursorRects () {
			ipcServer.SwitchCursor ();
		}

		public override void RightMouseDown (NSEvent theEvent) {
			ipcServer.SendRightMouseDown (theEvent);
		}

		public override void RightMouseDragged (NSEvent theEvent) {
			ipcServer.SendRightMouseDragged (theEvent);
		}

		public override void RightMouseUp (NSEvent theEvent) {
			ipcServer.SendRightMouseUp (theEvent);
		}

		public override void ScrollWheel (NSEvent theEvent) {
			ipcServer.SendMouseWheel (theEvent);
		}

		public override void ViewDidEndLiveResize () {
			SmartResize ();
		}

		protected override void Dispose (bool disposing) {
			// Removed on both dispose paths so the block no longer fires after the view is gone.
			NSNotificationCenter.DefaultCenter.RemoveObserver (appResignActiveObserver);
			if (disposing) {
				ipcServer?.Dispose ();
				if (image != null) {
					image.Dispose ();
					image = null;
				}
			}
			base.Dispose (disposing);
		}

		private void CreateImageWithBuffer () {
			using (CGColorSpace colorSpace = CGColorSpace.CreateDeviceRGB ()) {
				// Little-endian 32-bit order with premultiplied alpha first puts each pixel in
				// memory as blue, green, red, alpha.
				const int kCGBitmapByteOrder32Little = (2 << 12);
				const int kCGImageAlphaPremultipliedFirst = 6;
				var type = kCGBitmapByteOrder32Little | kCGImageAlphaPremultipliedFirst;
				// Rows are DesktopWidth * 4 bytes at 8 bits per component, so a 1280-pixel-wide
				// desktop uses 5120-byte rows.
				image = new CGBitmapContext (ipcServer.Buffer, ipcServer.DesktopWidth, ipcServer.DesktopHeight, 8, ipcServer.DesktopWidth * 4, colorSpace, (CGImageAlphaInfo) type);
			}
		}
	}
}
