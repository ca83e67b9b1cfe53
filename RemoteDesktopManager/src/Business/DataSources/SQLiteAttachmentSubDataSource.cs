/*
 * SQLite attachment piece, built by SQLiteConnectionDataSource, that reports itself supported with
 * private attachments allowed and inherits everything else.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLiteAttachmentSubDataSource : DatabaseAttachmentSubDataSource
    {
        public override bool IsPrivateAttachmentSupported => true;
        public override bool IsSupported => true;
    }
}
