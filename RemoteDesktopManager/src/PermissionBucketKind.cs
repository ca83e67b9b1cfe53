/*
 * Enumerates five kinds of permission bucket, with Default as zero.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum PermissionBucketKind
    {
        Default,
        User,
        Role,
        Security,
        Macro,
    }
}
