/*
 * Nib-registered view class whose two constructors only pass their native handle or coder to
 * BaseView.
 */
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("KeyAgentManagerView")]
	public class KeyAgentManagerView : BaseView
	{
		public KeyAgentManagerView(ObjCRuntime.NativeHandle handle) : base(handle)
		{
		}


		[Export("initWithCoder:")]
		public KeyAgentManagerView(NSCoder coder) : base(coder)
		{
		}
	}
}
