namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Scripts the embedded web pages run on their page to reach an element (written from its callers).
    /// </summary>
    public static class BrowserSelectors
    {
        /// <summary>
        /// Clicks the monitoring item of the Splunk menu tree, as the Splunk page's other clicks do.
        /// </summary>
        public const string SplunkMonitoringTreeItemId = "$('#splMenuItem-id-monitoring > a')[0].click();";
    }
}
