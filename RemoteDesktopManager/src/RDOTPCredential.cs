/*
 * One-time password settings: code size, credential source and hash algorithm.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum OTPCodeSize
	{
		Six,
		Eight,
		Ultimate_Otp,
		Otp,
		Default,
		CodeSize6Digits,
		SixDigit,
		Minimal,
		Size6,
		SixDigits,
		Unknown,
		/// <summary>
		/// SIX aliases Six, both 0.
		/// </summary>
		SIX = Six,
	}
	public enum OTPCredentialSourceMode
	{
		Default,
		CredentialRepository,
		PrivateVault,
		PrivateVaultSearch,
		Credential,
		PrivateCredential,
		None,
		PrivateVaultDaldevel,
		PrivateVaultKeepass,
		Private,
		Public,
	}

	public enum OTPHashAlgorithm
	{
		SHA1 =0,
		SHA256=1,
		SHA512=2,
		/// <summary>
		/// Default and Unknown follow as 3 and 4; the Sha names below alias the upper-case members.
		/// </summary>
		Default,
		Unknown,
		Sha1 = SHA1,
		Sha256 = SHA256,
		Sha512 = SHA512,
	}
}
