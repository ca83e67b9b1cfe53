/*
 * Stream and web helpers built around Copy, which moves bytes in 8 KB chunks for the download,
 * compression and decompression methods. Every method returning a Stream builds it in a new
 * MemoryStream, rewinds it to 0 and leaves disposal to the caller. The web readers send a single
 * HttpWebRequest, optionally with the default credentials, and return null or false for a null or
 * empty URL.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace Daldevel.Hub.Interoperability.Common
{
    public static class StreamUtils
    {
        /// <summary>
        /// Reads from the current position of from until Read returns 0; neither stream is rewound,
        /// flushed or closed.
        /// </summary>
        public static void Copy(Stream from, Stream to)
        {
            var buffer = new byte[8192];
            while (true)
            {
                int count = from.Read(buffer, 0, buffer.Length);
                if (count <= 0)
                {
                    return;
                }
                else
                {
                    to.Write(buffer, 0, count);
                }
            }
        }

        public static bool DownloadFileFromWeb(string url, bool useDefaultCredentials, string destination)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            // A malformed URL makes new Uri throw before any request is sent.
            var request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            request.KeepAlive = false;
            request.UseDefaultCredentials = useDefaultCredentials;
            // GetResponse throws WebException on an error status, so a failed download surfaces as
            // an exception, not false.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                if (stream != null)
                {
                    // The destination's folder goes to FileUtils.CreateDirectory before the file
                    // is opened.
                    FileUtils.CreateDirectory(Path.GetDirectoryName(destination), false);

                    // FileMode.Create replaces any existing file at destination.
                    using (var fileStream = new FileStream(destination, FileMode.Create))
                    {
                        Copy(stream, fileStream);
                        return true;
                    }
                }
            }

            return false;
        }

        public static Stream GetCompressedDeflateGZipStream(Stream inputStream)
        {
            var ms = new MemoryStream();
            // The output is raw Deflate data, readable with GetUncompressedDeflateStream;
            // leaveOpen true keeps ms usable after the compressor is disposed.
            using (var stream = new DeflateStream(ms, CompressionMode.Compress, true))
            {
                Copy(inputStream, stream);
                // Closing writes the final compressed block into ms before the rewind; reading ms
                // any earlier would miss the end of the data.
                stream.Close();
            }
            ms.Position = 0;
            return ms;
        }

        public static Stream GetCompressedGZipStream(Stream inputStream)
        {
            var ms = new MemoryStream();
            // Same steps as the Deflate version, but GZipStream adds the GZip header and footer.
            using (var stream = new GZipStream(ms, CompressionMode.Compress, true))
            {
                Copy(inputStream, stream);
                stream.Close();
            }
            ms.Position = 0;
            return ms;
        }

        public static Stream GetUncompressedDeflateStream(Stream inputStream)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen true leaves inputStream open for the caller; decompression starts at its
            // current position.
            using (var stream = new DeflateStream(inputStream, CompressionMode.Decompress, true))
            {
                Copy(stream, ms);
            }
            ms.Position = 0;
            return ms;
        }

        public static Stream GetUncompressedGZipStream(Stream inputStream)
        {
            MemoryStream ms = new MemoryStream();
            // Input not in GZip format makes the read throw InvalidDataException.
            using (var stream = new GZipStream(inputStream, CompressionMode.Decompress, true))
            {
                Copy(stream, ms);
            }
            ms.Position = 0;
            return ms;
        }

        public static string ReadFileContentFromWeb(string filenameUrl)
        {
            return ReadFileContentFromWeb(filenameUrl, false);
        }

        public static string ReadFileContentFromWeb(string filenameUrl, bool useDefaultCredentials)
        {
            if (string.IsNullOrEmpty(filenameUrl))
            {
                return null;
            }

            var request = (HttpWebRequest)WebRequest.Create(new Uri(filenameUrl));
            request.KeepAlive = false;
            request.UseDefaultCredentials = useDefaultCredentials;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                if (stream != null)
                {
                    // StreamReader detects a byte order mark and otherwise decodes as UTF-8,
                    // ignoring any charset the response declares.
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }

            return null;
        }

        public static Stream ReadFileStreamFromWeb(string filenameUrl, bool useDefaultCredentials)
        {
            if (string.IsNullOrEmpty(filenameUrl))
            {
                return null;
            }

            var request = (HttpWebRequest)WebRequest.Create(new Uri(filenameUrl));
            request.KeepAlive = false;
            request.UseDefaultCredentials = useDefaultCredentials;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                if (stream != null)
                {
                    // The whole response is buffered so the returned stream stays readable after
                    // the response is disposed.
                    var resultStream = new MemoryStream();
                    Copy(stream, resultStream);
                    resultStream.Position = 0;
                    return resultStream;
                }
            }

            return null;
        }

        public static byte[] ReadFully(Stream stream)
        {
            // Reads from the current position to the end in 32 KB chunks; the stream is neither
            // rewound nor disposed.
            var buffer = new byte[32768];

            using (MemoryStream stmOutput = new MemoryStream())
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stmOutput.Write(buffer, 0, read);
                }

                return stmOutput.ToArray();
            }
        }

        public static byte[] ToArray(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }
            // Needs a seekable stream with a known Length; rewinding to 0 makes the array hold the
            // whole stream wherever the position was.
            stream.Position = 0;
            byte[] buffer = new byte[stream.Length];
            // A single Read call may return fewer bytes than requested, so reading repeats until
            // the buffer is full or the stream ends.
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                {
                    // If the stream yields fewer bytes than Length, the rest of the array stays
                    // zero.
                    break;
                }
                offset += read;
            }

            return buffer;
        }
    }
}
