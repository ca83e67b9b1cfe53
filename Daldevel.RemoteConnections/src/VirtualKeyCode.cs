namespace Daldevel.RemoteConnections;

/// <summary>
/// Windows virtual key codes of the lock keys.
/// </summary>
public enum VirtualKeyCode : ushort
{
    KANA = 0x15,
    NUMLOCK = 0x90,
    SCROLL = 0x91,
}
