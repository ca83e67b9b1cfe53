/*
 * Enums for jump connections: color depth, protocol, display clues, log and message kinds, and
 * jump type. Most are numbered implicitly from 0; JumpDesktopDepth instead stores the bit depth as
 * its value.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum JumpDesktopDepth
	{
		/// <summary>
		/// The value equals the depth, so casting 16 gives Sixteen; the zero value names no member.
		/// </summary>
		Eight = 8,
		Sixteen = 16
	}

	public enum JumpDesktopProtocol
	{
		RDP,
		VNC,
		RemoteDesktop,
	}

	public enum JumpDisplayClue
	{
		All,
		IconOverlay,
		Text,
		None,
		TreeFont,
		TreeFontAndMenu,
		Permanent,
		Unknown,
		OnlyWhenConnected,
		Always,
		ToAll,
		ToConnectionToJump,
		LauncherFirstAuthentication,
		IconFirstAuthentication,
		ConnectToClue,
		ModifyDialogClue,
		AllJumpConnection,
		OnlyJumpState,
	}

	public enum JumpLogType : int
	{
		Open,
		Close,
		Expired,
		Connection,
	}

	public enum JumpMessageType : int
	{
		Acknowledge,
		ChannelClose,
		ChannelOpen,
		Focus,
		Log,
		LogOff,
		QuickScript,
		Session,
		SessionClose,
		Text,
		JumpMessageSolveRequest,
		Notification,
		LogInformation,
		QuickScriptExecution,
		ControlMessage,
		LogMessage,
		ConnectionStopped,
		AgentLogoff,
		/// <summary>
		/// Logoff is an alias of LogOff, both 5.
		/// </summary>
		Logoff = LogOff,
	}

	public enum JumpType
	{
		Default,
		ParentConnection,
		Inherited,
		LinkedConnection,
		Off,
		Manual,
		SpecificVaultManual,
		SpecificVaultSearch,
		Inherit,
		Connection,
		Disabled,
		None,
		ExistingSession,
		PrivateVault,
		PrivateVaultSearch,
		InheritedFromGroup,
		Host,
		LocalEntry,
		RemoteSession,
		Raw,
		All,
	}
}
