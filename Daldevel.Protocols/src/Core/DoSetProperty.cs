namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the TN3270 engine reads; the numbers are those of StringId and ValueId.
    /// </summary>
    internal enum DoSetProperty
    {
        PROPERTY_CONNECTION = StringId.HOST,
        PROPERTY_CONNECTION_PORT = ValueId.PORT,
        PROPERTY_CONNECTION_TIMEOUT = ValueId.TIMEOUT,
        PROPERTY_JUMP_HOST = StringId.JUMP_HOST,
        PROPERTY_JUMP_PORT = ValueId.JUMP_PORT,
        PROPERTY_KEEPALIVE = ValueId.TCP_KEEP_ALIVE,
        PROPERTY_NETWORK_FAMILY_HINT = ValueId.INTERNET_PROTOCOL,
        PROPERTY_PROXY_TYPE = ValueId.PROXY_TYPE,
    }
}
