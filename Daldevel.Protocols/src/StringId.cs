/*
 * Shared identifier constants and small enums for the protocol layer. StringId and ValueId are two
 * separate families of integer keys whose numbers overlap, so a key means something only together
 * with its family. The enums cover transfer operations and modes, text search, mouse buttons and
 * tri-state choices. Nothing here holds state or runs logic; callers store, compare or switch on
 * these numbers. Because the keys are public const, their values are copied into compiled callers,
 * so renumbering one needs every assembly that uses it to be rebuilt.
 */
namespace Daldevel.Protocols
{
    /// <summary>
    /// Keys start at 1 here and in ValueId alike, e.g. 1 is USER here but PORT in ValueId.
    /// </summary>
    public static class StringId
    {
        public const int USER = 1;
        public const int HOST = 2;
        public const int PASSWORD = 3;
        public const int ACCOUNT = 4;
        public const int PROXY_HOST = 5;
        public const int PROXY_USER = 6;
        public const int PROXY_PASSWORD = 7;
        public const int SSH_KEY_TEXT = 8;
        public const int SSH_KEY_PATH = 9;
        public const int SSH_KEY_PASSWORD = 10;
        public const int LOCAL_HOST = 11;
        public const int EMPTY = 12;
        public const int EMPTY2 = 13;
        public const int DEBUG_LOG_PATH = 14;
        public const int WEBDAV_RESOURCE_PATH = 15;
        public const int CLIENT_ID = 16;
        public const int GD_AUTH_REDIRECT_URI = 17;
        public const int GD_AUTH_CODE = 18;
        public const int CLIENT_SECRET = 19;
        public const int GD_REFRESH_TOKEN = 20;
        public const int CODE_VERIFIER = 21;
        public const int PROXY_SSH_KEY_TEXT = 22;
        public const int PROXY_SSH_KEY_PATH = 23;
        public const int PROXY_SSH_KEY_PASSWORD = 24;
        public const int SSH_TUNNELS = 25;
        public const int TELNET_PROXY_CONNECT_COMMAND = 26;
        public const int PROXY_EXCLUSION = 27;
        public const int JUMP_HOST = 28;
        public const int JUMP_SSH_KEY_TEXT = 29;
        public const int JUMP_SSH_KEY_PATH = 30;
        public const int JUMP_SSH_KEY_PASSWORD = 31;
        public const int JUMP_USER = 32;
        public const int JUMP_PASSWORD = 33;
        public const int X11_AUTHENTICATION = 34;
        public const int X11_AUTHORITY_FILE = 35;
        public const int X11_DISPLAY = 36;
        public const int EXPECTED_PASSWORD_PROMPT = 37;
        public const int EXPECTED_USER_PROMPT = 38;
        public const int TERMINAL_TYPE = 39;
        public const int PING_TEXT = 40;
        public const int REMOTE_COMMAND = 41;
        public const int CODE_PAGE = 42;
        public const int GSSAPI_SERVER = 43;
        public const int KEX_ALGO_LIST = 44;
        public const int HOST_KEY_ALGO_LIST = 45;
        public const int CIPHER_ALGO_LIST = 46;
        public const int MAC_ALGO_LIST = 47;
        public const int SFTP_SERVER = 48;
        public const int PLAYBACK_PATH = 49;
        public const int SERIAL_PORT = 50;
        public const int FREE_51 = 51;
        public const int SHELL = 53;
        public const int SMARTCARD_PROVIDERS = 54;
        public const int PIN = 55;
        public const int PORT_SEQUENCE = 56;
        public const int ANSWERBACK = 57;
        public const int SSH_CERT_TEXT = 58;
        public const int PROXY_SSH_CERT_TEXT = 59;
        public const int JUMP_SSH_CERT_TEXT = 60;
        public const int PRECONNECTION_BLOB = 61;
        public const int ENV = 62;
        public const int ZMODEM_DOWNLOAD = 63;
        public const int ZMODEM_UPLOAD = 64;
        public const int HOME_CATALOG = 65;
        public const int SMARTCARD_KEY = 66;
        public const int SYSTEM_LANG = 67;
        public const int HOST_ADDRESS = 68;
        public const int AGENT_SOCKET = 69;
        public const int GATEWAY_HOST = 70;
        public const int GATEWAY_ASSOCIATION_TOKEN = 71;
    }

