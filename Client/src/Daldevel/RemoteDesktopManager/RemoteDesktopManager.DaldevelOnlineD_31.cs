/*
 * Pairs a native advanced-tab view with its controller, which loads that view from a nib and wires
 * a clear-offline-cache button to the action service. The controller narrows the inherited data
 * source and view to the online-drive types. The button handler reads the narrowed data source and
 * passes its inner connection data source to ActionService.DeleteOnlineDriveFile.
 */
namespace Daldevel.RemoteDesktopManager {
	[global::Foundation.Register ("DaldevelOnlineDriveAdvancedTabView")]
	public class DaldevelOnlineDriveAdvancedTabView : global::Client.BaseView {
		public DaldevelOnlineDriveAdvancedTabView (global::System.IntPtr handle) : base (handle)
		{
		}

		[global::Foundation.Export ("initWithCoder:")]
		public DaldevelOnlineDriveAdvancedTabView (global::Foundation.NSCoder coder) : base (coder)
		{
		}

		
		void ReleaseDesignerOutlets ()
		{
		}
	}

	[global::Foundation.Register ("DaldevelOnlineDriveAdvancedTabViewController")]
	public class DaldevelOnlineDriveAdvancedTabViewController : global::Daldevel.RemoteDesktopManager.BgalvoTecSourceViewController {
		public DaldevelOnlineDriveAdvancedTabViewController (global::System.IntPtr handle) : base (handle)
		{
		}

		[global::Foundation.Export ("initWithCoder:")]
		public DaldevelOnlineDriveAdvancedTabViewController (global::Foundation.NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the nib named "DaldevelOnlineDriveAdvancedTabView" from the main bundle, so that
		/// name must match the view's nib.
		/// </summary>
		public DaldevelOnlineDriveAdvancedTabViewController (global::Daldevel.RemoteDesktopManager.Business.DataSources.DaldevelOnlineDriveConnectionDataSource dataSource) : base ("DaldevelOnlineDriveAdvancedTabView", global::Foundation.NSBundle.MainBundle, dataSource)
		{
		}

		/// <summary>
		/// The as cast yields null when the inherited data source is not a
		/// DaldevelOnlineDriveConnectionDataSourceModel, so the click handler then has no model to
		/// read from.
		/// </summary>
		public new global::Client.Scaffolds.DaldevelOnlineDriveConnectionDataSourceModel ConnectionDataSource {
			get { return base.ConnectionDataSource as global::Client.Scaffolds.DaldevelOnlineDriveConnectionDataSourceModel; }
			set { base.ConnectionDataSource = value; }
		}

		/// <summary>
		/// A direct cast, so this throws InvalidCastException if the loaded view is of another
		/// class.
		/// </summary>
		public new global::Daldevel.RemoteDesktopManager.DaldevelOnlineDriveAdvancedTabView View {
			get { return (global::Daldevel.RemoteDesktopManager.DaldevelOnlineDriveAdvancedTabView) base.View; }
		}

		/// <summary>
		/// The selector name must match the action the button is connected to in the nib, or clicks
		/// never reach this method.
		/// </summary>
		[global::Foundation.Action ("butClearOfflineCacheClick:")]

		void butClearOfflineCacheClick (global::Foundation.NSObject sender)
		{
			global::Daldevel.RemoteDesktopManager.Kernel.ActionService.DeleteOnlineDriveFile (ConnectionDataSource.DaldevelOnlineDriveConnectionDataSource);
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
