/*
 * Decodes bytes in a legacy code page one character at a time and encodes outgoing text back into
 * it. The constructor resolves the name through GetEncodingSafe and picks a lead-byte length table
 * by the resolved code page number. ConvertIncoming uses that table to learn how many bytes the
 * next character needs before handing them to the Encoding.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Daldevel.Protocols.Core
{
    internal class CodepageLegacy: Codepage
    {
        readonly byte[] byteCounts;
        readonly Encoding encoding;
        static bool isRegistered = false;
        /// <summary>
        /// Case-insensitive names mapped to code page numbers, tried only when the argument does
        /// not parse as a number.
        /// </summary>
        static readonly Dictionary<string, int> _map = new(StringComparer.OrdinalIgnoreCase)
        {
            ["ISO-8859-1"] = 28591,
            ["ISO-8859-2"] = 28592,
            ["ISO-8859-3"] = 28593,
            ["ISO-8859-4"] = 28594,
            ["ISO-8859-5"] = 28595,
            ["ISO-8859-6"] = 28596,
            ["ISO-8859-7"] = 28597,
            ["ISO-8859-8"] = 28598,
            ["ISO-8859-9"] = 28599,
            ["ISO-8859-13"] = 28603,
            ["ISO-8859-15"] = 28605,

            ["WINDOWS-1250"] = 1250,
            ["WINDOWS-1251"] = 1251,
            ["WINDOWS-1252"] = 1252,
            ["WINDOWS-1253"] = 1253,
            ["WINDOWS-1254"] = 1254,
            ["WINDOWS-1255"] = 1255,
            ["WINDOWS-1256"] = 1256,
            ["WINDOWS-1257"] = 1257,
            ["WINDOWS-1258"] = 1258,

            ["CP437"] = 437,
            ["CP850"] = 850,
            ["CP932"] = 932,
            ["EUCJP"] = 51932,
            ["CP936"] = 936,

        };
        public CodepageLegacy(string codepage)
        {
            encoding = GetEncodingSafe(codepage);

            // Matched on the resolved code page number, so any name or number for the same
            // encoding gets the same length table.
            byteCounts = encoding.CodePage switch
            {
                932 => shiftjisByteCount,
                51932 => eucjpByteCount,
                936 => cp936ByteCount,
                _ => standardByteCount
            };
        }
        /// <summary>
        /// p must hold at least one byte. A table entry of 0 marks a byte that cannot start a
        /// character: one byte is consumed and U+FFFD is returned. A charSize of 0 with result 0
        /// means the character is cut off and the caller must supply more bytes.
        /// </summary>
        public override int ConvertIncoming(ReadOnlySpan<byte> p, out int charSize)
        {
            var token = p[0];
            var byteCount = byteCounts[token];
            if (byteCount == 0)
            {
                charSize = 1;
                return 0xFFFD;
            }
            if (byteCount > p.Length)
            {
                charSize = 0;
                return 0;
            }
            charSize = byteCount;
            return char.ConvertToUtf32(encoding.GetString(p.Slice(0, byteCount)), 0);
        }
        public override byte[] ConvertOutgoing(string text)
        {
            return encoding.GetBytes(text);
        }

        public static Encoding GetEncodingSafe(string codepage)
        {
            // The provider that supplies the non-Unicode code pages is registered before the first
            // lookup, and the flag stops later calls from registering it again.
            if (!isRegistered)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                isRegistered = true;
            }
            if (int.TryParse(codepage, out int codepageInt))
                return Encoding.GetEncoding(codepageInt);

            if (_map.TryGetValue(codepage, out int codepageId))
                return Encoding.GetEncoding(codepageId);

            return Encoding.GetEncoding(codepage);
        }
    }
}
