/*
 * Gives the native view class DaldevelOnlineDriveConnectionTabView a managed BaseView subclass,
 * with the two constructors the runtime uses to create or unarchive it.
 */
namespace Daldevel.RemoteDesktopManager {
	[global::Foundation.Register ("DaldevelOnlineDriveConnectionTabView")]
	public class DaldevelOnlineDriveConnectionTabView : global::Client.BaseView {
		public DaldevelOnlineDriveConnectionTabView (global::System.IntPtr handle) : base (handle)
		{
		}

		[global::Foundation.Export ("initWithCoder:")]
		public DaldevelOnlineDriveConnectionTabView (global::Foundation.NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
