namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the FTP, TFTP, agent and terminal sessions use; the numbers
    /// are those of StringId and ValueId.
    /// </summary>
    internal partial class Upper
    {
        public static class Argument
        {
            public const int ACTION_ONCLOSE = ValueId.SSH_KEY_MANAGER_CLOSE_MODE;
        }

        public static class PacketField
        {
            public const int FIELD_CONNECTION_HOST = StringId.HOST;
            public const int FIELD_CONNECTION_PORT = ValueId.PORT;
            public const int FIELD_TFTP_TIMEOUT = ValueId.TIMEOUT;
        }

        public static class UppserStringID
        {
            public const int DOMAIN = StringId.ACCOUNT;
        }

        public static class StringType
        {
            public const int HOST = StringId.HOST;
            public const int PASSWORD = StringId.PASSWORD;
            public const int PROXY_HOST = StringId.PROXY_HOST;
            public const int PROXY_PASSWORD = StringId.PROXY_PASSWORD;
            public const int PROXY_USER = StringId.PROXY_USER;
            public const int SSH_CERTIFICATE_DATA = StringId.SSH_CERT_TEXT;
            public const int SSH_KEY_DATA = StringId.SSH_KEY_TEXT;
            public const int SSH_KEY_PASS = StringId.SSH_KEY_PASSWORD;
            public const int SSH_KEY_PATH = StringId.SSH_KEY_PATH;
            public const int USER = StringId.USER;
        }

        public static class ValuesType
        {
            public const int FTP_CONTROL_CHANNEL_CLEAR = ValueId.FTP_SECURE_CONTROL_CHANNEL;
            public const int FTP_DATA_CHANNEL_SECURE = ValueId.FTP_SECURE_DATA_CHANNEL;
            public const int FTP_IS_IMPLICIT = ValueId.FTP_SSL_IS_IMPLICIT;
            public const int PORT = ValueId.PORT;
            public const int PROXY_PORT = ValueId.PROXY_PORT;
            public const int PROXY_RESOLVE = ValueId.PROXY_RESOLVE_HINT;
            public const int PROXY_TYPE = ValueId.PROXY_TYPE;
            public const int SSH_USE_AGENT = ValueId.USE_AGENT;
            public const int SSL_IS_ENABLE = ValueId.USE_SSL;
        }

        public static class Config
        {
            public const int AGENT_SOCKET = StringId.AGENT_SOCKET;
            public const int CERTIFICATE_DATA = StringId.SSH_CERT_TEXT;
            public const int COMPRESSION = ValueId.ENABLE_COMPRESSION;
            public const int EXPECTED_PASSWORD_PROMPT_VALUE = StringId.EXPECTED_PASSWORD_PROMPT;
            public const int EXPECTED_USER_PROMPT_VALUE = StringId.EXPECTED_USER_PROMPT;
            public const int GSSAPI_SERVER_NAME = StringId.GSSAPI_SERVER;
            public const int HOST = StringId.HOST;
            public const int JUMP_CERTIFICATE_DATA = StringId.JUMP_SSH_CERT_TEXT;
            public const int JUMP_HOST = StringId.JUMP_HOST;
            public const int JUMP_KEY_DATA = StringId.JUMP_SSH_KEY_TEXT;
            public const int JUMP_KEY_FILE_PASSWORD = StringId.JUMP_SSH_KEY_PASSWORD;
            public const int JUMP_KEY_FILE_PATH = StringId.JUMP_SSH_KEY_PATH;
            public const int JUMP_PASSWORD = StringId.JUMP_PASSWORD;
            public const int JUMP_PORT = ValueId.JUMP_PORT;
            public const int JUMP_USER = StringId.JUMP_USER;
            public const int KEY_DATA = StringId.SSH_KEY_TEXT;
            public const int KEY_FILE_PASSWORD = StringId.SSH_KEY_PASSWORD;
            public const int KEY_FILE_PATH = StringId.SSH_KEY_PATH;
            public const int MINIMUM_DH_SIZE = ValueId.SSH_MIN_DH_SIZE;
            public const int NETWORK_FAMILY_HINT = ValueId.INTERNET_PROTOCOL;
            public const int PASSWORD = StringId.PASSWORD;
            public const int PIN = StringId.PIN;
            public const int PLAYER_MAX_IDLE = ValueId.PLAYER_MAX_IDLE;
            public const int PLAY_PATH = StringId.PLAYBACK_PATH;
            public const int PORT = ValueId.PORT;
            public const int PROXY_CONNECT_COMMAND = StringId.TELNET_PROXY_CONNECT_COMMAND;
            public const int PROXY_ENABLED = ValueId.PROXY_EXCLUDE_LOCAL;
            public const int PROXY_EXCLUSION = StringId.PROXY_EXCLUSION;
            public const int PROXY_HOST = StringId.PROXY_HOST;
            public const int PROXY_PASSWORD = StringId.PROXY_PASSWORD;
            public const int PROXY_TYPE = ValueId.PROXY_RESOLVE_HINT;
            public const int PROXY_TYPE_PORT = ValueId.PROXY_PORT;
            public const int PROXY_TYPE_VALUE = ValueId.PROXY_TYPE;
            public const int PROXY_USERNAME = StringId.PROXY_USER;
            public const int SHELL_ENV = StringId.ENV;
            public const int SHELL_HOME = StringId.HOME_CATALOG;
            public const int SHELL_PATH = StringId.SHELL;
            public const int TCP_DISABLE_NAGLE = ValueId.NAGLE_DISABLE;
            public const int TCP_KEEP_ALIVE = ValueId.TCP_KEEP_ALIVE;
            public const int TELNET_SEND_NEW_LINE = ValueId.FORCE_LINEFEED_ON_RETURN;
            public const int TIMEOUT = ValueId.TIMEOUT;
            public const int TRUSTED_DELEGATE = ValueId.GSSAPI_FORWARDING;
            public const int TRUSTED_GSSAPI_AUTHENTICATION = ValueId.USE_GSSAPI;
            public const int TRY_SMART_CARD_CERTIFICATE_AUTHENTICATION = ValueId.USE_SMARTCARD;
            public const int USE_AGENT = ValueId.USE_AGENT;
            public const int USER = StringId.USER;
        }
    }
}
