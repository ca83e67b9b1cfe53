/*
 * Carries the criteria for a log query as serializable properties, with no logic of its own. There
 * is no constructor, so strings start null, flags false, and the nullable Guids and dates null.
 * Local and UTC forms of the start and end dates are stored separately and nothing here keeps each
 * pair in step; likewise each Is...Checked flag is independent of the value beside it.
 */
using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [Attributes.Service]
    public class LogFilterEntity
    {
        public string ClosePrompt { get; set; }
        public string Comment { get; set; }

        public Guid? ConnectionId { get; set; }
        
        public string ConnectionName { get; set; }

        public DateFilter DateFilter { get; set; }

        public DateTime? EndDate { get; set; }
        public DateTime? EndDateUTC { get; set; }

        public string GroupName { get; set; }
        public bool IsClosePromptChecked { get; set; }
        public bool IsGroupChecked { get; set; }
        public bool IsMachineNameChecked { get; set; }
        public bool IsMessageChecked { get; set; }
        public bool IsPromptChecked { get; set; }
        public bool IsUserNameChecked { get; set; }
        public string LoggedUserName { get; set; }

        public Guid? LogID { get; set; }

        public string MachineName { get; set; }
        public string Message { get; set; }

        public string Prompt { get; set; }

        public Guid? RepositoryID { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? StartDateUTC { get; set; }

        public string TicketNumber { get; set; }
        public string UserName { get; set; }
    }
}
