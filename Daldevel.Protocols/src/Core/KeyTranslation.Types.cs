/*
 * Defines a table entry that turns a key press into a byte sequence. It also defines the Tristate
 * values, which say for each modifier whether it must be off, must be on, or may be either. Each
 * Tristate packs a mask bit, shifted left by 8, and, for the on case, the same bit as a value. The
 * Tristate constructor ORs five of them and splits the result into modifiers and modifierMask.
 */
using System;

namespace Daldevel.Protocols.Core
{
    partial class KeyTranslation
    {
        /// <summary>
        /// Each _0 value holds only the mask bit at bit 8 and above, each _1 adds the same bit in
        /// the low byte, and each _X is 0, so it sets neither. Example: SHIFT_1 is 1028, so 1028
        /// &amp; 0xff gives value 4 and 1028 &gt;&gt; 8 gives mask 4; SHIFT_0 (1024) gives value 0
        /// and mask 4.
        /// </summary>
        public enum Tristate
        {
            SHIFT_0 = 1 << 10,
            SHIFT_1 = (1 << 10) | 4,
            // When the shift state is irrelevant.
            SHIFT_X = 0,
            CTRL_0  = 1 << 8,
            CTRL_1  = (1 << 8) | 1,
            // When the ctrl state is irrelevant.
            CTRL_X  = 0,
            ALT_0   = 1 << 9,
            ALT_1   = (1 << 9) | 2,
            // When the alt state is irrelevant.
            ALT_X   = 0,

            APP_0   = 1 << 12,
            APP_1   = (1 << 12) | 16,
            // When the application keypad state is irrelevant.
            APP_X   = 0,

            CURSOR_0  = 1 << 13,
            CURSOR_1  = (1 << 13) | 32,
            // When the cursor keypad state is irrelevant.
            CURSOR_X  = 0
        }

        public struct KeyTranslator
        {
            public char                 c;
            public TerminalModifier     modifiers;
            public TerminalModifier     modifierMask;
            public TerminalKeys         keyCode;
            public byte[]         sequence;

            public KeyTranslator(char c, TerminalKeys keyCode, Tristate shift, Tristate ctrl, Tristate alt, Tristate app,
                    Tristate cursor, byte[] bytes)
            {
                this.c = c;
                this.keyCode = keyCode;
                // ORing works because every modifier uses its own bit. The low byte keeps the
                // required on states, which here combine to at most 4|1|2|16|32.
                this.modifiers = (TerminalModifier)(((int)shift | (int)ctrl | (int)alt | (int)app | (int)cursor) & 0xff);
                // Shifting right by 8 leaves the bits of the modifiers given as _0 or _1;
                // modifiers given as _X are absent from the mask, so they are not checked.
                this.modifierMask = (TerminalModifier)(((int)shift | (int)ctrl | (int)alt | (int)app | (int)cursor) >> 8);
                this.sequence = bytes;
            }

            /// <summary>
            /// Parameterless entry with keyCode TRANSLATION_END, no modifiers, no mask and an empty
            /// sequence.
            /// </summary>
            public KeyTranslator()
            {
                this.c = '\0';
                this.modifiers = TerminalModifier.NONE;
                this.modifierMask = TerminalModifier.NONE;
                this.keyCode = TerminalKeys.TRANSLATION_END;
                this.sequence = Array.Empty<byte>();
            }
            
            public KeyTranslator(TerminalKeys keyCode, Tristate shift, Tristate ctrl, Tristate alt, Tristate app,
                Tristate cursor, byte[] bytes)
                : this('\0', keyCode, shift, ctrl, alt, app, cursor, bytes)
            {
                
            }

            public KeyTranslator(char c, Tristate shift, Tristate ctrl, Tristate alt, Tristate app, Tristate cursor, byte[] bytes)
                : this (c, TerminalKeys.TERMINAL_KEY_NORMAL, shift, ctrl, alt, app, cursor, bytes)
            {

            }

            /// <summary>
            /// Takes modifiers and mask already split, bypassing the Tristate packing.
            /// </summary>
            public KeyTranslator(char c, TerminalKeys keyCode, TerminalModifier modifiers, TerminalModifier modifierMask,
                byte[] bytes)
            {
                this.c = c;
                this.keyCode = keyCode;
                this.modifiers = modifiers;
                this.modifierMask = modifierMask;
                this.sequence = bytes;
            }
        }
    }
}
