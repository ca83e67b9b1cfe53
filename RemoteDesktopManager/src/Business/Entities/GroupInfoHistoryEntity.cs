/*
 * Describes one change to a user group. The change is stored as a type string, a serialized group
 * in Data, when it happened, and who made it. HistoryTypeDescription maps the type, in any letter
 * case, to a localized label. MetaData parses Data into a GroupInfoEntity when first read and
 * keeps the result.
 */
using System;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class GroupInfoHistoryEntity
    {
        public GroupInfoHistoryEntity()
        {
            this.Data = string.Empty;
            this.HistoryType = string.Empty;
            this.ModifiedLoggedUserName = string.Empty;
            this.ModifiedUserName = string.Empty;
        }

        [DefaultValue("")]
        public string Data { get; set; }

        [DefaultValue(false)]
        public bool EventProcessed { get; set; }

        public Guid GroupInfoID { get; set; }

        [DefaultValue("")]
        public string HistoryType { get; set; }

        public string HistoryTypeDescription
        {
            get
            {
                // ToLower lets "Update" and "UPDATE" match too. Any other text, including the
                // constructor's empty string, returns null. A HistoryType set to null throws here.
                switch (this.HistoryType.ToLower())
                {
                    case "update":
                        return Strings.lblUpdate;
                    case "insert":
                        return Strings.lblInsert;
                    case "delete":
                        return Strings.lblDelete;
                    case "resurrect":
                        return Strings.lblResurrect;
                    default:
                        return null;
                }
            }
        }

        [DefaultValue(0)]
        public int ID { get; set; }

        public DateTime ModifiedDate { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string ModifiedUserName { get; set; }

        /// <summary>
        /// Parsing goes through FromXml without failOnBadXml, so bad XML gives null instead of an
        /// exception. Only a non-null result is cached. After that, changing Data does not change
        /// what this property returns.
        /// </summary>
        public GroupInfoEntity MetaData
        {
            get
            {
                if (this.metaData != null)
                    return this.metaData;
                if (string.IsNullOrEmpty(this.Data))
                    return null;
                this.metaData = GroupInfoEntity.FromXml(this.Data);
                return this.metaData;
            }
        }

        private GroupInfoEntity metaData;
    }
}