    /// <summary>
    /// Both key families are plain ints, so the compiler does not stop a StringId constant from
    /// being passed where a ValueId key is expected.
    /// </summary>
    public static class ValueId
    {
        public const int PORT = 1;
        public const int PROXY_PORT = 2;
        public const int PROXY_TYPE = 3;
        public const int PROXY_RESOLVE_HINT = 4;
        public const int USE_SSL = 5;
        public const int FTP_SSL_IS_IMPLICIT = 6;
        public const int FTP_SECURE_CONTROL_CHANNEL = 7;
        public const int FTP_SECURE_DATA_CHANNEL = 8;
        public const int SSL_DISABLE_TLS = 9;
        public const int SSL_ENABLE_SSL_V3 = 10;
        public const int VERBOSE_LEVEL = 11;
        public const int NO_COMMAND_REPLY_LOG = 12;
        public const int USE_AGENT = 13;
        public const int TIMEOUT = 14;
        public const int LOCAL_PORT = 15;
        public const int TFTP_WINDOWSIZE = 16;
        public const int AUTO_COPY = 17;
        public const int BRACKETED_PASTE = 18;
        public const int TERMINAL_LINE_COUNT_MAX = 19;
        public const int SSH_TUNNELS_ONLY = 20;
        public const int SSH_AGENT_FORWARDING = 21;
        public const int PROXY_EXCLUDE_LOCAL = 22;
        public const int INTERNET_PROTOCOL = 23;
        public const int JUMP_PORT = 24;
        public const int TCP_KEEP_ALIVE = 25;
        public const int PING_INTERVAL = 26;
        public const int X11_FORWARDING = 27;
        public const int PRESERVE_TIME = 28;
        public const int SERIAL_FLOW_CONTROL = 29;
        public const int PLAYER_MAX_IDLE = 30;
        public const int IS_INTERACTIVE_AUTH_ON_TERMINAL = 31;
        public const int IS_RXVT_HOME_END = 32;
        public const int IS_BACKSPACE_CONTROL_H = 33;
        public const int IS_CURSOR_KEY_ANSI = 34;
        public const int IS_KEYPAD_NORMAL = 35;
        public const int IS_AUTO_WRAP = 36;
        public const int IS_APPLICATION_KEYPAD_DISABLED = 37;
        public const int IS_BACKSPACE_NOT_DESTRUCTIVE = 38;
        public const int IS_NEWLINE_ON_RETURN = 39;
        public const int IS_RETURN_ON_NEWLINE = 40;
        public const int FUNCTION_KEYS_MODE = 41;
        public const int PASTE_LINE_COUNT = 42;
        public const int SERIAL_PARITY = 43;
        public const int USE_GSSAPI = 44;
        public const int GSSAPI_FORWARDING = 45;
        public const int PRINT_SUBSTITUTE_CHAR = 46;
        public const int SSH_MIN_DH_SIZE = 47;
        public const int TERMINAL_LOCAL_ECHO = 48;
        public const int SSH_SKIP_ENV_VAR = 49;
        public const int TERMINAL_ALWAYS_SEND_PAGE_KEYS = 50;
        public const int SERIAL_SPEED = 51;
        public const int SERIAL_DATA_BITS = 52;
        public const int SERIAL_STOP_BITS = 53;
        public const int SERVER_TYPE = 54;
        public const int SCROLL_WHEEL_REMOTE = 55;
        public const int PASTE_DELAY = 56;
        public const int USE_SMARTCARD = 57;
        public const int SSH_MONITORING = 58;
        public const int SSH_MONITORING_INTERVAL = 59;
        public const int SSH_KEY_MANAGER_CLOSE_MODE = 60;
        public const int FORCE_LINEFEED_ON_RETURN = 61;
        public const int NAGLE_DISABLE = 62;
        public const int ZMODEM_FILE_COUNT = 63;
        public const int IS_ANONYMOUS = 64;
        public const int ENABLE_COMPRESSION = 65;
        public const int HILEVEL_KEEPALIVE = 66;
        public const int USE_EMPTY_PASSWORD = 67;
        public const int TRIM_TRAILLING_ON_PASTE = 67;
    }

