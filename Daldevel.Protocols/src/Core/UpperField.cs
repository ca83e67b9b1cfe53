namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the SSH terminal engine reads; the numbers are those of StringId and ValueId.
    /// </summary>
    internal static class UpperField
    {
        public const int ADDRESS_FAMILY = ValueId.INTERNET_PROTOCOL;
        public const int AGENT_FORWARDING = ValueId.SSH_AGENT_FORWARDING;
        public const int CONFIGURED_TERM = StringId.TERMINAL_TYPE;
        public const int ENVIRONMENT = StringId.ENV;
        public const int HOST = StringId.HOST;
        public const int LANGUAGE = StringId.SYSTEM_LANG;
        public const int LANGUAGE_REQUEST = ValueId.SSH_SKIP_ENV_VAR;
        public const int MONITORING = ValueId.SSH_MONITORING;
        public const int MONITORING_DELAY = ValueId.SSH_MONITORING_INTERVAL;
        public const int PORT = ValueId.PORT;
        public const int PROXY = StringId.HOST_ADDRESS;
        public const int REQUEST_TTY = ValueId.SSH_TUNNELS_ONLY;
        public const int SHELL_COMMAND = StringId.REMOTE_COMMAND;
        public const int TUNNELS = StringId.SSH_TUNNELS;
        public const int X11_FORWARDING = ValueId.X11_FORWARDING;
        public const int XAUTHORITY = StringId.X11_AUTHORITY_FILE;
        public const int X_DISPLAY_NAME = StringId.X11_DISPLAY;
    }
}
