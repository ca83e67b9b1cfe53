using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Maps local connections to the values stored in a database data source's rows.
    /// </summary>
    public static class RDMOBusinessHelper
    {
        /// <summary>
        /// The text of an entry's MetaData column: the entry's summary record (Connection.GetMetaData) as XML.
        /// </summary>
        public static string GetMetaDataString(Connection connection)
        {
            return connection.GetMetaData().ToXml();
        }
    }
}
