using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A checkout of a PAM account as the server sends it.</summary>
    public class BrarovanPamCheckout
    {
        public Guid? ID { get; set; }

        public Guid? CredentialID { get; set; }

        public string CredentialName { get; set; }

        public Guid? UserID { get; set; }

        public string UserName { get; set; }

        public Guid? ApproverID { get; set; }

        public string ApproverName { get; set; }

        public string ApproverMessage { get; set; }

        public Guid? ReviewerID { get; set; }

        public string Reason { get; set; }

        public string TicketNumber { get; set; }

        public List<Daldevel.Ticketing.Ticket> TicketsSelection { get; set; }

        public DateTime? RequestDateTime { get; set; }

        public DateTime? RequestEndTime { get; set; }

        public DateTime? CheckoutDateTime { get; set; }

        public DateTime? CheckInDateTime { get; set; }

        public int? Duration { get; set; }

        public Daldevel.RemoteDesktopManager.Business.PamCheckoutDurationMode DurationMode { get; set; }

        public Daldevel.RemoteDesktopManager.CheckoutStatus? Status { get; set; }

        public Daldevel.Server.ApiWrapper.Models.Pam.Dto.Permission.PamResolvedPermissionViewModel ResolvedPermissions { get; set; }

        public BrarovanPamCredentialSettingsDto JitElevationSettings { get; set; }
    }
}
