/*
 * A registered AppKit view with no behavior of its own: only the native-handle and coder
 * constructors, plus an empty outlet-release method.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Resources.Macos;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RDMOBackupSubscriptionView")]
	public class RDMOBackupSubscriptionView : BaseView
	{
		public RDMOBackupSubscriptionView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public RDMOBackupSubscriptionView (NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
    }
}
