/*
 * Registers EditOtherValueView as a BaseView subclass that can be created from a native handle or
 * from a coder.
 */
using System;
using Client;
using Client.Core;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditOtherValueView")]
	public partial class EditOtherValueView : BaseView
	{
		public EditOtherValueView(IntPtr handle) : base(handle)
		{
		}

		// Called when created from unmanaged code
		[Export("initWithCoder:")]
		public EditOtherValueView(NSCoder coder) : base(coder)
		{
		}
	}
}
