using System.Runtime.InteropServices;

namespace PririLix.IronVnc.Avalonia.Keyboard;

internal static partial class MacKeyboardMonitor
{
    /// <summary>
    /// Builds, once, the global Objective-C block AppKit's monitor calls (isa, flags, reserved,
    /// invoke, descriptor; the descriptor holds reserved and size) and registers the NSEvent and
    /// NSString selectors <see cref="Invoke"/> reads.
    /// </summary>
    private static unsafe void EnsureBlockBuilt()
    {
        if (s_blockPtr != nint.Zero)
        {
            return;
        }

        s_selType = sel_registerName("type");
        s_selKeyCode = sel_registerName("keyCode");
        s_selModifierFlags = sel_registerName("modifierFlags");
        s_selCharacters = sel_registerName("characters");
        s_selCharactersIgnoringModifiers = sel_registerName("charactersIgnoringModifiers");
        s_selUTF8String = sel_registerName("UTF8String");

        s_descriptorPtr = Marshal.AllocHGlobal(16);
        Marshal.WriteInt64(s_descriptorPtr, 0, 0);
        Marshal.WriteInt64(s_descriptorPtr, 8, BlockLiteralSize);

        var block = Marshal.AllocHGlobal(BlockLiteralSize);
        Marshal.WriteIntPtr(block, 0, dlsym(RtldDefault, "_NSConcreteGlobalBlock"));
        Marshal.WriteInt32(block, 8, BLOCK_IS_GLOBAL);
        Marshal.WriteInt32(block, 12, 0);
        Marshal.WriteIntPtr(block, 16, (nint)(delegate* unmanaged[Cdecl]<nint, nint, nint>)&Invoke);
        Marshal.WriteIntPtr(block, 24, s_descriptorPtr);
        s_blockPtr = block;
    }
}
