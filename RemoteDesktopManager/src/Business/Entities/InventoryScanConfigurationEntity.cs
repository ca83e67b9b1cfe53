/*
 * Describes an inventory scan setup (IP and port ranges, scan type, start time and frequency) and
 * loads it from a DataRow the same way as the credential entity. The parameterless constructor
 * sets empty strings and a new ID, and FromDataRow overwrites them unless the row is null.
 * Credentials is not read from the row, so it must be assigned before
 * GetCredentialsByAuthenticationType is called. That method filters the array by testing one bit
 * of each credential's AuthenticationType.
 */
#region usings

using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using Daldevel.Utils;

#endregion

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [IncludeInCloudSynchronization]
    public class InventoryScanConfigurationEntity : IInventoryEntity
    {
        #region Properties

        [DefaultValue(false)]
        public bool Active { get; set; }
        public Guid ClientID { get; set; }
        public DateTime CreatedDate { get; set; }
        [DefaultValue("")]
        public string CreatedLoggedUsername { get; set; }
        [DefaultValue("")]
        public string CreatedUsername { get; set; }
        [DefaultValue(0)]
        public int FrequencyUnit { get; set; }
        [DefaultValue(0)]
        public int FrequencyValue { get; set; }
        public Guid ID { get; set; }
        [DefaultValue("")]
        public string IPRange { get; set; }
        public DateTime? ModifiedDate { get; set; }
        [DefaultValue("")]
        public string ModifiedLoggedUsername { get; set; }
        [DefaultValue("")]
        public string ModifiedUsername { get; set; }
        [DefaultValue("")]
        public string PortRange { get; set; }
        [DefaultValue(0)]
        public int ScanType { get; set; }
        public DateTime? StartDateTime { get; set; }
        public string TableName { get { return "InventoryScanConfiguration"; } }
        public InventoryScanConfigurationCredentialEntity[] Credentials { get; set; }

        #endregion

        #region Constructors

        public InventoryScanConfigurationEntity(DataRow row)
            : this()
        {
            FromDataRow(row);
        }

        public InventoryScanConfigurationEntity()
        {
            CreatedLoggedUsername = string.Empty;
            CreatedUsername = string.Empty;
            ID = Guid.NewGuid();
            IPRange = string.Empty;
            ModifiedLoggedUsername = string.Empty;
            ModifiedUsername = string.Empty;
            PortRange = string.Empty;

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Keeps a credential when the bit at position (int)authenticationType is set in its
        /// AuthenticationType. Example: for a type with integer value 2 the mask is 1 &lt;&lt; 2 =
        /// 4. A credential with 5 (binary 101) gives 5 &amp; 4 = 4 and is kept, while one with 3
        /// (binary 011) gives 0 and is dropped. A null Credentials array makes Where throw
        /// ArgumentNullException.
        /// </summary>
        public InventoryScanConfigurationCredentialEntity[] GetCredentialsByAuthenticationType(InventoryAuthenticationType authenticationType)
        {
            return Credentials.Where(cred => (1 << (int)authenticationType) == (cred.AuthenticationType & (1 << (int)authenticationType))).ToArray();
        }

        public void FromDataRow(DataRow row)
        {
            if (row == null)
            {
                return;
            }
            
            ID = row.GetGuid("ID");
            
            ClientID = row.GetGuid("ClientID");
            
            // CreatedDate is non-nullable here, unlike ModifiedDate, so .Value requires the
            // converted date to exist.
            CreatedDate = DateUtils.ConvertUtcToLocalTime(row.GetDateTime("CreatedDate")).Value;
            
            CreatedLoggedUsername = row.GetString("CreatedLoggedUsername");
            
            CreatedUsername = row.GetString("CreatedUsername");

			IPRange = row.GetString("IPRange");
			
			// The start time is kept as read from the row, without the UTC-to-local conversion
			// applied to CreatedDate and ModifiedDate.
			StartDateTime = row.GetDateTime("StartDateTime");
			
			FrequencyValue = row.GetInt("FrequencyValue", 0);
			
			FrequencyUnit = row.GetInt("FrequencyUnit", 0);
			
			ModifiedDate = DateUtils.ConvertUtcToLocalTime(row.GetDateTime("ModifiedDate"));
			
			ModifiedLoggedUsername = row.GetString("ModifiedLoggedUsername");
			
			ModifiedUsername = row.GetString("ModifiedUsername");
			
			ScanType = row.GetInt("ScanType", 0);
			
			PortRange = row.GetString("PortRange");
        }

        #endregion
    }
}
