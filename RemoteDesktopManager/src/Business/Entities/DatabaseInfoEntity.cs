/*
 * Holds database-level information for a data source: a database version and a data version, cache
 * IDs, bad passwords, settings and server settings text, and the names of whoever last changed the
 * data source settings. The constructor sets every string to empty and gives a new Guid as ID.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class DatabaseInfoEntity
    {
        public DatabaseInfoEntity()
        {
            this.BadPasswords = string.Empty;
            this.ConnectionCacheID = string.Empty;
            this.DataSourceSettingModifiedLoggedUserName = string.Empty;
            this.DataSourceSettingModifiedUserName = string.Empty;
            this.ID = Guid.NewGuid();
            this.IntelligentCacheID = string.Empty;
            this.ServerSettings = string.Empty;
            this.Settings = string.Empty;
        }

        [DefaultValue("")]
        public string BadPasswords { get; set; }

        [DefaultValue("")]
        public string ConnectionCacheID { get; set; }

        [DefaultValue(0)]
        public int DatabaseVersion { get; set; }

        [DefaultValue("")]
        public string DataSourceSettingModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string DataSourceSettingModifiedUserName { get; set; }

        /// <summary>
        /// DatabaseVersion and DataVersion are separate counters, and both start at zero.
        /// </summary>
        [DefaultValue(0)]
        public int DataVersion { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string IntelligentCacheID { get; set; }

        [DefaultValue("")]
        public string ServerSettings { get; set; }

        [DefaultValue("")]
        public string Settings { get; set; }
    }
}
