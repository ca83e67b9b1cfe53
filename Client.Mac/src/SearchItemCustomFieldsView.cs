/*
 * Registers the view class for the custom fields editor with the Objective-C runtime, adding only
 * the handle and archive constructors.
 */
using System;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SearchItemCustomFieldsView")]
	public class SearchItemCustomFieldsView : BaseView
	{
		#region Constructors

		public SearchItemCustomFieldsView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchItemCustomFieldsView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
