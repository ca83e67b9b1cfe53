/*
 * Keeps exceptions thrown while the window dispatches events from escaping the event loop, and
 * offers an Objective-C action that opens the visual debugger. Locked is a plain stored flag with
 * no effect inside this class.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client
{
	public class BaseWindow : NSWindow
	{
		private bool locked;

		public BaseWindow()
		{
		}

		public BaseWindow(NSCoder coder) : base(coder)
		{
		}

		public BaseWindow(NSObjectFlag t) : base(t)
		{
		}

		public BaseWindow(IntPtr handle) : base(handle)
		{
		}

		public BaseWindow(CGRect contentRect, NSWindowStyle style, NSBackingStore bufferingType, bool deferCreation) : base(contentRect, style, bufferingType, deferCreation)
		{
		}

		public BaseWindow(CGRect contentRect, NSWindowStyle style, NSBackingStore bufferingType, bool deferCreation, NSScreen screen) : base(contentRect, style, bufferingType, deferCreation, screen)
		{
		}

		public bool Locked
		{
			get
			{
				return this.locked;
			}

			set
			{
				this.locked = value;
			}
		}

		/// <summary>
		/// Any exception raised by base event dispatch is passed to LogManager.HandleException and
		/// not rethrown, so the event loop keeps running after a handler fails.
		/// </summary>
		public override void SendEvent(NSEvent theEvent)
		{
			try
			{
				base.SendEvent(theEvent);
			}
			catch (Exception e)
			{
				LogManager.HandleException(e);
			}
		}

		/// <summary>
		/// Exported under the selector showDebugWindow: so menu items or other Objective-C actions
		/// can target it; the sender is ignored.
		/// </summary>
		[Export("showDebugWindow:")]
		public void ShowDebugWindow(NSObject sender)
		{
			DialogHelper.ShowVisualDebugger();
		}
	}
}
