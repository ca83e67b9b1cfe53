/*
 * Exposes an AppKit view under its registered Objective-C name, creatable from a native handle or
 * a nib, adding nothing to BaseView.
 */
using System;
using AppKit;
using Foundation;
using ImageIO;
using CoreGraphics;
using System.Resources;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BrowserExtensionsPreferencesView")]
	public class BrowserExtensionsPreferencesView : BaseView
	{
		public BrowserExtensionsPreferencesView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public BrowserExtensionsPreferencesView(NSCoder coder) : base(coder)
		{
		}
	}
}
