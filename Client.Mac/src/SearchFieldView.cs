/*
 * Registers a view class with the Objective-C runtime under the name SearchFieldView so archived
 * interfaces can create it; it adds nothing beyond BaseView.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SearchFieldView")]
	public class SearchFieldView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SearchFieldView(IntPtr handle)
			: base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SearchFieldView(NSCoder coder) : base(coder)
		{
		}

		#endregion

		#region Custom Actions

		void Initialize()
		{
		}

		#endregion
	}
}
