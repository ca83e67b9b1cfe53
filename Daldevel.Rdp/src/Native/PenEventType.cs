namespace Daldevel.Rdp.Native;

/// <summary>
/// Pen event flags, handed to the engine as their number.
/// </summary>
[Flags]
public enum PenEventType : uint
{
}
