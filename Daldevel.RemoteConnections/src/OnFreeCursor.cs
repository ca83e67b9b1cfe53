/*
 * Takes a long cursor id, like OnNewCursor and OnSetCursor, and returns a long.
 */
namespace Daldevel.RemoteConnections;

public delegate long OnFreeCursor(long id);
