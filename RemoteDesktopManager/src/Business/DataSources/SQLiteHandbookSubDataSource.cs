/*
 * A SQLite handbook sub-data-source that supports external handbooks but reports handbooks and
 * documentation types as unsupported.
 */
using System.Data.SQLite;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SQLiteHandbookSubDataSource : DatabaseHandbookSubDataSource
    {
        public override bool IsExternalSupported => true;

        public override bool IsSupported => false;

        public override bool IsSupportedDocumentationType => false;
    }
}
