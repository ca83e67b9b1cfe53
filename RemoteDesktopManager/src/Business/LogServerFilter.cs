/*
 * Holds the criteria for filtering server log messages by category, message type, date range,
 * text, repository and user. The nullable criteria start null and the strings start empty.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class LogServerFilter
    {
        /// <summary>
        /// Only the three strings are initialised; the nullable properties start null and DateKind
        /// starts at the enum's zero value.
        /// </summary>
        public LogServerFilter()
        {
            this.Text = String.Empty;
            this.UserName = String.Empty;
            this.RepositoryID = string.Empty;
        }

        /// <summary>
        /// Unlike the other nullable properties, Category carries no DefaultValue attribute.
        /// </summary>
        public LogMessageCategory? Category { get; set; }

        [DefaultValue(ConnectionLogGridDateKind.OriginalTime)]
        public ConnectionLogGridDateKind DateKind { get; set; }

        [DefaultValue(null)]
        public DateTime? FromDate { get; set; }

        [DefaultValue(null)]
        public LogMessageType? MessageType { get; set; }

        [DefaultValue("")]
        public string Text { get; set; }

        [DefaultValue(null)]
        public DateTime? ToDate { get; set; }

        /// <summary>
        /// RepositoryID is a string and starts empty, which matches its DefaultValue("").
        /// </summary>
        [DefaultValue("")]
        public string RepositoryID { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }
    }
}
