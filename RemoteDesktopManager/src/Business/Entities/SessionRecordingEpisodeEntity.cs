/*
 * Holds a row-shaped summary of one recording episode. FromDataRow fills only the connection log
 * link, connection ID, creation date, duration and recording type. ID, the connection name and
 * group, and the repository ID and name are not read there and keep whatever the caller set.
 */
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SessionRecordingEpisodeEntity
    {
        /// <summary>
        /// This sets nothing, so ID starts as Guid.Empty and the name properties as null.
        /// </summary>
        public SessionRecordingEpisodeEntity()
        {
        }

        public Guid ID
        {
            get;
            set;
        }

        public string ConnectionName
        {
            get;
            set;
        }

        public string ConnectionGroup
        {
            get;
            set;
        }

        public Guid RepositoryID
        {
            get;
            set;
        }

        public string RepositoryName
        {
            get;
            set;
        }

        public Guid? ConnectionID
        {
            get;
            set;
        }

        public Guid ConnectionLogID
        {
            get;
            set;
        }

        public DateTime CreationDate
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int Duration
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int RecordingType
        {
            get;
            set;
        }

        public void FromDataRow(DataRow row)
        {
            // A null row returns without changing any property.
            if (row == null)
            {
                return;
            }

            // GetGuidValueEx fills the nullable ConnectionID, while ConnectionLogID is read as a
            // plain Guid.
            this.ConnectionID = row.GetGuidValueEx("ConnectionID");
            this.ConnectionLogID = row.GetValueEx<Guid>("ConnectionLogID");
            this.CreationDate = row.GetValueEx<DateTime>("CreationDate");
            this.Duration = row.GetValueEx<int>("Duration", 0);
            this.RecordingType = row.GetValueEx<int>("RecordingType", 0);

        }
    }
}
