/*
 * Registers an Objective-C view class, built from a native handle or unarchived from a nib via
 * initWithCoder.
 */
using Foundation;

namespace Client
{
	[Register("DataSourceSettingsVaultSettingsView")]
	public class DataSourceSettingsVaultSettingsView : BaseView
	{
		public DataSourceSettingsVaultSettingsView(ObjCRuntime.NativeHandle handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public DataSourceSettingsVaultSettingsView(Foundation.NSCoder coder) : base(coder)
		{
		}
	}
}
