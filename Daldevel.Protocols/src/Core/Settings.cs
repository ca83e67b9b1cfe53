namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the Telnet engine reads; the numbers are those of StringId and ValueId.
    /// </summary>
    internal static class Settings
    {
        public const int GatewayHostname = StringId.GATEWAY_HOST;
        public const int Hostname = StringId.HOST;
        public const int IsAnonymous = ValueId.IS_ANONYMOUS;
        public const int KeepAlive = ValueId.TCP_KEEP_ALIVE;
        public const int NetworkFamily = ValueId.INTERNET_PROTOCOL;
        public const int Password = StringId.PASSWORD;
        public const int PasswordPrompt = StringId.EXPECTED_PASSWORD_PROMPT;
        public const int Port = ValueId.PORT;
        public const int TermType = StringId.TERMINAL_TYPE;
        public const int UserPrompt = StringId.EXPECTED_USER_PROMPT;
        public const int Username = StringId.USER;
    }
}
