using Foundation;
using System.CodeDom.Compiler;

// ReSharper disable All

namespace Daldevel.RemoteDesktopManager
{
	partial class ShowFeedbackNotificationViewController
	{
		
		[Outlet]
		AppKit.NSArrayController acCollectionView { get; set; }

		[Outlet("headerView")]
		Client.HeaderView HeaderView { get; set; }
				
		void ReleaseDesignerOutlets ()
		{
			if (acCollectionView != null) {
				acCollectionView.Dispose ();
				acCollectionView = null;
			}

			if (HeaderView != null) {
				HeaderView.Dispose ();
				HeaderView = null;
			}
		}
	}
}
