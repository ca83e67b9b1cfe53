using System;
using System.Runtime.InteropServices;

namespace Daldevel.NativeSessions;

/// <summary>
/// A buffer the sandboxed helper shares in POSIX shared memory ("/" + name), mapped here read-only: the frame
/// buffer under the process ID, a cursor image under its id. It is a flat region of 4-byte pixels.
/// </summary>
public class SharedMemoryBuffer : IMemoryBuffer
{
    private const int O_RDONLY = 0;
    private const int PROT_READ = 1;
    private const int MAP_SHARED = 1;

    private SharedMemoryBuffer()
    {
    }

    public IntPtr Handle { get; private set; }

    public int Size { get; private set; }

    public int Width => Size / 4;

    public int Height => 1;

    public int Stride => Size;

    /// <summary>
    /// Maps the helper's object of that name; null when it does not exist (yet) or size is not positive.
    /// </summary>
    public static IMemoryBuffer NewInstanceRead(string name, int size)
    {
        if (size <= 0)
        {
            return null;
        }

        int fd = shm_open("/" + name, O_RDONLY, 0);

        if (fd < 0)
        {
            return null;
        }

        IntPtr handle = mmap(IntPtr.Zero, (UIntPtr)size, PROT_READ, MAP_SHARED, fd, IntPtr.Zero);
        // The mapping stays valid after the descriptor is closed.
        close(fd);

        if (handle == new IntPtr(-1))
        {
            return null;
        }

        return new SharedMemoryBuffer { Handle = handle, Size = size };
    }

    public void Dispose()
    {
        if (Handle != IntPtr.Zero)
        {
            munmap(Handle, (UIntPtr)Size);
            Handle = IntPtr.Zero;
        }
    }

    [DllImport("libc", CharSet = CharSet.Ansi)]
    private static extern int shm_open(string name, int oflag, uint mode);

    [DllImport("libc")]
    private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

    [DllImport("libc")]
    private static extern int munmap(IntPtr addr, UIntPtr length);

    [DllImport("libc")]
    private static extern int close(int fd);
}
