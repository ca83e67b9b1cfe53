using System;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// A character set between the terminal and the server: incoming bytes to code points and
    /// outgoing text to bytes. The tables give, for each lead byte, the length of the character it
    /// starts, 0 for a byte that can't start one.
    /// </summary>
    internal abstract class Codepage
    {
        protected static readonly byte[] standardByteCount = Table(_ => 1);

        /// <summary>
        /// Shift-JIS: 0x81-0x9F and 0xE0-0xFC lead two-byte characters, 0xA1-0xDF are half-width
        /// katakana.
        /// </summary>
        protected static readonly byte[] shiftjisByteCount = Table(b =>
            b < 0x80 || (b >= 0xA1 && b <= 0xDF) ? 1 : (b >= 0x81 && b <= 0x9F) || (b >= 0xE0 && b <= 0xFC) ? 2 : 0);

        /// <summary>
        /// EUC-JP: 0x8E leads a half-width katakana pair, 0x8F a JIS X 0212 triple, 0xA1-0xFE a
        /// JIS X 0208 pair.
        /// </summary>
        protected static readonly byte[] eucjpByteCount = Table(b =>
            b < 0x80 ? 1 : b == 0x8E ? 2 : b == 0x8F ? 3 : b >= 0xA1 && b <= 0xFE ? 2 : 0);

        /// <summary>
        /// GBK: 0x81-0xFE lead two-byte characters; 0x80 is the euro sign.
        /// </summary>
        protected static readonly byte[] cp936ByteCount = Table(b => b <= 0x80 ? 1 : b <= 0xFE ? 2 : 0);

        /// <summary>
        /// The code point at the start of p and, in charSize, how many bytes it took: 0 when p
        /// ends inside the character.
        /// </summary>
        public abstract int ConvertIncoming(ReadOnlySpan<byte> p, out int charSize);

        public abstract byte[] ConvertOutgoing(string text);

        private static byte[] Table(Func<int, int> count)
        {
            byte[] table = new byte[256];
            for (int b = 0; b < 256; b++)
            {
                table[b] = (byte)count(b);
            }

            return table;
        }
    }
}
