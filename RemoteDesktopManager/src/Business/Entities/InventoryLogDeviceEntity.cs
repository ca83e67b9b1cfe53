/*
 * Links an inventory log entry to a device by pairing their two Guids.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    using System;

    public class InventoryLogDeviceEntity
    {
        public InventoryLogDeviceEntity()
        {
        }

        public Guid DeviceID { get; set; }

        public Guid LogID { get; set; }
    }
}
