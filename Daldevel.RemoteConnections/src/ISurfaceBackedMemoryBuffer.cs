/*
 * Gives access to an IOSurface, its row stride, and locking that takes a read-only flag.
 */
namespace Daldevel.RemoteConnections;

public interface ISurfaceBackedMemoryBuffer {
    int Stride { get; }
    IOSurface.IOSurface Surface { get; }

    void LockSurface(bool readOnly);
    void UnlockSurface(bool readOnly);
}
