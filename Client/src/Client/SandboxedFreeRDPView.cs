/*
 * Draws the same remote desktop as the Metal view, using Core Graphics, and likewise forwards
 * keyboard, mouse and focus events to a SandboxedFreeRDPViewHelper. PrepareImage wraps the
 * helper's pixel buffer in a CGBitmapContext once that buffer exists, and rebuilds the context
 * when the helper asks for a redraw. DrawRect snapshots that context into an image scaled to the
 * view bounds, or fills the default background while no context exists. Both losing first
 * responder and the application resigning active are reported to the helper.
 */
using AppKit;
using CoreGraphics;
using Daldevel.FreeRDP;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System;

namespace Client
{
	internal class SandboxedFreeRDPView : NSView, ISandboxedFreeRDPView, INSView
	{
		private readonly SandboxedFreeRDPViewHelper helper;
		/// <summary>
		/// Token for the resign-active notification; removed in Dispose.
		/// </summary>
		private readonly NSObject observer;

		/// <summary>
		/// Bitmap context over the helper's pixel buffer. It is null until PrepareImage finds a
		/// pixel buffer, and again after a redraw request.
		/// </summary>
		private CGBitmapContext bitmapContext;

		public SandboxedFreeRDPView(SandboxedFreeRDPProxy proxy)
		{
			this.helper = new SandboxedFreeRDPViewHelper(this, proxy);

			this.observer = NSNotificationCenter.DefaultCenter.AddObserver(new NSString("NSApplicationDidResignActiveNotification"), (notification) =>
			{
				this.helper.ApplicationResignActive();
			});
		}

		public event IpcExceptionHandler OnIpcException
		{
			add { this.helper.OnIpcException += value; }
			remove { this.helper.OnIpcException -= value; }
		}

		public void SmartResize()
		{
			this.helper.SmartResize();
		}

		public override bool AcceptsFirstResponder()
		{
			return true;
		}

		/// <summary>
		/// Losing keyboard focus is reported to the helper the same way as the application
		/// resigning active.
		/// </summary>
		public override bool ResignFirstResponder()
		{
			this.helper.ApplicationResignActive();
			return base.ResignFirstResponder();
		}

		/// <summary>
		/// The whole image is stretched to the bounds, and the clip limits painting to the dirty
		/// area. A desktop that differs in size from the view is scaled to fit.
		/// </summary>
		public override void DrawRect(CGRect dirtyRect)
		{
			var context = NSGraphicsContext.CurrentContext.GetCGContext();

			if (this.bitmapContext != null)
			{
				context.SaveState();
				context.ClipToRect(dirtyRect);

				// A fresh image is taken from the context on each draw and disposed right after.
				using (var image = this.bitmapContext.ToImage())
				{
					context.DrawImage(new CGRect(0, 0, this.Bounds.Width, this.Bounds.Height), image);
				}

				context.RestoreState();
			}
			else
			{
				ColorConstants.DefaultBackground.SetFill();
				context.FillRect(dirtyRect);
			}
		}

		public override void FlagsChanged(NSEvent theEvent)
		{
			this.helper.FlagsChanged(theEvent);
		}

		public override void KeyDown(NSEvent theEvent)
		{
			this.helper.KeyDown(theEvent);
		}

		public override void KeyUp(NSEvent theEvent)
		{
			this.helper.KeyUp(theEvent);
		}

		public override void MouseDown(NSEvent theEvent)
		{
			this.helper.MouseDown(theEvent);
		}

		public override void MouseDragged(NSEvent theEvent)
		{
			this.helper.MouseDragged(theEvent);
		}

		public override void MouseMoved(NSEvent theEvent)
		{
			this.helper.MouseMoved(theEvent);
		}

		public override void MouseUp(NSEvent theEvent)
		{
			this.helper.MouseUp(theEvent);
		}

		public override void OtherMouseDown(NSEvent theEvent)
		{
			this.helper.OtherMouseDown(theEvent);
		}

		public override void OtherMouseDragged(NSEvent theEvent)
		{
			this.helper.OtherMouseDragged(theEvent);
		}

		public override void OtherMouseUp(NSEvent theEvent)
		{
			this.helper.OtherMouseUp(theEvent);
		}

		public override bool PerformKeyEquivalent(NSEvent theEvent)
		{
			if (ShortcutManager.IsFilteredEvent(theEvent))
			{
				return base.PerformKeyEquivalent(theEvent);
			}

			if (this.IsFirstResponder())
			{
				this.helper.KeyDown(theEvent);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A redraw request discards the context, so it is rebuilt at the current desktop size.
		/// Nothing is created while the pixel buffer is still zero.
		/// </summary>
		public void PrepareImage(CGRect dirtyRect)
		{
			if (this.helper.DoRedraw && this.bitmapContext != null)
			{
				this.bitmapContext.Dispose();
				this.bitmapContext = null;
			}

			if (this.helper.PixelBuffer != IntPtr.Zero && this.bitmapContext == null)
			{
				this.CreateBitmapContext();
			}
		}

		[Export("resetCursorRects")]
		public override void ResetCursorRects()
		{
			this.helper.ResetCursorRects();
		}

		public override void RightMouseDown(NSEvent theEvent)
		{
			this.helper.RightMouseDown(theEvent);
		}

		public override void RightMouseDragged(NSEvent theEvent)
		{
			this.helper.RightMouseDragged(theEvent);
		}

		public override void RightMouseUp(NSEvent theEvent)
		{
			this.helper.RightMouseUp(theEvent);
		}

		public override void ScrollWheel(NSEvent theEvent)
		{
			this.helper.ScrollWheel(theEvent);
		}

		public override void ViewDidEndLiveResize()
		{
			this.SmartResize();
		}

		protected override void Dispose(bool disposing)
		{
			// Runs on every path; the helper and the bitmap context are released only on explicit
			// disposal.
			NSNotificationCenter.DefaultCenter.RemoveObserver(this.observer);

			if (disposing)
			{
				if (this.helper != null)
				{
					this.helper.Dispose();
				}

				if (this.bitmapContext != null)
				{
					this.bitmapContext.Dispose();
					this.bitmapContext = null;
				}
			}

			base.Dispose(disposing);
		}

		private void CreateBitmapContext()
		{
			using (var colorSpace = CGColorSpace.CreateDeviceRGB())
			{
				// 32-bit little-endian pixels with the first (alpha) component skipped, which in
				// memory is B, G, R, then an unused byte.
				int bitMapInfo = (int)CGBitmapFlags.NoneSkipFirst | (int)CGImageByteOrderInfo.ByteOrder32Little;
				// Uses 8 bits per component and rows of width times 4 bytes; for example, a width
				// of 1280 gives 5120 bytes.
				this.bitmapContext = new CGBitmapContext(this.helper.PixelBuffer, this.helper.DesktopWidth, this.helper.DesktopHeight, 8, this.helper.DesktopWidth * 4, colorSpace, (CGImageAlphaInfo)bitMapInfo);
			}
		}
	}
}
