/*
 * Stores one inventory report for a device and scan, with the report body kept as JSON text in
 * Data and parsed on demand into an InventorySystemInformation by HostInfo.
 */
namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    using System;
    using System.ComponentModel;
    using System.Data;

    using Database;
    using Daldevel.Utils;

    [InventoryEntity(Includes = new[] { 0 })]
    public class InventoryHistoryEntity : IInventoryEntity
    {
        private InventorySystemInformation hostInfo;

        public InventoryHistoryEntity(DataRow row)
        {
            this.FromDataRow(row);
        }

        public InventoryHistoryEntity()
        {
            this.Data = string.Empty;
            this.ID = Guid.NewGuid();
        }

        #region Public Method
        // Deserializes Data on first read and caches the result in hostInfo; the cache is cleared
        // only by Reset, which FromDataRow calls after loading a new Data value.
        public InventorySystemInformation HostInfo
        {
            get
            {
                return this.hostInfo = this.hostInfo ?? Newtonsoft.Json.JsonConvert.DeserializeObject<InventorySystemInformation>(this.Data);
            }
        }

        #endregion

        #region IInventoryEntity implementation
        public void FromDataRow(DataRow row)
        {
            this.ID = row.ToGuid("ID");
            this.DeviceID = row.ToGuid("DeviceID");
            this.ScanID = row.ToGuid("ScanID");
            this.ReportDateTime = DateUtils.ConvertUtcToLocalTime(row.ToDateTime("ReportDateTime"));
            this.Data = row.ToString("Data");
            this.Reset();
        }
        #endregion

        #region Public Property
        [DefaultValue("")]
        public string Data { get; set; }

        public Guid DeviceID { get; set; }

        public Guid ID { get; set; }

        // Nullable; FromDataRow fills it after passing the row's value through
        // DateUtils.ConvertUtcToLocalTime, and the default constructor leaves it null.
        public DateTime? ReportDateTime { get; set; }

        public Guid ScanID { get; set; }
        #endregion

        #region Private Method
        private void Reset()
        {
            this.hostInfo = null;
        }
        #endregion
    }
}
