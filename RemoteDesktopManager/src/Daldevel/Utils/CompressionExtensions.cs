using System.IO;
using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Utils
{
    /// <summary>
    /// The compression helpers of CompressionUtils and StreamUtils, called on the data they work on.
    /// </summary>
    public static class CompressionExtensions
    {
        public static byte[] CompressString(this string data, CompressionUtilsMode compressionMode) => CompressionUtils.CompressString(data, compressionMode);

        public static byte[] Decompress(this byte[] data, CompressionUtilsMode compressionMode) => CompressionUtils.Decompress(data, compressionMode);

        /// <summary>
        /// The GZip content of the stream, from its current position, uncompressed in memory (positioned at 0).
        /// </summary>
        public static MemoryStream GetUncompressedGZipStream(this Stream inputStream) => (MemoryStream)StreamUtils.GetUncompressedGZipStream(inputStream);
    }
}
