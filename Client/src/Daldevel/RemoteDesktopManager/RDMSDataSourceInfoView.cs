/*
 * A registered view that only passes native handles and coder archives to Client.BaseView.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RDMSDataSourceInfoView")]
	public class RDMSDataSourceInfoView : Client.BaseView
	{
		public RDMSDataSourceInfoView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Export binds this constructor to the Objective-C initWithCoder: selector.
		/// </summary>
		[Export ("initWithCoder:")]
		public RDMSDataSourceInfoView (NSCoder coder) : base (coder)
		{
		}
	}
}
