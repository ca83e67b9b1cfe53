/*
 * LastPass mode and two-factor type choices; CredentialRedirection and None are their zero values.
 */
namespace Daldevel.RemoteDesktopManager
{
  public enum LastPassModeType
  {
	CredentialRedirection,
	Integrated,
	None,
	RestAPI,
	HidePassword,
	WebBrowser,
	WebFiller,
	Manual,
	Custom,
  }

  public enum LastPassTwoFactorAuthenticationType
  {
	None,
	GoogleAuthenticator,
	Yubikey,
	LastPassAuthenticator,
	Toopher,
	Duo
  }
}
