/*
 * Terminal input vocabulary: modifier flags, mouse buttons and event kinds, span results and key
 * codes, plus the internal ITerminalLink contract that receives a server stream and parses
 * incoming bytes. Code storing or exchanging these enums depends on their numbers staying fixed.
 */
using System;
using System.IO;
using Wcwidth;

namespace Daldevel.Protocols
{
    #region ENUMS -------------------------------------------------------------

    /// <summary>
    /// Members combine bitwise, e.g. CTRL | SHIFT is 1 | 4 = 5, and (m &amp; ALT) != 0 tests one
    /// modifier.
    /// </summary>
    [Flags]
    public enum TerminalModifier
    {
        NONE = 0,
        CTRL = 1,
        ALT = 2,
        SHIFT = 4,
        NUMPAD = 8,
        APP = 16,
        CURSOR = 32
    };

    public enum TerminalButton
    {
        LEFT = 0,
        MIDDLE = 1,
        RIGHT = 2,
        WHEEL_UP = 64,
        WHEEL_DOWN = 65,
    }

    public enum TerminalEvent
    {
        MOUSE_DOWN = 0,
        MOUSE_UP = 1,
        MOUSE_DRAG = 2,
        MOUSE_MOVE = 3,
    }

    /// <summary>
    /// CTRL is 16 here but 1 in TerminalModifier, so the two enums cannot be converted by casting;
    /// map them member by member.
    /// </summary>
    public enum TerminalButtonModifier
    {
        SHIFT = 4,
        CTRL = 16,
    }

    public enum TerminalSpanResult
    {
        TERMINAL_SPAN_SUCCESS = 0,
        TERMINAL_SPAN_NEW_LINE = 1,
        TERMINAL_SPAN_LAST = 2,
        TERMINAL_SPAN_WRAP = 3,
    }

    public enum TerminalKeys
    {
        TERMINAL_KEY_NORMAL = 0,
        TERMINAL_KEY_DELETE = 1,
        TERMINAL_KEY_ESCAPE = 2,
        TERMINAL_KEY_ENTER = 3,
        /// <summary>
        /// No key (an unset key map entry).
        /// </summary>
        TERMINAL_KEY_NONE = 4,
        TERMINAL_KEY_UP = 5,
        TERMINAL_KEY_DOWN = 6,
        TERMINAL_KEY_RIGHT = 7,
        TERMINAL_KEY_LEFT = 8,
        TERMINAL_KEY_BACKSPACE = 9,
        TERMINAL_KEY_PAGEUP = 10,
        TERMINAL_KEY_PAGEDOWN = 11,
        TERMINAL_KEY_HOME = 12,
        TERMINAL_KEY_END = 13,
        TERMINAL_KEY_TAB = 14,
        TERMINAL_KEY_INSERT = 15,
        TERMINAL_KEY_NUM_LOCK = 16,
        TERMINAL_KEY_PAUSE = 17,
        /// <summary>
        /// Function keys run consecutively from 100, so F5 is 104 and key - TERMINAL_KEY_F1 + 1
        /// gives the function key number.
        /// </summary>
        TERMINAL_KEY_F1 = 100,
        TERMINAL_KEY_F2 = 101,
        TERMINAL_KEY_F3 = 102,
        TERMINAL_KEY_F4 = 103,
        TERMINAL_KEY_F5 = 104,
        TERMINAL_KEY_F6 = 105,
        TERMINAL_KEY_F7 = 106,
        TERMINAL_KEY_F8 = 107,
        TERMINAL_KEY_F9 = 108,
        TERMINAL_KEY_F10 = 109,
        TERMINAL_KEY_F11 = 110,
        TERMINAL_KEY_F12 = 111,
        NUMPAD = 254,
        TRANSLATION_END = 255
    }

    #endregion
}

namespace Daldevel.Protocols.Core
{
    internal interface ITerminalLink
    {
        CellCount InitialSize { get; }
        bool IsParser { get; }

        void Init();
        int ParseData(ReadOnlySpan<byte> data);
        void SetServer(Stream stream, Terminal.WriteSizeDelegate writeSizeDelegate);
    }
}
