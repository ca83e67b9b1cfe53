/*
 * Describes a native memory region through its handle, size, a lock object and whether a surface
 * backs it.
 */
namespace Daldevel.RemoteConnections;

public interface IMemoryBuffer {
    nint Handle { get; }
    object Lock { get; }
    int Size { get; }
    bool SurfaceBacked { get; }
    void Dispose();
}
