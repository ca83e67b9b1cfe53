using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

/// <summary>
/// Clipboard data in unmanaged memory that the buffer owns and frees on Dispose; an empty buffer
/// holds nothing.
/// </summary>
internal class ClipboardBuffer : IDisposable
{
    protected ClipboardBuffer(nint handle, uint length)
    {
        Handle = handle;
        Length = length;
    }

    public nint Handle { get; private set; }

    public uint Length { get; private set; }

    public bool HasData => Handle != IntPtr.Zero && Length > 0;

    public static ClipboardBuffer Empty() => new ClipboardBuffer(IntPtr.Zero, 0);

    /// <summary>
    /// A zeroed buffer of the given length, to be filled through Handle.
    /// </summary>
    public static ClipboardBuffer WithLength(uint length) => new ClipboardBuffer(Allocate(length), length);

    public static ClipboardBuffer CopyFrom(nint data, uint length)
    {
        if (data == IntPtr.Zero || length == 0)
        {
            return Empty();
        }

        var buffer = WithLength(length);
        data.CopyTo(buffer.Handle, length, length);
        return buffer;
    }

    /// <summary>
    /// Takes a copy, so the buffer stays valid when the source goes away.
    /// </summary>
    public static ClipboardBuffer From(nint data, uint length) => CopyFrom(data, length);

    protected static unsafe nint Allocate(uint length)
    {
        if (length == 0)
        {
            return IntPtr.Zero;
        }

        var handle = Marshal.AllocHGlobal((nint)length);
        new Span<byte>((void*)handle, checked((int)length)).Clear();
        return handle;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (Handle != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(Handle);
            Handle = IntPtr.Zero;
            Length = 0;
        }
    }
}
