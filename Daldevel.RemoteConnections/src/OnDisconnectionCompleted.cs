/*
 * Argument-free callback type behind the session's OnDisconnectionCompleted property.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnDisconnectionCompleted();
