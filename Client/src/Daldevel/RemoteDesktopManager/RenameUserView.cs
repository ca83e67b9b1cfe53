/*
 * View with no behaviour of its own; both constructors only forward the native handle or coder to
 * BaseView.
 */
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class RenameUserView : BaseView
	{
		#region Constructors

		public RenameUserView(System.IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public RenameUserView(NSCoder coder) : base(coder) { }

		#endregion
	}
}
