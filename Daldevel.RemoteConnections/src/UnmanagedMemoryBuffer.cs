/*
 * Wraps a block allocated with Marshal.AllocHGlobal behind IMemoryBuffer. NewInstance allocates
 * the block and gives each buffer an increasing id, and Dispose frees it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Daldevel.RemoteConnections
{
	public class UnmanagedMemoryBuffer : IMemoryBuffer
	{
		private static int nextId = 0;

		private IntPtr handle;
		private int id;

		public IntPtr Handle => handle;

		public object Lock { get; private set; }

		public int Size { get; private set; }

		public bool SurfaceBacked => false;

		private UnmanagedMemoryBuffer()
		{
			Lock = new object();
		}

		public static IMemoryBuffer NewInstance(int size)
		{
			// Returns null for zero or negative sizes instead of allocating.
			if (size <= 0)
			{
				return null;
			}

			UnmanagedMemoryBuffer buf = new()
			{
				Size = size
			};

			buf.handle = Marshal.AllocHGlobal(size);

			if (buf.handle == IntPtr.Zero)
			{
				return null;
			}

			buf.id = Interlocked.Increment(ref nextId);
			return buf;
		}

		public void Dispose()
		{
			// The atomic swap to zero ensures that repeated or concurrent Dispose calls free the
			// block only once.
			IntPtr ptr = Interlocked.Exchange(ref handle, IntPtr.Zero);

			if (ptr == IntPtr.Zero)
			{
				return;
			}

			Size = 0;
			Marshal.FreeHGlobal(ptr);
		}
	}
}
