/*
 * Reads length-prefixed UTF-16 strings by byte offset from a table decoded once from an embedded
 * resource. RDPApplication uses those strings to build the executable path it hands its base
 * class, along with a channel created once per instance.
 */
using Foundation;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace A
{
    class EncryptedStrings
    {
        internal static byte[] data;
        static EncryptedStrings()
        {
            if (data == null)
            {
                string s = "UmVtb3RlRGVza3RvcE1hbmFnZXIuRnJlZSQ=";
                byte[] bytes = Convert.FromBase64String(s);
                string decodedString = System.Text.Encoding.UTF8.GetString(bytes);
                Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream(decodedString);
                data = ResourceDecoder.Decode(0x61, st);
            }
        }

        public EncryptedStrings()
        {
        }

        /// <summary>
        /// The index is the byte offset of a length prefix, and the length counts bytes of UTF-16
        /// text.
        /// </summary>
        internal static string Get(int index)
        {
            int length = 0;
            // A clear top bit gives a one-byte length up to 127, bits 10 a 14-bit length over two
            // bytes, and bits 11 a 30-bit length over four bytes; for example 0x81 0x02 gives
            // (0x01<<8)|0x02 = 258 bytes, or 129 characters.
            if ((data[index] & 0x80) == 0)
            {
                length = data[index];
                ++index;
            }
            else if ((data[index] & 0x40) == 0)
            {
                length = (data[index] & ~0x80) << 8;
                length |= data[index + 1];
                index += 2;
            }
            else
            {
                length = (data[index] & ~0xc0) << 24;
                length |= data[index + 1] << 16;
                length |= data[index + 2] << 8;
                length |= data[index + 3];
                index += 4;
            }
            if (length < 1)
                return string.Empty;
            string str = Encoding.Unicode.GetString(data, index, length);
            return str;
        }
    }

    class RDPApplication : c2921a4b229a44faac3f90136b1c53bf4
    {
        private static readonly string ExecutableName = EncryptedStrings.Get(340);
        private readonly string applicationPath;
        private readonly cb132c7dd409206fd819d83c6499f0292 channel = new cb132c7dd409206fd819d83c6499f0292();

        internal cb132c7dd409206fd819d83c6499f0292 Channel { get { return channel; } }

        public RDPApplication()
        {
            // A non-empty override directory replaces the bundle location; otherwise the
            // executable sits two folders inside the main bundle, named from the table.
            string path = OptionService.RDPApplicationPathOverride;
            if (!string.IsNullOrEmpty(path))
            {
                applicationPath = System.IO.Path.Combine(path, ExecutableName);
            }
            else
            {
                applicationPath = Path.Combine(NSBundle.MainBundle.BundlePath,
                                               EncryptedStrings.Get(302),
                                               EncryptedStrings.Get(319),
                                               ExecutableName);
            }
        }

        /// <summary>
        /// Both overrides give the base class the resolved path and the same channel that Channel
        /// exposes.
        /// </summary>
        protected override string ce0e38c34777c8dbe8568de186d489970 { get { return applicationPath; } }
        protected override c96909285c611cb54c2806c28d11624e4 c04ca08e737838d999750b0383576f114 { get { return channel; } }
    }
}
