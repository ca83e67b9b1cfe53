using System;
using System.Runtime.InteropServices;

namespace Daldevel.Wayk.Net
{
    using Native;

    public static class NowExtensions
    {
        /// <summary>
        /// data4 must hold at least 8 bytes, or indexing throws.
        /// </summary>
        public static Guid ToGuid(this GUID guid)
        {
            return new Guid(
                guid.data1, guid.data2, guid.data3, guid.data4[0], guid.data4[1], guid.data4[2], guid.data4[3],
                guid.data4[4], guid.data4[5], guid.data4[6], guid.data4[7]
            );
        }

        public static GUID ToGUID(this Guid guid)
        {
            // Guid.ToByteArray stores data1 to data3 little-endian, and BitConverter uses the
            // machine byte order. The two agree on little-endian hosts.
            byte[] data = guid.ToByteArray();
            GUID gid = new GUID()
            {
                data1 = BitConverter.ToUInt32(data, 0),
                data2 = BitConverter.ToUInt16(data, 4),
                data3 = BitConverter.ToUInt16(data, 6),
                data4 = new byte[8]
            };
            Buffer.BlockCopy(data, 8, gid.data4, 0, 8);
            return gid;
        }

        /// <summary>
        /// Both conversions narrow their values to a byte before the native lookup.
        /// </summary>
        public static NowAuthType ToAuthType(this CredStoreType credStoreType)
        {
            return (NowAuthType)NativeNow.NowCredStore_NowCredStoreTypeToNowAuthType((byte)credStoreType);
        }

        public static CredStoreType ToCredStoreType(this NowAuthType authType)
        {
            return (CredStoreType)NativeNow.NowCredStore_NowAuthTypeToCredStoreType((byte)authType);
        }
    }
}
