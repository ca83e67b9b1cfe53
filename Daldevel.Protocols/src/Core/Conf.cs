namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the HTTP proxy and the gateway read; the numbers are those of
    /// StringId and ValueId.
    /// </summary>
    internal static class Conf
    {
        public static class Type
        {
            public const int GATEWAY_ASSOCIATION_TOKEN = StringId.GATEWAY_ASSOCIATION_TOKEN;
            public const int PROXY_HOST = StringId.PROXY_HOST;
            public const int PROXY_LOOKUP = ValueId.PROXY_RESOLVE_HINT;
            public const int PROXY_PASS = StringId.PROXY_PASSWORD;
            public const int PROXY_PORT = ValueId.PROXY_PORT;
            public const int PROXY_USER = StringId.PROXY_USER;
        }
    }
}
