namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The kind of policy of an insurance number entry. The first commit names no kind, so only the
    /// default one stands here.
    /// </summary>
    public enum DataEntryInsuranceType
    {
        None = 0,
    }
}
