/*
 * Gives native code access to a PDF file's bytes through a read callback. The constructor opens
 * the file, allocates a GCHandle to the instance, and fills Document with the file size, the
 * address of ReadBlockCallback and that handle as context. Native code calls back with the
 * context; the callback recovers the instance and delegates to ReadBlock. Reads come from the open
 * stream, or from an in-memory copy once LoadIntoMemory has run. Dispose closes the stream, drops
 * the copy and frees the handle.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal sealed class PdfFileAccessor : IDisposable
{
	private FileStream fileStream;

	/// <summary>
	/// When non-null, ReadBlock copies from this array and never touches fileStream.
	/// </summary>
	private byte[] buffer;

	/// <summary>
	/// Keeps the instance reachable while native code holds its address as Context.
	/// </summary>
	private GCHandle selfHandle;

	private bool disposed;

	public NativeHandleRecord Document;

	/// <summary>
	/// Native read callback; exceptions must not escape into unmanaged code, so every failure
	/// returns 0.
	/// </summary>
	/// <summary>
	/// Opens the file for reading; PDFium pulls blocks from it through ReadBlockCallback.
	/// </summary>
	public unsafe PdfFileAccessor(string path)
	{
		// FileShare.ReadWrite and Delete let other processes modify or delete the file while it is
		// open.
		fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
		selfHandle = GCHandle.Alloc(this);
		Document = new NativeHandleRecord
		{
			Size = new CULong((nuint)fileStream.Length),
			Handle = (nint)(delegate* unmanaged[Cdecl]<nint, CULong, nint, CULong, int>)&ReadBlockCallback,
			Context = GCHandle.ToIntPtr(selfHandle)
		};
	}

	/// <summary>
	/// Returns 1 only when the whole requested block was copied. A handle whose target is null or
	/// not an accessor returns 0, and so does any exception.
	/// </summary>
	[UnmanagedCallersOnly(CallConvs = new Type[] { typeof(CallConvCdecl) })]
	private static int ReadBlockCallback(nint userData, CULong position, nint destination, CULong size)
	{
		try
		{
			PdfFileAccessor accessor = GCHandle.FromIntPtr(userData).Target as PdfFileAccessor;
			return (accessor != null) ? accessor.ReadBlock(position, destination, size) : 0;
		}
		catch
		{
			return 0;
		}
	}

	public void LoadIntoMemory()
	{
		if (disposed || fileStream == null)
		{
			return;
		}
		// Reads the whole file into memory and then closes the stream, which releases the file
		// handle; later reads are served from the array.
		byte[] content = new byte[fileStream.Length];
		fileStream.Seek(0L, SeekOrigin.Begin);
		fileStream.ReadExactly(content);
		buffer = content;
		fileStream.Dispose();
		fileStream = null;
	}

	private unsafe int ReadBlock(CULong position, nint destination, CULong size)
	{
		try
		{
			if (disposed || destination == IntPtr.Zero)
			{
				return 0;
			}
			nuint requested = size.Value;
			// A zero-length request counts as success without touching memory or the stream.
			if ((nint)requested == 0)
			{
				return 1;
			}
			// Span lengths are int, so larger requests cannot be served and fail.
			if (requested > int.MaxValue)
			{
				return 0;
			}
			long offset = (long)position.Value;
			int length = (int)requested;
			Span<byte> target = new Span<byte>((void*)destination, length);
			byte[] content = buffer;
			if (content != null)
			{
				// Example: with a 100-byte copy, offset 96 and length 8 reach byte 104 and fail.
				if (offset < 0 || offset + length > content.Length)
				{
					return 0;
				}
				content.AsSpan((int)offset, length).CopyTo(target);
				return 1;
			}
			if (fileStream == null)
			{
				return 0;
			}
			fileStream.Seek(offset, SeekOrigin.Begin);
			int remaining = length;
			// Read may return fewer bytes than asked, so the loop continues from where the last
			// call stopped. A return of 0 (end of file) fails the whole block.
			while (remaining > 0)
			{
				int read = fileStream.Read(target.Slice(target.Length - remaining));
				if (read <= 0)
				{
					return 0;
				}
				remaining -= read;
			}
			return 1;
		}
		catch
		{
			return 0;
		}
	}

	public void Dispose()
	{
		if (!disposed)
		{
			disposed = true;
			fileStream?.Dispose();
			fileStream = null;
			buffer = null;
			// After Free the Context value in Document is no longer valid, so native code must
			// stop using Document before Dispose.
			if (selfHandle.IsAllocated)
			{
				selfHandle.Free();
			}
		}
	}
}
