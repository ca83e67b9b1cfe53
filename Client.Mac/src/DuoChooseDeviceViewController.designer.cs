using System;
using Foundation;
using AppKit;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	partial class DuoChooseDeviceViewController
	{
		[Outlet]
		AppKit.NSArrayController acDevices { get; set; }

		[Outlet]
		AppKit.NSCollectionView cvDevices { get; set; }

		[Outlet]
		Client.HeaderView headerView { get; set; }

		[Action ("butUseThisDeviceClick:")]
		partial void butUseThisDeviceClick (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (acDevices != null) {
				acDevices.Dispose ();
				acDevices = null;
			}

			if (cvDevices != null) {
				cvDevices.Dispose ();
				cvDevices = null;
			}
		}
	}
}
