using System;

namespace RemoteDesktopManager.Business.Shared.Ticketing
{
    /// <summary>
    /// A ticket of the vault's ticketing service; the ServiceNow script writes the same fields as JSON.
    /// </summary>
    public class TicketingServiceTicket
    {
        public TicketingServiceTicket()
        {
        }

        public TicketingServiceTicket(string code, string project, string summary, string description)
        {
            this.Code = code;
            this.Project = project;
            this.Summary = summary;
            this.Description = description;
        }

        public string Code { get; set; } = "";
        public string Description { get; set; } = "";
        public string Project { get; set; } = "";
        public string Summary { get; set; } = "";
        public string Status { get; set; } = "";
        public string Priority { get; set; } = "";
        public string Resolution { get; set; } = "";
        public DateTime CreationDateTime { get; set; } = DateTime.MinValue;
        public DateTime LastUpdatedDateTime { get; set; } = DateTime.MinValue;
    }
}
