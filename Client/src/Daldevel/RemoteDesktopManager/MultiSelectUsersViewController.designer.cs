using Foundation;
using ObjCRuntime;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	partial class MultiSelectUsersViewController
	{
		[Outlet]
		Client.HeaderView headerVIew { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerVIew != null) {
				headerVIew.Dispose ();
				headerVIew = null;
			}
		}
	}
}
