/*
 * Holds one log record: its category, type, text, server, user and related IDs. Values come either
 * from the constructor defaults or, column by column, from a DataRow through FromDataRow. Category
 * and MessageType are stored as ints and turned into display text on demand through cached
 * description properties.
 */
using Daldevel.Utils;
using System;
using System.Data;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LogMessageEntity
    {
        /// <summary>
        /// Caches for the two description properties; null means the text has not been computed
        /// yet.
        /// </summary>
        private string categoryDescription;
        private string messageTypeDescription;

        /// <summary>
        /// Gives each new entry a fresh ID and sets the string members to empty so they match their
        /// DefaultValue attributes instead of staying null.
        /// </summary>
        public LogMessageEntity()
        {
            ID = Guid.NewGuid();
            Message = string.Empty;
            ServerName = string.Empty;
            Title = string.Empty;
            UserName = string.Empty;
        }

        [DefaultValue(0)]
        public int Category { get; set; }

        public Guid? ContextID { get; set; }

        public DateTime CreationDate { get; set; }

        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsArchived { get; set; }

        [DefaultValue("")]
        public string Message { get; set; }

        [DefaultValue(0)]
        public int MessageType { get; set; }

        public Guid? RepositoryID { get; set; }

        [DefaultValue("")]
        public string ServerName { get; set; }

        [DefaultValue("")]
        public string Title { get; set; }

        public Guid? UserID { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Computed once, on first read, by casting Category to LogMessageCategory; later changes
        /// to Category do not reset the cached text.
        /// </summary>
        public string CategoryDescription
        {
            get
            {
                if (categoryDescription == null)
                {
                    categoryDescription = ((LogMessageCategory)Category).GetDescription();
                }
                return categoryDescription;
            }
        }

        public string MessageTypeDescription
        {
            get
            {
                if (messageTypeDescription == null)
                {
                    messageTypeDescription = ((LogMessageType)MessageType).GetDescription();
                }
                return messageTypeDescription;
            }
        }

        /// <summary>
        /// Overwrites every stored property, including ID, from the row's column of the same name;
        /// the two description caches are left as they are.
        /// </summary>
        public void FromDataRow(DataRow row)
        {
            Category = row.Get<int>("Category");
            ContextID = row.Get<Guid?>("ContextID");
            CreationDate = row.Get<DateTime>("CreationDate");
            ID = row.Get<Guid>("ID");
            IsArchived = row.Get<bool>("IsArchived");
            Message = row.Get<string>("Message");
            MessageType = row.Get<int>("MessageType");
            ServerName = row.Get<string>("ServerName");
            Title = row.Get<string>("Title");
            UserID = row.Get<Guid?>("UserID");
            UserName = row.Get<string>("UserName");
        }
    }
}
