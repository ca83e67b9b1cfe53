/*
 * Holds an inventory tag with its client link and its creation and modification audit data. Values
 * come either from the parameterless constructor's empty defaults or from a DataRow, and TableName
 * is a fixed name for the tag table.
 */
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System;
using System.Data;
using System.ComponentModel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class InventoryTagEntity : IInventoryEntity
    {
        /// <summary>
        /// This does not chain to the parameterless constructor, so a null row leaves ID as
        /// Guid.Empty and every string null rather than empty.
        /// </summary>
        public InventoryTagEntity(DataRow row)
        {
            FromDataRow(row);
        }

        public InventoryTagEntity()
        {
            this.CreatedLoggedUsername = string.Empty;
            this.CreatedUsername = string.Empty;
            this.ID = Guid.NewGuid();
            this.ModifiedLoggedUsername = string.Empty;
            this.ModifiedUsername = string.Empty;
            this.Name = string.Empty;
        }

        public string TableName
        {
            get
            {
                return "InventoryTag"; //NOCONSTLOCCHK
            }
        }

        /// <summary>
        /// A null row returns at once without changing any value.
        /// </summary>
        public void FromDataRow(DataRow row)
        {
            if (row == null)
            {
                return;
            }

            this.ID = row.GetValueEx<Guid>("ID");
            this.ClientID = row.GetValueEx<Guid>("ClientID");
            // Each timestamp is read as a plain DateTime, cast to DateTime? and passed through
            // ConvertUtcToLocalTime. The nullable property holds whatever that call returns.
            this.CreatedDateTime = ((DateTime?)row.GetValueEx<DateTime>("CreatedDateTime")).ConvertUtcToLocalTime();
            this.CreatedLoggedUsername = row.GetValueEx<string>("CreatedLoggedUsername");
            this.CreatedUsername = row.GetValueEx<string>("CreatedUsername");
            this.ModifiedDateTime = ((DateTime?)row.GetValueEx<DateTime>("ModifiedDateTime")).ConvertUtcToLocalTime();
            this.ModifiedLoggedUsername = row.GetValueEx<string>("ModifiedLoggedUsername");
            this.ModifiedUsername = row.GetValueEx<string>("ModifiedUsername");
            this.Name = row.GetValueEx<string>("Name");
        }
        
        public Guid ClientID { get; set; }

        public DateTime? CreatedDateTime { get; set; }

        [DefaultValue("")]
        public string CreatedLoggedUsername { get; set; }

        [DefaultValue("")]
        public string CreatedUsername { get; set; }

        public Guid ID { get; set; }

        public DateTime? ModifiedDateTime { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUsername { get; set; }

        [DefaultValue("")]
        public string ModifiedUsername { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }
    }
}
