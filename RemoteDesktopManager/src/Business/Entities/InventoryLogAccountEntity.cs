/*
 * Links an inventory log entry to an account by pairing their two Guids.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    using System;

    public class InventoryLogAccountEntity
    {
        public InventoryLogAccountEntity()
        {
        }

        public Guid AccountID { get; set; }

        public Guid LogID { get; set; }
    }
}
