/*
 * Exposes a whole file as Memory<byte> backed by a read-only memory-mapped view rather than a
 * managed buffer. Open checks the file and returns null when mapping is unavailable or unsuitable.
 * The constructor maps the file and keeps one raw pointer acquired for the object's lifetime.
 * Dispose releases the pointer, view, mapping and stream in that order.
 */
using System;
using System.Buffers;
using System.IO;
using System.IO.MemoryMappedFiles;

internal sealed class MappedFileMemory : MemoryManager<byte>
{
    private readonly FileStream _fileStream;
    private readonly MemoryMappedFile _mappedFile;
    private readonly MemoryMappedViewAccessor _accessor;
    private unsafe byte* _pointer;
    private readonly int _length;
    private bool _disposed;

    public static MappedFileMemory? Open(string path)
    {
        if (OperatingSystem.IsBrowser())
            return null;

        FileStream? stream = null;
        try
        {
            stream = new FileStream(
                path,
                FileMode.Open,
                FileAccess.Read,
                FileShare.ReadWrite | FileShare.Delete,
                1,
                FileOptions.None);

            // Empty files are rejected, and lengths over int.MaxValue cannot fit in a Span<byte>.
            if (stream.Length is 0 or > int.MaxValue)
            {
                stream.Dispose();
                return null;
            }

            return new MappedFileMemory(stream);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or NotSupportedException)
        {
            stream?.Dispose();
            return null;
        }
    }

    private unsafe MappedFileMemory(FileStream fileStream)
    {
        _fileStream = fileStream;
        _length = (int)fileStream.Length;
        // Capacity 0 maps the file at its current size. leaveOpen keeps the stream owned by this
        // object, so Dispose closes it last.
        _mappedFile = MemoryMappedFile.CreateFromFile(
            fileStream,
            null,
            0,
            MemoryMappedFileAccess.Read,
            HandleInheritability.None,
            leaveOpen: true);
        try
        {
            _accessor = _mappedFile.CreateViewAccessor(0, 0, MemoryMappedFileAccess.Read);
        }
        catch
        {
            _mappedFile.Dispose();
            throw;
        }
        _accessor.SafeMemoryMappedViewHandle.AcquirePointer(ref _pointer);
        // The acquired pointer is the start of the view's allocation; adding PointerOffset moves
        // it to the byte at file offset 0.
        _pointer += (nint)_accessor.PointerOffset;
    }

    public override unsafe Span<byte> GetSpan()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        return new Span<byte>(_pointer, _length);
    }

    /// <summary>
    /// The memory is unmanaged and already fixed, so Pin only offsets the pointer and Unpin does
    /// nothing.
    /// </summary>
    public override unsafe MemoryHandle Pin(int elementIndex = 0)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        return new MemoryHandle(_pointer + elementIndex);
    }

    public override void Unpin()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        _disposed = true;
        _accessor.SafeMemoryMappedViewHandle.ReleasePointer();
        _accessor.Dispose();
        _mappedFile.Dispose();
        _fileStream.Dispose();
    }
}
