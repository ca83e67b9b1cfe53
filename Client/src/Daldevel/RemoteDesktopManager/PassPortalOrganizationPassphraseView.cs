/*
 * Registers PassPortalOrganizationPassphraseView as a BaseView subclass that AppKit can create
 * from a native handle or unarchive from a nib through initWithCoder:, with no behaviour of its
 * own.
 */
using AppKit;
using Foundation;
using CoreGraphics;
using System;
using Daldevel.RemoteDesktopManager.Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PassPortalOrganizationPassphraseView")]
	public class PassPortalOrganizationPassphraseView : BaseView
	{
		public PassPortalOrganizationPassphraseView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PassPortalOrganizationPassphraseView(NSCoder coder) : base(coder)
		{
		}
	}
}
