/*
 * Describes the outcome of a PAM check-out approval dialog: the dialog result, approver message
 * and JIT credential settings, and a duration given as an int with a duration mode plus nullable
 * start and end times.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Core
{
    public interface IPamCheckOutApprovalResult
    {
        string ApproverMessage { get; }
        int Duration { get; }
        PamCheckoutDurationMode DurationMode { get; }
        DateTime? EndTimeDuration { get; }
        PamCredentialSettingsDto JitSettings { get; }
        DialogResult Result { get; }
        DateTime? StartTimeDuration { get; }
    }
}
