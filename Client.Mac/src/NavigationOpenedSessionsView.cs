/*
 * An AppKit view with no behaviour beyond its base, exposing only the native-handle and
 * nib-decoding constructors.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.Images;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	public partial class NavigationOpenedSessionsView : BaseView
	{
		public NavigationOpenedSessionsView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public NavigationOpenedSessionsView (NSCoder coder) : base (coder)
		{
		}
	}
}
