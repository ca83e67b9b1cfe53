/*
 * Turns a key-equivalent string into a short display label, with one lookup table and one method
 * per platform. Each method returns an empty string for null or empty input, the table's label
 * when the whole string is a key, and otherwise the input upper-cased. The tables are public,
 * mutable static dictionaries, so entries added anywhere else change what both methods return from
 * then on.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
    public static class KeyEquivalentHelper
    {
        /// <summary>
        /// Keys are matched with the default ordinal string comparison, so only a string equal to
        /// one whole key is mapped and a two-character string never is. Two different keys share
        /// the page-down label, so a label does not identify a single key.
        /// </summary>
        public static readonly Dictionary<string, string> MacUnicodeKeyRepresentations = new Dictionary<string, string> {
            {"\u0001", "⇱"},
            {"\u0003", "↵"},
            {"\u0004", "⇟"},
            {"\u0005", "⇲"},
            {"\u0008", "⌫"},
            {"\u0009", "⇥"},
            {"\u000B", "⇞"},
            {"\u000C", "⇟"},
            {"\u000D", "↩"},
            {"\u001B", "⎋"},
            {"\u001C", "←"},
            {"\u001D", "→"},
            {"\u001E", "↑"},
            {"\u001F", "↓"},
            {"\u0020", "Space"},
            {"\u007F", "⌦"},
            {"\uF704", "F1"},
            {"\uF705", "F2"},
            {"\uF706", "F3"},
            {"\uF707", "F4"},
            {"\uF708", "F5"},
            {"\uF709", "F6"},
            {"\uF70A", "F7"},
            {"\uF70B", "F8"},
            {"\uF70C", "F9"},
            {"\uF70D", "F10"},
            {"\uF70E", "F11"},
            {"\uF70F", "F12"},
            {"\uF710", "F13"},
            {"\uF711", "F14"},
            {"\uF712", "F15"},
            {"\uF713", "F16"},
            {"\uF714", "F17"},
            {"\uF715", "F18"},
            {"\uF716", "F19"},
            {"\uF717", "F20"}
        };

        /// <summary>
        /// This holds the same keys as the Mac table. A key added to only one table falls back to
        /// its upper-cased raw character on the other platform.
        /// </summary>
        public static readonly Dictionary<string, string> WindowsUnicodeKeyRepresentations = new Dictionary<string, string> {
            {"\u0001", "Home"},
            {"\u0003", "Enter"},
            {"\u0004", "PgDn"},
            {"\u0005", "End"},
            {"\u0008", "Backspace"},
            {"\u0009", "Tab"},
            {"\u000B", "PgUp"},
            {"\u000C", "PgDn"},
            {"\u000D", "Enter"},
            {"\u001B", "Esc"},
            {"\u001C", "Left"},
            {"\u001D", "Right"},
            {"\u001E", "Up"},
            {"\u001F", "Down"},
            {"\u0020", "Space"},
            {"\u007F", "Delete"},
            {"\uF704", "F1"},
            {"\uF705", "F2"},
            {"\uF706", "F3"},
            {"\uF707", "F4"},
            {"\uF708", "F5"},
            {"\uF709", "F6"},
            {"\uF70A", "F7"},
            {"\uF70B", "F8"},
            {"\uF70C", "F9"},
            {"\uF70D", "F10"},
            {"\uF70E", "F11"},
            {"\uF70F", "F12"},
            {"\uF710", "F13"},
            {"\uF711", "F14"},
            {"\uF712", "F15"},
            {"\uF713", "F16"},
            {"\uF714", "F17"},
            {"\uF715", "F18"},
            {"\uF716", "F19"},
            {"\uF717", "F20"}
        };

        /// <summary>
        /// For example, "q" is not a key and returns "Q", while a string equal to a key returns
        /// that key's label exactly as stored, without upper-casing.
        /// </summary>
        public static string GetMacKeyEquivalentRepresentation(string keyEquivalent)
        {
            // A null or empty key equivalent yields an empty label instead of throwing.
            if (string.IsNullOrEmpty(keyEquivalent))
                return string.Empty;

            if (MacUnicodeKeyRepresentations.ContainsKey(keyEquivalent))
                return MacUnicodeKeyRepresentations[keyEquivalent];

            // Unmapped keys are shown upper-cased, so "s" becomes "S". ToUpper follows the current
            // culture.
            return keyEquivalent.ToUpper();
        }

        /// <summary>
        /// Follows the Mac method step for step and differs only in which table it reads, so any
        /// change to one method's steps should be made to the other as well.
        /// </summary>
        public static string GetWindowsKeyEquivalentRepresentation(string keyEquivalent)
        {
            if (string.IsNullOrEmpty(keyEquivalent))
                return string.Empty;

            // A match returns the table's word, such as "Tab" or "Esc", where the Mac method
            // returns a symbol for the same key.
            if (WindowsUnicodeKeyRepresentations.ContainsKey(keyEquivalent))
                return WindowsUnicodeKeyRepresentations[keyEquivalent];

            // The same culture-dependent upper-casing fallback as the Mac method applies here.
            return keyEquivalent.ToUpper();
        }
    }
}
