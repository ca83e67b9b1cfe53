namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names SftpClient uses; the numbers are those of StringId and ValueId.
    /// </summary>
    internal static class Id
    {
        public const int COMPRESSION = ValueId.ENABLE_COMPRESSION;
        public const int GSS_AUTH_DELEGATION = ValueId.GSSAPI_FORWARDING;
        public const int GSS_SERVER_NAME = StringId.GSSAPI_SERVER;
        public const int HOSTNAME = StringId.HOST;
        public const int HOST_ADDRESS = StringId.HOST_ADDRESS;
        public const int IP_PROTOCOL = ValueId.INTERNET_PROTOCOL;
        public const int JUMP_HOST = StringId.JUMP_HOST;
        public const int JUMP_PASSWORD = StringId.JUMP_PASSWORD;
        public const int JUMP_PORT = ValueId.JUMP_PORT;
        public const int JUMP_SSH_CERT = StringId.JUMP_SSH_CERT_TEXT;
        public const int JUMP_SSH_KEY_DATA = StringId.JUMP_SSH_KEY_TEXT;
        public const int JUMP_SSH_KEY_PASSWORD = StringId.JUMP_SSH_KEY_PASSWORD;
        public const int JUMP_SSH_KEY_PATH = StringId.JUMP_SSH_KEY_PATH;
        public const int JUMP_USER = StringId.JUMP_USER;
        public const int PASSWORD = StringId.PASSWORD;
        public const int PIN = StringId.PIN;
        public const int PING_HILEVEL = ValueId.HILEVEL_KEEPALIVE;
        public const int PING_INTERVAL = ValueId.PING_INTERVAL;
        public const int PORT = ValueId.PORT;
        public const int PRESERVE_TIME = ValueId.PRESERVE_TIME;
        public const int PRE_CONNECTION_BLOB = StringId.PRECONNECTION_BLOB;
        public const int PROXY_ADDRESS = StringId.PROXY_HOST;
        public const int PROXY_CONNECT_CMD = StringId.TELNET_PROXY_CONNECT_COMMAND;
        public const int PROXY_PASSWORD = StringId.PROXY_PASSWORD;
        public const int PROXY_PORT = ValueId.PROXY_PORT;
        public const int PROXY_RESOLVE = ValueId.PROXY_RESOLVE_HINT;
        public const int PROXY_TYPE = ValueId.PROXY_TYPE;
        public const int PROXY_USER = StringId.PROXY_USER;
        public const int SERVER = ValueId.SERVER_TYPE;
        public const int SERVER_COMMAND = StringId.SFTP_SERVER;
        public const int SMART_CARD_METHOD = StringId.SMARTCARD_PROVIDERS;
        public const int SSH_CERT_DATA = StringId.SSH_CERT_TEXT;
        public const int SSH_KEY_DATA = StringId.SSH_KEY_TEXT;
        public const int SSH_KEY_PASSPHRASE = StringId.SSH_KEY_PASSWORD;
        public const int SSH_KEY_PATH = StringId.SSH_KEY_PATH;
        public const int TIMEOUT = ValueId.TIMEOUT;
        public const int USER = StringId.USER;
        public const int USE_AGENT = ValueId.USE_AGENT;
        public const int WITH_GSSAPI = ValueId.USE_GSSAPI;
        public const int WITH_SMARTCARD = ValueId.USE_SMARTCARD;
    }
}
