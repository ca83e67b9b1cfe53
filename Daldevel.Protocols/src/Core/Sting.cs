namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// String setting keys under the names ScpClient uses; the numbers are those of StringId.
    /// </summary>
    internal static class Sting
    {
        public const int GSSAPI_SERVER_NAME = StringId.GSSAPI_SERVER;
        public const int HOST = StringId.HOST;
        public const int HOST_ADDRESS = StringId.HOST_ADDRESS;
        public const int JUMP_HOST = StringId.JUMP_HOST;
        public const int JUMP_PASSWORD = StringId.JUMP_PASSWORD;
        public const int JUMP_SSH_CERTIFICATE_DATA = StringId.JUMP_SSH_CERT_TEXT;
        public const int JUMP_SSH_KEY_DATA = StringId.JUMP_SSH_KEY_TEXT;
        public const int JUMP_SSH_KEY_FILE_PASSWORD = StringId.JUMP_SSH_KEY_PASSWORD;
        public const int JUMP_SSH_KEY_FILE_PATH = StringId.JUMP_SSH_KEY_PATH;
        public const int JUMP_USER = StringId.JUMP_USER;
        public const int PASSWORD = StringId.PASSWORD;
        public const int PIN = StringId.PIN;
        public const int PRE_CONNECTION_BLOB = StringId.PRECONNECTION_BLOB;
        public const int PROXY_HOST = StringId.PROXY_HOST;
        public const int PROXY_PASSWORD = StringId.PROXY_PASSWORD;
        public const int PROXY_SSH_COMMAND = StringId.TELNET_PROXY_CONNECT_COMMAND;
        public const int PROXY_USER = StringId.PROXY_USER;
        public const int SHELL = StringId.SHELL;
        public const int SMARTCARD_METHOD = StringId.SMARTCARD_PROVIDERS;
        public const int SSH_CERTIFICATE_DATA = StringId.SSH_CERT_TEXT;
        public const int SSH_KEY_DATA = StringId.SSH_KEY_TEXT;
        public const int SSH_KEY_FILE_PASSWORD = StringId.SSH_KEY_PASSWORD;
        public const int SSH_KEY_FILE_PATH = StringId.SSH_KEY_PATH;
        public const int USER = StringId.USER;
    }
}
