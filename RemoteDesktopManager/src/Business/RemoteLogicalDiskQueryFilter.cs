/*
 * Carries an optional list of drive-type codes for a logical-disk query, serializable to XML with
 * a catch-all for unrecognized elements.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [XmlSerializerAssemblyAttribute("Daldevel.RemoteManagement.XmlSerializers")]
    public class RemoteLogicalDiskQueryFilter
    {
        #region Constructors

        public RemoteLogicalDiskQueryFilter()
        {
            DriveTypes = null;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// DefaultValue(null) matches the constructor, so a filter with no drive types writes no
        /// element.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public UInt32[] DriveTypes { get; set; }

		[XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

        #endregion
    }
}
