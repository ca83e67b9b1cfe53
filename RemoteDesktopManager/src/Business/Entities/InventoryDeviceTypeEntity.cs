/*
 * Holds an inventory device type record with an ID, name, description and keyword, filled either
 * from a database row or with empty strings and a fresh ID.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    using Daldevel.Utils;
    using System;
    using System.ComponentModel;
    using System.Data;

    using Database;

    public class InventoryDeviceTypeEntity : IInventoryEntity
    {
        public InventoryDeviceTypeEntity(DataRow row)
        {
            this.FromDataRow(row);
        }

        /// <summary>
        /// A new entity gets a fresh random ID, so it differs from every loaded row; the strings
        /// start empty rather than null.
        /// </summary>
        public InventoryDeviceTypeEntity()
        {
            this.Description = string.Empty;
            this.ID = Guid.NewGuid();
            this.Keyword = string.Empty;
            this.Name = string.Empty;
        }

        public void FromDataRow(DataRow row)
        {
            this.ID = row.ToGuid("ID");
            this.Name = row.ToString("Name");
            this.Description = row.ToString("Description");
            this.Keyword = row.ToString("Keyword");
        }

        [DefaultValue("")]
        public string Description { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Keyword { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }
    }
}
