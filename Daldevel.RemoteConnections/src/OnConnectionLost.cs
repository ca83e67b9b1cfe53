/*
 * Argument-free callback type behind the session's OnConnectionLost property.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnConnectionLost();
