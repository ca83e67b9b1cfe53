/*
 * Reads a resource stream into a byte array past a three-byte header, optionally inverting every
 * byte.
 */
using System.IO;

namespace A
{
    class ResourceDecoder
    {
        public ResourceDecoder()
        {
        }

        internal static byte[] Decode(long key, System.IO.Stream stream)
        {
            byte b = (byte)stream.ReadByte();
            b = (byte)~b;
            int i;
            for (i = 1; i < 3; i++)
                stream.ReadByte();
            byte[] bp = new byte[stream.Length - stream.Position];
            int count = stream.Read(bp, 0, bp.Length);
            // The first header byte is complemented, so a header byte of 0xDF yields 0x20 and
            // inverts the payload.
            if ((b & 0x20) != 0)
            {
                for (int i3 = 0; i3 < bp.Length; i3++)
                    bp[i3] = (byte)~bp[i3];
            }
            return bp;
        }
    }
}
