/*
 * Enum of eight section group names, valued 0 (Common) through 7 (General).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum SectionGroup
    {
        Common,
        Connection,
        Security,
        View,
        ManagementTools,
        Advanced,
        Logs,
        General,
    }
}
