/*
 * Represents a keyboard found by an inventory scan and maps it between a database row, the scanned
 * RemoteDevice.RemoteKeyboard and a dictionary of columns to write. Only Description and Name come
 * from the scan; DeviceID and ScanID tie it to its device and scan and are not touched by
 * FromSource.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    using Daldevel.Utils;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Collections.Generic;

    using Database;

    [InventoryEntity(Includes = new[] { 0 })]
    public class InventoryKeyboardEntity : InventoryGenericEntity, IInventoryGenericEntity
    {
        public InventoryKeyboardEntity(DataRow row)
        {
            this.FromDataRow(row);
        }

        // ID gets a new random Guid while DeviceID and ScanID stay Guid.Empty.
        public InventoryKeyboardEntity()
        {
            this.Description = string.Empty;
            this.ID = Guid.NewGuid();
            this.Name = string.Empty;
        }

        #region IInventoryGenericEntity
        public string IDFieldName
        {
            get
            {
                return "ID";
            }
        }

        public string TableName
        {
            get
            {
                return "InventoryKeyboard";
            }
        }

        // Loads the key and both link columns along with the two scanned fields.
        public void FromDataRow(DataRow row)
        {
            this.ID = row.ToGuid("ID");
            this.DeviceID = row.ToGuid("DeviceID");
            this.ScanID = row.ToGuid("ScanID");
            this.Description = row.ToString("Description");
            this.Name = row.ToString("Name");
        }
        #endregion

        // Carries only the two scanned fields; the ID and link Guids are dropped.
        public RemoteDevice.RemoteKeyboard ToRemoteKeyboard()
        {
            return new RemoteDevice.RemoteKeyboard
            {
                Description = this.Description,
                Name = this.Name
            };
        }

        #region InventoryEntity
        // A keyboard is identified by its device together with its description and name, which are
        // all the scanned values it has.
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object> 
            {
                { "DeviceID", this.DeviceID },
                { "Description", this.Description },
                { "Name", this.Name }
            };
            return fields;
        }

        // A null or non-keyboard source throws InvalidInventoryParameterException; ID, DeviceID
        // and ScanID keep their current values.
        public override void FromSource(object source)
        {
            RemoteDevice.RemoteKeyboard keyboard = source as RemoteDevice.RemoteKeyboard;
            if (keyboard == null)
            {
                throw new InvalidInventoryParameterException();
            }

            this.Description = keyboard.Description;
            this.Name = keyboard.Name;
        }

        // Every column except ID, the key column named by IDFieldName.
        public override Dictionary<string, object> ToFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object> 
            {
                { "DeviceID", this.DeviceID },
                { "ScanID", this.ScanID },
                { "Description", this.Description },
                { "Name", this.Name }
            };
            return fields;
        }
        #endregion

        [DefaultValue("")]
        public string Description { get; set; }

        public Guid DeviceID { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        public Guid ScanID { get; set; }
    }
}
