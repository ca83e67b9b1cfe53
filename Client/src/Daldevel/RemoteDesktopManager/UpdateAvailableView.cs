/*
 * Registers a native view class, created from a handle or an archive, that adds no behavior to its
 * base.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;
using Daldevel.Drawing;

namespace Daldevel.RemoteDesktopManager
{
	[Register("UpdateAvailableView")]
	public class UpdateAvailableView : BaseView
	{
		public UpdateAvailableView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public UpdateAvailableView (NSCoder coder) : base (coder)
		{
		}

	}
}
