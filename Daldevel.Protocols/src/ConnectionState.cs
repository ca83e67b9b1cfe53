/*
 * Four lifecycle states; Disconnected is 0, the default of an unset field.
 */
namespace Daldevel.Protocols;

public enum ConnectionState
{
    Disconnected = 0,
    Connecting = 1,
    Connected = 2,
    Disconnecting = 3,
}
