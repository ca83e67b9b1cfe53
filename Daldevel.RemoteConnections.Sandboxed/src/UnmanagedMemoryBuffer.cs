/*
 * Holds a frame buffer in the process heap through Marshal.AllocHGlobal. NewInstance returns null
 * for a size of zero or less, and Dispose frees the block once and zeroes Handle and Size, so a
 * second Dispose does nothing.
 */
using System;
using Foundation;
using ObjCRuntime;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteConnections
{
	public class UnmanagedMemoryBuffer : IMemoryBuffer
	{
		private UnmanagedMemoryBuffer()
		{
			Lock = new object();
		}

		#region Fields

		public nint Handle { get; private set; }
		public object Lock { get; private set; }
		public int Size { get; private set; }

		#endregion

		#region Methods

		public static IMemoryBuffer NewInstance(int size)
		{
			if(size <= 0) return null;

			UnmanagedMemoryBuffer instance = new UnmanagedMemoryBuffer();
			instance.Size = size;
			// Size is a byte count, for example 1024*768*4 for a 32-bit frame.
			instance.Handle = Marshal.AllocHGlobal(size);
			
			if (instance.Handle == IntPtr.Zero)
				return null;

			return instance;
		}

		public void Dispose()
		{
			if(Handle == IntPtr.Zero) return;
			Marshal.FreeHGlobal(Handle);
			Handle = IntPtr.Zero;
			Size = 0;
		}

		#endregion
	}
}
