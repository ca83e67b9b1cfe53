/*
 * Exposes a native memory block's handle, size and a lock object to synchronise on.
 */
using System;

namespace Daldevel.RemoteConnections
{
	public interface IMemoryBuffer
	{
		int Size { get; }
		IntPtr Handle { get; }
		object Lock { get; }

		void Dispose();
	}
}
