/*
 * Declares an AppKit view registered with the Objective-C runtime under its class name, adding
 * only the two native constructors and an empty outlet-release method to its base.
 */
using System;
using Core.Data;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AddConnectionView")]
	public class AddConnectionView : Client.BaseView
	{
		#region Constructors
		
		public AddConnectionView(nint handle) : base(handle) {}

		[Export("initWithCoder:")]
		public AddConnectionView(NSCoder coder) : base(coder) {}
		
		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
