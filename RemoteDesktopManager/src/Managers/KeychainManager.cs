namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Gateway to the keychain service: raw bytes and encrypted objects stored per service and account.
	/// </summary>
	internal static class KeychainManager
	{
		internal static byte[] LoadByteArrayFromKeychain(string serviceName, string accountName) => Kernel.KeychainService.LoadByteArrayFromKeychain(serviceName, accountName);

		internal static T LoadObjectFromEncryptedKeychainPassword<T>(string serviceName, string accountName, string machineName = null) => Kernel.KeychainService.LoadObjectFromEncryptedKeychainPassword<T>(serviceName, accountName, machineName);

		internal static bool SaveByteArrayToKeychain(string serviceName, string accountName, byte[] bytes) => Kernel.KeychainService.SaveByteArrayToKeychain(serviceName, accountName, bytes);

		internal static bool SaveObjectToEncryptedKeychainPassword(string serviceName, string accountName, object value, string salt) => Kernel.KeychainService.SaveObjectToEncryptedKeychainPassword(serviceName, accountName, value, salt);

		/// <summary>
		/// Whether the current user's personal store holds a valid certificate of this thumbprint.
		/// </summary>
		internal static bool IsValidateCertificate(string thumbprint) => !string.IsNullOrEmpty(thumbprint) && BusinessManager.CertificateService.IsValidateCertificate(new Business.CertificateSecurityProviderConfiguration { Thumbprint = thumbprint });

		internal static bool IsCertificateHasPrivateKey(string thumbprint) => !string.IsNullOrEmpty(thumbprint) && BusinessManager.CertificateService.FindCertificate(new Business.CertificateSecurityProviderConfiguration { Thumbprint = thumbprint })?.HasPrivateKey == true;
	}
}
