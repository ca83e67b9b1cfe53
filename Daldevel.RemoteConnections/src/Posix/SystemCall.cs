using System.Runtime.InteropServices;

namespace Daldevel.Posix;

[Flags]
public enum MmapProts
{
    PROT_NONE = 0,
    PROT_READ = 1,
    PROT_WRITE = 2,
}

[Flags]
public enum MmapFlags
{
    MAP_SHARED = 1,
}

/// <summary>
/// The libc calls that map POSIX shared memory. Failures come back as the C calls give them,
/// except mmap, which gives a zero pointer instead of MAP_FAILED.
/// </summary>
public static class SystemCall
{
    private const string Libc = "libc";

    [DllImport(Libc, EntryPoint = "shm_open", SetLastError = true)]
    private static extern int shm_open(string name, int oflag, uint mode);

    [DllImport(Libc, EntryPoint = "mmap", SetLastError = true)]
    private static extern nint mmap_native(nint addr, nuint length, int prot, int flags, int fd, long offset);

    [DllImport(Libc, EntryPoint = "munmap", SetLastError = true)]
    public static extern int munmap(nint addr, ulong length);

    [DllImport(Libc, EntryPoint = "close", SetLastError = true)]
    public static extern int close(int fd);

    public static int shm_open(string name, int oflag) => shm_open(name, oflag, 0);

    public static nint mmap(nint addr, ulong length, MmapProts prot, MmapFlags flags, int fd, long offset)
    {
        var result = mmap_native(addr, (nuint)length, (int)prot, (int)flags, fd, offset);
        return result == -1 ? IntPtr.Zero : result;
    }
}
