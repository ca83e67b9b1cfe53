/*
 * Enums for logged connections: close mode, export format, logged event kind and log type, each
 * implicitly numbered from 0.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum LogConnectionClosedMode
	{
		Default,
		Manual,
		ApplicationClose,
		ClosedNormally,
		None,
		ClosedManually,
	}

	public enum LogConnectionExportedFormat
	{
		Native,
		Xml,
		Html,
		Csv,
		Xls,
		Dcl,
		JSON,
		LEGACYRDM,
		Rdm,
		/// <summary>
		/// XML and Json alias Xml (1) and JSON (6); the names differ only in case.
		/// </summary>
		XML = Xml,
		Json = JSON,
	}

	public enum LogConnectionInfoType
	{
		ConnectionOpened,
		ConnectionClosed,
		VPNOpened,
		VPNClosed,
		ConnectionInformation,
		CredentialsSentToPlugin,
		ConnectionAdded,
		ConnectionEdited,
		ConnectionDeleted,
		ConnectionShortcutAdded,
		ConnectionShortcutDeleted,
		MacroScriptTool
	}

	public enum LogConnectionType
	{
		None,
		File,
		FileOnly,
	}
}
