/*
 * Holds one scanned device and fills it from either a database DataRow or an
 * InventorySystemInformation result. FromDataRow replaces every field, while
 * FromInventorySystemInformation merges: a value is taken only when the scan supplies it,
 * otherwise the current value is kept. ClientID, ScanID, DeviceTypeID, DistinguishedName, Status
 * and ID are set only from a row, or ID by the parameterless constructor.
 */
using System;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System.Data;
using System.ComponentModel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [TableAttribute(Includes = new int[] { (int)Tables.InventoryGenericEntity })]
    public class InventoryDeviceEntity : IInventoryEntity
    {
        public InventoryDeviceEntity(DataRow row)
        {
            FromDataRow(row);
        }

        // Skips the parameterless constructor, so any text the scan does not supply stays null and
        // ID stays Guid.Empty.
        public InventoryDeviceEntity(InventorySystemInformation device)
        {
            FromInventorySystemInformation(device);
        }

        public InventoryDeviceEntity()
        {
            DeviceTypeDescription = string.Empty;
            DistinguishedName = string.Empty;
            Domain = string.Empty;
            Hostname = string.Empty;
            ID = Guid.NewGuid();
            IPAddress = string.Empty;
            Manufacturer = string.Empty;
            Model = string.Empty;
            SystemType = string.Empty;
            TimeZone = string.Empty;
        }

        public string TableName
        {
            get { return "Device"; }
        }

        #region IDatabaseLoader Members

        // A null argument changes nothing; a null System or TimeZone section skips just that
        // section.
        public void FromInventorySystemInformation(InventorySystemInformation sysInfo)
        {
            if (sysInfo == null)
                return;

            // Each "??" keeps the existing value when the scan gives null, so a partial scan
            // cannot blank out earlier data.
            DeviceTypeDescription = sysInfo.DeviceType ?? DeviceTypeDescription;
            Hostname = sysInfo.Hostname ?? Hostname;
            IPAddress = sysInfo.IPAddress ?? IPAddress;

            if (sysInfo.System != null)
            {
                Domain = sysInfo.System.Domain ?? Domain;
                Manufacturer = sysInfo.System.Manufacturer ?? Manufacturer;
                Model = sysInfo.System.Model ?? Model;
                // The scan's count is unsigned and only replaces the current one when above zero:
                // a reported 8 sets 8, a reported 0 keeps an existing 4. The result is cast back
                // to int.
                NumberOfProcessors = (int)(sysInfo.System.NumberOfProcessors > 0 ? sysInfo.System.NumberOfProcessors : (uint)NumberOfProcessors);
                SystemType = sysInfo.System.SystemType ?? SystemType;
            }

            if (sysInfo.TimeZone != null)
            {
                TimeZone = sysInfo.TimeZone.Description ?? TimeZone;
            }
        }

        public void FromDataRow(DataRow row)
        {
            // A null row leaves every field as it was.
            if (row == null)
                return;

            ID = row.GetGuid("ID");
            ClientID = row.GetGuid("ClientID");
            ScanID = row.GetGuid("ScanID");
            DeviceTypeID = row.GetGuid("DeviceTypeID");
            DeviceTypeDescription = row.GetString("DeviceTypeDescription");
            DistinguishedName = row.GetString("DistinguishedName");
            Domain = row.GetString("Domain");
            Hostname = row.GetString("Hostname");
            IPAddress = row.GetString("IPAddress");
            Manufacturer = row.GetString("Manufacturer");
            Model = row.GetString("Model");
            // Both numbers fall back to 0 when the row gives no usable value.
            NumberOfProcessors = row.GetNumber("NumberOfProcessors", 0);
            Status = row.GetNumber("Status", 0);
            SystemType = row.GetString("SystemType");
            TimeZone = row.GetString("TimeZone");
        }

        #endregion

        public Guid ClientID { get; set; }

        [DefaultValue("")]
        public string DeviceTypeDescription { get; set; }

        public Guid DeviceTypeID { get; set; }

        [DefaultValue("")]
        public string DistinguishedName { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string Hostname { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string IPAddress { get; set; }

        [DefaultValue("")]
        public string Manufacturer { get; set; }

        [DefaultValue("")]
        public string Model { get; set; }

        [DefaultValue(0)]
        public int NumberOfProcessors { get; set; }

        public Guid ScanID { get; set; }

        // Read from the row as a number; this class gives it no named meaning.
        [DefaultValue(0)]
        public int Status { get; set; }

        [DefaultValue("")]
        public string SystemType { get; set; }

        [DefaultValue("")]
        public string TimeZone { get; set; }
    }
}
