using System;
using System.IO;
using System.IO.Compression;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Members of the entry that its callers use and its other pieces don't hold.
    /// </summary>
    public partial class Connection
    {
        public string IDString => ID.ToString();

        /// <summary>
        /// Applies a user's or vault's override: the entry's own settings first, then those its RDP, tool and VPN
        /// settings take from it. Credentials are replaced only when applyCredentials is set.
        /// </summary>
        public void ApplyOverride(BaseConnectionOverride connectionOverride, bool applyCredentials)
        {
            OverridePropertyIfExists(this, connectionOverride, applyCredentials);
            rdp?.ApplyConnectionOverrideSettings(this, connectionOverride, applyCredentials);
            tools?.ApplyOverride(this, connectionOverride, applyCredentials);
            vpn?.OverrideEntryConnection(this, connectionOverride, applyCredentials);
        }

        /// <summary>
        /// The gzip-compressed form of embedded data, the form Decompress reads; null or empty stays as it is.
        /// </summary>
        public static byte[] SerializeData(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return data;
            }

            using (var output = new MemoryStream())
            {
                using (var zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }

        public static byte[] DeserializeData(byte[] data)
        {
            return Decompress(data);
        }
    }
}
