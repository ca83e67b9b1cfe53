/*
 * Callback that receives a cursor id, a data value, position, size and hotspot coordinates.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnNewCursor(long id, long data, uint x, uint y, uint w, uint h, uint hotX, uint hotY);
