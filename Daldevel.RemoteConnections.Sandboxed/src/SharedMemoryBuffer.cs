/*
 * Keeps a frame buffer in named POSIX shared memory so that two processes can map the same pixels.
 * NewInstanceCreate has native code create the segment, then opens it read-write and maps it
 * shared; NewInstanceRead maps an existing segment read-only. Each factory closes its descriptor
 * once mapped, since a mapping stays valid after close, and returns null for a size of zero or
 * less or on any failed step. Only an instance from NewInstanceCreate destroys the named segment
 * on Dispose.
 */
using System;
using Daldevel.Posix;
using Daldevel.Rdp.Native;

namespace Daldevel.RemoteConnections
{
	public class SharedMemoryBuffer : IMemoryBuffer
	{
		const int O_ReadOnly = 0;
		const int O_ReadWrite = 2;

		private bool unlink;

		private SharedMemoryBuffer()
		{
			Lock = new object();
		}

		#region Fields

		public nint Handle { get; private set; }
		public object Lock { get; private set; }
		public string Name { get; private set; }
		public int Size { get; private set; }
		public bool SurfaceBacked => false;

		#endregion

		#region Methods

		public static IMemoryBuffer NewInstanceCreate(string name, int size)
		{
			if (size <= 0) return null;

			SharedMemoryBuffer instance = new SharedMemoryBuffer();
			instance.Size = size;
			instance.unlink = true;
			// POSIX shared memory names begin with a slash, so "abc" becomes "/abc"; Dispose uses
			// this same Name.
			instance.Name = "/" + name;

			if(!NativeRdp.CreateSharedBuffer(instance.Name, instance.Size))
			{
				return null;
			}

			int fd = SystemCall.shm_open(instance.Name, O_ReadWrite);

			if(fd < 0)
			{
				// The segment was already created, so it is destroyed before returning null.
				NativeRdp.DestroySharedBuffer(instance.Name);
				return null;
			}

			instance.Handle = SystemCall.mmap(IntPtr.Zero, (ulong) size, MmapProts.PROT_READ | MmapProts.PROT_WRITE, MmapFlags.MAP_SHARED, fd, 0);

			if(instance.Handle == IntPtr.Zero)
			{
				SystemCall.close(fd);
				NativeRdp.DestroySharedBuffer(instance.Name);
				return null;
			}

			// The mapping keeps the segment reachable after the descriptor is closed.
			SystemCall.close(fd);

			return instance;
		}

		public static IMemoryBuffer NewInstanceRead(string name, int size)
		{
			if(size <= 0) return null;

			SharedMemoryBuffer instance = new SharedMemoryBuffer();
			instance.Size = size;
			instance.Name = "/" + name;
			int fd = SystemCall.shm_open(instance.Name, O_ReadOnly);

			if(fd < 0)
			{
				return null;
			}

			instance.Handle = SystemCall.mmap(IntPtr.Zero, (ulong) size, MmapProts.PROT_READ, MmapFlags.MAP_SHARED, fd, 0);

			if(instance.Handle == IntPtr.Zero)
			{
				SystemCall.close(fd);
				return null;
			}

			SystemCall.close(fd);

			return instance;
		}

		/// <summary>
		/// Unmaps the memory and sets Size to 0; the named segment is destroyed only for the
		/// creating instance.
		/// </summary>
		public void Dispose()
		{
			if(Handle != IntPtr.Zero)
			{
				SystemCall.munmap(Handle, (ulong) Size);
				Size = 0;
			}

			if(unlink)
				NativeRdp.DestroySharedBuffer(Name);
		}

		#endregion
	}
}
