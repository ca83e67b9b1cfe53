using System;
using System.Buffers.Binary;
using System.Text;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Big-endian packing and the SSH (RFC 4251) and DER readers used on raw buffers. Each reader
    /// starts at index and moves it past what it has read; a truncated field throws.
    /// </summary>
    static class SpanExtension
    {
        #region Packing

        public static void Pack16(this Span<byte> span, int index, int value)
        {
            BinaryPrimitives.WriteUInt16BigEndian(span.Slice(index), (ushort)value);
        }

        public static void Pack32(this Span<byte> span, int index, int value)
        {
            BinaryPrimitives.WriteInt32BigEndian(span.Slice(index), value);
        }

        public static void Pack64(this Span<byte> span, int index, long value)
        {
            BinaryPrimitives.WriteInt64BigEndian(span.Slice(index), value);
        }

        public static int Unpack16(this ReadOnlySpan<byte> span, int index)
        {
            return BinaryPrimitives.ReadUInt16BigEndian(span.Slice(index));
        }

        public static int Unpack32(this ReadOnlySpan<byte> span, int index)
        {
            return BinaryPrimitives.ReadInt32BigEndian(span.Slice(index));
        }

        #endregion

        #region SSH wire format

        public static byte ReadSshInt8(this Span<byte> span, ref int index)
        {
            return span[index++];
        }

        public static int ReadSshInt32(this Span<byte> span, ref int index)
        {
            int value = BinaryPrimitives.ReadInt32BigEndian(span.Slice(index, 4));
            index += 4;
            return value;
        }

        public static long ReadSshInt64(this Span<byte> span, ref int index)
        {
            long value = BinaryPrimitives.ReadInt64BigEndian(span.Slice(index, 8));
            index += 8;
            return value;
        }

        /// <summary>
        /// A uint32 length followed by that many bytes; the bytes are returned in place.
        /// </summary>
        public static Span<byte> ReadSshString(this Span<byte> span, ref int index)
        {
            int length = span.ReadSshInt32(ref index);
            if (length < 0 || length > span.Length - index)
            {
                throw new FormatException("Invalid SSH string length");
            }

            Span<byte> value = span.Slice(index, length);
            index += length;
            return value;
        }

        public static string ReadSshUtf8String(this Span<byte> span, ref int index)
        {
            return Encoding.UTF8.GetString(span.ReadSshString(ref index));
        }

        /// <summary>
        /// Two's complement big-endian integer; an empty string is zero.
        /// </summary>
        public static BigInteger ReadSshMpint(this Span<byte> span, ref int index)
        {
            Span<byte> bytes = span.ReadSshString(ref index);
            return bytes.Length == 0 ? BigInteger.Zero : new BigInteger(bytes.ToArray());
        }

        public static ECPoint ReadSshEcpoint(this Span<byte> span, ECCurve curve, ref int index)
        {
            return curve.DecodePoint(span.ReadSshString(ref index).ToArray());
        }

        #endregion

        #region DER

        /// <summary>
        /// Reads one DER element and checks its tag; returns its contents.
        /// </summary>
        private static Span<byte> ReadAsnElement(Span<byte> span, ref int index, out byte tag)
        {
            tag = span[index++];
            int length = span[index++];
            if ((length & 0x80) != 0)
            {
                int count = length & 0x7f;
                if (count == 0 || count > 4)
                {
                    throw new FormatException("Unsupported DER length");
                }

                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | span[index++];
                }
            }

            if (length < 0 || length > span.Length - index)
            {
                throw new FormatException("Invalid DER length");
            }

            Span<byte> contents = span.Slice(index, length);
            index += length;
            return contents;
        }

        private static Span<byte> ReadAsnTag(Span<byte> span, byte expected, ref int index)
        {
            Span<byte> contents = ReadAsnElement(span, ref index, out byte tag);
            if (tag != expected)
            {
                throw new FormatException($"DER tag 0x{expected:x2} expected, 0x{tag:x2} found");
            }

            return contents;
        }

        public static Span<byte> ReadAsnSequence(this Span<byte> span, ref int index)
        {
            return ReadAsnTag(span, 0x30, ref index);
        }

        public static BigInteger ReadAsnMpint(this Span<byte> span, ref int index)
        {
            return new BigInteger(ReadAsnTag(span, 0x02, ref index).ToArray());
        }

        public static int ReadAsnInt(this Span<byte> span, ref int index)
        {
            return span.ReadAsnMpint(ref index).IntValue;
        }

        public static Span<byte> ReadAsnOctetString(this Span<byte> span, ref int index)
        {
            return ReadAsnTag(span, 0x04, ref index);
        }

        /// <summary>
        /// The contents include the leading unused-bits byte.
        /// </summary>
        public static Span<byte> ReadAsnBitString(this Span<byte> span, ref int index)
        {
            return ReadAsnTag(span, 0x03, ref index);
        }

        /// <summary>
        /// Returns the OID in dotted form, such as "1.2.840.10045.3.1.7".
        /// </summary>
        public static string ReadAsnOid(this Span<byte> span, ref int index)
        {
            return Oid.ToString(ReadAsnTag(span, 0x06, ref index).ToArray());
        }

        /// <summary>
        /// Skips elements until the context-specific constructed tag [number]; returns its
        /// contents, or an empty span when the rest of the span lacks it.
        /// </summary>
        public static Span<byte> ReadAsnSpecific(this Span<byte> span, int number, ref int index)
        {
            while (index < span.Length)
            {
                Span<byte> contents = ReadAsnElement(span, ref index, out byte tag);
                if (tag == (0xa0 | number))
                {
                    return contents;
                }
            }

            return Span<byte>.Empty;
        }

        #endregion

        #region Text

        /// <summary>
        /// The value of the leading ASCII digits; parsing stops at the first other byte.
        /// </summary>
        public static long GetNumeric(this ReadOnlySpan<byte> span)
        {
            long value = 0;
            foreach (byte b in span)
            {
                if (b < '0' || b > '9')
                {
                    break;
                }

                value = value * 10 + (b - '0');
            }

            return value;
        }

        public static int NextNonWhite(this ReadOnlySpan<byte> span, int index)
        {
            while (index < span.Length && (span[index] == ' ' || span[index] == '\t' || span[index] == '\r' || span[index] == '\n'))
            {
                index++;
            }

            return index;
        }

        /// <summary>
        /// The line that starts at index, without its CR/LF; index moves to the next line.
        /// </summary>
        public static ReadOnlySpan<byte> GetLineSpan(this ReadOnlySpan<byte> span, ref int index)
        {
            ReadOnlySpan<byte> rest = span.Slice(index);
            int end = rest.IndexOfAny((byte)'\r', (byte)'\n');
            if (end < 0)
            {
                index = span.Length;
                return rest;
            }

            int next = end + 1;
            if (rest[end] == '\r' && next < rest.Length && rest[next] == '\n')
            {
                next++;
            }

            index += next;
            return rest.Slice(0, end);
        }

        #endregion
    }
}
