using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The macOS user defaults that the preferences change.
	/// </summary>
	public static class UserDefaultsManager
	{
		private const string ApplePressAndHoldEnabledKey = "ApplePressAndHoldEnabled";

		/// <summary>
		/// Whether holding a key shows the accent menu instead of repeating the key; on when the
		/// default is not set. A change applies to applications started afterwards.
		/// </summary>
		public static bool ApplePressAndHoldEnabled
		{
			get => (NSUserDefaults.StandardUserDefaults.ObjectForKey(ApplePressAndHoldEnabledKey) as NSNumber)?.BoolValue ?? true;
			set
			{
				NSUserDefaults.StandardUserDefaults.SetObjectForKey(NSNumber.FromBoolean(value), ApplePressAndHoldEnabledKey);
				NSUserDefaults.StandardUserDefaults.Synchronize();
			}
		}
	}
}
