namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The PAM calls that the macOS front end's older files make on the data source itself: each hands on to the
    /// data source's PAM sub data source, which holds them in this version.
    /// </summary>
    internal static class RDMSConnectionDataSourcePamForms
    {
        extension(RDMSConnectionDataSource dataSource)
        {
            public PamCheckout[] GetActivePendingPamCheckouts() => dataSource.Pam?.GetActivePendingPamCheckouts();

            public PamCheckout CheckoutPamCredential(PamCheckout checkout) => dataSource.Pam?.CheckoutPamCredential(checkout);
        }
    }
}
