/*
 * A view subclass whose only members are constructors that pass everything on to Client.BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Exposes the class to the Objective-C runtime under this name.
	/// </summary>
	[Register ("RDMODataSourceInfoView")]
	public class RDMODataSourceInfoView : Client.BaseView
	{
		public RDMODataSourceInfoView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RDMODataSourceInfoView (NSCoder coder) : base (coder)
		{
		}
	}
}
