namespace Daldevel.Protocols.Core
{
    /// <summary>
    /// Setting keys under the names the SCP engine reads; the numbers are those of StringId and ValueId.
    /// </summary>
    internal static class IG
    {
        public const int Batch = StringId.SHELL;
        public const int Hostname = StringId.HOST;
        public const int HostResolved = StringId.HOST_ADDRESS;
        public const int IpType = ValueId.INTERNET_PROTOCOL;
        public const int Port = ValueId.PORT;
    }
}
