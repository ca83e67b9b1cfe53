namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the terminal and SPICE sessions set; the numbers are those of StringId and ValueId.
    /// </summary>
    internal static class ParameterId
    {
        public const int AGENT_SOCKET = StringId.AGENT_SOCKET;
        public const int ALLOW_COMPRESSION = ValueId.ENABLE_COMPRESSION;
        public const int ENVIRONMENT_VARIABLE = StringId.ENV;
        public const int EXPECTED_PASSWORD_PROMPT = StringId.EXPECTED_PASSWORD_PROMPT;
        public const int GSSAPI_SERVER_NAME = StringId.GSSAPI_SERVER;
        public const int GSSAPI_TRUST_DNS = ValueId.GSSAPI_FORWARDING;
        public const int HOST_ADDRESS = StringId.HOST_ADDRESS;
        public const int HOST_NAME = StringId.HOST;
        public const int INTERNET_PROTOCOL = ValueId.INTERNET_PROTOCOL;
        public const int JUMP_SERVER_CERTIFICATE_DATA = StringId.JUMP_SSH_CERT_TEXT;
        public const int JUMP_SERVER_HOST = StringId.JUMP_HOST;
        public const int JUMP_SERVER_KEY_DATA = StringId.JUMP_SSH_KEY_TEXT;
        public const int JUMP_SERVER_KEY_FILE_PASSWORD = StringId.JUMP_SSH_KEY_PASSWORD;
        public const int JUMP_SERVER_KEY_FILE_PATH = StringId.JUMP_SSH_KEY_PATH;
        public const int JUMP_SERVER_PASSWORD = StringId.JUMP_PASSWORD;
        public const int JUMP_SERVER_PORT = ValueId.JUMP_PORT;
        public const int JUMP_SERVER_USER = StringId.JUMP_USER;
        public const int KEY_DATA = StringId.SSH_KEY_TEXT;
        public const int KEY_FILE_PASSWORD = StringId.SSH_KEY_PASSWORD;
        public const int KEY_FILE_PATH = StringId.SSH_KEY_PATH;
        public const int MINIMUM_RSA_MODULUS_SIZE = ValueId.SSH_MIN_DH_SIZE;
        public const int NO_DELAY = ValueId.NAGLE_DISABLE;
        public const int PARAMETER_UPPER_HOST = StringId.PROXY_HOST;
        public const int PARAMETER_UPPER_PASSWORD = StringId.PROXY_PASSWORD;
        public const int PARAMETER_UPPER_PORT = ValueId.PROXY_PORT;
        public const int PARAMETER_UPPER_SERVER_NAME = StringId.HOST;
        public const int PARAMETER_UPPER_STATUS = 100;
        public const int PARAMETER_UPPER_USER = StringId.PROXY_USER;
        public const int PASSWORD = StringId.PASSWORD;
        public const int PIN = StringId.PIN;
        public const int PORT = ValueId.PORT;
        public const int PRE_CONNECTION_BLOB = StringId.PRECONNECTION_BLOB;
        public const int PROTOCOL_TIMEOUT = ValueId.TIMEOUT;
        public const int PROXY_CONNECT_COMMAND = StringId.TELNET_PROXY_CONNECT_COMMAND;
        public const int PROXY_EXCLUDE_LOCAL_ADDRESS = ValueId.PROXY_EXCLUDE_LOCAL;
        public const int PROXY_EXCLUSION = StringId.PROXY_EXCLUSION;
        public const int PROXY_HOST = StringId.PROXY_HOST;
        public const int PROXY_PASSWORD = StringId.PROXY_PASSWORD;
        public const int PROXY_PORT = ValueId.PROXY_PORT;
        public const int PROXY_RESOLVE_HINT = ValueId.PROXY_RESOLVE_HINT;
        public const int PROXY_TYPE = ValueId.PROXY_TYPE;
        public const int PROXY_USER = StringId.PROXY_USER;
        public const int REMOTE_COMMAND = StringId.REMOTE_COMMAND;
        public const int REMOTE_MONITORING = ValueId.SSH_MONITORING;
        public const int REMOTE_MONITORING_INTERVAL = ValueId.SSH_MONITORING_INTERVAL;
        public const int REQUEST_AGENT_FORWARDING = ValueId.SSH_AGENT_FORWARDING;
        public const int SERIAL_BAUD_RATE = ValueId.SERIAL_SPEED;
        public const int SERIAL_DATA_BIT_COUNT = ValueId.SERIAL_DATA_BITS;
        public const int SERIAL_FLOW_CONTROL = ValueId.SERIAL_FLOW_CONTROL;
        public const int SERIAL_LINE = StringId.SERIAL_PORT;
        public const int SERIAL_PARITY = ValueId.SERIAL_PARITY;
        public const int SERIAL_STOP_BIT_COUNT = ValueId.SERIAL_STOP_BITS;
        public const int SERVER_KEY_BLOB = StringId.SMARTCARD_KEY;
        public const int SET_SMARTCARD_CERTIFICATE_METHOD_STRING = StringId.SMARTCARD_PROVIDERS;
        public const int SKIP_ENVIRONMENT_VARIABLE_SETUP = ValueId.SSH_SKIP_ENV_VAR;
        public const int SSH_CERTIFICATE_DATA = StringId.SSH_CERT_TEXT;
        public const int SUPPRESS_SERVER_MESSAGES = ValueId.SSH_TUNNELS_ONLY;
        public const int TCP_KEEP_ALIVE = ValueId.TCP_KEEP_ALIVE;
        public const int TRY_SMARTCARD_CERTIFICATE_AUTHENTICATION = ValueId.USE_SMARTCARD;
        public const int TUNNEL_INFO = StringId.SSH_TUNNELS;
        public const int USER_NAME = StringId.USER;
        public const int USE_AGENT = ValueId.USE_AGENT;
        public const int USE_GSSAPI = ValueId.USE_GSSAPI;
        public const int XAUTH = ValueId.X11_FORWARDING;
        public const int XAUTH_AUTHORITY_FILE = StringId.X11_AUTHORITY_FILE;
        public const int XAUTH_DISPLAY = StringId.X11_DISPLAY;
    }
}
