/*
 * Installs a Windows low-level keyboard hook while capture is on and sends each key-down and
 * key-up message to a WindowsKeyTranslator, which decides whether the key is kept from the local
 * system. EnableCapture re-reads the lock-key toggles before hooking; DisableCapture unhooks and
 * then resets the translator so keys still held on the remote are released.
 */
using System.Runtime.InteropServices;
using PririLix.IronVnc.Core;

namespace PririLix.IronVnc.Avalonia.Keyboard;

internal sealed class WindowsKeyboardController : Core.Keyboard.IKeyboardController, IDisposable
{
    private static readonly nint ModuleHandle = Win32Keyboard.GetModuleHandle(null!);

    private readonly WindowsKeyTranslator _translator;
    private readonly Func<bool> _isCaptureAllowed;
    private readonly Win32Keyboard.LowLevelKeyboardProc _proc;
    private nint _hook;

    public WindowsKeyboardController(
        VncSession session,
        Core.Keyboard.VncKeyboard keyboard,
        Func<bool> isCaptureAllowed,
        ModifierOverrides? overrides = null)
    {
        _translator = new WindowsKeyTranslator(keyboard, session, overrides);
        _isCaptureAllowed = isCaptureAllowed;
        // Keeping the delegate in a field stops it from being garbage-collected while native code
        // holds the hook.
        _proc = HookCallback;
    }

    public void EnableCapture()
    {
        // A second call while hooked returns early, so only one hook is installed.
        if (_hook != nint.Zero)
        {
            return;
        }

        _translator.OnFocusGained();
        _hook = Win32Keyboard.SetWindowsHookEx(
            Win32Keyboard.WH_KEYBOARD_LL,
            _proc,
            ModuleHandle,
            0);
    }

    public void DisableCapture()
    {
        if (_hook != nint.Zero)
        {
            Win32Keyboard.UnhookWindowsHookEx(_hook);
            _hook = nint.Zero;
        }

        // Reset runs even when no hook was installed.
        _translator.Reset();
    }

    public void Dispose() => DisableCapture();

    private nint HookCallback(int nCode, nint wParam, nint lParam)
    {
        // A negative nCode, or capture not allowed, passes the message straight on untouched.
        if (nCode >= 0 && _isCaptureAllowed())
        {
            var info = Marshal.PtrToStructure<Win32Keyboard.KBDLLHOOKSTRUCT>(lParam);
            var message = (int)wParam;

            const uint LlkhfExtended = 0x01;
            var isExtended = (info.flags & LlkhfExtended) != 0;

            var suppress = false;
            switch (message)
            {
                case Win32Keyboard.WM_KEYDOWN:
                case Win32Keyboard.WM_SYSKEYDOWN:
                    suppress = _translator.HandleKeyDown(info.vkCode, info.scanCode, isExtended);
                    break;
                case Win32Keyboard.WM_KEYUP:
                case Win32Keyboard.WM_SYSKEYUP:
                    suppress = _translator.HandleKeyUp(info.vkCode, info.scanCode, isExtended);
                    break;
            }

            if (suppress)
            {
                // A nonzero return swallows the key, so the local system never sees it.
                return new IntPtr(1);
            }
        }

        return Win32Keyboard.CallNextHookEx(_hook, nCode, wParam, lParam);
    }
}
