/*
 * Gives a light, serializable view of a handbook page for lists and queries. It copies dates,
 * default flag, name and sort order from a ConnectionHandbookPage and converts that page's string
 * IDs to Guids.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using Daldevel.Utils;

using D = System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business.Connections
{
    [Serializable]
    [XmlSerializerAssemblyAttribute(AssemblyName="Core.XmlSerializers")]
    [QueryResult]
    public class ConnectionHandbookPageSummary {

        /// <summary>
        /// Sets both IDs to Guid.Empty rather than leaving the nullable Guids null.
        /// </summary>
        public ConnectionHandbookPageSummary() {
			this.ID = Guid.Empty;
			this.ConnectionID = Guid.Empty;
        }

        /// <summary>
        /// Guid.TryParse writes Guid.Empty on failure, so an unparseable or null ID yields
        /// Guid.Empty, never null. The same local is reused for ConnectionID, and each TryParse
        /// call overwrites it, so a failed second parse does not carry over the first ID.
        /// </summary>
        public ConnectionHandbookPageSummary(ConnectionHandbookPage ep) {
            this.CreationDate = ep.CreationDate;

            Guid guid;
            Guid.TryParse(ep.ID, out guid);
            this.ID = guid;

            Guid.TryParse(ep.ConnectionID, out guid);
            this.ConnectionID = guid;

            this.ModifiedDate = ep.ModifiedDate;
            this.IsDefault = ep.Default;
            this.Title = ep.Name;
            this.SortPriority = ep.SortPriority;
        }
        
        public DateTime CreationDate {
            get;
            set;
        }

        public Guid? ID {
            get;
            set;
        }

        public Guid? ConnectionID {
            get;
            set;
        }

        public DateTime ModifiedDate {
            get;
            set;
        }

        public bool IsDefault {
            get;
            set;
        }

        [DefaultValue("")]
        public string Title {
            get;
            set;
        }

        public int SortPriority {
            get;
            set;
        }
    }
}
