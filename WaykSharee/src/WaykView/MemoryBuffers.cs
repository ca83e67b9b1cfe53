/*
 * Wraps memory from Marshal.AllocHGlobal behind IMemoryBuffer, with a Lock object that callers can
 * synchronize on.
 */
using System;
using System.Runtime.InteropServices;

namespace WaykView
{
	public interface IMemoryBuffer
	{
		int Size { get; }
		IntPtr Handle { get; }
		object Lock { get; }

		void Dispose();
	}

	public class UnmanagedMemoryBuffer : IMemoryBuffer
	{
		public IntPtr Handle { get; private set; }

		public object Lock { get; private set; }

		public int Size { get; private set;  }

		private UnmanagedMemoryBuffer()
		{
			Lock = new object();
		}

		/// <summary>
		/// A size of zero or less returns null without allocating.
		/// </summary>
		public static IMemoryBuffer NewInstance(int size)
		{
			if (size <= 0)
			{
				return null;
			}

			var instance = new UnmanagedMemoryBuffer();
			instance.Size = size;
			instance.Handle = Marshal.AllocHGlobal(size);

			return instance.Handle != IntPtr.Zero ? instance : null;
		}

		/// <summary>
		/// Setting Handle to zero means a second Dispose call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (Handle != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(Handle);

				Handle = IntPtr.Zero;
				Size = 0;
			}
		}
	}
}
