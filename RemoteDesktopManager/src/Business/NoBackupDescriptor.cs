/*
 * Descriptor meaning no backup: it sets type None and its display name and inherits defaults that
 * refuse every operation.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NoBackupDescriptor : BackupDescriptor
    {
        #region Constructors

        public NoBackupDescriptor() : base(BackupConnectionType.None)
        {
            Name = BusinessResources.BackupConnectionType_None;
        }

        #endregion Constructors
    }
}
