using System;
using System.Collections.Generic;

namespace Daldevel.Server.EntryNextAction
{
    /// <summary>What opening a PAM account needs next, as the server decides it.</summary>
    public class EntryNextAction
    {
        public Daldevel.RemoteDesktopManager.Business.PamEntryAction NextAction { get; set; }

        public Guid CredentialID { get; set; }

        public string CredentialLabel { get; set; }

        public Daldevel.Server.Managers.Pam.Enums.PamCredentialType CredentialType { get; set; }

        public string Message { get; set; }

        public List<Daldevel.Server.Pam.Dto.BrarovanPamUserSummary> ApproverList { get; set; }

        public List<Daldevel.Server.Pam.Dto.BrarovanPamUserSummary> ReaderList { get; set; }

        public int CheckoutDefaultTime { get; set; }

        public int CheckoutMaxDefaultTime { get; set; }

        public Daldevel.RemoteDesktopManager.PamCheckoutApprovalMode CheckoutApprovalMode { get; set; }

        public Daldevel.RemoteDesktopManager.CheckoutReasonMode CheckoutReasonMode { get; set; }

        public Daldevel.RemoteDesktopManager.CheckoutTicketNumberMode CheckoutTicketNumberMode { get; set; }

        public List<Daldevel.Ticketing.Ticket> CheckoutTicketList { get; set; }

        public bool IsSelfApproveCheckoutRequestAllowed { get; set; }

        public string EncryptedOtpSettings { get; set; }

        public Daldevel.Server.Pam.Dto.BrarovanPamCredentialOtpSettings OtpSettings { get; set; }

        public Daldevel.Server.Pam.Dto.BrarovanPamCredentialSettingsDto JitElevationSettings { get; set; }
    }
}
