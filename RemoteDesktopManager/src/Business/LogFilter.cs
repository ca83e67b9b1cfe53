/*
 * Holds the criteria for filtering connection log entries and is read from and written to XML by
 * XmlSerializer, which uses a pregenerated serializer assembly. The DefaultValue attributes let
 * the serializer leave out properties still at their defaults. The ShouldSerialize methods are
 * found by the serializer through their naming pattern and decide whether the local dates and the
 * message types are written.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class LogFilter
    {
        [DefaultValue((string)null)]
        public Guid? ConnectionID { get; set; }

        [DefaultValue(ConnectionLogGridDateKind.CreationDateTime)]
        public ConnectionLogGridDateKind DateKind { get; set; }

        [DefaultValue("")]
        public string Message { get; set; } = string.Empty;

        [DefaultValue("")]
        public string GroupName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string UserName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string LoggedUserName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string MachineName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Comment { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ConnectionName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ClosePrompt { get; set; } = string.Empty;

        [DefaultValue("")]
        public string FilterName { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Prompt { get; set; } = string.Empty;

        [DefaultValue("")]
        public string RepositoryID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string TicketNumber { get; set; } = string.Empty;

        /// <summary>
        /// Has no DefaultValue; ShouldSerializeMessageTypes leaves it out when it is null or empty
        /// instead.
        /// </summary>
        public ConnectionLogMessage[] MessageTypes { get; set; } = Array.Empty<ConnectionLogMessage>();

        [DefaultValue((string)null)]
        public DateTime? EndDate { get; set; }

        [DefaultValue((string)null)]
        public DateTime? EndDateUTC { get; set; }

        [DefaultValue((string)null)]
        public DateTime? StartDate { get; set; }

        [DefaultValue((string)null)]
        public DateTime? StartDateUTC { get; set; }

        /// <summary>
        /// Catches XML elements that match no property when the XML is read and writes them back on
        /// save, so extra data survives a load-save round trip.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] UnknownProperties { get; set; }

        /// <summary>
        /// Only StartDate and EndDate have ShouldSerialize methods; the UTC dates rely on
        /// DefaultValue alone.
        /// </summary>
        public bool ShouldSerializeEndDate()
        {
            return EndDate != null;
        }

        public bool ShouldSerializeMessageTypes()
        {
            return !ArrayUtils.IsNullOrEmpty(MessageTypes);
        }

        public bool ShouldSerializeStartDate()
        {
            return StartDate != null;
        }
    }
}
