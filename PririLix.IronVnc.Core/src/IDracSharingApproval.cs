namespace PririLix.IronVnc.Core;

/// <summary>
/// Dell iDRAC sharing approval state.
/// </summary>
public enum IDracSharingApproval
{
    /// <summary>
    /// Values are implicit (FullAccess = 0, Prompt = 3), so the declaration order defines each
    /// integer value.
    /// </summary>
    FullAccess,
    ReadOnlyAccess,
    DenyAccess,
    Prompt,
}
