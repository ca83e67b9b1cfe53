/*
 * Callback that may rewrite username, password and domain in place and returns a bool.
 */
namespace Daldevel.RemoteConnections;

public delegate bool OnAuthentication(ref string username, ref string password, ref string domain);
