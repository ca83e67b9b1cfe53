/*
 * Holds one event-log record as flat settable properties for XML serialization through the
 * pregenerated Core.XmlSerializers assembly. The constructor sets each property to the value the
 * serializer treats as absent. Strings start empty, which their DefaultValue("") attributes match,
 * and both timestamps start at DateTime.MinValue, which the two ShouldSerialize methods test for.
 * When XML is read back, omitted elements keep these constructor values, so the constructor, the
 * attributes and the ShouldSerialize checks have to agree.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteEvent
    {
        /// <summary>
        /// Strings start empty rather than null, so an empty value is left out on writing and comes
        /// back as the same empty string on reading.
        /// </summary>
        public RemoteEvent()
        {
            this.Category       = 0;
            this.CategoryString = String.Empty;
            this.ComputerName   = String.Empty;
            this.EventCode      = 0;
            this.EventIdentifier= 0;
            this.EventType      = 0;
            this.Logfile        = String.Empty;
            this.Message        = String.Empty;
            this.RecordNumber   = 0;
            this.SourceName     = String.Empty;
            this.TimeGenerated  = DateTime.MinValue;
            this.TimeWritten    = DateTime.MinValue;
            this.Type           = String.Empty;
            this.User           = String.Empty;
        }
     
        [DefaultValue(0)]
        public UInt16 Category { get; set; }

        [DefaultValue("")]
        public String CategoryString { get; set; }

        [DefaultValue("")]
        public String ComputerName { get; set; }

        [DefaultValue(0)]
        public UInt16 EventCode { get; set; }

        [DefaultValue(0)]
        public UInt32 EventIdentifier { get; set; }

        [DefaultValue(0)]
        public UInt16 EventType { get; set; }

        [DefaultValue("")]
        public String Logfile { get; set; }

        [DefaultValue("")]
        public String Message { get; set; }

        [DefaultValue(0)]
        public UInt32 RecordNumber { get; set; }

        [DefaultValue("")]
        public String SourceName { get; set; }

        public DateTime TimeGenerated { get; set; }

        public DateTime TimeWritten { get; set; }

        [DefaultValue("")]
        public String Type { get; set; }

        [DefaultValue("")]
        public String User { get; set; }
        
        /// <summary>
        /// XmlSerializer finds this method by the ShouldSerialize prefix plus the property name.
        /// Returning false for an unset MinValue timestamp keeps TimeGenerated out of the XML, and
        /// TimeWritten below works the same way.
        /// </summary>
        public Boolean ShouldSerializeTimeGenerated()
        {
            return this.TimeGenerated != DateTime.MinValue;
        }

        public Boolean ShouldSerializeTimeWritten()
        {
            return this.TimeWritten != DateTime.MinValue;
        }        
    }
}
