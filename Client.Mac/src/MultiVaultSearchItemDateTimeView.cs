/*
 * View class for the date-time search item, registered with the Objective-C runtime and adding
 * only the two native-construction constructors to Client.BaseView.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiVaultSearchItemDateTimeView")]
	public partial class MultiVaultSearchItemDateTimeView : Client.BaseView
	{
		#region Constructors
		
		public MultiVaultSearchItemDateTimeView (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultSearchItemDateTimeView (NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
