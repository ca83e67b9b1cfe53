using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A service message with its category, priority and code.
    /// </summary>
    [Serializable]    
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOMessage
    {
        /// <summary>
        /// Needed by XmlSerializer; leaves Message null and the enums at their zero values.
        /// </summary>
        public RDMOMessage() { }
        /// <summary>
        /// Sets every field, so a message built this way is complete.
        /// </summary>
        public RDMOMessage(string message, RDMOMessageCategory category, RDMOMessagePriority priority, RDMOMessageCode code)
        {
            Message = message;
            Category = category;
            Priority = priority;
            Code = code;
        }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        public RDMOMessageCategory Category { get; set; }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        public RDMOMessageCode Code { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public RDMOMessagePriority Priority { get; set; }
    }
}
