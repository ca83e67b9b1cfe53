/*
 * Registers the view class behind the enum combo editor with the Objective-C runtime; it has only
 * the native-handle and archive constructors.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SearchItemComboEnumView")]
	public class SearchItemComboEnumView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SearchItemComboEnumView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemComboEnumView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
