namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Run-time data of an entry that is never saved: the parent it had in the older sub-entry
    /// model, and whether its session goes through a gateway.
    /// </summary>
    public class TempConnectionData
    {
        public bool ConnectedThroughDaldevelGateway { get; set; }

        public Connection ParentLegacy { get; set; }
    }
}
