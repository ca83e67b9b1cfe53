namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The refresh command's second step on a Hub data source: its vaults and business units are read
    /// again from the server, past the context's cache.
    /// </summary>
    internal static class ContextSubDataSourceHub
    {
        extension(ContextSubDataSource context)
        {
            public void ForceRefreshForHub()
            {
                if (context.Parent?.IsHub == true)
                {
                    context.RefreshRepositories(true);
                }
            }
        }
    }
}
