/*
 * An empty filter whose only content is the unrecognised XML elements it keeps for round trips.
 */
using System;
using System.Xml;

using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
    public class RemoteQuickFixEngineeringQueryFilter
    {
        #region Properties
			/// <summary>
			/// Takes every child element, since no other member can match one.
			/// </summary>
			[XmlAnyElement()]
			public XmlElement[] UnknownProperties { get; set; }
        #endregion
    }
}
