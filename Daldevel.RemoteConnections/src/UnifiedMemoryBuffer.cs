using System;
using System.Threading;
using Foundation;
using IOSurface;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	/// Frame buffer backed by an IOSurface, so the same memory can be drawn without a copy.
	/// </summary>
	public class UnifiedMemoryBuffer : IMemoryBuffer, ISurfaceBackedMemoryBuffer
	{
		/// <summary>
		/// The four ASCII codes of "BGRA" packed into one integer as the pixel format code.
		/// </summary>
		private const int BGRA32 = 0x42475241;
		private static int nextId = 0;

		private int id;

		public object Lock { get; } = new();

		private UnifiedMemoryBuffer()
		{
		}

        /// <summary>
		/// Gets the base address of the IOSurfaceRef
		/// </summary>
		public IntPtr Handle => Surface?.BaseAddress ?? 0;

        /// <summary>
        /// The number of bytes allocated
        /// </summary>
		public int Size => (int)(Surface?.AllocationSize ?? 0);

		/// <summary>
		/// The IOSurfaceBytesPerRow
		/// </summary>
		public int Stride => (int)(Surface?.BytesPerRow ?? 0);

		/// <summary>
		/// The underlying IOSurface
		/// </summary>
		public IOSurface.IOSurface Surface { get; private set; }

        /// <summary>
        /// Whether this memory buffer is surface backed or not
        /// </summary>
		public bool SurfaceBacked => true;

		/// <summary>
		/// Creates a new IOSurface with the given width, height and bytes per element
		/// </summary>
		/// <param name="width">The width of the image</param>
		/// <param name="height">The height of the image</param>
		/// <param name="bytesPerElement">The bytes per pixel</param>
		/// <returns>The <see cref="UnifiedMemoryBuffer"/> containing the image data</returns>
		public static UnifiedMemoryBuffer Create(int width, int height, int bytesPerElement)
		{
			var keys = new[]
			{
				IOSurfaceHelper.kIOSurfaceWidth,
				IOSurfaceHelper.kIOSurfaceHeight,
				IOSurfaceHelper.kIOSurfaceBytesPerElement,
				IOSurfaceHelper.kIOSurfacePixelFormat,
			};

			var values = new NSObject[]
			{
				NSNumber.FromInt32(width),
				NSNumber.FromInt32(height),
				NSNumber.FromInt32(bytesPerElement),
				NSNumber.FromInt32(BGRA32),
			};

			var properties = NSDictionary.FromObjectsAndKeys(values, keys);
			var surface = new IOSurface.IOSurface(new IOSurfaceOptions(properties));

			return new()
			{
				Surface = surface,
				id = Interlocked.Increment(ref nextId),
			};
		}

		/// <summary>
		/// Copies a region from a memory buffer to the target memory buffer
		/// </summary>
		/// <param name="source">A pointer to the source memory buffer</param>
		/// <param name="x">The horizontal position in the source</param>
		/// <param name="y">The vertical position in the source</param>
		/// <param name="width">The region width</param>
		/// <param name="height">The region height</param>
		/// <param name="sourceWidth">The width of the source image</param>
		/// <param name="sourceBpp">The bytes per pixel of the source image</param>
		public unsafe void CopyRegionTo(IntPtr source, int x, int y, int width, int height, int sourceWidth, int sourceBpp)
		{
			// The source rows are sourceWidth * sourceBpp bytes with no padding; src starts at row
			// y.
			IntPtr src = IntPtr.Add(source, sourceWidth * y * sourceBpp);

			try
			{
				LockSurface(readOnly: false);

				int targetStride = (int)Surface.BytesPerRow;
				int bytesPerPixel = (int)Surface.BytesPerElement;
				int startReadBytes = x * sourceBpp;
				// Together with startReadBytes this steps exactly one source row per line: x*bpp +
				// (sourceWidth-x)*bpp.
				int endReadBytes = (sourceWidth - x) * sourceBpp;
				int startWriteBytes = x * bytesPerPixel;
				// Likewise one target stride per line; the target's own stride is used because
				// IOSurface rows may be padded.
				int endWriteBytes = targetStride - startWriteBytes;
				// The copy length uses the source bytes per pixel, so both buffers are expected to
				// share a pixel size.
				int widthBytesSize = width * sourceBpp;
				var dst = IntPtr.Add(Handle, targetStride * y);

				for (int line = 0; line < height; line++)
				{
					src = IntPtr.Add(src, startReadBytes);
					dst = IntPtr.Add(dst, startWriteBytes);
					Buffer.MemoryCopy(
						destination: dst.ToPointer(),
						source: src.ToPointer(),
						destinationSizeInBytes: widthBytesSize,
						sourceBytesToCopy: widthBytesSize);

					src = IntPtr.Add(src, endReadBytes);
					dst = IntPtr.Add(dst, endWriteBytes);
				}
			}
			finally
			{
				UnlockSurface(readOnly: false);
			}
		}

		/// <summary>
		/// Copies image data from a native memory buffer into this instance
		/// </summary>
		/// <param name="source">A pointer to the source memory buffer</param>
		/// <param name="sourceWidth">The width of the image</param>
		/// <param name="sourceHeight">The height of the image</param>
		/// <exception cref="Exception">Thrown if the width or height is greater than the <see cref="IOSurface"/></exception>
		public unsafe void CopyTo(nint source, int sourceWidth, int sourceHeight)
		{
			// A null Surface makes both comparisons false, so the check passes and the code below
			// fails on Surface instead.
			if (sourceWidth > Surface?.Width || sourceHeight > Surface?.Height)
			{
				throw new Exception();
			}

			// RGBA
			var bytesPerPixel = sourceWidth * 4;
			int targetStride = (int)Surface.BytesPerRow;

			try
			{
				LockSurface(readOnly: false);
				var src = source;
				var dst = Handle;

				for (int y = 0; y < sourceHeight; y++)
				{
					Buffer.MemoryCopy(
						destination: dst.ToPointer(),
						source: src.ToPointer(),
						destinationSizeInBytes: bytesPerPixel,
						sourceBytesToCopy: bytesPerPixel);

					src = IntPtr.Add(src, bytesPerPixel);
					dst = IntPtr.Add(dst, targetStride);
				}
			}
			finally
			{
				UnlockSurface(readOnly: false);
			}
		}

		/// <summary>
		/// Cleans up this object
		/// </summary>
		public void Dispose()
		{
			if (Surface == null)
			{
				return;
			}

			Surface.Dispose();
			Surface = null;
		}

		public void LockSurface(bool readOnly)
		{
			Surface?.Lock(readOnly ? IOSurfaceLockOptions.ReadOnly : default);
		}

		public void UnlockSurface(bool readOnly)
		{
			Surface?.Unlock(readOnly ? IOSurfaceLockOptions.ReadOnly : default);
		}

		private void DecrementUseCount()
		{
			Surface?.DecrementUseCount();
		}

		private void IncrementUseCount()
		{
			Surface?.IncrementUseCount();
		}

		private bool IsInUse()
		{
			return Surface?.InUse ?? false;
		}
	}
}
