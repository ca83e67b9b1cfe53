using System;
using Daldevel.RemoteDesktopManager;

namespace RemoteDesktopManager.Business.Shared.Models
{
    /// <summary>
    /// A problem reported on an entry ("report an issue"): the message, who gets it, and the status to
    /// give the entry (null leaves it unchanged).
    /// </summary>
    public class Issue
    {
        public Guid ConnectionId { get; set; }

        public Guid VaultId { get; set; }

        public Guid ReporterId { get; set; }

        public string Message { get; set; }

        public ConnectionStatusBehavior? Status { get; set; }

        public Guid[] RecipientIds { get; set; } = Array.Empty<Guid>();

        public Guid[] GroupRecipientIds { get; set; } = Array.Empty<Guid>();
    }
}
