using Foundation;

namespace Client
{
	/// <summary>
	/// The binding names the dashboard's controls are bound by: a control's value and its hidden state.
	/// </summary>
	public static class DeviceSettingsExtension
	{
		public static NSString StringValueProperty => AppkitConstants.NSValueBinding;

		public static string HiddenProperty => AppkitConstants.NSHidden;
	}
}
