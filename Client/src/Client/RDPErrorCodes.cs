namespace Client
{
	/// <summary>
	/// The values skip 4 and 6 through 10. ClientTerminated lies far outside the range of the
	/// others.
	/// </summary>
	public enum RDPErrorCodes
	{
		RpcInitiatedDisconnect = 1, // Disconnect by administrator.
		RpcInitiatedLogoff = 2, // Logoff by administrator.
		IdleTimeout = 3, // Idle Timeout Timer expiration.
		DisconnectedByOtherConnection = 5, // Disconnected by other connection.
		RpcInitiatedDisconnectByUser = 11, // fDisconnect called with UI.
		LogoffByUser = 12, // fLogoff called with UI.
		ClientTerminated = 464367618 // Force RDP client termination
	}
}
