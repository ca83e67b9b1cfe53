using System;
using System.Text;

namespace Daldevel.Protocols.Core
{
    partial class KeyTranslation
    {
        /// <summary>
        /// The bytes a key sends: the first entry of the main table whose key, char and required
        /// modifier states match; null when none does.
        /// </summary>
        public static byte[] Translate(char c, TerminalKeys keyCode, TerminalModifier modifiers)
        {
            foreach (KeyTranslator entry in mainTranslations)
            {
                if (entry.keyCode == keyCode
                    && (keyCode != TerminalKeys.TERMINAL_KEY_NORMAL || entry.c == c)
                    && (modifiers & entry.modifierMask) == entry.modifiers)
                {
                    return entry.sequence;
                }
            }

            return null;
        }

        public static byte[] ESC(string text) => Encoding.ASCII.GetBytes("\x1b" + text);

        public static byte[] CSI(string text) => Encoding.ASCII.GetBytes("\x1b[" + text);

        public static byte[] SS3(string text) => Encoding.ASCII.GetBytes("\x1bO" + text);

        public static byte[] ESCCSI(string text) => Encoding.ASCII.GetBytes("\x1b\x1b[" + text);
    }
}
