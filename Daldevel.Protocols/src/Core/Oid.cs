using System.Text;

namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Object identifiers as the key and GSSAPI code meets them.
    /// </summary>
    static class Oid
    {
        /// <summary>
        /// Dotted form of the DER contents of an OID (no tag or length).
        /// </summary>
        public static string ToString(byte[] data)
        {
            if (data.Length == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new();
            sb.Append(data[0] / 40).Append('.').Append(data[0] % 40);
            long value = 0;
            for (int i = 1; i < data.Length; i++)
            {
                value = (value << 7) | (long)(data[i] & 0x7f);
                if ((data[i] & 0x80) == 0)
                {
                    sb.Append('.').Append(value);
                    value = 0;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The SSH name of a NIST curve, or null for another OID.
        /// </summary>
        public static string NistName(string oid)
        {
            return oid switch
            {
                "1.2.840.10045.3.1.7" => "nistp256",
                "1.3.132.0.34" => "nistp384",
                "1.3.132.0.35" => "nistp521",
                _ => null,
            };
        }
    }
}
