/*
 * Holds the criteria for querying administration log entries: text fields to match, optional start
 * and end dates in both local and UTC forms, and the date kind the grid shows. Dates start null
 * and strings start empty, matching their DefaultValue attributes.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class LogAdministrationFilter
    {
        /// <summary>
        /// Strings are set to empty rather than left null so each equals its DefaultValue("").
        /// </summary>
        public LogAdministrationFilter()
        {
            this.LoggedUserName = String.Empty;
            this.MachineName = String.Empty;
            this.Message = String.Empty;
            this.UserName = String.Empty;
            this.FilterName = String.Empty;
            this.TicketNumber = String.Empty;
        }

        /// <summary>
        /// The constructor does not set DateKind; it starts at the enum's zero value.
        /// </summary>
        [DefaultValue(ConnectionLogGridDateKind.OriginalTime)]
        public ConnectionLogGridDateKind DateKind { get; set; }

        /// <summary>
        /// EndDate and EndDateUTC are independent properties; nothing here keeps them in step, nor
        /// StartDate and StartDateUTC.
        /// </summary>
        [DefaultValue(null)]
        public DateTime? EndDate { get; set; }

        [DefaultValue(null)]
        public DateTime? EndDateUTC { get; set; }

        [DefaultValue("")]
        public string FilterName { get; set; }

        [DefaultValue("")]
        public string LoggedUserName { get; set; }

        [DefaultValue("")]
        public string MachineName { get; set; }

        [DefaultValue("")]
        public string Message { get; set; }

        [DefaultValue(null)]
        public DateTime? StartDate { get; set; }

        [DefaultValue(null)]
        public DateTime? StartDateUTC { get; set; }

        [DefaultValue("")]
        public string TicketNumber { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }
    }
}
