/*
 * Lists extra keys and key actions, with None as the zero value.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum KeyboardExtension
    {
        None,
        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12,
        Escape,
        Cut,
        Undo,
        Redo,
        Backspace,
        Delete,
        Insert,
        Enter,
        Tab,
        Copy,
        PrintScreen,
        PageUp,
        PageDown,
        Home,
        ArrowUp,
        End,
        Shift,
        Paste,
        /// <summary>
        /// Members are not grouped by kind: OpenMenu sits between Paste and the arrow keys, and
        /// ArrowUp comes before End, so numeric order does not follow key groups.
        /// </summary>
        OpenMenu, 
        ArrowLeft,
        ArrowDown,
        ArrowRight
    }
}
