/*
 * Declares a callback that takes no arguments and returns nothing.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnClientConnected();
