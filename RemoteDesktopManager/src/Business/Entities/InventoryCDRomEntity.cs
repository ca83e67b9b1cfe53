/*
 * Moves one optical drive record between a database DataRow, the RemoteCDRom object and
 * column-name dictionaries. FromDataRow fills every field including ID, DeviceID and ScanID;
 * FromSource copies only the six descriptive values and rejects anything that is not a
 * RemoteCDRom. ToFields and GetUniqueIdentifierFields produce keys that match the row's column
 * names, with ID left out of both. DeviceID and ScanID must be assigned by the caller after
 * FromSource.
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
    public class InventoryCDRomEntity : InventoryGenericEntity
    {
        // Does not run the parameterless constructor, so ID comes from the row and no new Guid is
        // made.
        public InventoryCDRomEntity(DataRow row)
        {
            this.FromDataRow(row);
        }

        public InventoryCDRomEntity()
        {
            Description = string.Empty;
            Drive = string.Empty;
            ID = Guid.NewGuid();
            Manufacturer = string.Empty;
            MediaType = string.Empty;
            Name = string.Empty;
        }
        #region IInventoryGenericEntity Members

        public string IDFieldName
        {
            get { return "ID"; }
        }

        #endregion

        public string TableName
        {
            get { return "CDRom"; }
        }

        #region IDatabaseLoader Members

        public void FromDataRow(DataRow row)
        {
            ID = row.GetGuid("ID");
            DeviceID = row.GetGuid("DeviceID");
            ScanID = row.GetGuid("ScanID");
            Description = row.GetString("Description");
            Drive = row.GetString("Drive");
            Manufacturer = row.GetString("Manufacturer");
            // The second argument is the value used when the row gives no usable value, so
            // MediaLoaded is false in that case.
            MediaLoaded = row.GetBoolean("MediaLoaded", false);
            MediaType = row.GetString("MediaType");
            Name = row.GetString("Name");
        }

        #endregion

        // The three Guids are not carried into the RemoteCDRom.
        public RemoteCDRom ToRemoteCDRom()
        {
            return new RemoteCDRom()
            {
                Description = Description,
                Drive = Drive,
                Manufacturer = Manufacturer,
                MediaLoaded = MediaLoaded,
                MediaType = MediaType,
                Name = Name,
            };
        }

        #region IInventoryEntity Members

        // A drive is keyed by DeviceID, Drive and Manufacturer, so two records on one device with
        // the same drive letter and manufacturer produce identical keys even if Name or MediaType
        // differ.
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields.Add("DeviceID", DeviceID);
            fields.Add("Drive", Drive);
            fields.Add("Manufacturer", Manufacturer);
            return fields;
        }
        #endregion

        // Throws InvalidInventoryParameterException when source is null or not a RemoteCDRom.
        public override void FromSource(object source)
        {
            RemoteCDRom item = source as RemoteCDRom;
            if (item == null)
                throw new InvalidInventoryParameterException();

            Description = item.Description;
            Drive = item.Drive;
            Manufacturer = item.Manufacturer;
            MediaLoaded = item.MediaLoaded;
            MediaType = item.MediaType;
            Name = item.Name;
        }

        // MediaLoaded goes in as a boxed bool; ID is never included.
        public override Dictionary<string, object> ToFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();

            fields.Add("DeviceID", DeviceID);
            fields.Add("ScanID", ScanID);
            fields.Add("Description", Description);
            fields.Add("Drive", Drive);
            fields.Add("Manufacturer", Manufacturer);
            fields.Add("MediaLoaded", MediaLoaded);
            fields.Add("MediaType", MediaType);
            fields.Add("Name", Name);

            return fields;
        }

        [DefaultValue("")]
        public string Description { get; set; }

        public Guid DeviceID { get; set; }

        [DefaultValue("")]
        public string Drive { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Manufacturer { get; set; }

        [DefaultValue(false)]
        public bool MediaLoaded { get; set; }

        [DefaultValue("")]
        public string MediaType { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }
        // Set from the row or by the caller; Guid.Empty on a new instance.
        public Guid ScanID { get; set; }
    }
}
