using Foundation;
using ObjCRuntime;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	partial class MultiSelectTodoStatusViewController
	{
		[Outlet]
		Client.HeaderView headerView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
	}
}
