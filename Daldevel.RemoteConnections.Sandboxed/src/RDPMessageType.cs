/*
 * Identifies, in one byte, RDP message kinds: paired get and set settings, commands, input and
 * event messages, and a return value.
 */
namespace Daldevel.RemoteConnections
{
	public enum RDPMessageType : byte
	{
		/// <summary>
		/// Only this member has an explicit value and the rest count up from it, so GetCodecLevel
		/// is 0, SetCodecLevel 1 and GetConsoleMode 2. Inserting or reordering members shifts every
		/// later byte value; appending at the end keeps the existing ones.
		/// </summary>
		GetCodecLevel = 0,
		SetCodecLevel,

		GetConsoleMode,
		SetConsoleMode,

		GetDomain,
		SetDomain,

		GetGatewayBypassLocal,
		SetGatewayBypassLocal,

		GetGatewayDomain,
		SetGatewayDomain,

		GetGatewayHostname,
		SetGatewayHostname,

		GetGatewayPassword,
		SetGatewayPassword,

		GetGatewayPort,
		SetGatewayPort,

		GetGatewayUsername,
		SetGatewayUsername,

		GetHeight,
		SetHeight,

		GetHost,
		SetHost,

		GetPassword,
		SetPassword,

		GetPort,
		SetPort,

		GetRestrictedAdminMode,
		SetRestrictedAdminMode,

		GetUsername,
		SetUsername,

		GetWidth,
		SetWidth,

		GetRedirectClipboard,
		SetRedirectClipboard,

		Connect,
		Disconnect,

		StartUpdateProcess,

		GraphicUpdate,
		Authentication,
		MouseEvent,
		KeyboardEvent,
		Error,
		ClientClipboard,
		ServerClipboard,
		VerifyX509Certificate,
		VerifyCertificate,
		GatewayAuthentication,

		GetRedirectAllDrives,
		SetRedirectAllDrives,

		GetRedirectHomeDrive,
		SetRedirectHomeDrive,

		ReturnValue,
		AddRedirectDrive,

		GetPreConnectionBlob,
		SetPreConnectionBlob,

		GetKeyboardLayout,
		SetKeyboardLayout,

		UnicodeKeyboardEvent,

		GetNetworkLevelAuthentication,
		SetNetworkLevelAuthentication,

		SetColorDepth,
		GetColorDepth,

		GetSmartSizing,
		SetSmartSizing
	}
}
