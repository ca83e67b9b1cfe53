// Stand-in for macOS's LocalAuthentication framework (Touch ID and the device owner's password). No biometric
// sensor can be asked here, so no policy can be evaluated: CanEvaluatePolicy answers false with the
// "biometry not available" error (-6).
using Foundation;

namespace LocalAuthentication
{
	public enum LAPolicy : long
	{
		DeviceOwnerAuthenticationWithBiometrics = 1,
		DeviceOwnerAuthentication = 2,
	}

	public class LAContext : NSObject
	{
		public static readonly NSString ErrorDomain = new NSString("com.apple.LocalAuthentication");

		public bool CanEvaluatePolicy(LAPolicy policy, out NSError error)
		{
			error = new NSError(ErrorDomain, -6);
			return false;
		}
	}
}
