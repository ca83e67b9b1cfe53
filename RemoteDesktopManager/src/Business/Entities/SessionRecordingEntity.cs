/*
 * Holds the data of one session recording as plain settable properties, with no row mapping or
 * behavior of its own. The constructor gives each instance a new ID and sets Data and Folder to
 * empty strings that match their DefaultValue attributes. HashValue stays null and the integer
 * fields start at 0.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SessionRecordingEntity
    {
        public SessionRecordingEntity()
        {
            ID = System.Guid.NewGuid();
            Data = "";
            Folder = "";
        }

        /// <summary>
        /// This is nullable, so a recording can have no connection ID. ConnectionLogID always holds
        /// a value, which is Guid.Empty if unset.
        /// </summary>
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

        [DefaultValue("")]
        public string Data
        {
            get;
            set;
        }

        /// <summary>
        /// This is nullable here, so an unknown duration is kept apart from a duration of 0.
        /// </summary>
        public int? Duration
        {
            get;
            set;
        }

        public long FileSize
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int Flags
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Folder
        {
            get;
            set;
        }

        public byte[] HashValue
        {
            get;
            set;
        }

        public Guid ID
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int ItemIndex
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

        [DefaultValue(0)]
        public int StartTime
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int StorageType
        {
            get;
            set;
        }
    }
}
