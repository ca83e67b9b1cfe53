/*
 * Converts byte arrays and UTF-8 strings to and from GZip or Deflate compressed form using
 * in-memory streams, and its None mode passes data through unchanged. The string and Base64
 * helpers encode text as UTF-8 and hand the bytes to CompressBytes. Decompression copies the input
 * into a MemoryStream and reads the result back in 4096-byte chunks. No state is shared, so calls
 * may come in any order, but a caller must decompress with the same mode that was used to
 * compress. An unknown mode makes compression return null but makes decompression throw.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;


namespace Daldevel.Hub.Interoperability.Common
{
    public static class CompressionUtils
    {
        /// <summary>
        /// Compresses the whole array in one write. For None it returns the very same array
        /// instance, not a copy.
        /// </summary>
        public static byte[] CompressBytes(byte[] data, CompressionUtilsMode compressionMode)
        {
            switch (compressionMode)
            {
                case CompressionUtilsMode.None:
                    return data;
                case CompressionUtilsMode.DotNetGZipStream:
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (GZipStream stream = new GZipStream(ms, CompressionMode.Compress, true))
                        {
                            stream.Write(data, 0, data.Length);
                            // Closing the compressor before ToArray flushes its final block into
                            // ms, so the returned bytes form a complete stream. The leaveOpen flag
                            // passed as true keeps ms usable after this Close.
                            stream.Close();
                            ms.Position = 0;
                            var compressed = ms.ToArray();
                            return compressed;
                        }
                    };
                case CompressionUtilsMode.DotNetDeflateStream:
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (DeflateStream stream = new DeflateStream(ms, CompressionMode.Compress, true))
                        {
                            stream.Write(data, 0, data.Length);
                            stream.Close();
                            ms.Position = 0;
                            var compressed = ms.ToArray();
                            return compressed;
                        }
                    };
                default:
                    // Unrecognised modes yield null rather than an exception, unlike Decompress
                    // and DecompressAsString.
                    return null;
            }
        }

        public static byte[] CompressString(string data, CompressionUtilsMode compressionMode = CompressionUtilsMode.DotNetGZipStream)
        {
            // A threshold of 0 compresses every non-empty string; an empty string gives 0 bytes,
            // which is not greater than 0, so an empty array comes back uncompressed.
            return CompressString(data, 0, compressionMode, out var isCompressed);
        }

        public static byte[] CompressString(string data, int minCompressSize, CompressionUtilsMode compressionMode, out bool isCompressed)
        {
            isCompressed = false;

            if (data == null)
            {
                return null;
            }

            byte[] input = Encoding.UTF8.GetBytes(data);
            // The threshold is compared with the UTF-8 byte count, not the character count. With
            // minCompressSize 100, "héllo" is 6 bytes, so its raw bytes are returned and
            // isCompressed is false. The flag reflects only this size test, so it is true under
            // None as well.
            isCompressed = input.Length > minCompressSize;

            if(isCompressed)
            {
                return CompressBytes(input, compressionMode);
            }
            else
            {
                return input;
            }
        }

        public static string CompressStringBase64(string data, CompressionUtilsMode compressionMode)
        {
            // Produces the text form that DecompressBase64AsString reverses when given the same
            // mode.
            return Convert.ToBase64String(CompressString(data, compressionMode));
        }

        public static byte[] Decompress(byte[] data, CompressionUtilsMode compressionMode)
        {
            // Null or empty input gives an empty array, never null, without consulting the mode.
            if (data == null || data.Length == 0)
            {
                return new byte[] { };
            }

            if (compressionMode == CompressionUtilsMode.None)
            {
                return data;
            }

            using (MemoryStream memory = new MemoryStream())
            {
                memory.Write(data, 0, data.Length);
                // The decompressor reads from the current position, so it must be rewound after
                // the write. Otherwise it would start at the end and see no data.
                memory.Position = 0;

                switch (compressionMode)
                {
                    case CompressionUtilsMode.DotNetGZipStream:
                        {
                            // Passing true for leaveOpen leaves memory open when this stream is
                            // disposed; the outer using disposes memory afterwards.
                            using (GZipStream stream = new GZipStream(memory, CompressionMode.Decompress, true))
                            {
                                using(MemoryStream outMemStream = new MemoryStream())
                                {
                                    int size = 4096;
                                    byte[] buffer = new byte[size];
                                    int read;
                                    // Read may return fewer bytes than requested, so the loop
                                    // keeps going until it returns 0. Only the bytes actually read
                                    // are copied each time.
                                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        outMemStream.Write(buffer, 0, read);
                                    }

                                    return outMemStream.ToArray();
                                }
                            }
                        };
                    case CompressionUtilsMode.DotNetDeflateStream:
                        {
                            using (DeflateStream stream = new DeflateStream(memory, CompressionMode.Decompress, true))
                            {
                                using (MemoryStream outMemStream = new MemoryStream())
                                {
                                    int size = 4096;
                                    byte[] buffer = new byte[size];
                                    int read;
                                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        outMemStream.Write(buffer, 0, read);
                                    }

                                    return outMemStream.ToArray();
                                }
                            }
                        };
                    default:
                        {
                            // Any mode other than GZip or Deflate reaches this point, since None
                            // returned earlier.
                            throw new Exception("Error in DecompressAsString, unsupported CompressionMode: " + compressionMode.ToString());
                        };
                }
            }
        }

        public static string DecompressAsString(string data, CompressionUtilsMode compressionMode)
        {
            // The string's characters are converted to UTF-8 bytes and treated as the compressed
            // input. Text from CompressStringBase64 goes through DecompressBase64AsString instead.
            return DecompressAsString(Encoding.UTF8.GetBytes(data), compressionMode);
        }

        public static string DecompressAsString(byte[] data, CompressionUtilsMode compressionMode)
        {
            if (data == null || data.Length == 0)
            {
                return string.Empty;
            }

            if(compressionMode == CompressionUtilsMode.None)
            {
                return Encoding.UTF8.GetString(data);
            }

            using (MemoryStream memory = new MemoryStream())
            {
                memory.Write(data, 0, data.Length);
                memory.Position = 0;

                switch (compressionMode)
                {
                    case CompressionUtilsMode.DotNetGZipStream:
                        {
                            using (GZipStream stream = new GZipStream(memory, CompressionMode.Decompress, true))
                            {
                                int size = 4096;
                                byte[] buffer = new byte[size];
                                // One Decoder is reused across reads so that a multi-byte UTF-8
                                // character split between two 4096-byte chunks is carried over and
                                // decoded whole.
                                Decoder decoder = Encoding.UTF8.GetDecoder();
                                // The buffer is sized by GetMaxCharCount for a full chunk, so
                                // decoding a single read always fits without resizing.
                                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(size)];
                                StringBuilder strBuilder = new StringBuilder();
                                int read;
                                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    int charCount = decoder.GetChars(buffer, 0, read, chars, 0);
                                    strBuilder.Append(chars, 0, charCount);
                                }

                                return strBuilder.ToString();
                            }
                        };
                    case CompressionUtilsMode.DotNetDeflateStream:
                        {
                            using (DeflateStream stream = new DeflateStream(memory, CompressionMode.Decompress, true))
                            {
                                int size = 4096;
                                byte[] buffer = new byte[size];
                                Decoder decoder = Encoding.UTF8.GetDecoder();
                                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(size)];
                                StringBuilder strBuilder = new StringBuilder();
                                int read;
                                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    int charCount = decoder.GetChars(buffer, 0, read, chars, 0);
                                    strBuilder.Append(chars, 0, charCount);
                                }

                                return strBuilder.ToString();
                            }
                        };
                    default:
                        {
                            throw new Exception("Error in DecompressAsString, unsupported CompressionMode: " + compressionMode.ToString());
                        };
                }
            }
        }

        public static string DecompressBase64AsString(string content, CompressionUtilsMode compressionMode)
        {
            // Reverses CompressStringBase64. FromBase64String throws FormatException when the
            // content is not valid Base64.
            return DecompressAsString(System.Convert.FromBase64String(content), compressionMode);
        }
    }
}
