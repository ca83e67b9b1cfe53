using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class DiagnosticWindowController
	{
		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		AppKit.NSTextView tvDataSourceInfos { get; set; }

		[Action ("butCloseClick:")]
		partial void butCloseClick (Foundation.NSObject sender);

		[Action ("butLaunchProfilerClick:")]
		partial void butLaunchProfilerClick (Foundation.NSObject sender);

		[Action ("butSendClick:")]
		partial void butSendClick (Foundation.NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (tvDataSourceInfos != null) {
				tvDataSourceInfos.Dispose ();
				tvDataSourceInfos = null;
			}
		}
	}
}
