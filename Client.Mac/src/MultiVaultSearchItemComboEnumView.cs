/*
 * View class for the enum combo search item, registered with the Objective-C runtime and adding
 * only the two native-construction constructors to Client.BaseView.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiVaultSearchItemComboEnumView")]
	public partial class MultiVaultSearchItemComboEnumView : Client.BaseView
	{
		#region Constructors
		
		public MultiVaultSearchItemComboEnumView (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultSearchItemComboEnumView (NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
}
