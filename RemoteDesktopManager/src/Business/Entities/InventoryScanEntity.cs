/*
 * Records one run of an inventory scan: its ID, the ID of its scan configuration, its start and
 * stop times and a State code. Each constructor fills different fields. Only the configuration
 * constructor keeps a configuration object, and only the parameterless one makes a new ID. The row
 * constructor reads the IDs, start time and State from the row.
 */
#region usings

using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;

#endregion

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class InventoryScanEntity : IInventoryEntity
    {
        readonly InventoryScanConfigurationEntity scanConfiguration;

        #region Properties

        public Guid ID { get; set; }
        public Guid ScanConfigurationID { get; set; }
        public DateTime? StartDateTime { get; set; }
        [DefaultValue(0)]
        public int State { get; set; }
        public DateTime? StopDateTime { get; set; }
        public string TableName { get { return "InventoryScan"; } }

        #endregion

        #region Constructors

        /// <summary>
        /// ID and ScanConfigurationID stay Guid.Empty here, because the configuration object is
        /// exposed through ScanConfiguration but its ID is not copied.
        /// </summary>
        public InventoryScanEntity(InventoryScanConfigurationEntity scanConfig)
        {
            this.scanConfiguration = scanConfig;
        }

        public InventoryScanEntity(DataRow row)
        {
            FromDataRow(row);
        }

		public InventoryScanEntity()
		{
            ID = Guid.NewGuid();
        }

        public InventoryScanConfigurationEntity ScanConfiguration { get { return scanConfiguration; } }

        #endregion

        #region Public Methods

        public void FromDataRow(DataRow row)
        {
            ID = row.GetGuid("ID");

            ScanConfigurationID = row.GetGuid("ScanConfigurationID");

            StartDateTime = row.GetDateTime("StartDateTime");

            State = row.GetInt("State", 0);
        }
        #endregion
    }
}
