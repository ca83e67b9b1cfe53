/*
 * Keyboard constants for one server variant: both Alt keys share one keysym, and lock keys are not
 * forwarded.
 */
namespace PririLix.IronVnc.Core.Keyboard;

public sealed class ArdVncKeyboardVariant : IVncKeyboardVariant
{
    public uint LeftAltKeysym => 0xFFE7;
    public uint RightAltKeysym => 0xFFE7;
    public uint[] CtrlAltDeleteSequence => new uint[] { 0xFFEB, 0xFFE7, 0xFF1B };
    public bool ForwardLockKeys => false;
}
