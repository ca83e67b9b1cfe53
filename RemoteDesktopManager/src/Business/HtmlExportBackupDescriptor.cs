/*
 * Descriptor for HTML export backups; it sets only its type and display name and keeps every base
 * default.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HtmlExportBackupDescriptor : BackupDescriptor
    {
        #region Constructors

        public HtmlExportBackupDescriptor() : base(BackupConnectionType.Html)
        {
            Name = BusinessResources.BackupConnectionType_Html;
        }

        #endregion Constructors
    }
}
