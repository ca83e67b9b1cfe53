using RemoteDesktopManager.Business.Shared.Ticketing;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    /// <summary>
    /// Shape of the JSON a ticketing script must print; property names must match for
    /// deserialization.
    /// </summary>
    internal class TicketingSystemPSOutput
    {
        /// <summary>
        /// Message returned by the invoked script in the success case.
        /// </summary>
        public string ExecutionMessage { get; set; }

        /// <summary>
        /// StatusCode returned by the API following the script execution.
        /// </summary>
        public int HttpStatusCode { get; set; }

        /// <summary>
        /// StatusMessage returned by the API following the script execution.
        /// </summary>
        public string HttpStatusMessage { get; set; }

        /// <summary>
        /// Next page Uri in string format
        /// </summary>
        public string NextPageUri { get; set; }

        /// <summary>
        /// Contains the overall Success result of the script run.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// List to contain the tickets resulting from the output of the script query.
        /// </summary>
        public List<TicketingServiceTicket> Tickets { get; set; } =
            new List<TicketingServiceTicket>();

        /// <summary>
        /// Total amount of tickets returned by the API
        /// </summary>
        public int TotalResults { get; set; } = -1;
    }
}
