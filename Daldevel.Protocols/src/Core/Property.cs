namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Value setting keys under the names ScpClient uses; the numbers are those of ValueId.
    /// </summary>
    internal static class Property
    {
        public const int COMPRESSION = ValueId.ENABLE_COMPRESSION;
        public const int GSSAPI_AUTHENTICATION = ValueId.USE_GSSAPI;
        public const int GSSAPI_DELEGATION = ValueId.GSSAPI_FORWARDING;
        public const int INTERNET_PROTOCOL = ValueId.INTERNET_PROTOCOL;
        public const int JUMP_PORT = ValueId.JUMP_PORT;
        public const int PORT = ValueId.PORT;
        public const int PROXY_PORT = ValueId.PROXY_PORT;
        public const int PROXY_RESOLVE_HINT = ValueId.PROXY_RESOLVE_HINT;
        public const int PROXY_TYPE = ValueId.PROXY_TYPE;
        public const int TIMEOUT = ValueId.TIMEOUT;
        public const int TRY_SMARTCARD_CERTIFICATE_AUTHENTICATION = ValueId.USE_SMARTCARD;
        public const int USE_AGENT = ValueId.USE_AGENT;
    }
}
