#pragma warning disable 1591

namespace Daldevel.RemoteDesktopManager
{
	[global::Foundation.Register ("PackDataSourceViewController")]
	public partial class PackDataSourceViewController
	{
		[global::Foundation.Outlet]
		private Client.HeaderView headerView { get; set; }

		[global::Foundation.Outlet]
		private AppKit.NSTextField lblOptimizedEntries { get; set; }

		[global::Foundation.Outlet]
		private AppKit.NSTextField lblProcessing { get; set; }

		[global::Foundation.Outlet]
		private AppKit.NSTextField lblSpaceSaved { get; set; }

		[global::Foundation.Outlet]
		private AppKit.NSMenu menuTvElement { get; set; }

		[global::Foundation.Outlet]
		private AppKit.NSProgressIndicator pbPackDataSource { get; set; }

		[global::Foundation.Outlet]
		private AppKit.NSTableView tvElements { get; set; }

		[global::Foundation.Outlet]
		private AppKit.NSTableView tvElementsLog { get; set; }
		
		void ReleaseDesignerOutlets()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}

			if (lblOptimizedEntries != null) {
				lblOptimizedEntries.Dispose ();
				lblOptimizedEntries = null;
			}

			if (lblProcessing != null) {
				lblProcessing.Dispose ();
				lblProcessing = null;
			}

			if (lblSpaceSaved != null) {
				lblSpaceSaved.Dispose ();
				lblSpaceSaved = null;
			}

			if (menuTvElement != null) {
				menuTvElement.Dispose ();
				menuTvElement = null;
			}

			if (pbPackDataSource != null) {
				pbPackDataSource.Dispose ();
				pbPackDataSource = null;
			}

			if (tvElements != null) {
				tvElements.Dispose ();
				tvElements = null;
			}

			if (tvElementsLog != null) {
				tvElementsLog.Dispose ();
				tvElementsLog = null;
			}
		}
	}
}
