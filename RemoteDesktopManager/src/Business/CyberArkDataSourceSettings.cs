using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a CyberArk data source keeps in its settings: its licenses and the connection its
    /// dashboard entry starts from.
    /// </summary>
    [Serializable]
    public class CyberArkDataSourceSettings
    {
        public Connection Connection { get; set; }

        public DataSourceLicense[] Licenses { get; set; } = Array.Empty<DataSourceLicense>();
    }
}
