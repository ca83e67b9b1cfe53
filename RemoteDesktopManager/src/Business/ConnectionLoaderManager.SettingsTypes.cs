/*
 * Fills a shared static lookup in ConnectionLoaderManager that pairs each connection setting name
 * with a ConnectionLoaderPropertyType tag: Int, String, Bool, Enum or Complex. The only method
 * here, InitializeSettingsPropertyTypes, takes no input and returns nothing. It makes one Add call
 * per setting, in a fixed order, so its whole effect is on the collection
 * c44f31a7d298ea300d42b8daae98eb349. A read of any of these names from that collection finds it
 * only after this method has run.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public static partial class ConnectionLoaderManager
	{
		/// <summary>
		/// Nothing here checks whether the collection already holds these keys. A second call
		/// therefore either throws or overwrites, depending on how the collection's Add treats an
		/// existing key, so the caller decides how often this runs.
		/// </summary>
		private static void InitializeSettingsPropertyTypes()
		{
			// The literal key string is the only link between a setting and its tag. A lookup with
			// different spelling, such as VisualMode for the Visualmode entry added below, finds
			// nothing unless the collection compares keys without regard to case.
			c44f31a7d298ea300d42b8daae98eb349.Add("OperationMode", ConnectionLoaderPropertyType.Int);
			c44f31a7d298ea300d42b8daae98eb349.Add("Address", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("AddressPort", ConnectionLoaderPropertyType.Int);
			c44f31a7d298ea300d42b8daae98eb349.Add("ConnectionString", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("Domain", ConnectionLoaderPropertyType.String);
			// Executable, VirtualDriveCopy and ExtendedExecutable all carry the Enum tag. Code
			// that reads the tag would treat these values as enumeration members rather than as
			// plain text or numbers.
			c44f31a7d298ea300d42b8daae98eb349.Add("Executable", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("VirtualDriveCopy", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("ExtendedExecutable", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("NoUsername", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("ImpersonatingAccountUsageMode", ConnectionLoaderPropertyType.Enum);
			// MacAddress is tagged Int rather than String. The tag decides the kind of value, not
			// what the key's name suggests, so keep that in mind before relying on a name here.
			c44f31a7d298ea300d42b8daae98eb349.Add("MacAddress", ConnectionLoaderPropertyType.Int);
			c44f31a7d298ea300d42b8daae98eb349.Add("UseCredentialSSO", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("UseSocialNetworking", ConnectionLoaderPropertyType.Bool);
			// ColorDepth is Int, while the neighbouring Visualmode and NoResolutionLimitation
			// entries are Bool. Adjacent keys in this list need not share a kind.
			c44f31a7d298ea300d42b8daae98eb349.Add("ColorDepth", ConnectionLoaderPropertyType.Int);
			c44f31a7d298ea300d42b8daae98eb349.Add("Visualmode", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("ReveverConnectAsSpan", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("ReveverConnectAsType", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("NoResolutionLimitation", ConnectionLoaderPropertyType.Bool);
			// FullScreen is the only entry in the method tagged Complex. Every other setting name
			// gets one of the four simple kinds.
			c44f31a7d298ea300d42b8daae98eb349.Add("FullScreen", ConnectionLoaderPropertyType.Complex);
			// Width and height each have a ToString companion, but the pairs differ. Width is
			// String with an Enum companion, and height is String with an Int companion, so a
			// change to one pair does not carry over to the other.
			c44f31a7d298ea300d42b8daae98eb349.Add("ResolutionSpecifiedWidth", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("ResolutionSpecifiedWidthToString", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("ResolutionSpecifiedHeight", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("ResolutionSpecifiedHeightToString", ConnectionLoaderPropertyType.Int);
			// All four AuthenticationLevel keys, including the Title variant, are tagged Bool.
			c44f31a7d298ea300d42b8daae98eb349.Add("AuthenticationLevel", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("AuthenticationLevelNone", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("AuthenticationLevelSpecifedTitle", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("AuthenticationLevelSpecified", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("EnhanceAudioMode", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("DrivesToRedirect", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("AudioModeServer", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("MaximizeToCurrentDisplays", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("ImpersonatingAccountUsageMode2", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("ConnectionFile", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("UserGroups", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectAsDynamicDrives", ConnectionLoaderPropertyType.Bool);
			// In the Redirect block, RedirectSmartcards and the COM port, drive and device keys
			// are String, while RedirectClipboard is Bool.
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectSmartcards", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("UseMultimon", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectClipboard", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectComPorts", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectComPortName", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectDm", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectDrives", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectDriveText", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectPorts", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectPositionDevices", ConnectionLoaderPropertyType.String);
			// RedirectPorts2 is a key separate from RedirectPorts above, and it has a different
			// tag: Enum instead of String.
			c44f31a7d298ea300d42b8daae98eb349.Add("RedirectPorts2", ConnectionLoaderPropertyType.Enum);
			// PasswordHash and PasswordsaveAsEncrypted are independent keys, tagged Enum and Bool
			// respectively.
			c44f31a7d298ea300d42b8daae98eb349.Add("PasswordHash", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("PasswordsaveAsEncrypted", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("Port", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClEncrypt", ConnectionLoaderPropertyType.Bool);
			// RDPConnectionType is Enum, placed between two WnCl keys tagged Bool and String. The
			// prefix of a key does not set its kind.
			c44f31a7d298ea300d42b8daae98eb349.Add("RDPConnectionType", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClExtraSettings", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("ReveverAutoLogon", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("AllSpanDisplays", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("ConnectDisplays", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("ConnectToConsole", ConnectionLoaderPropertyType.Int);
			c44f31a7d298ea300d42b8daae98eb349.Add("UsernameChanged", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClFileGroupMembershipEnabled", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClFileResources", ConnectionLoaderPropertyType.Bool);
			// WnClFileSpecifiedPath is Bool, while WnClFileSpecifiedPath2 and the Title variant
			// are String. Each suffix is a distinct key with its own tag.
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClFileSpecifiedPath", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("ExtraSettings", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClFileSpecifiedPath2", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClFileSpecifiedPathTitle", ConnectionLoaderPropertyType.String);
			// The WnClGwName family, from this line through WnClGwNameDiffer, mixes String, Enum
			// and Int tags. Nothing in the collection groups these keys, so each is looked up on
			// its own.
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClGwName", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClGwNameareNotEncrypted", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClGwNamearesaveAsEncrypted", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClGwNameareNotUpdated", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClGwNameDiffer", ConnectionLoaderPropertyType.Int);
			c44f31a7d298ea300d42b8daae98eb349.Add("GroupName", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClLocalGwUsageMethod", ConnectionLoaderPropertyType.String);
			// The four load-balance keys share a prefix but not a kind: the Kerberos variant is
			// Int, and the other three are String.
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClLoadBalanceAlgorithm", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClLoadBalanceAlgorithmNegotiate", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClLoadBalanceAlgorithmKerberos", ConnectionLoaderPropertyType.Int);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClLoadBalanceAlgorithmNtLm", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClPreAuthenticationMethod", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClProtocol", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("ReveverNetworkAttachedStorage", ConnectionLoaderPropertyType.Bool);
			// The three WnClPws redirection keys are all Bool, including the PasswordEditBox ones.
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClPwsRedirectionPasswordEditBox", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClPwsRedirectionMethod", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClPwsRedirectionUpdateConnectionPasswordEditBoxPs", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRedirectFolders", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRedirectFoldersName", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("ConnectToServer", ConnectionLoaderPropertyType.Enum);
			// In the alternate-credential block, Sso and Used are Bool, Username is Enum and
			// Domain is Bool. Both Edited variants are String and Password is Enum.
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRelativeAdministrativeToolsAlternateCredentialSso", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRelativeAdministrativeToolsAlternateCredentialUsed", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRelativeAdministrativeToolsAlternateCredentialUsername", ConnectionLoaderPropertyType.Enum);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRelativeAdministrativeToolsAlternateCredentialDomain", ConnectionLoaderPropertyType.Bool);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRelativeAdministrativeToolsAlternateCredentialUsernameEdited", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRelativeAdministrativeToolsAlternateCredentialDomainEdited", ConnectionLoaderPropertyType.String);
			c44f31a7d298ea300d42b8daae98eb349.Add("WnClRelativeAdministrativeToolsAlternateCredentialPassword", ConnectionLoaderPropertyType.Enum);
			// UseCredSsp is the last Add, so new settings naturally go after it. Reusing a name
			// listed above would add a second entry under an existing key, and what happens then
			// depends on the collection's Add.
			c44f31a7d298ea300d42b8daae98eb349.Add("UseCredSsp", ConnectionLoaderPropertyType.Int);
		}
	}
}
