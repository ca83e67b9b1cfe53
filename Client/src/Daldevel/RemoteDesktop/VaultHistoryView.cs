/*
 * Registers the VaultHistoryView native view, constructible from a native handle or a nib coder.
 */
using Foundation;

namespace Daldevel.RemoteDesktop
{
	[Register("VaultHistoryView")]
	public class VaultHistoryView : Client.BaseView
	{
		public VaultHistoryView(ObjCRuntime.NativeHandle handle)
			: base(handle) { }

		[Export("initWithCoder:")]
		public VaultHistoryView(NSCoder coder)
			: base(coder) { }
	}
}
