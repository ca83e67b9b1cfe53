/*
 * Holds one link between a scan configuration ID and a credential ID, both read from columns of a
 * DataRow. Unlike the other entities, the row constructor does not chain to the parameterless one,
 * and FromDataRow does not return early on a null row.
 */
using Daldevel.Utils;
using System;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class InventoryScanConfigurationScanConfigurationCredentialEntity : IInventoryEntity
    {
        public Guid ScanConfigurationCredentialID { get; set; }
        public Guid ScanConfigurationID { get; set; }

        public InventoryScanConfigurationScanConfigurationCredentialEntity(DataRow row)
        {
            FromDataRow(row);
        }

        public InventoryScanConfigurationScanConfigurationCredentialEntity()
        {
        }

        public void FromDataRow(DataRow row)
        {
            ScanConfigurationID = row.GetGuid("ScanConfigurationID");
            
            ScanConfigurationCredentialID = row.GetGuid("ScanConfigurationCredentialID");
        }
    }
}
