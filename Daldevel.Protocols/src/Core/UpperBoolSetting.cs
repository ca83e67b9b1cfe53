namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Boolean setting keys under the names the Telnet and TN3270 terminals use; the numbers are those of ValueId.
    /// </summary>
    internal static class UpperBoolSetting
    {
        public const int gssapi_authentication = ValueId.USE_GSSAPI;
        public const int gssapi_delegation = ValueId.GSSAPI_FORWARDING;
        public const int proxy_exclude_localintranet = ValueId.PROXY_EXCLUDE_LOCAL;
        public const int ssh_compression = ValueId.ENABLE_COMPRESSION;
        public const int tcp_keepalive = ValueId.TCP_KEEP_ALIVE;
        public const int tcp_no_delay = ValueId.NAGLE_DISABLE;
        public const int telnet_auto_add_new_line = ValueId.FORCE_LINEFEED_ON_RETURN;
        public const int try_smart_card_certificate_authentication = ValueId.USE_SMARTCARD;
        public const int use_agent = ValueId.USE_AGENT;
    }
}
