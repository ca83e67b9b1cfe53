/*
 * Describes which event records to select: a log, an event type and a time window. The defaults
 * (all logs, all types, and MinValue to MaxValue) leave the query unrestricted. Each default is
 * omitted from XML, by DefaultValue for the two enums and by the ShouldSerialize methods for the
 * two bounds.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class RemoteEventQueryFilter
    {
        public RemoteEventQueryFilter() 
        {
            this.LogFile       = RemoteEventLog.All;
            this.EventType     = RemoteEventType.All;
            this.StartDateTime = DateTime.MinValue;
            this.EndDateTime   = DateTime.MaxValue;
        }

        public DateTime EndDateTime { get; set; }
        
        [DefaultValue(RemoteEventType.All)]
        public RemoteEventType EventType { get; set; }
        
        [DefaultValue(RemoteEventLog.All)]
        public RemoteEventLog LogFile { get; set; }

        public DateTime StartDateTime { get; set; }

        public Boolean ShouldSerializeEndDateTime()
        {
            return this.EndDateTime != DateTime.MaxValue;
        }

        public Boolean ShouldSerializeStartDateTime()
        {
            return this.StartDateTime != DateTime.MinValue;
        }
    }
}
