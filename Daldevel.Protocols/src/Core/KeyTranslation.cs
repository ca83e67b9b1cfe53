/*
 * Holds static lookup tables that turn a key press into the bytes sent for it. Each KeyTranslator
 * entry pairs a key with five Tristate conditions and an output byte array. The key is either a
 * TerminalKeys code or a character, and numpad entries add TerminalKeys.NUMPAD. The five
 * conditions, in order, are shift, ctrl, alt, an APP state and a CURSOR state, and any of them can
 * be an X value; SHIFT_X is passed in every position, not only shift. The main table covers
 * ordinary keys, and each of the other arrays holds replacement sequences for one terminal type.
 * Every array ends with a parameterless KeyTranslator, marked in the code as the terminating
 * entry.
 */
using System;

namespace Daldevel.Protocols.Core
{
    internal partial class KeyTranslation
    {
        /// <summary>
        /// This is the base table. Delete, Insert, Home, End, PageUp, PageDown, F1 to F12 and the
        /// arrow keys carry a modifier number after the semicolon, equal to 1 plus 1 for shift, 2
        /// for alt and 4 for ctrl. For example, Shift+Ctrl+Delete gives 1+1+4 = 6, so its sequence
        /// is CSI("3;6~"), and all three modifiers give 8. An arrow key with no modifiers depends
        /// on the fifth condition: CURSOR_0 gives the CSI form and CURSOR_1 the SS3 form. Numpad
        /// entries send SS3 codes only under APP_1; under APP_0, only numpad Enter has entries,
        /// sending a plain CR without alt and ESC("\r") with alt.
        /// </summary>
        private static readonly KeyTranslator[] mainTranslations =
        {
            // Enter | Alt+Enter
            new KeyTranslator('\r', Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)13 }),
            new KeyTranslator('\r', Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("\r")),

