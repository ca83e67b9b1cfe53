/*
 * Keyboard constants with distinct left and right Alt keysyms; each get of the sequence returns a
 * new array.
 */
namespace PririLix.IronVnc.Core.Keyboard;

public sealed class QemuVncKeyboardVariant : IVncKeyboardVariant
{
    public uint LeftAltKeysym => 0xFFE9;
    public uint RightAltKeysym => 0xFFEA;
    public uint[] CtrlAltDeleteSequence => new uint[] { 0xFFE3, 0xFFE9, 0xFFFF };
    public bool ForwardLockKeys => false;
}
