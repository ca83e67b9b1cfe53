using Client;
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Registered with the runtime so the XIB can instantiate it by this name.
	/// </summary>
	[Register("NavigationEntryStateView")]
	public class NavigationEntryStateView : BaseView
    {
		public NavigationEntryStateView(IntPtr handle) : base(handle)
		{

		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public NavigationEntryStateView(NSCoder coder) : base(coder)
		{

		}
	}
}
