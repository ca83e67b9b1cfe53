/*
 * Builds a lookup table from connection property names to ConnectionLoaderPropertyType tags by
 * filling the shared static _FirstHash field. InitFirstHash is the only method here. It takes no
 * input, returns nothing and works only through its side effect, with one Add per property name.
 * Other code in the partial ConnectionLoaderManager class can then ask the table which kind of
 * value (Int, String, Bool, Enum, Complex, DateTime or NullableDateTime) a named property carries.
 * The table has to be filled before any such lookup, because a name not yet added is simply
 * absent.
 */
using System;
using Daldevel.RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
	public static partial class ConnectionLoaderManager
	{
		/// <summary>
		/// Static and private, so only code inside ConnectionLoaderManager can call it. It does not
		/// clear _FirstHash first, so a second call re-adds every name. If the field is a
		/// Dictionary or Hashtable, whose Add rejects a key already present, that second call
		/// throws on its first Add. If _FirstHash is still null when this runs, the first Add
		/// throws NullReferenceException and nothing is filled.
		/// </summary>
		static void InitFirstHash()
		{
			// Keys are literal strings matched as written. Whether a lookup for "id" finds this
			// entry depends on the comparer _FirstHash was created with. Under an ordinal comparer
			// only "Id" matches, and that lookup yields Int.
			_FirstHash.Add("Id", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("Name", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("Group", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("VirtualFolder", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("Description", ConnectionLoaderPropertyType.String);
			// The entry stores only the category Enum. No enumeration type is recorded here, so
			// this table alone cannot say which enum a value belongs to.
			_FirstHash.Add("ConnectionType", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("SessionId", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("KeyboardHookModeAllScreenIfFullScreen", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("KeyboardHookModeAllScreen", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("UsernameConnectionCount", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("PreventDoubleConnection", ConnectionLoaderPropertyType.Bool);
			// From MacAddress to WOLBypassProxy every entry is tagged String, including
			// WOLPortNumber. A lookup for that port name therefore yields String, not Int.
			_FirstHash.Add("MacAddress", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("WOLBroadcastAddress", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("WOLPortNumber", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("NetworkAddress", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("WOLRebootAddress", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("WOLShutdownAddress", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("WOLSuspendAddress", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("WOLUseNetworkAddress", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("WOLBypassProxy", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DynamicWebPage", ConnectionLoaderPropertyType.String);
			// ProtocolProxyMode through ProtocolFullScreenMode are four consecutive Enum entries,
			// so code that branches on the tag treats all four the same way.
			_FirstHash.Add("ProtocolProxyMode", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("ProtocolGatewayMode", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("ProtocolGatewayAccessToken", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("ProtocolFullScreenMode", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("ConnectionString", ConnectionLoaderPropertyType.String);
			// One of exactly three Complex entries, with MacAddress2 and
			// DefaultAssociatedPrivateKeyFile. Code that switches on the tag needs a Complex
			// branch for these, or they reach whatever its default case does.
			_FirstHash.Add("UnattendedCommand", ConnectionLoaderPropertyType.Complex);
			_FirstHash.Add("PrivateKeyFile", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("Credentials", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("WindowStyle", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ControlOpacity", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("SSHTunnel", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("VMName", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("CreatedByUser", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("CreatedDateTime", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("UpdatedByUser", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("UpdatedDateTime", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("EnableFileSystemRedirection", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("UsePassword", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("UseUsername", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("UsernameSafe", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("MacAddress2", ConnectionLoaderPropertyType.Complex);
			// "Default" and the longer names beginning with "Default" that follow are separate
			// keys, each with its own tag. A hash lookup matches the whole key, never a prefix.
			_FirstHash.Add("Default", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("DefaultAssociatedPrivateKeyFile", ConnectionLoaderPropertyType.Complex);
			_FirstHash.Add("DefaultDownloadDirectory", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DefaultEmailSubject", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("DefaultEmailRecipient", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("PlatformAvailable", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("BgColor", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("FtpBgColor", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ShowToolbar", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ShowOutlookButton", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ShowWhiteBoardButton", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("EmailSubject", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("EmailRecipient", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("EmailBody", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("DefaultEmailBody", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("SendConsole", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ReusableEmailId", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("EmbeddedBrowser", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("BackupCodes", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("AllowEasyCopyPaste", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("UseDynamicCredential", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("UseDynamicCredentialOnPrivateKey", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("CustomPrivateKeyPassword", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("ExternalAuthentication", ConnectionLoaderPropertyType.Enum);
			// The leading underscore is part of the key, so only the exact string "_Role" finds
			// this entry.
			_FirstHash.Add("_Role", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("Warn", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("RetryCount", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("IsInVaultAccountActivated", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("TagFileName", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("Protocol", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("PasswordIsPersistent", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("EditorMode", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopHeight", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopWidth", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("Home", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("DisableClipBoardTextSent", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DisableClipboardTextReceived", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("CustomCommand", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("TelnetSshAutoLoginUseAlternateCredentials", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("UserForm", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("Passphrase", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("VaultType", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("TerminalAutoCopy", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("ExitCommand", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("PostConnectMacro", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("PostConnectDelay", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("RunPostConnectInBackground", ConnectionLoaderPropertyType.String);
			// The only entry tagged DateTime. The two NullableDateTime entries further down use a
			// different tag value, so code handling DateTime does not cover them by itself.
			_FirstHash.Add("RunPostConnectOnce", ConnectionLoaderPropertyType.DateTime);
			_FirstHash.Add("IsCompression", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("IsPort", ConnectionLoaderPropertyType.Enum);
			// Tags are assigned per name, not per group: the neighbouring proxy entries carry both
			// String and Bool. Nothing about one entry's tag can be inferred from the entry next
			// to it.
			_FirstHash.Add("ProxyMode", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ProxyType", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ProxyHostname", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("ProxyPort", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ProxyUsername", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ProxyPassword", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("WindowState", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ReconnectAttempts", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("NanScrollLock", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("PerformanceMode", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("AltFTP", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("IncludeThumbnailsInListViews", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ComputerLockShortcutKey", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ComputerLockShortcutModifier", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ScanDirectory", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("PrivateKey", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("PrivateKeyNoPassword", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("IsConsoleSession", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("CertificateThumbprint", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("AzureManagementCertificateThumbprint", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("AzureManagementSubscriptionId", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("SelectedInitialProgram", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("PerformAutoLogon", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("AltRDPConnectToAdministerServer", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("AltRDPNotAdministratorConsole", ConnectionLoaderPropertyType.String);
			// These gateway hostname, password and domain entries are String, while the earlier
			// ProtocolGatewayMode and ProtocolGatewayAccessToken are Enum. A shared prefix does
			// not imply a shared tag.
			_FirstHash.Add("ProtocolGatewayHostname", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ProtocolGatewayPassword", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ProtocolGatewayDomain", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("Timestamp", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("CredentialConnectionId", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("MultiMonitorType", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("VNCViewOnly", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("EOLTranslation", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("CharEncoding", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("CustomCharEncoding", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("LocalPortNumber", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("Advanced", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("FTPServerMode", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("Color", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ClientColor", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ClientTitle", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ClientArgs", ConnectionLoaderPropertyType.String);
			// ClientArgs and ClientArguments are two distinct keys, and so are ServerArgs and
			// ServerArguments below. Each is looked up on its own, and ServerArgs maps to String
			// while ServerArguments maps to Bool.
			_FirstHash.Add("ClientArguments", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ServerColor", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ClientDisableFilter", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ServerDisableFilter", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ServerTitle", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ServerArgs", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ServerArguments", ConnectionLoaderPropertyType.Bool);
			// The names ending in Code repeat the client and server names but are separate keys
			// with their own tags. For example, ServerColorCode maps to NullableDateTime, while
			// ServerColor above maps to String.
			_FirstHash.Add("ClientColorCode", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("ClientTitleCode", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ClientArgCode", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ClientDisableFilterCode", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ServerColorCode", ConnectionLoaderPropertyType.NullableDateTime);
			_FirstHash.Add("ServerTitleCode", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("ServerArgCode", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("ServerDisableFilterCode", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExternalEdit", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("ExternalEdited", ConnectionLoaderPropertyType.String);
			// ExternalEditTimer is the second NullableDateTime entry after ServerColorCode. These
			// two are the only names with that tag, so a NullableDateTime handler is reached only
			// through them.
			_FirstHash.Add("ExternalEditTimer", ConnectionLoaderPropertyType.NullableDateTime);
			_FirstHash.Add("Row", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("Col", ConnectionLoaderPropertyType.String);
			// Row and Col above, and DevicesString here, are all tagged String. A caller that
			// wants a number from Row or Col gets only the String tag from this table.
			_FirstHash.Add("DevicesString", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingAllowFullControl", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingHostKeyShortcutModifier", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingHostKeyShortcutKey", ConnectionLoaderPropertyType.String);
			// The DesktopSharing block mixes String, Bool and Enum tags name by name. For example,
			// DesktopSharingMaximumFps is Enum and DesktopSharingWatermark is String, so each name
			// has to be looked up individually.
			_FirstHash.Add("DesktopSharingSingleUserMode", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("DesktopSharingFirstImageCompression", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("DesktopSharingSecondaryImageCompression", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingFirstImageMaximumHeight", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingFirstImageMaximumWidth", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("DesktopSharingSecondaryImageMaximumHeight", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingSecondaryImageMaximumWidth", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("DesktopSharingMaximumTransferRate", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("DesktopSharingAllowWhiteboardToAllParticipant", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("DesktopSharingMapMouseShortcutKey", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingAllMonitors", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingAdaptScreenSize", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingMaximumFps", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("DesktopSharingNoEncrypt", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("DesktopSharingTimeOut", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("DesktopSharingInvitationTimeOut", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("DesktopSharingWatermark", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingWhiteboardBackground", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("DesktopSharingWebBrowser", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("DesktopSharingRemoteViewOnly", ConnectionLoaderPropertyType.String);
			// The ExecuteBefore and ExecuteAfter groups mirror each other in naming but not in
			// tags: ExecuteBefore is Enum while ExecuteAfter is String. Editing one group's tags
			// leaves the other unchanged.
			_FirstHash.Add("ExecuteBefore", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("ExecuteBeforeAsAdministrator", ConnectionLoaderPropertyType.Enum);
			_FirstHash.Add("ExecuteBeforePathType", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExecuteBeforeApplication", ConnectionLoaderPropertyType.Int);
			_FirstHash.Add("ExecuteBeforeParameters", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("ExecuteBeforeStartIn", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExecuteBeforeTimeOut", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExecuteAfter", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExecuteAfterAsAdministrator", ConnectionLoaderPropertyType.Bool);
			_FirstHash.Add("ExecuteAfterPathType", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExecuteAfterApplication", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExecuteAfterParameters", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExecuteAfterStartIn", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("ExecuteAfterTimeOut", ConnectionLoaderPropertyType.String);
			// Adding a property means one more Add with a name not already present; reusing an
			// existing name brings in the duplicate-key behaviour of _FirstHash's Add.
			_FirstHash.Add("HTTPBrowser", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("PingDelay", ConnectionLoaderPropertyType.String);
			_FirstHash.Add("RTLNewLayout", ConnectionLoaderPropertyType.Enum);
			// Last entry; the method returns right after it. _FirstHash is complete only once this
			// Add has run, and an exception on any earlier Add leaves the table partly filled.
			_FirstHash.Add("DesktopSharingPermission", ConnectionLoaderPropertyType.Int);
		}
	}
}
