/*
 * Callback that may set the PIN string by reference and returns a bool.
 */
namespace Daldevel.RemoteConnections;

public delegate bool OnPinRequest(ref string pin);
