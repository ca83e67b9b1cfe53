/*
 * Holds the data of a backup job and of the log entries for its runs, and a BackupLogEntity points
 * to its job through BackupJobID. Both constructors give each new object a fresh Guid and set
 * their string properties to empty. Both classes clone by copying fields. Neither class has logic
 * beyond that; they only carry values.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class BackupJobEntity : ICloneable
    {
        public BackupJobEntity()
        {
            // Strings start as empty to match their DefaultValue(""), since that attribute only
            // tells serializers and designers the default and doesn't set it. An XmlSerializer
            // leaves out a value equal to its default, so reading it back must yield the same
            // empty string.
            this.CreationLoggedUserName = string.Empty;
            this.CreationUsername = string.Empty;
            // Each new job gets its own ID; a deserializer that sets ID afterwards replaces it.
            this.ID = Guid.NewGuid();
            this.ModifiedLoggedUserName = string.Empty;
            this.ModifiedUsername = string.Empty;
            this.Path = string.Empty;
            this.PathDatabase = string.Empty;
        }

        [DefaultValue(SaveMode.None)]
        public SaveMode SaveMode { get; set; }

        public object Clone()
        {
            // Field-by-field copy: the clone keeps the same ID. Since every property is a string,
            // Guid, DateTime, number, flag or SaveMode, changing the copy's properties leaves the
            // original unchanged. Callers must cast the returned object.
            return this.MemberwiseClone();
        }

        [DefaultValue(false)]
        public bool CopyOnly { get; set; }

        public System.DateTime CreationDate { get; set; }

        [DefaultValue("")]
        public string CreationLoggedUserName { get; set; }

        [DefaultValue("")]
        public string CreationUsername { get; set; }

        [DefaultValue(false)]
        public bool FailureNotification { get; set; }

        [DefaultValue(0)]
        public int HistoryLength { get; set; }

        public System.Guid ID { get; set; }

        public DateTime Interval { get; set; }

        [DefaultValue(false)]
        public bool IsEnabled { get; set; }

        [DefaultValue(false)]
        public bool IsEnabledDatabase { get; set; }
        
        public System.DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string ModifiedUsername { get; set; }

        [DefaultValue("")]
        public string Path { get; set; }

        [DefaultValue("")]
        public string PathDatabase { get; set; }

        [DefaultValue(0)]
        public int SQLBackupTimeout { get; set; }

        public DateTime StartDateTime { get; set; }
        
        [DefaultValue(false)]
        public bool SuccessNotification { get; set; }

        [DefaultValue(false)]
        public bool TruncateLog { get; set; }
    }

    [DataBaseLocation(Includes = new DataBaseLocationType[] { DataBaseLocationType.SERVERPRIVATE })]
    public class BackupLogEntity : ICloneable
    {
        public BackupLogEntity()
        {
            this.DatabaseFileName = string.Empty;
            this.FileName = string.Empty;
            // As for jobs, each new log entry gets its own Guid.
            this.ID = Guid.NewGuid();
            this.Notes = string.Empty;
        }

        [DefaultValue(SaveMode.None)]
        public SaveMode SaveMode { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        [DefaultValue(false)]
        public bool Archived { get; set; }

        // Links the entry to the ID of the BackupJobEntity it belongs to.
        public Guid BackupJobID { get; set; }

        [DefaultValue("")]
        public string DatabaseFileName { get; set; }

        // Nullable, unlike StartDate, so an entry can exist with no end time.
        public DateTime? EndDate { get; set; }

        [DefaultValue("")]
        public string FileName { get; set; }

        public Guid ID { get; set; }

        [DefaultValue("")]
        public string Notes { get; set; }

        public DateTime StartDate { get; set; }

        [DefaultValue(false)]
        public bool Success { get; set; }
    }
}
