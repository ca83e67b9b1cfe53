using System;
using System.Runtime.InteropServices;
using System.Threading;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The send-key service Kernel hands out: types text into the window that has the keyboard focus, as
    /// keyboard events posted through CoreGraphics. A sequence takes the tree's forms: the entry's variables
    /// (the password ones only when allowed), "{ENTER}" or a line feed for the Return key, "{DELAY}" for the
    /// command pause; every other character is typed as it is.
    /// </summary>
    public class SendKeyService : ISendKeyService
    {
        private const string ApplicationServices = "/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices";

        // kVK_Return, kCGHIDEventTap.
        private const ushort ReturnKey = 36;
        private const int HidEventTap = 0;

        [DllImport(ApplicationServices)]
        private static extern IntPtr CGEventCreateKeyboardEvent(IntPtr source, ushort virtualKey, [MarshalAs(UnmanagedType.I1)] bool keyDown);

        [DllImport(ApplicationServices)]
        private static extern void CGEventKeyboardSetUnicodeString(IntPtr keyboardEvent, nuint length, ushort[] text);

        [DllImport(ApplicationServices)]
        private static extern void CGEventPost(int tap, IntPtr keyboardEvent);

        [DllImport(ApplicationServices)]
        private static extern void CFRelease(IntPtr value);

        public string ServiceName => "SendKeyService";

        public void Send(string keys) => Send(keys, 0, 0, null, false);

        public void Send(string sequence, int delay, int commandDelay, Connection connection, bool includePassword)
        {
            if (string.IsNullOrEmpty(sequence))
                return;

            var text = VariableManager.ReplaceVariables(sequence, connection, 0, includePassword);
            var index = 0;

            while (index < text.Length)
            {
                if (string.CompareOrdinal(text, index, "{ENTER}", 0, 7) == 0)
                {
                    PostKey(ReturnKey, null);
                    index += 7;
                }
                else if (string.CompareOrdinal(text, index, "{DELAY}", 0, 7) == 0)
                {
                    Thread.Sleep(Math.Max(commandDelay, 0));
                    index += 7;
                    continue;
                }
                else if (text[index] == '\r' || text[index] == '\n')
                {
                    // A CRLF pair is one Return.
                    PostKey(ReturnKey, null);
                    index += text[index] == '\r' && index + 1 < text.Length && text[index + 1] == '\n' ? 2 : 1;
                }
                else
                {
                    PostKey(0, text[index]);
                    index++;
                }

                if (delay > 0)
                    Thread.Sleep(delay);
            }
        }

        public void SendEnter() => PostKey(ReturnKey, null);

        /// <summary>
        /// Hiding the application hands the focus back to the window that had it before.
        /// </summary>
        public void SendFocusPreviousWindows() => NSApplication.SharedApplication.Hide(null);

        /// <summary>
        /// Each macro is typed into the session's view (focused first when given), with the command pause between
        /// macros. The view's output is not read, so a macro's expected prompt is not waited for.
        /// </summary>
        public void SendToTerminal(TerminalMacro[] terminalMacros, int delay, Connection connection, bool includePassword, IBaseEmbeddedView embeddedView = null)
        {
            if (terminalMacros == null)
                return;

            if (embeddedView != null)
                Kernel.EmbeddedViewService.FocusEmbeddedView(embeddedView);

            foreach (var macro in terminalMacros)
            {
                Send(macro?.Macro, 0, delay, connection, includePassword);
            }
        }

        private static void PostKey(ushort virtualKey, char? character)
        {
            foreach (var keyDown in new[] { true, false })
            {
                var keyEvent = CGEventCreateKeyboardEvent(IntPtr.Zero, virtualKey, keyDown);
                if (keyEvent == IntPtr.Zero)
                    return;

                if (character.HasValue)
                    CGEventKeyboardSetUnicodeString(keyEvent, 1, new[] { (ushort)character.Value });

                CGEventPost(HidEventTap, keyEvent);
                CFRelease(keyEvent);
            }
        }
    }
}
