/*
 * Window class for the multi-vault advanced search, registered for nib loading; it adds nothing
 * beyond the native constructors and an AwakeFromNib that only defers to BaseWindow.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiVaultAdvancedSearchWindow")]
	public partial class MultiVaultAdvancedSearchWindow : BaseWindow
	{
		#region Constructors
		
		public MultiVaultAdvancedSearchWindow (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MultiVaultAdvancedSearchWindow (NSCoder coder) : base(coder)
		{
		}
		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

	}
}
