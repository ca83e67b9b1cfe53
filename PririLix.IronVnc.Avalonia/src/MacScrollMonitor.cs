/*
 * Installs one process-wide AppKit local event monitor for scroll-wheel events and forwards each
 * event's line deltas, precise point deltas and gesture phases to a managed callback, which can
 * swallow the event. Install stores the callback in static state, makes sure the native block
 * exists, registers it through the Objective-C runtime and retains the returned monitor. Invoke
 * reads that static state on every event. Disposing the returned Remover unregisters and releases
 * the monitor and clears the callback, after which Install can run again.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PririLix.IronVnc.Avalonia;

/// <summary>
/// Observes scroll-wheel events before Avalonia's window dispatch.
/// </summary>
internal static partial class MacScrollMonitor
{
    /// <summary>
    /// Return true to consume the event so the application never sees it; return false to let it
    /// continue. The phase values are the raw NSEvent phase integers narrowed to 32 bits.
    /// </summary>
    internal delegate bool ScrollCallback(
        short deltaX, short deltaY,
        int pointDeltaX, int pointDeltaY,
        uint scrollPhase, uint momentumPhase);

    /// <summary>
    /// Event mask with only bit 22 set, the scroll-wheel event type, so the monitor fires for no
    /// other event kind.
    /// </summary>
    private const ulong NSEventMaskScrollWheel = 1UL << 22;
    private const int BLOCK_IS_GLOBAL = 1 << 28;
    private const int BlockLiteralSize = 32;

    private const string Objc = "/usr/lib/libobjc.A.dylib";

    /// <summary>
    /// The RTLD_DEFAULT pseudo-handle on macOS, which makes dlsym search every loaded image.
    /// </summary>
    private static readonly IntPtr RtldDefault = new(-2);

    private static ScrollCallback? s_callback;
    private static IntPtr s_monitor;
    private static IntPtr s_blockPtr;
    private static IntPtr s_descriptorPtr;
    private static IntPtr s_selHasPrecise;
    private static IntPtr s_selScrollingDeltaX;
    private static IntPtr s_selScrollingDeltaY;
    private static IntPtr s_selDeltaX;
    private static IntPtr s_selDeltaY;
    private static IntPtr s_selPhase;
    private static IntPtr s_selMomentumPhase;

    [DllImport(Objc, EntryPoint = "objc_getClass")]
    private static extern IntPtr objc_getClass(string name);

    [DllImport(Objc, EntryPoint = "sel_registerName")]
    private static extern IntPtr sel_registerName(string name);

    /// <summary>
    /// objc_msgSend is bound several times with different managed signatures because each binding
    /// has to match the argument and return types of the message it sends.
    /// </summary>
    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern IntPtr Send(IntPtr receiver, IntPtr selector);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern IntPtr SendMaskBlock(IntPtr receiver, IntPtr selector, ulong mask, IntPtr block);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern void SendId(IntPtr receiver, IntPtr selector, IntPtr arg);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern double SendDouble(IntPtr receiver, IntPtr selector);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern byte SendBool(IntPtr receiver, IntPtr selector);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern IntPtr SendNInt(IntPtr receiver, IntPtr selector);

    [DllImport("/usr/lib/libSystem.dylib", EntryPoint = "dlsym")]
    private static extern IntPtr dlsym(IntPtr handle, string symbol);

    public static IDisposable? Install(ScrollCallback callback)
    {
        // Returns null rather than adding a second monitor, so only the first caller's callback is
        // active until its Remover is disposed.
        if (!OperatingSystem.IsMacOS() || s_monitor != IntPtr.Zero)
        {
            return null;
        }

        s_callback = callback;
        // The block pointer must exist before it is passed to the registration call below.
        EnsureBlockBuilt();

        var classNSEvent = objc_getClass("NSEvent");
        var selAddLocalMonitor = sel_registerName("addLocalMonitorForEventsMatchingMask:handler:");
        // The monitor object returned by the registration is retained so it stays alive until
        // Uninstall removes and releases it.
        s_monitor = Send(
            SendMaskBlock(classNSEvent, selAddLocalMonitor, NSEventMaskScrollWheel, s_blockPtr),
            sel_registerName("retain"));

        return new Remover();
    }

    /// <summary>
    /// AppKit calls this for each matching event and delivers whatever pointer it returns, so
    /// returning IntPtr.Zero drops the event.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
    private static IntPtr Invoke(IntPtr block, IntPtr theEvent)
    {
        // An exception cannot cross an UnmanagedCallersOnly boundary without ending the process,
        // so any failure passes the event through unchanged.
        try
        {
            var callback = s_callback;
            if (callback is null || theEvent == IntPtr.Zero)
            {
                return theEvent;
            }

            var deltaX = ToI16(SendDouble(theEvent, s_selDeltaX));
            var deltaY = ToI16(SendDouble(theEvent, s_selDeltaY));

            var pointX = 0;
            var pointY = 0;
            // Point deltas are read only when the event reports precise scrolling deltas;
            // otherwise they stay 0.
            if (SendBool(theEvent, s_selHasPrecise) != 0)
            {
                pointX = (int)Math.Round(SendDouble(theEvent, s_selScrollingDeltaX));
                pointY = (int)Math.Round(SendDouble(theEvent, s_selScrollingDeltaY));
            }

            // The NSInteger results arrive pointer-sized, so they are cast through long before
            // being narrowed to uint.
            var phase = (uint)(long)SendNInt(theEvent, s_selPhase);
            var momentum = (uint)(long)SendNInt(theEvent, s_selMomentumPhase);

            return callback(deltaX, deltaY, pointX, pointY, phase, momentum)
                ? IntPtr.Zero
                : theEvent;
        }
        catch
        {
            return theEvent;
        }
    }

    /// <summary>
    /// Rounds, then clamps to the short range. For example, 40000.7 rounds to 40001 and clamps to
    /// 32767, and -2.5 rounds to -2 under the default to-even rounding.
    /// </summary>
    private static short ToI16(double value) =>
        (short)Math.Clamp((int)Math.Round(value), short.MinValue, short.MaxValue);

    /// <summary>
    /// Zeroing s_monitor after removal and release is what lets a later Install pass its guard.
    /// </summary>
    private static void Uninstall()
    {
        if (s_monitor != IntPtr.Zero)
        {
            SendId(objc_getClass("NSEvent"), sel_registerName("removeMonitor:"), s_monitor);
            Send(s_monitor, sel_registerName("release"));
            s_monitor = IntPtr.Zero;
        }

        s_callback = null;
    }

    private sealed class Remover : IDisposable
    {
        /// <summary>
        /// Makes Dispose idempotent, so a repeated call cannot send removeMonitor: or release
        /// twice.
        /// </summary>
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            Uninstall();
        }
    }
}
