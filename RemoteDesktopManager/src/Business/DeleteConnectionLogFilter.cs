/*
 * Holds the options for a connection-log delete: a date, whether every repository or only a vault
 * scope is covered, and whether administration logs are included. It has no behaviour and is
 * XML-serialized through the named pregenerated serializer assembly.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class DeleteConnectionLogFilter
    {
        public DeleteConnectionLogFilter()
        {
        }

        /// <summary>
        /// DefaultValue(false) matches the bool's initial value, so XmlSerializer leaves these
        /// flags out of the output while they stay false.
        /// </summary>
        [DefaultValue(false)]
        public bool AllRepositories { get; set; }

        public DateTime Date { get; set; }

        [DefaultValue(false)]
        public bool IncludeAdministrationLogs { get; set; }

        /// <summary>Which vaults' logs are deleted.</summary>
        public Entities.DeleteHistoryScope Scope { get; set; }
    }
}
