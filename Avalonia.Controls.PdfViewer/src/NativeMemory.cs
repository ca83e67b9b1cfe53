/*
 * Moves bytes, unmanaged structs and strings between managed code and unmanaged blocks obtained
 * from Marshal.AllocHGlobal. Every read copies a fixed number of bytes from a raw pointer into a
 * span. The string readers stage those bytes in an array rented from the shared byte ArrayPool and
 * give it back in a finally block. The caller owns each block from Alloc or AllocCopy and releases
 * it with Free.
 */
using System;
using System.Buffers;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static class NativeMemory
{
    public static IntPtr Alloc(int size)
    {
        return Marshal.AllocHGlobal(size);
    }

    /// <summary>
    /// A zero pointer is ignored, so a block that was never allocated can be passed without a
    /// check.
    /// </summary>
    public static void Free(IntPtr ptr)
    {
        if (ptr == IntPtr.Zero)
        {
            return;
        }

        Marshal.FreeHGlobal(ptr);
    }

    /// <summary>
    /// Copies exactly destination.Length bytes starting at source, so the caller must guarantee
    /// that many readable bytes there; nothing checks the length against the unmanaged block.
    /// </summary>
    public static unsafe void ReadBytes(IntPtr source, Span<byte> destination)
    {
        if (destination.IsEmpty)
        {
            return;
        }

        var sourceSpan = new ReadOnlySpan<byte>((void*)source, destination.Length);
        sourceSpan.CopyTo(destination);
    }

    /// <summary>
    /// Same contract in reverse: source.Length writable bytes must exist at destination.
    /// </summary>
    public static unsafe void WriteBytes(IntPtr destination, ReadOnlySpan<byte> source)
    {
        if (source.IsEmpty)
        {
            return;
        }

        var destinationSpan = new Span<byte>((void*)destination, source.Length);
        source.CopyTo(destinationSpan);
    }

    public static IntPtr AllocCopy(ReadOnlySpan<byte> source)
    {
        // An empty source still gets a one-byte block, so a zero-size allocation is never
        // requested and the result can be freed like any other.
        var buffer = Alloc(Math.Max(1, source.Length));
        WriteBytes(buffer, source);
        return buffer;
    }

    /// <summary>
    /// The block holds the raw element bytes; for example, three ints give a 12-byte copy.
    /// </summary>
    public static IntPtr AllocCopyOf<T>(ReadOnlySpan<T> source) where T : unmanaged
    {
        return AllocCopy(MemoryMarshal.AsBytes(source));
    }

    public static T ReadStruct<T>(IntPtr source) where T : unmanaged
    {
        // The buffer takes the in-memory size
        // MemoryMarshal.Read needs for T.
        Span<byte> buffer = stackalloc byte[Unsafe.SizeOf<T>()];
        ReadBytes(source, buffer);
        return MemoryMarshal.Read<T>(buffer);
    }

    /// <summary>
    /// Fills the whole span by reading destination.Length * sizeof(T) bytes from source.
    /// </summary>
    public static void ReadStructInto<T>(IntPtr source, Span<T> destination) where T : unmanaged
    {
        ReadBytes(source, MemoryMarshal.AsBytes(destination));
    }

    /// <summary>
    /// byteCount is the size of the buffer, not of the string. The text stops at the first zero
    /// char, and null means there is no pointer or no room for even one char.
    /// </summary>
    public static string? ReadUtf16Terminated(IntPtr source, int byteCount)
    {
        if (source == IntPtr.Zero || byteCount < 2)
        {
            return null;
        }

        var rented = Rent(byteCount);
        try
        {
            // Rent may return a larger array, so the span is cut to byteCount rounded down to
            // whole chars; for example, 7 bytes become 6, which is three chars.
            var bytes = rented.AsSpan(0, byteCount & ~1);
            ReadBytes(source, bytes);
            var chars = MemoryMarshal.Cast<byte, char>(bytes);
            var nullIndex = chars.IndexOf('\0');
            var span = nullIndex >= 0 ? chars[..nullIndex] : chars;
            return new string(span);
        }
        finally
        {
            Return(rented);
        }
    }

    public static string ReadUtf16(IntPtr source, int charCount)
    {
        // Unlike the other readers, missing input yields an empty string instead of null, and no
        // terminator is searched for.
        if (source == IntPtr.Zero || charCount <= 0)
        {
            return string.Empty;
        }

        var byteCount = charCount * sizeof(char);
        var rented = Rent(byteCount);
        try
        {
            var bytes = rented.AsSpan(0, byteCount);
            ReadBytes(source, bytes);
            return new string(MemoryMarshal.Cast<byte, char>(bytes));
        }
        finally
        {
            Return(rented);
        }
    }

    public static string? ReadUtf8(IntPtr source, int byteCount)
    {
        if (source == IntPtr.Zero || byteCount < 1)
        {
            return null;
        }

        var rented = Rent(byteCount);
        try
        {
            var bytes = rented.AsSpan(0, byteCount);
            ReadBytes(source, bytes);
            // The zero byte is found before decoding, so the string ends at the first zero and the
            // bytes after it are dropped.
            var nullIndex = bytes.IndexOf((byte)0);
            var span = nullIndex >= 0 ? bytes[..nullIndex] : bytes;
            return Encoding.UTF8.GetString(span);
        }
        finally
        {
            Return(rented);
        }
    }

    private static byte[] Rent(int size)
    {
        return ArrayPool<byte>.Shared.Rent(size);
    }

    private static void Return(byte[] value)
    {
        ArrayPool<byte>.Shared.Return(value);
    }
}
