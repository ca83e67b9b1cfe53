using System;
using Client;
using Client.Scaffolds;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("NavigationFavoriteView")]
	public partial class NavigationFavoriteView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public NavigationFavoriteView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public NavigationFavoriteView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
