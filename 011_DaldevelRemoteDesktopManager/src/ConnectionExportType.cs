namespace Daldevel.RemoteDesktopManager
{ 
    public enum ConnectionExportType
    {
        Csv,
        Html,
        Xls,
        Xml
    }
}
