namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The format an embedded report is exported to automatically (EmbeddedInventoryReportViewController.AutoExport,
    /// which always writes its page's HTML and reads none of them).
    /// </summary>
    public enum ReportExportType
    {
    }
}
