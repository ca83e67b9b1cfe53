/*
 * Defines the AppKit view registered for the multi-vault advanced search screen. It only forwards
 * both constructors to BaseView.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MultiVaultAdvancedSearchView")]
	public class MultiVaultAdvancedSearchView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public MultiVaultAdvancedSearchView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public MultiVaultAdvancedSearchView(NSCoder coder) : base(coder)
		{
		}


		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
