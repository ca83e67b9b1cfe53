/*
 * Registers this view with the Objective-C runtime, with the constructors used to create it from a
 * handle or an archive.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOExpiredSubscriptionView")]
	public class RDMOExpiredSubscriptionView : Client.BaseView
	{
		#region Constructors
		public RDMOExpiredSubscriptionView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOExpiredSubscriptionView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