    /// <summary>
    /// BINARY is 0, so a default or zero-initialized TransferType selects binary.
    /// </summary>
    public enum TransferType
    {
        BINARY = 0,
        TEXT = 1,
        AUTO = 2
    }

    public enum TransferOpcode
    {
        LIST = 1,
        RENAME = 2,
        NEW_DIR = 3,
        DELETE = 4,
        GET = 5,
        PUT = 6,
        MOVE = 7,
        COPY = 8,
        IS_CONNECTED = 9,
        EMPTY_TRASH = 10,
        COMMAND = 11,
        /// <summary>
        /// MEM_FLAG is bit 6 laid over a base operation, so MEM_GET is 64 | 5 = 69 and MEM_PUT is
        /// 64 | 6 = 70; op &amp; ~MEM_FLAG recovers the base, e.g. 69 &amp; ~64 = 5 (GET), and (op
        /// &amp; MEM_FLAG) != 0 tests the bit.
        /// </summary>
        MEM_FLAG = 1 << 6, // 64
        MEM_GET = MEM_FLAG | GET,
        MEM_PUT = MEM_FLAG | PUT,
        /// <summary>
        /// 62 is binary 0111110, so bit 6 is clear and POST_MOVE does not test as a MEM_FLAG
        /// operation.
        /// </summary>
        POST_MOVE = 62
    };

    public enum TransferMode
    {
        TRANSFER_MODE_NORMAL = 0,
        TRANSFER_MODE_DETECT_CONFLICTS = 1,
        TRANSFER_MODE_OVERWRITE = 2,
        TRANSFER_MODE_GET_TO_FILE = 3,
        /// <summary>
        /// Overwrite shares the value 2 with TRANSFER_MODE_OVERWRITE, so the two compare equal,
        /// cannot both be case labels in one switch, and ToString on the value may return either
        /// name.
        /// </summary>
        Overwrite = TRANSFER_MODE_OVERWRITE
    }

    namespace Core
    {
        public enum MouseButton
        {
            Left,
            Middle,
            Right
        };
    }

    public enum SymbolicLinkAction
    {
        FOLLOW,
        PRESERVE,
        /// <summary>
        /// SYMLINK_ACTION_TARGET is another name for FOLLOW, which as 0 is also the enum's default.
        /// </summary>
        SYMLINK_ACTION_TARGET = FOLLOW
    }

    /// <summary>
    /// FORWARD is 0 and BACKWARD is 1; each alias shares its partner's value, so the spellings
    /// compare equal but a switch cannot list both as separate cases.
    /// </summary>
    public enum TextSearchDirection
    {
        FORWARD,
        BACKWARD,
        // The names the macOS terminal's find bar uses.
        Forward = FORWARD,
        Backward = BACKWARD
    }

    /// <summary>
    /// Members after FAIL count up from it, so NO_MATCH is 0, SUCCESS 1 and WRAP 2; a default value
    /// is NO_MATCH, not FAIL, and only FAIL is negative.
    /// </summary>
    public enum TextSearchResponse
    {
        FAIL = -1,
        NO_MATCH,
        SUCCESS,
        WRAP
    }

    public enum TextSearchType
    {
        CONTAINS,
        MATCH,
        BEGINS,
        ENDS,
        REGEX,
    }

    /// <summary>
    /// ForceOn takes 0, so an unset TriState reads as ForceOn rather than Auto.
    /// </summary>
    public enum TriState
    {
        ForceOn,
        ForceOff,
        Auto
    };

    /// <summary>
    /// A mutable struct with public fields: assignment copies both indices, so changing a copy
    /// leaves the original alone, and a default instance has both at 0.
    /// </summary>
    public struct WordInfo
    {
        public int StartIndex;
        public int EndIndex;
    }

    /// <summary>
    /// Handlers receive the raising object and the text as separate arguments rather than an
    /// EventArgs object.
    /// </summary>
    public delegate void TextChangeHandler(object sender, string text);
}
