using Client;

namespace Daldevel.RemoteDesktopManager {
	[global::Foundation.Register("CmdHostTabView")]
	public partial class CmdHostTabView : BaseView {
		public CmdHostTabView (System.IntPtr handle) : base (handle) {}

		[global::Foundation.Export ("initWithCoder:")]
		public CmdHostTabView (global::Foundation.NSCoder coder) : base (coder) {}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
