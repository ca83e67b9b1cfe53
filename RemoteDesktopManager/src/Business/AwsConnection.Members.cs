namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class AwsConnection
    {
        /// <summary>
        /// The quick-connect key kept in these settings.
        /// </summary>
        public DataPrivateKey ToDataPrivateKey() => this.GetQuickConnectPrivateKey();
    }
}
