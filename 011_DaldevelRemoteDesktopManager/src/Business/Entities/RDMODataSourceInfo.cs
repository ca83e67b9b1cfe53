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
    }
}
