/*
 * Registers a native view class under this name, with constructors passing the native handle or
 * coder to BaseView.
 */
using Foundation;
using AppKit;

namespace Client
{
	[Register("ITGlueCredentialSettingsView")]
	public class ITGlueCredentialSettingsView : BaseView
	{
		public ITGlueCredentialSettingsView(ObjCRuntime.NativeHandle handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public ITGlueCredentialSettingsView(NSCoder coder) : base(coder)
		{

		}
	}
}
