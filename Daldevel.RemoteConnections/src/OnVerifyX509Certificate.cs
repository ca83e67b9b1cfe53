/*
 * Callback that receives certificate data, a host name, a port and flags, and returns an int.
 */
namespace Daldevel.RemoteConnections;

public delegate int OnVerifyX509Certificate(string data, string hostname, int port, uint flags);
