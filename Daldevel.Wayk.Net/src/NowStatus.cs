/*
 * Builds and decodes 32-bit status values. The level sits in bits 30-31, the class in bits 24-27,
 * the type in bits 16-23 and the code in bits 0-15. Static properties build each category's codes
 * through a per-type helper that funnels into Make. An instance splits a raw value into its fields
 * once, in the constructor, and keeps the raw value for the native name, text and disconnect
 * lookups. Succeeded looks only at the top bit, so a caller can test success without decoding
 * anything.
 */
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Wayk nstatus_t
    /// </summary>
    public class NowStatus
    {
        /// <summary>
        /// Levels take the two top bits, so only 0 through 3 fit. ERROR and FATAL set bit 31, which
        /// is the bit Succeeded tests.
        /// </summary>
        public const byte NSTATUS_INFO = 0x00;
        public const byte NSTATUS_WARN = 0x01;
        public const byte NSTATUS_ERROR = 0x02;
        public const byte NSTATUS_FATAL = 0x03;

        /// <summary>
        /// Codes fill the low 16 bits. 0xFFFF is the code the category-wide failure statuses below
        /// use.
        /// </summary>
        public const ushort NCODE_SUCCESS = 0x0000;
        public const ushort NCODE_FAILURE = 0xFFFF;

        /// <summary>
        /// Types go in bits 16-23. Each type constant here and in the two groups below has its own
        /// helper and block of static codes.
        /// </summary>
        public const byte NSTATUS_DISCONNECT_TYPE = 0x01;
        public const byte NSTATUS_CONNECT_TYPE = 0x02;
        public const byte NSTATUS_SECURITY_TYPE = 0x03;

        public const byte NSTATUS_HANDSHAKE_TYPE = 0x15;
        public const byte NSTATUS_NEGOTIATE_TYPE = 0x16;
        public const byte NSTATUS_AUTH_TYPE = 0x17;
        public const byte NSTATUS_ASSOCIATE_TYPE = 0x18;
        public const byte NSTATUS_CAPABILITIES_TYPE = 0x19;
        public const byte NSTATUS_CHANNEL_TYPE = 0x1A;

        public const byte NSTATUS_CLIPBOARD_TYPE = 0x81;
        public const byte NSTATUS_FILE_TRANSFER_TYPE = 0x82;
        public const byte NSTATUS_EXEC_TYPE = 0x83;

        /// <summary>
        /// The raw value is kept so that native lookups receive the exact status as given, not one
        /// rebuilt from the decoded fields.
        /// </summary>
        private uint nstatus;

        /// <summary>
        /// Shifts each field into place and masks the code to 16 bits. For example, Make(2, 0,
        /// 0x17, 1) gives 0x80000000 | 0x00170000 | 0x0001 = 0x80170001.
        /// </summary>
        private static uint Make(byte level, byte klass, byte type, ushort code)
        {
            return (uint)((level << 30) | (klass << 24) | (type << 16) | (code & (uint)0x0000FFFF));
        }

        /// <summary>
        /// The cast to int turns bit 31 into the sign. Levels 0 and 1 pass and levels 2 and 3 fail.
        /// For example, 0x80170001 is negative and returns false, while 0x00010001 returns true.
        /// </summary>
        public static bool Succeeded(uint nstatus)
        {
            return ((int)nstatus >= 0);
        }

        /// <summary>
        /// These are set once by the constructor and can't change afterwards, so they always match
        /// the raw value held.
        /// </summary>
        public byte Level { get; private set; }
        public byte Class { get; private set; }
        public byte Type { get; private set; }
        public ushort Code { get; private set; }

        /// <summary>
        /// Decodes 0x80170001 as Level 2, Class 0, Type 0x17 and Code 1.
        /// </summary>
        public NowStatus(uint nstatus)
        {
            this.nstatus = nstatus;
            Level = (byte)((nstatus & 0xC0000000) >> 30);
            // Only bits 24-27 are read for the class. No property reads bits 28-29.
            Class = (byte)((nstatus & 0x0F000000) >> 24);
            Type = (byte)((nstatus & 0x00FF0000) >> 16);
            Code = (ushort)(nstatus & 0x0000FFFF);
        }

        /// <summary>
        /// The answer comes from native code and uses the raw value, not the decoded fields.
        /// </summary>
        public bool IsDisconnectReason()
        {
            return NativeNow.NowStatus_IsDisconnectReason(nstatus);
        }

        /// <summary>
        /// Native code returns a pointer to a UTF-8 string, which is copied into a managed string.
        /// A zero pointer gives null.
        /// </summary>
        public string GetName()
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowStatus_GetName(nstatus));
        }

        public string GetText()
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowStatus_GetText(nstatus));
        }

        /* Disconnect Codes */

        private static uint DisconnectMake(byte level, ushort code)
        {
            // Every category helper passes its level argument as the level and NSTATUS_INFO, which
            // is 0, as the class. So each status built here has Class 0, and the argument only
            // sets the top two bits.
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_DISCONNECT_TYPE, code);
        }

        /// <summary>
        /// These are computed on each read. Disconnect codes use level 0 and type 1, so
        /// BY_LOCAL_USER is 0x00010001 and Succeeded is true for each of them.
        /// </summary>
        public static uint NSTATUS_DISCONNECT_BY_LOCAL_USER => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0001);
        public static uint NSTATUS_DISCONNECT_BY_REMOTE_USER => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0002);
        public static uint NSTATUS_DISCONNECT_BY_LOCAL_SYSTEM => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0003);
        public static uint NSTATUS_DISCONNECT_BY_REMOTE_SYSTEM => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0004);
        public static uint NSTATUS_DISCONNECT_SYSTEM_SHUTDOWN => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0005);
        public static uint NSTATUS_DISCONNECT_SYSTEM_REBOOT => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0006);
        public static uint NSTATUS_DISCONNECT_LOCAL_LOGOFF => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0007);
        public static uint NSTATUS_DISCONNECT_REMOTE_LOGOFF => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0008);
        public static uint NSTATUS_DISCONNECT_BY_OTHER_CONNECTIO => DisconnectMake(NowStatus.NSTATUS_INFO, 0x0009);
        public static uint NSTATUS_DISCONNECT_LOGON_TIMEOUT => DisconnectMake(NowStatus.NSTATUS_INFO, 0x000A);
        public static uint NSTATUS_DISCONNECT_LOGON_CANCELLED => DisconnectMake(NowStatus.NSTATUS_INFO, 0x000B);
        public static uint NSTATUS_DISCONNECT_IDLE_TIMEOUT => DisconnectMake(NowStatus.NSTATUS_INFO, 0x000C);
        public static uint NSTATUS_DISCONNECT_ALREADY_ACTIVE => DisconnectMake(NowStatus.NSTATUS_INFO, 0x000D);
        public static uint NSTATUS_DISCONNECT_LICENSE_REQUIRED => DisconnectMake(NowStatus.NSTATUS_INFO, 0x000E);

        /* Connect Codes */

        private static uint ConnectMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_CONNECT_TYPE, code);
        }

        /// <summary>
        /// Connect codes also use level 0, with type 2. For example, UNRESOLVED is 0x00020001 and
        /// TIMEOUT is 0x0002000E.
        /// </summary>
        public static uint NSTATUS_CONNECT_UNRESOLVED => ConnectMake(NowStatus.NSTATUS_INFO, 0x0001);
        public static uint NSTATUS_CONNECT_UNREACHABLE => ConnectMake(NowStatus.NSTATUS_INFO, 0x0002);
        public static uint NSTATUS_CONNECT_REFUSED => ConnectMake(NowStatus.NSTATUS_INFO, 0x0003);
        public static uint NSTATUS_CONNECT_LOOPBACK => ConnectMake(NowStatus.NSTATUS_INFO, 0x0004);
        public static uint NSTATUS_CONNECT_CONCURRENT => ConnectMake(NowStatus.NSTATUS_INFO, 0x0005);
        public static uint NSTATUS_CONNECT_UNAUTHORIZED => ConnectMake(NowStatus.NSTATUS_INFO, 0x0006);
        public static uint NSTATUS_CONNECT_FORBIDDEN => ConnectMake(NowStatus.NSTATUS_INFO, 0x0007);
        public static uint NSTATUS_CONNECT_LICENSE_REQUIRED => ConnectMake(NowStatus.NSTATUS_INFO, 0x0008);
        public static uint NSTATUS_CONNECT_BAD_REQUEST => ConnectMake(NowStatus.NSTATUS_INFO, 0x0009);
        public static uint NSTATUS_CONNECT_NOT_FOUND => ConnectMake(NowStatus.NSTATUS_INFO, 0x000A);
        public static uint NSTATUS_CONNECT_NOT_SUPPORTED => ConnectMake(NowStatus.NSTATUS_INFO, 0x000B);
        public static uint NSTATUS_CONNECT_NETWORK => ConnectMake(NowStatus.NSTATUS_INFO, 0x000C);
        public static uint NSTATUS_CONNECT_TARGET_UNAVAILABLE => ConnectMake(NowStatus.NSTATUS_INFO, 0x000D);
        public static uint NSTATUS_CONNECT_TIMEOUT => ConnectMake(NowStatus.NSTATUS_INFO, 0x000E);

        /* Security Codes */

        private static uint SecurityMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_SECURITY_TYPE, code);
        }

        /// <summary>
        /// Security codes use type 3 at level 0, so TLS_HANDSHAKE is 0x00030001.
        /// </summary>
        public static uint NSTATUS_SECURITY_TLS_HANDSHAKE => SecurityMake(NowStatus.NSTATUS_INFO, 0x0001);
        public static uint NSTATUS_SECURITY_TLS_CLIENT_CERT => SecurityMake(NowStatus.NSTATUS_INFO, 0x0002);
        public static uint NSTATUS_SECURITY_TLS_SERVER_CERT => SecurityMake(NowStatus.NSTATUS_INFO, 0x0003);

        /* Handshake Codes */

        private static uint HandshakeMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_HANDSHAKE_TYPE, code);
        }

        /// <summary>
        /// Type 0x15 at level 0 gives 0x00150001.
        /// </summary>
        public static uint NSTATUS_HANDSHAKE_INCOMPATIBLE => HandshakeMake(NowStatus.NSTATUS_INFO, 0x0001);

        /* Negotiation Codes */

        private static uint NegotiateMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_NEGOTIATE_TYPE, code);
        }

        /* Authentication Codes */

        private static uint AuthMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_AUTH_TYPE, code);
        }

        /// <summary>
        /// Auth codes use the ERROR level, so Succeeded is false for all of them. FAILURE is
        /// 0x8017FFFF, and the rest count up from 0x80170001.
        /// </summary>
        public static uint NSTATUS_AUTH_FAILURE => AuthMake(NowStatus.NSTATUS_ERROR, 0xFFFF);
        public static uint NSTATUS_AUTH_TIMEOUT => AuthMake(NowStatus.NSTATUS_ERROR, 0x0001);
        public static uint NSTATUS_AUTH_CANCELLED => AuthMake(NowStatus.NSTATUS_ERROR, 0x0002);
        public static uint NSTATUS_AUTH_ACCOUNT_DISABLED => AuthMake(NowStatus.NSTATUS_ERROR, 0x0003);
        public static uint NSTATUS_AUTH_ACCOUNT_EXPIRED => AuthMake(NowStatus.NSTATUS_ERROR, 0x0004);
        public static uint NSTATUS_AUTH_ACCOUNT_RESTRICTION => AuthMake(NowStatus.NSTATUS_ERROR, 0x0005);
        public static uint NSTATUS_AUTH_INVALID_LOGON_HOURS => AuthMake(NowStatus.NSTATUS_ERROR, 0x0006);
        public static uint NSTATUS_AUTH_INVALID_WORKSTATION => AuthMake(NowStatus.NSTATUS_ERROR, 0x0007);
        public static uint NSTATUS_AUTH_PASSWORD_EXPIRED => AuthMake(NowStatus.NSTATUS_ERROR, 0x0008);
        public static uint NSTATUS_AUTH_PASSWORD_MUST_CHANGE => AuthMake(NowStatus.NSTATUS_ERROR, 0x0009);

        /* Association Codes */

        private static uint AssociateMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_ASSOCIATE_TYPE, code);
        }

        /* Capabilities Codes */

        private static uint CapabilitiesMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_CAPABILITIES_TYPE, code);
        }

        /* Channel Codes */

        private static uint ChannelMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_CHANNEL_TYPE, code);
        }

        /// <summary>
        /// ERROR level with type 0x1A and code 0xFFFF gives 0x801AFFFF.
        /// </summary>
        public static uint NSTATUS_CHANNEL_SUBSYSTEM_FAILURE => ChannelMake(NowStatus.NSTATUS_ERROR, 0xFFFF);

        /* Clipboard Codes */

        private static uint ClipboardMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_CLIPBOARD_TYPE, code);
        }

        /// <summary>
        /// Type 0x81 at the ERROR level gives 0x8081FFFF.
        /// </summary>
        public static uint NSTATUS_CLIPBOARD_FAILURE => ClipboardMake(NowStatus.NSTATUS_ERROR, 0xFFFF);

        /* File Transfer Codes */

        private static uint FileTransferMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_FILE_TRANSFER_TYPE, code);
        }

        /// <summary>
        /// FAILURE is 0x8082FFFF and REFUSED is 0x80820001, so both fail Succeeded.
        /// </summary>
        public static uint NSTATUS_FILE_TRANSFER_FAILURE => FileTransferMake(NowStatus.NSTATUS_ERROR, 0xFFFF);
        public static uint NSTATUS_FILE_TRANSFER_REFUSED => FileTransferMake(NowStatus.NSTATUS_ERROR, 0x0001);

        /* Exec Codes */

        private static uint ExecMake(byte level, ushort code)
        {
            return Make(level, NowStatus.NSTATUS_INFO, NowStatus.NSTATUS_EXEC_TYPE, code);
        }

        /// <summary>
        /// Exec codes run from 0x80830001 to 0x80830003, plus the 0xFFFF failure at 0x8083FFFF.
        /// </summary>
        public static uint NSTATUS_EXEC_FAILURE => ExecMake(NowStatus.NSTATUS_ERROR, 0xFFFF);
        public static uint NSTATUS_EXEC_FILE_NOT_FOUND => ExecMake(NowStatus.NSTATUS_ERROR, 0x0001);
        public static uint NSTATUS_EXEC_INVALID_EXECUTABLE => ExecMake(NowStatus.NSTATUS_ERROR, 0x0002);
        public static uint NSTATUS_EXEC_ACCESS_DENIED => ExecMake(NowStatus.NSTATUS_ERROR, 0x0003);
    }
}
