/*
 * Cocoa view that discards any frame origin it is given and always places itself at (20, 20) in
 * its superview's coordinates.
 */
#region NamespaceDirectives

using System;
using Client;
using CoreGraphics;
using Foundation;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	[Register(nameof(ITermConnectionColorSettingsView))]
	public class ITermConnectionColorSettingsView : BaseView
	{
		#region Construction

		public ITermConnectionColorSettingsView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ITermConnectionColorSettingsView(NSCoder coder)
			: base(coder)
		{
		}

		#endregion

		#region Base Class Override

		public override void SetFrameOrigin(CGPoint newOrigin)
		{
			// Ignoring newOrigin means any attempt to move the view, by layout or by code, leaves
			// it at this fixed point.
			base.SetFrameOrigin(new CGPoint(20, 20));
		}

		#endregion
	}
}
