/*
 * Records one update log entry, stamped with the local time when it is constructed.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOUpdateLogEntry
    {
        public RDMOUpdateLogEntry()
        {
            // Uses local time, not UTC; deserialization overwrites it when the XML holds a stored
            // value.
            DateTime = System.DateTime.Now;
        }

        public int? CloseMode { get; set; }

        public string ClosePrompt { get; set; }

        public DateTime DateTime { get; set; }

        public string ResultID { get; set; }

        public string UserName { get; set; }

    }
}
