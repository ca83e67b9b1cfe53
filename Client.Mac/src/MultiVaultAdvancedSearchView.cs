/*
 * View class for the multi-vault advanced search, registered with the Objective-C runtime and
 * adding only the two native-construction constructors to Client.BaseView.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiVaultAdvancedSearchView")]
	public partial class MultiVaultAdvancedSearchView : Client.BaseView
	{
		#region Constructors
		
		public MultiVaultAdvancedSearchView (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultAdvancedSearchView (NSCoder coder) : base(coder)
		{
		}
		#endregion

	}
}
