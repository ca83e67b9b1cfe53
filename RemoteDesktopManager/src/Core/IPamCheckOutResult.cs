/*
 * Extends the approval result with the chosen approver, a reason and a ticket number.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface IPamCheckOutResult : IPamCheckOutApprovalResult
    {
        PamUserSummary PamUserAccountApprover { get; }
        string Reason { get; }
        string TicketNumber { get; }
    }
}
