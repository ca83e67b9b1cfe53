namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>What a gateway lets through.</summary>
    public class DaldevelGatewaySecurity
    {
        /// <summary>Whether connections that are no saved entry (quick connections) may use the gateway.</summary>
        public bool AllowDynamicConnections { get; set; }
    }
}
