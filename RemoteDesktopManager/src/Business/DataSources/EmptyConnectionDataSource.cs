/*
 * A connection data source that stores nothing. It reports itself as a local, virtual,
 * single-personal source with empty SVG and type names. Its write operations report success
 * without doing any work, and reading gives no connections.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class EmptyConnectionDataSource : BaseConnectionDataSource
    {
        public override DataSourceCategory DataSourceCategory
        {
            get
            {
                return DataSourceCategory.Local;
            }
        }

        public override DataSourceType DataSourceType
        {
            get
            {
                return DataSourceType.Virtual;
            }
        }

        public override DataSourceUsage DataSourceUsage
        {
            get
            {
                return DataSourceUsage.SinglePersonal;
            }
        }

        public override string SvgName
        {
            get
            {
                return string.Empty;
            }
        }

        public override string TypeName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true without removing anything, because there is no backing store.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            return true;
        }

        /// <summary>
        /// Returns null rather than an empty array, so callers must check for null before they
        /// iterate.
        /// </summary>
        public override Connection[] GetConnections(Managers.ConnectionEngine engine = null)
        {
            return null;
        }

        /// <summary>
        /// Gives true, not null, from the nullable result while keeping nothing.
        /// </summary>
        public override bool? SaveConnection(Connection connection, Managers.ConnectionEngine engine = null)
        {
            return true;
        }
    }
}
