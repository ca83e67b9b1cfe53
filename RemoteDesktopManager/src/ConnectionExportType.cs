/*
 * Connection export formats, numbered Csv (0) to Rdp (19); CSV reuses the value of Csv, 0.
 */
namespace Daldevel.RemoteDesktopManager
{ 
    public enum ConnectionExportType
    {
        Csv,
        Html,
        Xls,
        Xml,
        Xlsx,
        Excel,
        Json,
        CsvStructured,
        NoExport,
        RdmSqliteLegacy,
        None,
        Rdm,
        OfflineWeb,
        WaykNow,
        Keyring,
        ConnectionData,
        ConnectionShare,
        FolderShare,
        ExportServer,
        Rdp,
        CSV = Csv,
    }
}
