/*
 * The root view type of OfflinePasswordViewController, which casts its base View to it; only the
 * handle and nib constructors exist.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("OfflinePasswordView")]
	public partial class OfflinePasswordView : Client.BaseView
	{
		public OfflinePasswordView(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public OfflinePasswordView(NSCoder coder)
			: base(coder)
		{

		}
	}
}
