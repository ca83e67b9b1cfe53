using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

/// <summary>
/// The agent's dynamic channel over the engine's NowProtoClientContext: Write sends through the
/// table's Write entry, and the Read entry is pointed at this object, which raises OnRead with
/// each block the server sends.
/// </summary>
internal class NowProto : IDvcRxChannel
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate uint TransferFunction(nint context, nint data, nuint size);

    private readonly nint handle;

    // Kept referenced while the engine holds its function pointer.
    private readonly TransferFunction read;

    private IDvcRxChannel.ReadEventHandler onRead;

    internal NowProto(nint iface)
    {
        handle = iface;
        read = OnServerData;
        Marshal.WriteIntPtr(handle, (int)NowProtoFunctions.Read * nint.Size, Marshal.GetFunctionPointerForDelegate(read));
    }

    event IDvcRxChannel.ReadEventHandler IDvcRxChannel.OnRead
    {
        add => onRead += value;
        remove => onRead -= value;
    }

    unsafe void IDvcRxChannel.Write(nint data, int size)
    {
        var write = (delegate* unmanaged[Cdecl]<nint, nint, nuint, uint>)Marshal.ReadIntPtr(handle, (int)NowProtoFunctions.Write * nint.Size);
        var rc = write(handle, data, (nuint)size);

        if (rc != 0u)
        {
            throw new ChannelException(rc);
        }
    }

    /// <summary>
    /// The data is only valid during the call, so the handler is waited for. With no handler the
    /// data is dropped.
    /// </summary>
    private uint OnServerData(nint context, nint data, nuint size)
    {
        var handler = onRead;
        return handler is null ? (uint)ChannelError.Ok : (uint)handler(this, data, size).GetAwaiter().GetResult();
    }
}
