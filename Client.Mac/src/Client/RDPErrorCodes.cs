/*
 * Named numeric disconnect and logoff reasons; the numbering has gaps, so values are not
 * contiguous.
 */
namespace Client
{
	public enum RDPErrorCodes
	{
		RpcInitiatedDisconnect = 1,
		RpcInitiatedLogoff = 2,
		IdleTimeout = 3,
		DisconnectedByOtherConnection = 5,
		RpcInitiatedDisconnectByUser = 11,
		LogoffByUser = 12,
		ClientTerminated = 0x1BADB002
	}
}
