/*
 * Callback that maps a request string to a returned response string.
 */
namespace Daldevel.RemoteConnections;

public delegate string OnPreAuthentication(string request);
