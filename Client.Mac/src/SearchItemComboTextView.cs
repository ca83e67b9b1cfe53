/*
 * Registers the view class of the combo-with-text editor with the Objective-C runtime; it only
 * forwards its two constructors to BaseView.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SearchItemComboTextView")]
	public class SearchItemComboTextView : BaseView
	{
		#region Constructors

		public SearchItemComboTextView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemComboTextView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
