using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A proxy session created for a released request, or the reason there is none (Status).
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleSession
    {
        public string Command { get; set; }

        public string Host { get; set; }

        public string ID { get; set; }

        public string Link { get; set; }

        public int Port { get; set; }

        public BeyondTrustPasswordSafeConsoleRequestStatus Status { get; set; }

        public string Ticket { get; set; }

        public string TicketAtHost { get; set; }
    }
}
