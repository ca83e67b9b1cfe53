using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("TodoFilterViewController")]
	partial class TodoFilterViewController
	{
		void ReleaseDesignerOutlets()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
	}
}
