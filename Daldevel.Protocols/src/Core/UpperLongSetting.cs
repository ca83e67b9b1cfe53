namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Numeric setting keys under the names the Telnet and TN3270 terminals use; the numbers are those of ValueId.
    /// </summary>
    internal static class UpperLongSetting
    {
        public const int minimum_dhgroup_size = ValueId.SSH_MIN_DH_SIZE;
        public const int multi_port = ValueId.JUMP_PORT;
        public const int net_family = ValueId.INTERNET_PROTOCOL;
        public const int port = ValueId.PORT;
        public const int proxy_port = ValueId.PROXY_PORT;
        public const int proxy_resolve = ValueId.PROXY_RESOLVE_HINT;
        public const int proxy_type = ValueId.PROXY_TYPE;
        public const int timeout = ValueId.TIMEOUT;
    }
}
