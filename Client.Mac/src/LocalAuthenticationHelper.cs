using LocalAuthentication;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Asks macOS's LocalAuthentication whether the user can be authenticated on this Mac: with Touch ID only,
	/// or with Touch ID or the account's password.
	/// </summary>
	public static class LocalAuthenticationHelper
	{
		public static LocalAuthenticationResult CanEvaluatePolicy(bool biometricsOnly)
		{
			using (var context = new LAContext())
			{
				var policy = biometricsOnly ? LAPolicy.DeviceOwnerAuthenticationWithBiometrics : LAPolicy.DeviceOwnerAuthentication;

				return new LocalAuthenticationResult(context.CanEvaluatePolicy(policy, out NSError _));
			}
		}
	}
}
