/*
 * Holds a client's ID and name, either created fresh with a new Guid and empty name or loaded from
 * a DataRow.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System.Data;
using System.ComponentModel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class InventoryClientEntity : IInventoryEntity
    {
        /// <summary>
        /// Does not run the parameterless constructor, so ID and Name come only from the row.
        /// </summary>
        public InventoryClientEntity(DataRow row)
        {
            FromDataRow(row);
        }

        public InventoryClientEntity()
        {
            ID = Guid.NewGuid();
            Name = string.Empty;
        }

        public string TableName
        {
            get { return "Client"; }
        }

        #region IDatabaseLoader Members

        public void FromDataRow(DataRow row)
        {
            ID = row.GetGuid("ID");
            Name = row.GetString("Name");
        }

        #endregion

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }
    }
}
