/*
 * Callback that takes the long id of a cursor, as OnNewCursor supplies.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnSetCursor(long id);
