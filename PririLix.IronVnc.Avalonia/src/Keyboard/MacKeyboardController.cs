/*
 * Captures macOS key events for a VNC session through a single AppKit local event monitor, built
 * from raw Objective-C runtime calls, and routes each key-down, key-up and modifier-change event
 * to registered callbacks before AppKit acts on it. MacKeyboardController registers its
 * HandleEvent while capture is enabled and passes the event data to a MacKeyTranslator. The
 * monitor is static state shared by every registration: the first Register installs it and
 * disposing the last registration removes and releases it. A callback returning true makes the
 * monitor hand nil back to AppKit, so the keystroke goes no further.
 */
using Daldevel.IronVnc;

using PririLix.IronVnc.Core;
using PririLix.IronVnc.Core.Keyboard;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PririLix.IronVnc.Avalonia.Keyboard;

internal sealed class MacKeyboardController : IKeyboardController
{
    private readonly MacKeyTranslator _translator;
    private readonly Func<bool> _isCaptureAllowed;
    private IDisposable? _registration;

    public MacKeyboardController(
        VncSession session,
        VncKeyboard keyboard,
        Func<bool> isCaptureAllowed,
        (NamedKey Key, KeyLocation Location)? ctrlOverride,
        (NamedKey Key, KeyLocation Location)? altOverride,
        (NamedKey Key, KeyLocation Location)? shiftOverride,
        (NamedKey Key, KeyLocation Location)? commandOverride)
    {
        _translator = new(
            keyboard,
            session,
            ctrlOverride,
            altOverride,
            shiftOverride,
            commandOverride);
        _isCaptureAllowed = isCaptureAllowed;
    }

    public void EnableCapture()
    {
        // The guard makes EnableCapture idempotent; a second registration would otherwise be lost,
        // never disposed, and keep the shared monitor installed after DisableCapture.
        if (_registration is null)
        {
            _registration = MacKeyboardMonitor.Register(HandleEvent);
        }
    }

    public void DisableCapture()
    {
        _registration?.Dispose();
        _registration = null;
        // The translator is reset only after the callback is unregistered, so no further event can
        // rebuild its state while it is being cleared.
        _translator.Reset();
    }

    public void Dispose() => DisableCapture();

    private bool HandleEvent(
        ulong eventType,
        ushort keyCode,
        ulong modifierFlags,
        string? characters,
        string? charactersIgnoringModifiers)
    {
        // Returning false lets later callbacks see the event and otherwise hands it back to AppKit
        // unchanged.
        if (!_isCaptureAllowed())
        {
            return false;
        }

        // The translator's result is not consulted: while capture is allowed every key and
        // modifier event is consumed, and any other event type passes through.
        switch (eventType)
        {
            case MacKeyboardMonitor.NSEventTypeFlagsChanged:
                _translator.HandleFlagsChanged(keyCode, modifierFlags);
                return true;
            case MacKeyboardMonitor.NSEventTypeKeyDown:
                _translator.HandleKeyDown(keyCode, characters, charactersIgnoringModifiers, modifierFlags);
                return true;
            case MacKeyboardMonitor.NSEventTypeKeyUp:
                _translator.HandleKeyUp(keyCode, characters, charactersIgnoringModifiers, modifierFlags);
                return true;
            default:
                return false;
        }
    }
}

/// <summary>
/// Swallows key events delivered to this process's windows by watching them before
/// AppKit acts on them.
///
/// NSEvent.addLocalMonitorForEvents hands the monitor the NSEvent before AppKit
/// dispatches it, so returning nil keeps AppKit from acting on the keystroke.
/// </summary>
internal static partial class MacKeyboardMonitor
{
    // NSEventType, stable across AppKit releases.
    internal const ulong NSEventTypeKeyDown = 10;
    internal const ulong NSEventTypeKeyUp = 11;
    internal const ulong NSEventTypeFlagsChanged = 12;

    // NSEventMask is the event type's own bit.
    private const ulong NSEventMaskKeyDown = 1UL << 10;
    private const ulong NSEventMaskKeyUp = 1UL << 11;
    private const ulong NSEventMaskFlagsChanged = 1UL << 12;
    /// <summary>
    /// The three bits combine to 0x1C00, which is 7168.
    /// </summary>
    private const ulong Mask = NSEventMaskKeyDown | NSEventMaskKeyUp | NSEventMaskFlagsChanged;

    // Objective-C block flags: a global block is never copied, so there is nothing to
    // balance and no helper functions to supply.
    private const int BLOCK_IS_GLOBAL = 1 << 28;
    /// <summary>
    /// A block literal is an isa pointer, an int of flags, a reserved int, the invoke pointer and
    /// the descriptor pointer: 8 + 4 + 4 + 8 + 8 = 32 bytes on a 64-bit process.
    /// </summary>
    private const int BlockLiteralSize = 32;

    /// <summary>
    /// Zero means no monitor is installed; Register checks it to decide whether to install one.
    /// </summary>
    private static nint s_monitor;
    private static nint s_blockPtr;     // never freed
    private static nint s_descriptorPtr;

    /// <summary>
    /// Invoke sends these selectors to every event, so they must be registered before the monitor
    /// can fire.
    /// </summary>
    private static nint s_selType;
    private static nint s_selKeyCode;
    private static nint s_selModifierFlags;
    private static nint s_selCharacters;
    private static nint s_selCharactersIgnoringModifiers;
    private static nint s_selUTF8String;

