namespace Daldevel.RemoteDesktopManager.Business
{
    public partial class DataSourceLicense
    {
        /// <summary>
        /// Whether the licence has no seat limit (site, country or global), so assigning users never runs out.
        /// </summary>
        public bool IsInfinit => this.IsUnlimited;
    }
}
