#pragma warning disable 1591

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class ActionPanelView
	{
		[Outlet]
		AppKit.NSCollectionView cvActions { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (cvActions != null) {
				cvActions.Dispose ();
				cvActions = null;
			}
		}
	}
}
#pragma warning restore 1591
