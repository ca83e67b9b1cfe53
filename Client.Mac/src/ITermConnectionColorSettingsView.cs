/*
 * A view that cannot be placed: every request to move it is replaced with one fixed origin.
 */
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ITermConnectionColorSettingsView")]
	public class ITermConnectionColorSettingsView : BaseView
	{
		public ITermConnectionColorSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ITermConnectionColorSettingsView(NSCoder coder)
			: base(coder)
		{
		}

		public override void SetFrameOrigin(CGPoint newOrigin)
		{
			// newOrigin is ignored, so the frame always lands at (20, 20) in its superview's
			// coordinates.
			base.SetFrameOrigin(new CGPoint(20, 20));
		}
	}
}
