/*
 * Stores one change record for data source settings: the serialized Data, who made the change
 * under both user names, when it happened, and an EventProcessed flag. The constructor gives the
 * three strings empty values.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DataSourceSettingHistoryEntity
    {
        public DataSourceSettingHistoryEntity()
        {
            this.Data = string.Empty;
            this.ModifiedLoggedUserName = string.Empty;
            this.ModifiedUserName = string.Empty;
        }

        [DefaultValue("")]
        public string Data { get; set; }

        [DefaultValue(false)]
        public bool EventProcessed { get; set; }

        [DefaultValue(0)]
        public int ID { get; set; }

        public DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string ModifiedUserName { get; set; }
    }
}
