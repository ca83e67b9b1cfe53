/*
 * Represents one logical drive found by an inventory scan and converts it between three forms: a
 * database row (FromDataRow), the scanned RemoteLogicalDisk (FromSource and ToRemoteLogicalDisk)
 * and a column-to-value dictionary (ToFields). The drive is tied to a device and a scan through
 * DeviceID and ScanID, which FromSource leaves untouched, so they keep whatever was set before.
 * GetUniqueIdentifierFields gives the subset of columns that identifies the same drive across
 * scans, while ToFields gives the columns to write.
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
    public class InventoryDriveEntity : InventoryGenericEntity, IInventoryGenericEntity
    {
        public InventoryDriveEntity(DataRow row)
        {
            this.FromDataRow(row);
        }

        // Strings start empty and ID gets a new random Guid; numbers and flags stay at zero and
        // false, and DeviceID and ScanID stay Guid.Empty.
        public InventoryDriveEntity()
        {
            this.Description = string.Empty;
            this.DriveTypeMac = string.Empty;
            this.FileSystem = string.Empty;
            this.ID = Guid.NewGuid();
            this.Name = string.Empty;
            this.VolumeSerialNumber = string.Empty;
        }

        #region IInventoryGenericEntity
        // Paired with TableName to name the key column of the InventoryDrive table.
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
                return "InventoryDrive";
            }
        }

        // Reads the key and both link columns as well as every scanned value; the numeric and
        // boolean reads pass 0 or false as a second argument, while the string and Guid reads take
        // only the column name.
        public void FromDataRow(DataRow row)
        {
            this.ID = row.ToGuid("ID");
            this.DeviceID = row.ToGuid("DeviceID");
            this.ScanID = row.ToGuid("ScanID");
            this.Compressed = row.ToBoolean("Compressed", false);
            this.Description = row.ToString("Description");
            this.DriveType = row.ToInt("DriveType", 0);
            this.DriveTypeMac = row.ToString("DriveTypeMac");
            this.FileSystem = row.ToString("FileSystem");
            this.FreeSpace = row.ToLong("FreeSpace", 0);
            this.IsBootVolume = row.ToBoolean("IsBootVolume", false);
            this.MaximumComponentLength = row.ToInt("MaximumComponentLength", 0);
            this.Name = row.ToString("Name");
            this.Size = row.ToLong("Size", 0);
            this.SupportsDiskQuotas = row.ToBoolean("SupportsDiskQuotas", false);
            this.SupportsFileBasedCompression = row.ToBoolean("SupportsFileBasedCompression", false);
            this.VolumeDirty = row.ToBoolean("VolumeDirty", false);
            this.VolumeSerialNumber = row.ToString("VolumeSerialNumber");
        }
        #endregion

        // Rebuilds the scan-side object from the stored values; DriveType, FreeSpace and Size are
        // converted to unsigned types with Convert, which throws OverflowException on a negative
        // value, for example a Size of -1.
        public RemoteLogicalDisk ToRemoteLogicalDisk()
        {
            return new RemoteLogicalDisk
            {
                Compressed = this.Compressed,
                Description = this.Description,
                DriveType = Convert.ToUInt32(this.DriveType),
                DriveTypeMac = this.DriveTypeMac,
                FileSystem = this.FileSystem,
                FreeSpace = Convert.ToUInt64(this.FreeSpace),
                IsBootVolume = this.IsBootVolume,
                MaximumComponentLength = this.MaximumComponentLength,
                Name = this.Name,
                Size = Convert.ToUInt64(this.Size),
                SupportsDiskQuotas = this.SupportsDiskQuotas,
                SupportsFileBasedCompression = this.SupportsFileBasedCompression,
                VolumeDirty = this.VolumeDirty,
                VolumeSerialNumber = this.VolumeSerialNumber
            };
        }

        #region InventoryEntity
        // A drive is identified by its device plus its drive type, Mac drive type and volume
        // serial number; name, sizes and flags are left out, so two readings of a drive that
        // differ only in free space yield equal identifier fields.
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>
            {
                { "DeviceID", this.DeviceID },
                { "DriveType", this.DriveType },
                { "DriveTypeMac", this.DriveTypeMac },
                { "VolumeSerialNumber", this.VolumeSerialNumber }
            };
            return fields;
        }

        // Copies only scanned values, and ID, DeviceID and ScanID keep their current values. A
        // null source or any object that is not a RemoteLogicalDisk throws
        // InvalidInventoryParameterException, because the as-cast yields null.
        public override void FromSource(object source)
        {
            RemoteLogicalDisk logicalDrive = source as RemoteLogicalDisk;
            if (logicalDrive == null)
            {
                throw new InvalidInventoryParameterException();
            }

            this.Compressed = logicalDrive.Compressed;
            this.Description = logicalDrive.Description;
            // This Convert.ToInt32 and the Convert.ToInt64 calls below throw OverflowException
            // when the scanned value does not fit the signed type.
            this.DriveType = Convert.ToInt32(logicalDrive.DriveType);
            this.DriveTypeMac = logicalDrive.DriveTypeMac;
            this.FileSystem = logicalDrive.FileSystem;
            this.FreeSpace = Convert.ToInt64(logicalDrive.FreeSpace);
            this.IsBootVolume = logicalDrive.IsBootVolume;
            this.MaximumComponentLength = logicalDrive.MaximumComponentLength;
            this.Name = logicalDrive.Name;
            this.Size = Convert.ToInt64(logicalDrive.Size);
            this.SupportsDiskQuotas = logicalDrive.SupportsDiskQuotas;
            this.SupportsFileBasedCompression = logicalDrive.SupportsFileBasedCompression;
            this.VolumeDirty = logicalDrive.VolumeDirty;
            this.VolumeSerialNumber = logicalDrive.VolumeSerialNumber;
        }

        // Holds every column except ID, the key column named by IDFieldName; DeviceID and ScanID
        // are included.
        public override Dictionary<string, object> ToFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>
            {
                { "DeviceID", this.DeviceID },
                { "ScanID", this.ScanID },
                { "Compressed", this.Compressed },
                { "Description", this.Description },
                { "DriveType", this.DriveType },
                { "DriveTypeMac", this.DriveTypeMac },
                { "FileSystem", this.FileSystem },
                { "FreeSpace", this.FreeSpace },
                { "IsBootVolume", this.IsBootVolume },
                { "MaximumComponentLength", this.MaximumComponentLength },
                { "Name", this.Name },
                { "Size", this.Size },
                { "SupportsDiskQuotas", this.SupportsDiskQuotas },
                { "SupportsFileBasedCompression", this.SupportsFileBasedCompression },
                { "VolumeDirty", this.VolumeDirty },
                { "VolumeSerialNumber", this.VolumeSerialNumber }
            };
            return fields;
        }
        #endregion

        // DefaultValue attributes are metadata only; the actual initial values come from the
        // constructor.
        [DefaultValue(false)]
        public bool Compressed { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        public Guid DeviceID { get; set; }

        [DefaultValue(0)]
        public int DriveType { get; set; }

        [DefaultValue("")]
        public string DriveTypeMac { get; set; }

        [DefaultValue("")]
        public string FileSystem { get; set; }

        public long FreeSpace { get; set; }

        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsBootVolume { get; set; }

        [DefaultValue(0)]
        public int MaximumComponentLength { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        public Guid ScanID { get; set; }

        public long Size { get; set; }

        [DefaultValue(false)]
        public bool SupportsDiskQuotas { get; set; }

        [DefaultValue(false)]
        public bool SupportsFileBasedCompression { get; set; }

        [DefaultValue(false)]
        public bool VolumeDirty { get; set; }

        [DefaultValue("")]
        public string VolumeSerialNumber { get; set; }
    }
}
