using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// RDMO Data source info 
    /// </summary>
    [Serializable]    
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [Daldevel.RemoteDesktopManager.Data.Business.RDMOLoginParameters]
    public class RDMODataSourceInfo : DataSourceInfoEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RDMODataSourceInfo"/> class.
        /// </summary>
        public RDMODataSourceInfo()
        {
        }

        #endregion

        #region Properties

        public Guid ID { get; set; }

        public string License { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsTrial { get; set; }

        /// <summary>
        /// True once the licence expiration date has passed; no date means no expiry.
        /// </summary>
        [XmlIgnore]
        public bool IsExpired => LicenseExpiration.HasValue && LicenseExpiration.Value < DateTime.Now;

        public bool AllowSharing { get; set; }

        public bool AllowConnectionLogs { get; set; }

        public bool AllowAttachments { get; set; }

        public int UserCount { get; set; }

        public int MaxUserCount { get; set; }

        public int ConnectionCount { get; set; }

        public int MaxConnectionCount { get; set; }

        public int AttachmentSize { get; set; }

        public int MaxAttachmentSize { get; set; }

        #endregion
    }
}
