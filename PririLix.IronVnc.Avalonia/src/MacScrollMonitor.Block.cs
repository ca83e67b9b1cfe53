using System.Runtime.InteropServices;

namespace PririLix.IronVnc.Avalonia;

internal static partial class MacScrollMonitor
{
    /// <summary>
    /// Builds, once, the global Objective-C block AppKit's monitor calls (isa, flags, reserved,
    /// invoke, descriptor; the descriptor holds reserved and size) and registers the NSEvent
    /// selectors <see cref="Invoke"/> reads.
    /// </summary>
    private static unsafe void EnsureBlockBuilt()
    {
        if (s_blockPtr != IntPtr.Zero)
        {
            return;
        }

        s_selDeltaX = sel_registerName("deltaX");
        s_selDeltaY = sel_registerName("deltaY");
        s_selHasPrecise = sel_registerName("hasPreciseScrollingDeltas");
        s_selScrollingDeltaX = sel_registerName("scrollingDeltaX");
        s_selScrollingDeltaY = sel_registerName("scrollingDeltaY");
        s_selPhase = sel_registerName("phase");
        s_selMomentumPhase = sel_registerName("momentumPhase");

        s_descriptorPtr = Marshal.AllocHGlobal(16);
        Marshal.WriteInt64(s_descriptorPtr, 0, 0);
        Marshal.WriteInt64(s_descriptorPtr, 8, BlockLiteralSize);

        var block = Marshal.AllocHGlobal(BlockLiteralSize);
        Marshal.WriteIntPtr(block, 0, dlsym(RtldDefault, "_NSConcreteGlobalBlock"));
        Marshal.WriteInt32(block, 8, BLOCK_IS_GLOBAL);
        Marshal.WriteInt32(block, 12, 0);
        Marshal.WriteIntPtr(block, 16, (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, IntPtr>)&Invoke);
        Marshal.WriteIntPtr(block, 24, s_descriptorPtr);
        s_blockPtr = block;
    }
}
