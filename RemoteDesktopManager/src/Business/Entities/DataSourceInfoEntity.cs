using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>What the server tells of a data source: its name, description and licence end.</summary>
    public class DataSourceInfoEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime? LicenseExpiration { get; set; }
    }
}
