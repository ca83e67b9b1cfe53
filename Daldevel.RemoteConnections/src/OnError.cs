/*
 * Callback that receives an int code, the same parameter type GetErrorInfoString accepts.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnError(int code);
