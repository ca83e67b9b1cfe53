namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// String setting keys under the names the Telnet and TN3270 terminals use; the numbers are those of StringId.
    /// </summary>
    internal static class UpperStringSetting
    {
        public const int certificate_file = StringId.SSH_CERT_TEXT;
        public const int encoding = StringId.CODE_PAGE;
        public const int gssapi_server_name = StringId.GSSAPI_SERVER;
        public const int host = StringId.HOST;
        public const int key_file = StringId.SSH_KEY_TEXT;
        public const int key_file_password = StringId.SSH_KEY_PASSWORD;
        public const int key_file_path = StringId.SSH_KEY_PATH;
        public const int multi_certificate_file = StringId.JUMP_SSH_CERT_TEXT;
        public const int multi_host = StringId.JUMP_HOST;
        public const int multi_key_file = StringId.JUMP_SSH_KEY_TEXT;
        public const int multi_key_file_password = StringId.JUMP_SSH_KEY_PASSWORD;
        public const int multi_key_file_path = StringId.JUMP_SSH_KEY_PATH;
        public const int multi_password = StringId.JUMP_PASSWORD;
        public const int multi_user = StringId.JUMP_USER;
        public const int password = StringId.PASSWORD;
        public const int pin = StringId.PIN;
        public const int proxy_connect_command = StringId.TELNET_PROXY_CONNECT_COMMAND;
        public const int proxy_host = StringId.PROXY_HOST;
        public const int proxy_no = StringId.PROXY_EXCLUSION;
        public const int proxy_password = StringId.PROXY_PASSWORD;
        public const int proxy_user = StringId.PROXY_USER;
        public const int ssh_agent_socket = StringId.AGENT_SOCKET;
        public const int ssh_expected_password_prompt = StringId.EXPECTED_PASSWORD_PROMPT;
        public const int ssh_expected_user_prompt = StringId.EXPECTED_USER_PROMPT;
        public const int user = StringId.USER;
    }
}
