/*
 * The same keysyms as the standard variant, but this variant forwards lock keys.
 */
namespace PririLix.IronVnc.Core.Keyboard;

public sealed class VmrcVncKeyboardVariant : IVncKeyboardVariant
{
    public uint LeftAltKeysym => 0xFFE9;
    public uint RightAltKeysym => 0xFFEA;
    public uint[] CtrlAltDeleteSequence => new uint[] { 0xFFE3, 0xFFE9, 0xFFFF };
    public bool ForwardLockKeys => true;
}
