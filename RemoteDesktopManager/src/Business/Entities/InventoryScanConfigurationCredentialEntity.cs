/*
 * Holds one stored credential for inventory scans and fills itself from a database DataRow.
 * Creating it with a row runs the parameterless constructor first, so every string starts empty
 * and a fresh ID is made; FromDataRow then overwrites each column it reads. A null row leaves
 * those defaults in place. AuthenticationType is a bit set that
 * InventoryScanConfigurationEntity.GetCredentialsByAuthenticationType tests one bit at a time.
 */
#region usings

using System;
using System.ComponentModel;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using Daldevel.Utils;

#endregion

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [IncludeInCloudSynchronization]
    public class InventoryScanConfigurationCredentialEntity : IInventoryEntity
    {
        #region Properties

        /// <summary>
        /// Bit flags: bit n set means the credential applies to the authentication type whose
        /// integer value is n, so a value of 0 matches no type.
        /// </summary>
        [DefaultValue(0)]
        public int AuthenticationType { get; set; }
        public Guid ClientID { get; set; }
        public DateTime? CreatedDate { get; set; }
        [DefaultValue("")]
        public string CreatedLoggedUsername { get; set; }
        [DefaultValue("")]
        public string CreatedUsername { get; set; }
        [DefaultValue("")]
        public string Domain { get; set; }
        public Guid ID { get; set; }
        public DateTime? ModifiedDate { get; set; }
        [DefaultValue("")]
        public string ModifiedLoggedUsername { get; set; }
        [DefaultValue("")]
        public string ModifiedUsername { get; set; }
        [DefaultValue("")]
        public string Password { get; set; }
        [DefaultValue(0)]
        public int PriorityLevel { get; set; }
        public string TableName { get { return "InventoryScanConfigurationCredential"; } }
        [DefaultValue("")]
        public string Username { get; set; }

        #endregion

        #region Constructors

        public InventoryScanConfigurationCredentialEntity(DataRow row)
            : this()
        {
            FromDataRow(row);
        }

        public InventoryScanConfigurationCredentialEntity()
        {
            CreatedLoggedUsername = string.Empty;
            CreatedUsername = string.Empty;
            Domain = string.Empty;
            // Each new instance gets its own GUID, which FromDataRow replaces when a non-null row
            // is loaded.
            ID = Guid.NewGuid();
            ModifiedLoggedUsername = string.Empty;
            ModifiedUsername = string.Empty;
            Password = string.Empty;
            Username = string.Empty;
        }

        #endregion

        #region Public Methods

        public void FromDataRow(DataRow row)
        {
            if(row == null)
            {
                return;
            }
            
            ID = row.GetGuid("ID");
            
            ClientID = row.GetGuid("ClientID");
            
            AuthenticationType = row.GetInt("AuthenticationType", 0);
            
            // The date is converted from UTC to local time, and .Value requires the conversion to
            // yield a value, while ModifiedDate below keeps a null result as null.
            CreatedDate = DateUtils.ConvertUtcToLocalTime(row.GetDateTime("CreatedDate")).Value;
            
            CreatedLoggedUsername = row.GetString("CreatedLoggedUsername");
            
            CreatedUsername = row.GetString("CreatedUsername");
            
            Domain = row.GetString("Domain");
            
            ModifiedDate = DateUtils.ConvertUtcToLocalTime(row.GetDateTime("ModifiedDate"));
            
            ModifiedLoggedUsername = row.GetString("ModifiedLoggedUsername");
            
            ModifiedUsername = row.GetString("ModifiedUsername");
            
            Password = row.GetString("Password");
            
            PriorityLevel = row.GetInt("PriorityLevel", 0);
            
            Username = row.GetString("Username");
        }

        #endregion
    }
}
