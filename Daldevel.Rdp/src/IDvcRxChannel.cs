/*
 * Defines a channel contract: raw writes go out, and incoming data is passed to async handlers
 * that each return a ChannelError.
 */
using Daldevel.Rdp.Native;

namespace Daldevel.Rdp;

internal interface IDvcRxChannel
{
	internal event ReadEventHandler OnRead;

	internal void Write(IntPtr data, int size);

	public delegate Task<ChannelError> ReadEventHandler(object sender, IntPtr data, nuint size);
}
