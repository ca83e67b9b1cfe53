using System;
using System.Buffers;
using System.Text;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// UTF-8 decoding one code point at a time.
    /// </summary>
    internal static class Unicode
    {
        /// <summary>
        /// The code point at the start of data; used is the bytes it took, 0 when data ends inside
        /// a sequence. An invalid sequence gives U+FFFD for its bytes.
        /// </summary>
        public static int Utf8ToCodepointSafe(ReadOnlySpan<byte> data, out int used)
        {
            OperationStatus status = Rune.DecodeFromUtf8(data, out Rune rune, out used);
            if (status == OperationStatus.NeedMoreData)
            {
                used = 0;
                return 0;
            }

            return status == OperationStatus.Done ? rune.Value : 0xFFFD;
        }
    }
}
