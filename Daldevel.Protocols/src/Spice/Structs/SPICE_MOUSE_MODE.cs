namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// Mouse modes: the server moves its own pointer from relative motion, or the client sends
/// absolute positions and draws the pointer itself.
/// </summary>
internal static class SPICE_MOUSE_MODE
{
    public const uint SPICE_MOUSE_MODE_SERVER = 1;
    public const uint SPICE_MOUSE_MODE_CLIENT = 2;
}
