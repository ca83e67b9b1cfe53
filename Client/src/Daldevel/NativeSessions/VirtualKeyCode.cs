namespace Daldevel.NativeSessions;

/// <summary>
/// A Windows virtual key code, sent to the session as it is (RDPControl casts the key's code to it).
/// </summary>
public enum VirtualKeyCode : uint
{
}
