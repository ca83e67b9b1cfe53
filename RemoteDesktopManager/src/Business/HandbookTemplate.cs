using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Xml.Serialization;

using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A saved handbook template with its encoded data, a name and a sort priority.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly(AssemblyName = "Core.XmlSerializers")]
    [QueryResult]
    public class HandbookTemplate
    {
        /// <summary>
        /// Each new template gets a fresh random id; Data stays null until it is set.
        /// </summary>
        public HandbookTemplate() {
            this.ID = Guid.NewGuid().ToString();
            this.Name = String.Empty;
        }

        /// <summary>
        /// The encoded data
        /// </summary>
        public string Data {
            get;
            set;
        }
        
        /// <summary>
        /// The unique id of this template
        /// </summary>
        [DefaultValue("")]
        public string ID {
            get;
            set;
        }

        /// <summary>
        /// The displayed name of the template
        /// </summary>
        [DefaultValue("")]
        public String Name {
            get;
            set;
        }
        
        /// <summary>
        /// The sorting priority for this template
        /// </summary>
        [DefaultValue(0)] 
        public Int32 SortPriority {
            get;
            set;
        }

        public override string ToString() {
            return this.Name;
        }
    }
}
