using System;
using Daldevel.RemoteDesktopManager;
using DefaultBoolean = Daldevel.RemoteDesktopManager.DefaultBoolean;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>
    /// How PAM accounts are checked out: whether a reason, a ticket number, an approval or MFA is asked for, how
    /// long a checkout lasts and whether it can be extended.
    /// </summary>
    public class PamCheckoutPolicy
    {
        public Guid? ID { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public PamCheckoutMode CheckoutMode { get; set; }

        public CheckoutReasonMode CheckoutReasonMode { get; set; }

        public CheckoutTicketNumberMode CheckoutTicketNumberMode { get; set; }

        public CheckoutApprovalMode CheckoutApprovalMode { get; set; }

        public CheckoutMFAMode CheckoutMFAMode { get; set; }

        public AllowCheckoutOwnerAsApproverOptions AllowCheckoutOwnerAsApprover { get; set; }

        /// <summary>Minutes a checkout lasts unless the user asks for less.</summary>
        public int CheckoutTime { get; set; }

        public int MaxCheckoutTime { get; set; }

        public DefaultBoolean TerminateSessionsOnCheckIn { get; set; }

        public DefaultBoolean AllowCheckoutExtensions { get; set; }

        public CheckoutApprovalMode RequireApprovalForExtensions { get; set; }

        public int MaxExtensionTime { get; set; }
    }
}
