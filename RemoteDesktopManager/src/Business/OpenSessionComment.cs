/*
 * Comment and ticket-number pair. The parameterless constructor leaves both null, for code or
 * serializers that fill them in afterwards.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OpenSessionComment
    {
        public OpenSessionComment() { }

        public OpenSessionComment(string comment, string ticketNumber)
        {
            this.Comment = comment;
            this.TicketNumber = ticketNumber;
        }

        public string Comment { get; set; }
        public string TicketNumber { get; set; }
    }
}
