/*
 * Pairs one device with one tag through two Guids, which stay Guid.Empty until FromDataRow reads
 * them.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System.Data;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class InventoryDeviceTagEntity : IInventoryEntity
    {
        public InventoryDeviceTagEntity()
        {
        }

        #region IDatabaseLoader Members

        /// <summary>
        /// Reads only DeviceID and TagID.
        /// </summary>
        public void FromDataRow(DataRow row)
        {
            DeviceID = row.GetGuid("DeviceID");
            TagID = row.GetGuid("TagID");
        }

        #endregion

        public Guid DeviceID { get; set; }

        public Guid TagID { get; set; }
    }
}
