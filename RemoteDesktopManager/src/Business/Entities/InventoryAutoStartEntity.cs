/*
 * Moves one autostart entry between three shapes: a database DataRow (FromDataRow), the
 * RemoteStartUp object (FromSource and ToRemoteStartUp), and a column-name dictionary (ToFields,
 * GetUniqueIdentifierFields). FromSource copies only the four text values, so DeviceID and ScanID
 * must be set by the caller before ToFields is used. ID never appears in either dictionary; it is
 * only read from a row or generated in the parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System.Data;
using System.ComponentModel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [TableAttribute(Includes = new int[] { (int)Tables.InventoryGenericEntity })]
    public class InventoryAutoStartEntity : InventoryGenericEntity
    {
        // Does not run the parameterless constructor, so ID comes from the row and no new Guid is
        // made.
        public InventoryAutoStartEntity(DataRow row)
        {
            this.FromDataRow(row);
        }

        public InventoryAutoStartEntity()
        {
            Command = string.Empty;
            ID = Guid.NewGuid();
            Location = string.Empty;
            Name = string.Empty;
            User = string.Empty;
        }
        #region IInventoryGenericEntity Members

        public string IDFieldName
        {
            get { return "ID"; }
        }

        #endregion

        public string TableName
        {
            get { return "AutoStart"; }
        }

        #region IDatabaseLoader Members

        public void FromDataRow(DataRow row)
        {
            ID = row.GetGuid("ID");
            DeviceID = row.GetGuid("DeviceID");
            ScanID = row.GetGuid("ScanID");
            Command = row.GetString("Command");
            Location = row.GetString("Location");
            Name = row.GetString("Name");
            User = row.GetString("User");
        }

        #endregion

        // Only the four text values go across; ID, DeviceID and ScanID are dropped.
        public RemoteStartUp ToRemoteStartUp()
        {
            return new RemoteStartUp()
            {
                Command = Command,
                Location = Location,
                Name = Name,
                User = User,
            };
        }

        #region IInventoryEntity Members
        // The key is DeviceID plus Command plus Location, so two entries on one device with the
        // same command and location but different Name or User produce identical keys.
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields.Add("DeviceID", DeviceID);
            fields.Add("Command", Command);
            fields.Add("Location", Location);
            return fields;
        }
        #endregion

        // Throws InvalidInventoryParameterException when source is null or not a RemoteStartUp;
        // otherwise it overwrites Command, Location, Name and User and leaves the Guid fields
        // untouched.
        public override void FromSource(object source)
        {
            RemoteStartUp item = source as RemoteStartUp;
            if (item == null)
                throw new InvalidInventoryParameterException();

            this.Command = item.Command;
            this.Location = item.Location;
            this.Name = item.Name;
            this.User = item.User;
        }

        // Keys are the column names used by FromDataRow, minus ID.
        public override Dictionary<string, object> ToFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();

            fields.Add("DeviceID", DeviceID);
            fields.Add("ScanID", ScanID);
            fields.Add("Command", Command);
            fields.Add("Location", Location);
            fields.Add("Name", Name);
            fields.Add("User", User);

            return fields;
        }

        [DefaultValue("")]
        public string Command { get; set; }

        public Guid DeviceID { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Location { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        public Guid ScanID { get; set; }

        [DefaultValue("")]
        public string User { get; set; }
    }
}
