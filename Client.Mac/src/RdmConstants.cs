namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Addresses the application's views open.
    /// </summary>
    internal static class RdmConstants
    {
        /// <summary>The help page on the data source's security settings (the page 021's security provider view opens).</summary>
        internal const string KnowledgeBasePasswordSecuritySettings = "http://wiki.daldevel.net/index.php?title=Managing_Daldevel_Remote_Desktop_Security";
    }
}
