
/*
 * Log sub-data source for a MySQL connection that reports support for administration logs, session
 * recording, ticket numbers and version history, including deleting history, and turns off the
 * legacy delete-history methods.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class MySQLLogSubDataSource : DatabaseLogSubDataSource
    {
        #region Protected Members

        /// <summary>
        /// Resolves to null when the parent is some other kind of data source, since the as cast
        /// does not throw.
        /// </summary>
        protected MySQLConnectionDataSource DataSource => Parent as MySQLConnectionDataSource;

        #endregion

        #region Public Members

        public override bool IsAdministrationLogSupported
        {
            get { return true; }
        }

        public override bool IsSessionRecordingSupported
        {
            get { return true; }
        }

        public override bool IsSupported
        {
            get { return true; }
        }

        public override bool IsTicketNumberSupported
        {
            get { return true; }
        }

        public override bool IsVersionHistoryDeleteSupported
        {
            get { return true; }
        }

        public override bool IsVersionHistorySupported
        {
            get { return true; }
        }

        public override bool UseLegacyDeleteHistoryMethods
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
