/*
 * Maps one simple-device inventory record between a database DataRow, a
 * RemoteDevice.RemoteSimpleDevice and the field dictionaries used for persistence. FromDataRow
 * reads all four columns. FromSource copies only Name from the remote object, so DeviceID and
 * ScanID must be set by the caller. ToFields leaves out the ID column, which IDFieldName names
 * separately.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [DataTable(Includes = new[] { typeof(InventoryGenericEntity) })]
    public class InventorySimpleDeviceEntity : InventoryGenericEntity, IInventoryGenericEntity
    {
        public Guid DeviceID { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        public Guid ScanID { get; set; }


        #region Constructors
        // ID comes from the row here rather than from a new Guid.
        public InventorySimpleDeviceEntity(DataRow row)
        {
            FromDataRow(row);
        }

        // DeviceID and ScanID stay Guid.Empty until the caller assigns them.
        public InventorySimpleDeviceEntity()
        {
            ID = Guid.NewGuid();
            Name = string.Empty;
        }
        #endregion

        public string IDFieldName
        {
            get { return "ID"; }
        }

        public string TableName
        {
            get { return "SimpleDevice"; }
        }

        #region Methods
        public void FromDataRow(DataRow row)
        {
            // Field<Guid> throws if a Guid column holds DBNull, while Field<string> returns null
            // for an empty Name.
            ID = row.Field<Guid>("ID");
            DeviceID = row.Field<Guid>("DeviceID");
            ScanID = row.Field<Guid>("ScanID");
            Name = row.Field<string>("Name");
        }

        // Only Name is carried over; none of the Guids reach the remote object.
        public RemoteDevice.RemoteSimpleDevice ToRemoteSimpleDevice()
        {
            return new RemoteDevice.RemoteSimpleDevice
            {
                Name = Name,
            };
        }

        // ScanID is left out, so the same device name on the same device yields identical key
        // values across scans.
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            return new Dictionary<string, object>
            {
                { "DeviceID", DeviceID },
                { "Name", Name }
            };
        }

        // Any other type, including null, makes the as-cast yield null and throws.
        public override void FromSource(object source)
        {

            RemoteDevice.RemoteSimpleDevice simpleDevice = source as RemoteDevice.RemoteSimpleDevice;
            if (simpleDevice == null)
            {
                throw new InvalidInventoryParameterException();
            }

            Name = simpleDevice.Name;
        }

        public override Dictionary<string, object> ToFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields.Add("DeviceID", DeviceID);
            fields.Add("ScanID", ScanID);
            fields.Add("Name", Name);

            return fields;
        }

        #endregion

    }
}
