/*
 * Default keyboard constants: separate left and right Alt keysyms, a fresh three-key sequence
 * array on each get, and lock keys not forwarded.
 */
namespace PririLix.IronVnc.Core.Keyboard;

public sealed class StandardVncKeyboardVariant : IVncKeyboardVariant
{
    public uint LeftAltKeysym => 0xFFE9;
    public uint RightAltKeysym => 0xFFEA;
    public uint[] CtrlAltDeleteSequence => new uint[] { 0xFFE3, 0xFFE9, 0xFFFF };
    public bool ForwardLockKeys => false;
}
