/*
 * Declares four enums whose values are stored or compared as plain numbers, so each member's
 * position or explicit value is its meaning; aliases in PrivateKeyType share a number and compare
 * equal.
 */
namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default is 0. Recording is 3.
	/// </summary>
	public enum PrivateAttachmentType
	{
		Default,
		Inventory,
		Handbook,
		Recording,
		DocumentationData,
		OfflineDocumentation,
		Nothing,
		/// <summary>
		/// Nothing is 6 and None is 7 here, two separate values, whereas in PrivateKeyType both are
		/// aliases of 0.
		/// </summary>
		None,
		Embedded,
		Image,
		HandbookImage,
		OfflineData,
		EmbeddedDocument,
		ImageInline,
		Markdown,
	}

	/// <summary>
	/// NoKey is 0, so an unset key type means no key.
	/// </summary>
	public enum PrivateKeyType
	{
		NoKey,
		File,
		Data,
		Link,
		MyDefault,
		PrivateVault,
		/// <summary>
		/// Each alias equals its target, so Enum.ToString on such a value may return any of the
		/// names sharing it.
		/// </summary>
		None = NoKey,
		NoPrivateKey = NoKey,
		Nothing = NoKey,
		Undefined = NoKey,
		CONTENT = Data,
		Text = Data,
		PrivateKeyText = Data,
		PrivateKeyData = Data,
		Raw = Data,
		Path = File,
		PrivateKeyFile = File,
		FileName = File,
		Connection = Link,
		PrivateKeyConnection = Link,
		UsePrivateKeyConnection = Link,
		IdentityFromCredential = 10,
		Repository = Link,
		MyPersonalKey = MyDefault,
		MyPersonalPrivateKey = MyDefault,
		UseMyPersonalPrivateKey = MyDefault,
		PrivateKeyPersonalVault = PrivateVault,
		UserVault = PrivateVault,
		UserVaultPrivateKeyConnection = PrivateVault,
		Vault = PrivateVault,
		/// <summary>
		/// IdentityFromSearch (6) through UsePrivateKeyConnectionAndPassphrase (9) continue after
		/// PrivateVault (5), while IdentityFromCredential took 10 explicitly above.
		/// </summary>
		IdentityFromSearch = 6,
		OpenSSH = 7,
		OpenSSHFormat = OpenSSH,
		UnlockedPrivateKey = 8,
		UsePrivateKeyConnectionAndPassphrase = 9,
		MyVaultPrivateKeyConnection = PrivateVault,
		/// <summary>
		/// PrivateKeyFromVault is 6, the value of IdentityFromSearch, not PrivateVault's 5.
		/// </summary>
		PrivateKeyFromVault = IdentityFromSearch,
		PEM = Data,
	}

	/// <summary>
	/// Default is 0 and None is 1.
	/// </summary>
	public enum PrivateVaultConnectionType
	{
		Default,
		None,
		OnlineDrive,
		DataSource,
		XML,
		SharedPasswordTemplate,
		New,
		Undefined,
		OnlineDrive_Google,
		OnlineDrive_DaldevelOnline,
		LocalFile,
		DPSBackup,
		Credentials,
		Local,
		Sql,
		File,
		DropBox,
		OneDrive,
		Replicate,
		SingleConnection,
		RDM,
		SpecificFile,
		UserPrivateVault,
		Disable,
		Cloud,
		Http,
		ProtectedGlobal,
		AdminOnly,
		/// <summary>
		/// Disabled is 28, a different value from Disable (23).
		/// </summary>
		Disabled,
		UserDrive,
	}

	/// <summary>
	/// Default is 0, separate from Available and Unavailable.
	/// </summary>
	public enum PrivateVaultGlobalAvailability
	{
		Default,
		Available,
		Unavailable
	}
}