            // Ctrl+key combinations
            new KeyTranslator(' ', Tristate.SHIFT_0, Tristate.CTRL_1,
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)'\0' }),
            new KeyTranslator(' ', Tristate.SHIFT_1, Tristate.CTRL_1,
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)160 }),
            new KeyTranslator('-', Tristate.SHIFT_0, Tristate.CTRL_1, 
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)31 }),
            new KeyTranslator('/', Tristate.SHIFT_0, Tristate.CTRL_1, 
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)31 }),
            new KeyTranslator('2', Tristate.SHIFT_0, Tristate.CTRL_1,
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)0 }),
            new KeyTranslator('3', Tristate.SHIFT_0, Tristate.CTRL_1,
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)27 }),
            new KeyTranslator('4', Tristate.SHIFT_0, Tristate.CTRL_1, 
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)28 }),
            new KeyTranslator('5', Tristate.SHIFT_0, Tristate.CTRL_1, 
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)29 }),
            new KeyTranslator('6', Tristate.SHIFT_0, Tristate.CTRL_1, 
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)30 }),
            new KeyTranslator('7', Tristate.SHIFT_0, Tristate.CTRL_1, 
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)31 }),
            new KeyTranslator('8', Tristate.SHIFT_0, Tristate.CTRL_1, 
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)127 }),
            new KeyTranslator('?', Tristate.SHIFT_0, Tristate.CTRL_1, 
                Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)127 }),

            // Delete | Shift+Delete | Alt+Delete | Alt+Shift+Delete | Ctrl+Delete | Shift+Ctrl+Delete | Alt+Ctrl+Delete | Alt+Ctrl+Shift+Delete
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3;8~")),

            // Escape
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_ESCAPE, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new[] { (byte)27 }),

            // Enter | Alt+Enter
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_ENTER, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)13 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_ENTER, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("\r")),

            // Cursor up | Alt+Up | Shift+Up | Alt+Shift+Up | Ctrl+Up | Alt+Ctrl+Up | Shift+Ctrl+Up | Alt+Shift+Ctrl+Up
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.CURSOR_0, CSI("A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.CURSOR_1, SS3("A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;2A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;3A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;4A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;5A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;6A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;7A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;8A")),

            // Cursor down | Alt+Down | Shift+Down | Alt+Shift+Down | Ctrl+Down | Alt+Ctrl+Down | Shift+Ctrl+Down | Alt+Shift+Ctrl+Down
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.CURSOR_0, CSI("B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.CURSOR_1, SS3("B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;2B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;3B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;4B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;5B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;6B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;7B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;8B")),

            // Cursor right | Alt+Right | Shift+Right | Alt+Shift+Right | Ctrl+Right | Alt+Ctrl+Right | Shift+Ctrl+Right | Alt+Shift+Ctrl+Right
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.CURSOR_0, CSI("C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.CURSOR_1, SS3("C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;2C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;3C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;4C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;5C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;6C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;7C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;8C")),

            // Cursor left | Alt+Left | Shift+Left | Alt+Shift+Left | Ctrl+Left | Alt+Ctrl+Left | Shift+Ctrl+Left | Alt+Shift+Ctrl+Left
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.CURSOR_0, CSI("D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.CURSOR_1, SS3("D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;2D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;3D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;4D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;5D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;6D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;7D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;8D")),

            // Backspace | Shift+Backspace | Alt+Backspace | Shift+Alt+Backspace
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_BACKSPACE, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)127 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_BACKSPACE, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)8 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_BACKSPACE, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)27, (byte)127 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_BACKSPACE, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)27, (byte)8 }),

            // PageUp | Alt+PageUp | Ctrl+PageUp | Alt+Ctrl+PageUp | Shift+Ctrl+PageUp | Alt+Shift+Ctrl+PageUp
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5;8~")),

            // PageDown | Alt+PageDown | Ctrl+PageDown | Alt+Ctrl+PageDown | Shift+Ctrl+PageDown | Alt+Shift+Ctrl+PageDown
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6;8~")),

            // Home | Alt+Home | Ctrl+Home | Alt+Ctrl+Home | Shift+Ctrl+Home | Alt+Shift+Ctrl+Home
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1;8~")),

            // End | Alt+End | Ctrl+End | Alt+Ctrl+End | Shift+Ctrl+End | Alt+Shift+Ctrl+End
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4;8~")),

            // Tab | Shift+Tab
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_TAB, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new[] { (byte)9 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_TAB, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("Z")),

            // Insert | Alt+Insert | Ctrl+Insert | Alt+Ctrl+Insert | Shift+Ctrl+Insert | Alt+Shift+Ctrl+Insert
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2;8~")),

            // Num Lock
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_NUM_LOCK, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                SS3("P")),

            // Pause
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAUSE, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new[] { (byte)26 }),

            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23;8~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24;2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24;3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24;4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24;5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24;6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24;7~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24;8~")),
            
            // Numpad
            new KeyTranslator('\r', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.APP_0, Tristate.SHIFT_X,
                new[] { (byte)'\r' }),
            new KeyTranslator('\r', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.ALT_1, Tristate.APP_0, Tristate.SHIFT_X,
                ESC("\r")),
            new KeyTranslator('\r', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("M")),
            new KeyTranslator('*', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("j")),
            new KeyTranslator('+', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("k")),
            new KeyTranslator('-', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("m")),
            new KeyTranslator('.', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("n")),
            new KeyTranslator('/', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("o")),
           new KeyTranslator('0', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("p")),
            new KeyTranslator('1', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("q")),
            new KeyTranslator('2', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("r")),
            new KeyTranslator('3', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("s")),
            new KeyTranslator('4', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("t")),
            new KeyTranslator('5', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("u")),
            new KeyTranslator('6', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("v")),
            new KeyTranslator('7', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("w")),
            new KeyTranslator('8', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("x")),
            new KeyTranslator('9', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("y")),
            new KeyTranslator('=', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                SS3("X")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Modified cursor and function key escape sequences for the PuTTY terminal emulator
        /// </summary>
        private static readonly KeyTranslator[] mainPuttyTranslations =
        {
            // Delete
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X,
                Tristate.SHIFT_X, CSI("3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, ESCCSI("3~")),

            // Page Up
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X,
                Tristate.SHIFT_X, CSI("5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, ESCCSI("5~")),

            // Page Down
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X,
                Tristate.SHIFT_X, CSI("6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, ESCCSI("6~")),

            // Home
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X,
                Tristate.SHIFT_X, CSI("1~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, ESCCSI("1~")),

            // End
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X,
                Tristate.SHIFT_X, CSI("4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, ESCCSI("4~")),

            // Insert
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X,
                Tristate.SHIFT_X, CSI("2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, ESCCSI("2~")),

            // Num Lock
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_NUM_LOCK, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, SS3("P")),

            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("25~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("26~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("28~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("29~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("31~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("32~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("33~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("34~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24~")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definition for F1 to F10 for a DEC Alpha console
        /// </summary>
        private static readonly KeyTranslator[] alternativeTranslations =
        {
            // Function keys F1 .. F10
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 1 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 2 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 3 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 4 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 5 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 6 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 7 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 8 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 9 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 48 }),
 
            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key assignments for HP-UX Version 10.20 and earlier, and Tandem NonStop-UX
        /// </summary>
        private static readonly KeyTranslator[] hpuxTranslations =
        {
            // Page Up
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, SS3("Q")),

            // Page Down
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, SS3("S")),

            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("25~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("26~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("28~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("29~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("31~")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for cursor and editor keys on a Pick terminal
        /// </summary>
        private static readonly KeyTranslator[] pickTranslations =
        {
            // Cursor up
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 26 }),

            // Cursor down
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 11 }),

            // Cursor right
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 6 }),

            // Cursor left
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 21 }),

            // Page Up
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 135 }),

            // Page Down
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 136 }),

            // Home
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 133 }),

            // End
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 134 }),

            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 6 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 17, 112 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 4 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 17, 113 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 3 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 17, 114 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 5 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 17, 115 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 18 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 17, 116 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 23 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 17, 117 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 20 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 22 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 12 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 2 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 9 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 24 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 15 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 17, 121 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 16 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 17, 122 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 14 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                Tristate.SHIFT_X, new byte[] { 1, 11 }),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for SCO Console-compatible terminfo
        /// </summary>
        private static readonly KeyTranslator[] scoTranslations =
        {
            // Delete | Ctrl+Delete | Alt+Delete | Alt+Ctrl+Delete
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 127 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 127 }),

            // PageUp | Ctrl+PageUp | Alt+PageUp | Alt+Ctrl+PageUp
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("I")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("I")),

            // PageDown | Ctrl+PageDown | Alt+PageDown | Alt+Ctrl+PageDown
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("G")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("G")),

            // Home | Ctrl+Home | Alt+Home | Alt+Ctrl+Home
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("H")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("H")),

            // End | ctrl+End | alt+End | alt+ctrl+End
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("F")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("F")),

            // Insert | Ctrl+Insert | Alt+Insert | Alt+Ctrl+Insert
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("L")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("L")),

            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("M")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("Y")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("k")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("w")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("N")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("Z")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("l")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("x")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("O")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("a")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("m")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("y")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("P")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("b")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("n")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("z")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("Q")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("c")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("o")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("@")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("R")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("d")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("p")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("S")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("e")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("q")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("\\")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("T")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("f")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("r")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("]")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("U")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("g")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("s")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("^")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("V")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("h")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("t")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("_")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("W")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("i")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("u")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("`")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("X")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_1,
                Tristate.CTRL_0, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("j")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_0,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("v")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_1,
                Tristate.CTRL_1, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("{")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for VT100+ function keys
        /// </summary>
        private static readonly KeyTranslator[] vt100pTranslations =
        {
            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("P")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("Z")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("Q")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("[")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("R")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("S")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("T")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("U")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("V")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("W")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("X")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("Y")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("Z")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("[")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definition for F1 to F10 for a Digital VT52 Terminal
        /// </summary>
        private static readonly KeyTranslator[] vt52Translations =
        {
            // Cursor up
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_UP, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("A")),

            // Cursor down
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DOWN, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("B")),

            // Cursor right
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("C")),

            // Cursor left
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("D")),

            // Page Up
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("I")),

            // Page Down
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("G")),

            // Home
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("H")),

            // End
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("E")),

            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("P")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("Q")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("R")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("S")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("T")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("U")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("V")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("W")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("X")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("Y")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("Z")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("[")),

            // Numpad
            new KeyTranslator('\r', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?M")),
            new KeyTranslator('*', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?j")),
            new KeyTranslator('+', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?k")),
            new KeyTranslator('-', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?m")),
            new KeyTranslator('.', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?n")),
            new KeyTranslator('/', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?o")),
            new KeyTranslator('0', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?p")),
            new KeyTranslator('1', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?q")),
            new KeyTranslator('2', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?r")),
            new KeyTranslator('3', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?s")),
            new KeyTranslator('4', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?t")),
            new KeyTranslator('5', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?u")),
            new KeyTranslator('6', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?v")),
            new KeyTranslator('7', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?w")),
            new KeyTranslator('8', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?x")),
            new KeyTranslator('9', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?y")),
            new KeyTranslator('=', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.APP_1, Tristate.SHIFT_X,
                ESC("?X")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for Linux console
        /// </summary>
        private static readonly KeyTranslator[] linuxTranslations =
        {
            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[E")),

            // Numpad
            new KeyTranslator('*', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("R")),
            new KeyTranslator('-', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("S")),
            new KeyTranslator('/', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("Q")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for Linux version 2.2.X
        /// </summary>
        private static readonly KeyTranslator[] linux220Translations =
        {
            // Function keys F1 .. F10
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("25~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("26~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[E")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("28~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("29~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("31~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("32~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("33~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("34~")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for other Linux versions: Linux 2.4.20, 2.6.8; Red Hat Linux 8.0 - 3.4.2-6
        /// </summary>
        private static readonly KeyTranslator[] linuxAltTranslations =
        {
            // Function keys F1 .. F8
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[A")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("25~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[B")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("26~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[C")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("28~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[D")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("29~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("[E")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("31~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("32~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("33~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("34~")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for VT400
        /// </summary>
        private static readonly KeyTranslator[] commonVt400Translations =
        {
            // Function keys F1 .. F10
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("25~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("26~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("28~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("29~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("31~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("32~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("33~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("34~")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for VT400 using VT400 emulation
        /// </summary>
        private static readonly KeyTranslator[] vt400Translations =
        {
            // Delete | Shift+Delete | Ctrl+Delete | Alt+Delete | Alt+Shift+Delete | Alt+Ctrl+Delete
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("4~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_DELETE, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("4~")),

            // PageUp | Shift+PageUp | Ctrl+PageUp | Alt+PageUp | Alt+Shift+PageUp | Alt+Ctrl+PageUp
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("3~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("3~")),

            // PageDown | Shift+PageDown | Ctrl+PageDown | Alt+PageDown | Alt+Shift+PageDown | Alt+Ctrl+PageDown
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("6~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("6~")),

            // Home | Shift+Home | Ctrl+Home | Alt+Home | Alt+Shift+Home | Alt+Ctrl+Home
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("2~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("2~")),

            // End | Shift+End | Ctrl+End | Alt+End | Alt+Shift+End | Alt+Ctrl+End
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("5~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("5~")),

            // Insert | Shift+Insert | Ctrl+Insert | Alt+Insert | Alt+Shift+Insert | Alt+Ctrl+Insert
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("1~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_INSERT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESCCSI("1~")),
            
            // Numpad
            new KeyTranslator('*', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("R")),
            new KeyTranslator('-', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("S")),
            new KeyTranslator('/', TerminalKeys.NUMPAD, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("Q")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for Wyse <see cref="TerminalEmulationKind.WYSE_50"/> terminal emulation.
        /// </summary>
        private static readonly KeyTranslator[] wyseTranslations =
        {
            // PageUp
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEUP, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("J")),

            // PageDown
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_PAGEDOWN, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("K")),

            // Home
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("E")),

            // End
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_X,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("T")),

            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'@', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'`', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'A', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'a', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'B', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'b', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'C', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'c', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'D', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'d', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'E', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'e', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'F', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'f', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'G', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'g', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'H', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'h', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'I', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'i', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'J', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F11, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'j', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'K', (byte)'\r' }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F12, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X,
                new byte[] { 1, (byte)'k', (byte)'\r' }),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definition for X Window System
        /// </summary>
        private static readonly KeyTranslator[] xtermR6Translations =
        {
            // Function keys F1 .. F12
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("11~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("23~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("12~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("24~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("13~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("25~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("14~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("26~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("15~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F5, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("28~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("17~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F6, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("29~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("18~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F7, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("31~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("19~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F8, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("32~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("20~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F9, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("33~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("21~")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F10, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("34~")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definition for X Window System
        /// </summary>
        private static readonly KeyTranslator[] xtermTranslations =
        {
            // Function keys F1 .. F10
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F1, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("P")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F2, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("Q")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F3, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("R")),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_F4, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("S")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definition for rxvt terminal emulation.
        /// </summary>
        private static readonly KeyTranslator[] rxvtTranslations =
        {
            // Home | Ctrl+Home | Alt+Home | Alt+Ctrl+Home
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_HOME, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, CSI("H")),

            // End | Ctrl+End | Alt+End | Alt+Ctrl+End
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_END, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, SS3("w")),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for a Backspace key
        /// </summary>
        private static readonly KeyTranslator[] backspaceTranslations =
        {
            // Backspace | Alt+Backspace | Shift+Backspace | Shift+Alt+Backspace
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_BACKSPACE, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 127 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_BACKSPACE, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_0, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 8 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_BACKSPACE, Tristate.SHIFT_1,
                Tristate.SHIFT_X, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 127 }),
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_BACKSPACE, Tristate.SHIFT_0,
                Tristate.SHIFT_X, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, new byte[] { 27, 8 }),

            // Terminating entry.
            new KeyTranslator(),
        };

        /// <summary>
        /// Key definitions for macos
        /// </summary>
        private static readonly KeyTranslator[] macosTranslations =
        {
            // Moving the cursor forward by a word
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_RIGHT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("f")),

            // Moving the cursor backward by a word
            new KeyTranslator(TerminalKeys.TERMINAL_KEY_LEFT, Tristate.SHIFT_0,
                Tristate.CTRL_0, Tristate.ALT_1, Tristate.SHIFT_X, Tristate.SHIFT_X, ESC("b")),
            new KeyTranslator(),
        };
    }
}
