/*
 * Wraps a TicketingServiceTicket as an NSObject so Cocoa bindings can show and edit it. The key
 * "code" maps to the ticket's Code and "name" maps to its Description. Setters write straight into
 * the wrapped ticket and raise change notifications so bound controls refresh.
 */
using Daldevel.RemoteDesktopManager.Business.Shared.Ticketing;
using RemoteDesktopManager.Business.Shared.Ticketing;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    internal class TicketingServiceTicketItem : NSObject
    {
        private readonly TicketingServiceTicket ticket;

        public TicketingServiceTicketItem(TicketingServiceTicket ticket)
        {
            this.ticket = ticket;
        }

        [Export("code")]
        public string Code
        {
            get => ticket.Code;
            set
            {
                WillChangeValue("code");
                ticket.Code = value;
                DidChangeValue("code");
            }
        }

        [Export("name")]
        public string Name
        {
            // The "name" key reads and writes Description, not a name field.
            get => ticket.Description;
            set
            {
                WillChangeValue("name");
                ticket.Description = value;
                DidChangeValue("name");
            }
        }
    }
}
