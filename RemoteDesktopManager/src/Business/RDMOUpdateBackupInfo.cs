namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Which saved backup of a data source an update replaces.</summary>
    public class RDMOUpdateBackupInfo
    {
        public string DataSourceName { get; set; }

        public int ID { get; set; }
    }
}
