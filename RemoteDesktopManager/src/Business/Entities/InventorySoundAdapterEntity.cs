/*
 * Holds one sound adapter found by an inventory scan and converts it among three shapes: a DataRow
 * read by FromDataRow, a RemoteSound object handled by FromSource and ToRemoteSound, and field
 * dictionaries for storage and matching. FromSource and ToRemoteSound move only DMABufferSize,
 * Manufacturer and Name, so the ID, DeviceID and ScanID links come from the row, the constructor
 * or the caller.
 */
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System.Data;
using System.ComponentModel;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class InventorySoundAdapterEntity : InventoryGenericEntity, IInventoryGenericEntity
    {
        /// <summary>
        /// This constructor does not chain to the parameterless one, so every value comes from the
        /// row and none of the empty-string or new-ID defaults apply.
        /// </summary>
        public InventorySoundAdapterEntity(DataRow row)
        {
            FromDataRow(row);
        }

        public InventorySoundAdapterEntity()
        {
            this.ID = System.Guid.NewGuid();

            this.Manufacturer = string.Empty;
            this.Name = string.Empty;
        }

        /// <summary>
        /// IDFieldName and TableName are fixed strings naming the key column and the table for this
        /// entity.
        /// </summary>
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
                return "InventorySoundAdapter"; //NOCONSTLOCCHK
            }
        }

        public void FromDataRow(DataRow row)
        {
            this.ID = row.GetValueEx<Guid>("ID");
            this.DeviceID = row.GetValueEx<Guid>("DeviceID");
            this.ScanID = row.GetValueEx<Guid>("ScanID");
            this.DMABufferSize = row.GetValueEx<int>("DMABufferSize", 0);
            this.Manufacturer = row.GetValueEx<string>("Manufacturer");
            this.Name = row.GetValueEx<string>("Name");

        }

        public Daldevel.RemoteDesktopManager.Business.RemoteSound ToRemoteSound()
        {
            var remSound = new Daldevel.RemoteDesktopManager.Business.RemoteSound()
            {
                DMABufferSize = this.DMABufferSize,
                Manufacturer = this.Manufacturer,
                Name = this.Name
            };

            return remSound;
        }

        #region IInventoryEntity

        /// <summary>
        /// DeviceID, Manufacturer and Name form the match key. ID, ScanID and DMABufferSize are
        /// left out, so two records that differ only in those give equal dictionaries.
        /// </summary>
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            var fields = new Dictionary<string, object>
            {
                { "DeviceID", this.DeviceID },
                { "Manufacturer", this.Manufacturer },
                { "Name", this.Name }
            };

            return fields;
        }

        /// <summary>
        /// A source that is null or not a RemoteSound raises InvalidInventoryParameterException
        /// before any property is changed.
        /// </summary>
        public override void FromSource(object source)
        {
            var remoteSound = source as Daldevel.RemoteDesktopManager.Business.RemoteSound;
            if (remoteSound == null)
            {
                throw new InvalidInventoryParameterException();
            }
            this.DMABufferSize = remoteSound.DMABufferSize;
            this.Manufacturer = remoteSound.Manufacturer;
            this.Name = remoteSound.Name;
        }

        /// <summary>
        /// Unlike the identifier set, this includes ScanID and DMABufferSize; ID is not among the
        /// fields.
        /// </summary>
        public override Dictionary<string, object> ToFields()
        {
            return new Dictionary<string, object>
            {
                { "DeviceID", this.DeviceID },
                { "ScanID", this.ScanID },
                { "DMABufferSize", this.DMABufferSize },
                { "Manufacturer", this.Manufacturer },
                { "Name", this.Name }
            };
        }
        #endregion


        [DefaultValue(0)]
        public int DMABufferSize { get; set; }
        [DefaultValue("")]
        public string Manufacturer { get; set; }
        [DefaultValue("")]
        public string Name { get; set; }

        public Guid ID { get; set; }

        public Guid DeviceID { get; set; }

        public Guid ScanID { get; set; }
    }
}
