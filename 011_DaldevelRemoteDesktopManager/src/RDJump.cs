namespace Daldevel.RemoteDesktopManager
{
	public enum JumpDesktopDepth
	{
		/// <summary>
		/// The numeric values equal the colour depth in bits, so a depth can be cast straight to an
		/// int: Sixteen gives 16.
		/// </summary>
		Eight = 8,
		Sixteen = 16
	}

	public enum JumpDesktopProtocol
	{
		RDP,
		VNC
	}

	public enum JumpDisplayClue
	{
		All,
		IconOverlay,
		Text,
		None
	}

	/// <summary>
	/// The explicit int base does not change the values. Open is 0, Close 1 and Expired 2.
	/// </summary>
	public enum JumpLogType : int
	{
		Open,
		Close,
		Expired
	}

	/// <summary>
	/// These values are exchanged as plain ints (Acknowledge 0 to Text 9), so both ends must share
	/// this exact order.
	/// </summary>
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
		Text
	}

	/// <summary>
	/// Default is 0, so an unset jump setting falls back to it.
	/// </summary>
	public enum JumpType
	{
		Default,
		ParentConnection,
		Inherited,
		LinkedConnection
	}
}