    /// <summary>
    /// On macOS RTLD_DEFAULT is the handle value -2, which makes dlsym search every loaded image.
    /// </summary>
    private static readonly nint RtldDefault = new(-2);

    /// <summary>
    /// Callbacks run in registration order, and the first one returning true consumes the event.
    /// </summary>
    private static readonly List<KeyCallback> s_callbacks = new();

    private const string Objc = "/usr/lib/libobjc.A.dylib";

    [DllImport(Objc)]
    private static extern nint objc_getClass(string name);

    [DllImport(Objc)]
    private static extern nint sel_registerName(string name);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern nint Send(nint receiver, nint selector);

    // objc_msgSend cast to the signature of each call.
    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern nint SendMaskBlock(nint receiver, nint selector, ulong mask, nint block);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern void SendId(nint receiver, nint selector, nint arg);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern ushort SendUShort(nint receiver, nint selector);

    [DllImport(Objc, EntryPoint = "objc_msgSend")]
    private static extern nuint SendNUInt(nint receiver, nint selector);

    [DllImport("/usr/lib/libSystem.dylib")]
    private static extern nint dlsym(nint handle, string symbol);

    /// <summary>
    /// Runs <paramref name="callback"/> for each key event before AppKit routes it. Return
    /// true from the callback to consume the event.
    /// </summary>
    public static IDisposable? Register(KeyCallback callback)
    {
        if (!OperatingSystem.IsMacOS())
        {
            // AppKit exists only on macOS.
            return null;
        }

        // Once the last registration is disposed s_monitor is zeroed, so a later Register installs
        // a fresh monitor.
        if (s_monitor == nint.Zero)
        {
            InstallMonitor();
        }
        s_callbacks.Add(callback);
        return new Registration(callback);
    }

    private static void InstallMonitor()
    {
        EnsureBlockBuilt();

        nint ns = objc_getClass("NSEvent");
        nint addMonitor = sel_registerName("addLocalMonitorForEventsMatchingMask:handler:");
        nint monitor = SendMaskBlock(ns, addMonitor, Mask, s_blockPtr);

        // Keep our own reference to the returned monitor.
        s_monitor = Send(monitor, sel_registerName("retain"));
    }

    /// <summary>
    /// Cdecl and UnmanagedCallersOnly let this method serve as the block's invoke pointer; by the
    /// block ABI the block itself arrives first, and the returned pointer is the event AppKit will
    /// dispatch.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    private static nint Invoke(nint block, nint theEvent)
    {
        try
        {
            // A nil event or an empty callback list is passed straight back to AppKit.
            if (theEvent == nint.Zero || s_callbacks.Count == 0)
            {
                return theEvent;
            }

            ulong eventType = SendNUInt(theEvent, s_selType);
            ushort keyCode = SendUShort(theEvent, s_selKeyCode);
            ulong modifierFlags = SendNUInt(theEvent, s_selModifierFlags);

            string? characters = null;
            string? charactersIgnoringModifiers = null;
            // Flags-changed events carry no characters, and AppKit raises an exception when
            // characters is asked of one.
            if (eventType != NSEventTypeFlagsChanged)
            {
                characters = NSStringToManaged(Send(theEvent, s_selCharacters));
                charactersIgnoringModifiers = NSStringToManaged(Send(theEvent, s_selCharactersIgnoringModifiers));
            }

            for (int i = 0; i < s_callbacks.Count; i++)
            {
                if (s_callbacks[i](eventType, keyCode, modifierFlags, characters, charactersIgnoringModifiers))
                {
                    return nint.Zero;
                }
            }

            return theEvent;
        }
        catch
        {
            // An exception may not propagate out of an Objective-C callback — that is what
            // terminates the process.
            return theEvent;
        }
    }

    /// <summary>
    /// UTF8String yields a C string owned by the NSString, so it is copied into a managed string
    /// right away; a nil string or pointer gives null.
    /// </summary>
    private static string? NSStringToManaged(nint nsString)
    {
        if (nsString == nint.Zero)
        {
            return null;
        }

        nint utf8 = Send(nsString, s_selUTF8String);
        return utf8 == nint.Zero ? null : Marshal.PtrToStringUTF8(utf8);
    }

    private static void Unregister(KeyCallback callback)
    {
        // Remove fails when the callback was never registered, and the monitor stays while others
        // remain: with two controllers registered, disposing one leaves a count of 1.
        if (!s_callbacks.Remove(callback) || s_callbacks.Count > 0)
        {
            return;
        }

        if (s_monitor != nint.Zero)
        {
            // removeMonitor stops delivery, and release balances the retain taken in
            // InstallMonitor.
            SendId(objc_getClass("NSEvent"), sel_registerName("removeMonitor:"), s_monitor);
            Send(s_monitor, sel_registerName("release"));
            s_monitor = nint.Zero;
        }
    }

    private sealed class Registration : IDisposable
    {
        private readonly KeyCallback _callback;
        private bool _disposed;

        public Registration(KeyCallback callback)
        {
            _callback = callback;
        }

        public void Dispose()
        {
            // Without the flag a second Dispose would call List.Remove again, which drops the
            // first matching entry, possibly another registration of the same delegate.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            Unregister(_callback);
        }
    }

    /// <returns>true to consume the event.</returns>
    internal delegate bool KeyCallback(
        ulong eventType,
        ushort keyCode,
        ulong modifierFlags,
        string? characters,
        string? charactersIgnoringModifiers);
}
