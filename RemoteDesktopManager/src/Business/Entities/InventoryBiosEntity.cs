/*
 * Moves one BIOS record between a database DataRow, the RemoteBios object and column-name
 * dictionaries. ReleaseDateTime changes time basis on the way: FromSource stores the source date
 * converted to UTC, while FromDataRow reads the column through GetUTCDateTime and passes it to
 * DateUtils.ConvertUtcToLocalTime. ToFields writes ReleaseDateTime as it currently stands.
 * DeviceID and ScanID are not set by FromSource and must be assigned by the caller.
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
    public class InventoryBiosEntity : InventoryGenericEntity
    {
        // Does not run the parameterless constructor, so ID comes from the row and no new Guid is
        // made.
        public InventoryBiosEntity(DataRow row)
        {
            this.FromDataRow(row);
        }

        public InventoryBiosEntity()
        {
            Caption = string.Empty;
            ID = Guid.NewGuid();
            Manufacturer = string.Empty;
            SerialNumber = string.Empty;
            SMBiosBiosVersion = string.Empty;
        }

        #region IInventoryGenericEntity Members

        public string IDFieldName
        {
            get { return "ID"; }
        }

        #endregion

        public string TableName
        {
            get { return "Bios"; }
        }

        #region IDatabaseLoader Members

        public void FromDataRow(DataRow row)
        {
            ID = row.GetGuid("ID");
            DeviceID = row.GetGuid("DeviceID");
            ScanID = row.GetGuid("ScanID");
            Caption = row.GetString("Caption");
            Manufacturer = row.GetString("Manufacturer");
            // The row's "ReleaseDate" column feeds the ReleaseDateTime property.
            ReleaseDateTime = DateUtils.ConvertUtcToLocalTime(row.GetUTCDateTime("ReleaseDate"));
            SerialNumber = row.GetString("SerialNumber");
            SMBiosBiosVersion = row.GetString("SMBIOSBIOSVersion");
        }

        #endregion

        public RemoteBios ToRemoteBios()
        {
            RemoteBios bios = new RemoteBios();

            bios.Caption = Caption;
            bios.Manufacturer = Manufacturer;
            // RemoteBios.ReleaseDate is a plain DateTime, so a missing date becomes
            // DateTime.MinValue.
            bios.ReleaseDate = ReleaseDateTime == null ? DateTime.MinValue : ReleaseDateTime.Value;
            bios.SerialNumber = SerialNumber;
            bios.SMBIOSBIOSVersion = SMBiosBiosVersion;

            return bios;
        }

        // A BIOS is keyed by DeviceID, Manufacturer and SerialNumber; Caption and version changes
        // do not alter the key.
        public override Dictionary<string, object> GetUniqueIdentifierFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            fields.Add("DeviceID", DeviceID);
            fields.Add("Manufacturer", Manufacturer);
            fields.Add("SerialNumber", SerialNumber);
            return fields;
        }

        public override void FromSource(object source)
        {
            RemoteBios bios = source as RemoteBios;
            if (bios == null)
                throw new InvalidInventoryParameterException();

            Caption = bios.Caption;
            Manufacturer = bios.Manufacturer;
            // ToUniversalTime treats an Unspecified or Local date as local time, so midnight on 1
            // May in a UTC+2 zone is stored as 22:00 on 30 April.
            ReleaseDateTime = bios.ReleaseDate.ToUniversalTime();
            SerialNumber = bios.SerialNumber;
            SMBiosBiosVersion = bios.SMBIOSBIOSVersion;
        }

        public override Dictionary<string, object> ToFields()
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();

            fields.Add("DeviceID", DeviceID);
            fields.Add("ScanID", ScanID);
            fields.Add("Caption", Caption);
            fields.Add("Manufacturer", Manufacturer);
            fields.Add("ReleaseDate", ReleaseDateTime);
            fields.Add("SerialNumber", SerialNumber);
            fields.Add("SMBIOSBIOSVersion", SMBiosBiosVersion);

            return fields;
        }

        [DefaultValue("")]
        public string Caption { get; set; }

        public Guid DeviceID { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Manufacturer { get; set; }

        // Nullable because the row or the source may supply no date.
        public DateTime? ReleaseDateTime { get; set; }

        public Guid ScanID { get; set; }

        [DefaultValue("")]
        public string SerialNumber { get; set; }

        [DefaultValue("")]
        public string SMBiosBiosVersion { get; set; }
    }
}
