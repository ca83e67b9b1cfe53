/*
 * Pairs a cursor's long id and data with its NSCursor and its memory buffer.
 */
using AppKit;

namespace Daldevel.RemoteConnections;

public struct RDPCursor
{
    public long id;
    public long data;
    public NSCursor cursor;
    public IMemoryBuffer buffer;
}
