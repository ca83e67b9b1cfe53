/*
 * Query input that carries only the cutoff ModifiedDate for truncating history; the constructor
 * sets nothing, so the date starts at DateTime.MinValue.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

using D = System.Diagnostics;


namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssemblyAttribute(AssemblyName = "Core.XmlSerializers")]
    [QueryResult]
    public class TruncateHistoryFilter {
        public TruncateHistoryFilter() {
            
        }

        // Date to truncate from (including myself)
        public DateTime ModifiedDate { get; set; }
    }
}
