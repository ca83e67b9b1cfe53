using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A checkout of a PAM account: who asked, for how long and why, who approved it and where it stands.</summary>
    public class PamCheckout
    {
        public Guid ID { get; set; }

        public Guid VaultId { get; set; }

        public Guid CredentialID { get; set; }

        public string CredentialName { get; set; }

        public Guid UserID { get; set; }

        public string UserName { get; set; }

        public Guid ApproverID { get; set; }

        public string ApproverName { get; set; }

        public string ApproverMessage { get; set; }

        public Guid? ReviewerID { get; set; }

        public string Reason { get; set; }

        public string TicketNumber { get; set; }

        public PamTicket[] TicketsSelection { get; set; }

        public DateTime? RequestDateTime { get; set; }

        public DateTime? RequestEndTime { get; set; }

        public DateTime? CheckoutDateTime { get; set; }

        public DateTime? CheckInDateTime { get; set; }

        public int Duration { get; set; }

        public PamCheckoutDurationMode DurationMode { get; set; }

        public PamCheckoutStatus Status { get; set; }

        public bool ResetPasswordOnCheckin { get; set; }

        public PamPermissions ResolvedPermissions { get; set; }

        public PamCredentialSettingsDto JitElevationSettings { get; set; }
    }
}
