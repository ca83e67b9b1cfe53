/*
 * Argument-free callback type used by the session's OnDefaultCursor property.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnDefaultCursor();
