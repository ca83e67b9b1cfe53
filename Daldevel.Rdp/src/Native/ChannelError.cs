/*
 * Lists channel status codes as uint values assigned in declaration order, so Ok is 0,
 * AlreadyInitialized is 1 and InitializationError is 20.
 */
namespace Daldevel.Rdp.Native;

public enum ChannelError : uint
{
	Ok,
	AlreadyInitialized,
	NotInitialized,
	AlreadyConnected,
	NotConnected,
	TooManyChannels,
	BadChannel,
	BadChannelHandle,
	NoBuffer,
	BadInitHandle,
	NotOpen,
	BadProc,
	NoMemory,
	UnknownChannelName,
	AlreadyOpen,
	NotInVirtualChannelEntry,
	NullData,
	ZeroLength,
	InvalidInstance,
	UnsupportedVersion,
	InitializationError,
}
