using Foundation;
using AppKit;
using System.CodeDom.Compiler;
using Client;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
	partial class WorkspacesManagerViewController
	{
		[Outlet]
		ActionBar abActions { get; set; }

		[Outlet]
		NSArrayController acWorkspaces { get; set; }

		[Outlet]
		NSCollectionView cvWorkspaces { get; set; }

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (abActions != null) {
				abActions.Dispose ();
				abActions = null;
			}

			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (acWorkspaces != null) {
				acWorkspaces.Dispose ();
				acWorkspaces = null;
			}

			if (cvWorkspaces != null) {
				cvWorkspaces.Dispose ();
				cvWorkspaces = null;
			}
		}
	}
}
