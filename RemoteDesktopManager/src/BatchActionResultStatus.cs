/*
 * Batch action outcomes, numbered from Unknown (0) to Skip (7) in declaration order.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum BatchActionResultStatus
    {
        Unknown,
        Success,
        Error,
        Skipped,
        Failure,
        SkippedNotApplicable,
        Failed,
        Skip,
    }
}
