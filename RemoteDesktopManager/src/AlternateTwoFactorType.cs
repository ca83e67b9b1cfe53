/*
 * Declares three values: None is 0, Email 1 and BackupCodes 2.
 */
namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum AlternateTwoFactorType
    {
        None,
        Email,
        BackupCodes
    }
}
