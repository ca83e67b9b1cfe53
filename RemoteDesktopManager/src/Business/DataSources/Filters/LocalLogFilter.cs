/*
 * Holds log filter criteria in a form XmlSerializer can write and read back, leaving out unset
 * dates and empty strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.DataSources.Filters
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")] 
    public class LocalLogFilter
    {
        public DateTime? EndDate { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// XmlSerializer finds ShouldSerializeEndDate and ShouldSerializeStartDate by name, so a
        /// null date is left out of the XML.
        /// </summary>
        public bool ShouldSerializeEndDate()
        {
            return EndDate.HasValue;
        }

        public bool ShouldSerializeStartDate()
        {
            return StartDate.HasValue;
        }

        public DateTime? StartDate { get; set; }

        public List<int> Type { get; set; } = new List<int>();

        [System.ComponentModel.DefaultValue("")]
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Collects elements this class does not recognise during deserialization and writes them
        /// out again, so they survive a round trip.
        /// </summary>
        [XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }
    }
}
