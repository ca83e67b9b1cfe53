using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>What opening a PAM account needs next (a checkout, an approval, nothing), with the checkout rules that apply.</summary>
    public class PamEntryNextAction
    {
        public PamEntryAction NextAction { get; set; }

        public Guid CredentialID { get; set; }

        public string CredentialLabel { get; set; }

        public Daldevel.Server.Managers.Pam.Enums.PamCredentialType CredentialType { get; set; }

        public string Message { get; set; }

        public List<PamUserSummary> ApproverList { get; set; }

        public List<PamUserSummary> ReaderList { get; set; }

        public int CheckoutDefaultTime { get; set; }

        public int CheckoutMaxDefaultTime { get; set; }

        public PamCheckoutApprovalMode CheckoutApprovalMode { get; set; }

        public CheckoutReasonMode CheckoutReasonMode { get; set; }

        public CheckoutTicketNumberMode CheckoutTicketNumberMode { get; set; }

        public PamTicket[] CheckoutTicketList { get; set; }

        public bool IsSelfApproveCheckoutRequestAllowed { get; set; }

        public string EncryptedOtpSettings { get; set; }

        public PamCredentialOtpSettings OtpSettings { get; set; }

        public PamCredentialSettingsDto JitElevationSettings { get; set; }
    }
}
