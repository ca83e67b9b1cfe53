using Client;

namespace Daldevel.RemoteDesktopManager {
	[global::Foundation.Register("CmdPrametersTabView")]
	public partial class CmdPrametersTabView : BaseView {
		public CmdPrametersTabView (System.IntPtr handle) : base (handle) {}

		[global::Foundation.Export ("initWithCoder:")]
		public CmdPrametersTabView (global::Foundation.NSCoder coder) : base (coder) {}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
