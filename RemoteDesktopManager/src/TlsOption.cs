namespace Daldevel.RemoteDesktopManager
{
    public enum TlsOption
    {
        None,
        NotSpecified,
        OptionalUnchecked,
        Recommended,
    }
}
