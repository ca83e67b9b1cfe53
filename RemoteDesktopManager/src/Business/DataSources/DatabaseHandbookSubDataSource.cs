/*
 * Stores the documentation (handbook) pages of connections and their history rows in the parent
 * database data source's ConnectionHandbook and ConnectionHandbookHistory tables. Every statement
 * is built with the parent's table prefix and run through the DataSource property, which is Parent
 * cast to DatabaseConnectionDataSource, so a parent of any other type leaves it null. Write
 * methods return without doing anything on null or empty input. Read methods return null when the
 * query yields no table and otherwise map each DataRow through LoadHandbookPage or
 * LoadHandbookPageHistory. Most statements use positional ? placeholders, so parameter order must
 * follow the column order in the SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Data.DataSource;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DatabaseHandbookSubDataSource : HandbookSubDataSource
    {
        /// <summary>
        /// All four capability flags are constant true here, so the !IsSupported branches below
        /// never run for this class; only the parent's SupportOfflineDocumentation can turn off the
        /// offline reads.
        /// </summary>
        public override bool IsSupported => true;
        public override bool IsSupportedDeletedHistory => true;
        public override bool IsSupportedDocumentationType => true;
        public override bool SearchSupported => true;

        /// <summary>
        /// The as cast yields null when Parent is not a DatabaseConnectionDataSource, and every
        /// method below would then throw on its first DataSource access.
        /// </summary>
        protected DatabaseConnectionDataSource DataSource => Parent as DatabaseConnectionDataSource;

        /// <summary>
        /// A null page is ignored. All creation and modification values are taken from the page
        /// itself and nothing is stamped here, so whatever the page holds is written as is.
        /// </summary>
        public override void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook == null)
            {
                return;
            }

            // The thirteen ? placeholders are bound by position, so the parameter list below must
            // keep the same order as this column list.
            var sql = $@"INSERT INTO {DataSource.SQLTablePrefix}ConnectionHandbook (ID, ConnectionID, Name, Data, SortPriority, IsDefault, 
 CreationDate, CreationUsername, CreationLoggedUserName, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName, DocumentationType) VALUES 
 (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            var parameters = new[]
            {
                DataSource.CreateParameter("@ID", handbook.ID),
                DataSource.CreateParameter("@ConnectionID", handbook.ConnectionID),
                DataSource.CreateParameter("@Name", handbook.Name),
                DataSource.CreateParameter("@Data", handbook.Data),
                DataSource.CreateParameter("@SortPriority", handbook.SortPriority),
                DataSource.CreateParameter("@IsDefault", handbook.Default),
                DataSource.CreateParameter("@CreationDate", handbook.CreationDate),
                DataSource.CreateParameter("@CreationUsername", handbook.CreationUsername),
                DataSource.CreateParameter("@CreationLoggedUserName", handbook.CreationLoggedUsername),
                DataSource.CreateParameter("@ModifiedDate", handbook.ModifiedDate),
                DataSource.CreateParameter("@ModifiedUsername", handbook.ModifiedUsername),
                DataSource.CreateParameter("@ModifiedLoggedUserName", handbook.ModifiedLoggedUsername),
                DataSource.CreateParameter("@DocumentationType", handbook.DocumentationType)
            };

            DataSource.ExecuteNonQuery(sql, parameters.ToArray());
        }

        /// <summary>
        /// If either ID is Guid.Empty nothing is deleted; otherwise every history row of that page
        /// under that connection is removed in one statement.
        /// </summary>
        public override void DeleteAllHandbookPageHistories(Guid connectionID, Guid connectionHandbookID)
        {
            if (connectionID == Guid.Empty || connectionHandbookID == Guid.Empty)
            {
                return;
            }

            // {0} receives the table prefix through string.Format below, while both IDs stay
            // parameters.
            const string sql = "DELETE FROM {0}ConnectionHandbookHistory WHERE ConnectionID = ? AND ConnectionHandbookID = ?";

            var parameters =
                new[]
                {
                    DataSource.CreateParameter("@ConnectionID", connectionID),
                    DataSource.CreateParameter("@ConnectionHandbookID", connectionHandbookID)
                };

            DataSource.ExecuteNonQuery(string.Format(sql, DataSource.SQLTablePrefix), parameters.ToArray());
        }

        /// <summary>
        /// Removes only the page row by its ID; its ConnectionHandbookHistory rows are not touched
        /// by this statement.
        /// </summary>
        public override void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
            if (handbook == null)
            {
                return;
            }

            var parameters = new[]
            {
                DataSource.CreateParameter("@ID", handbook.ID)
            };
            DataSource.ExecuteNonQuery(
                $@"DELETE FROM {DataSource.SQLTablePrefix}ConnectionHandbook WHERE ID = ?",
                parameters.ToArray());
        }

        /// <summary>
        /// Deletes a single history entry by its own ID; a null entry is ignored.
        /// </summary>
        public override void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
            if (handbookPageHistory == null)
            {
                return;
            }

            var parameters = new[]
            {
                DataSource.CreateParameter("@ID", handbookPageHistory.ID)
            };
            DataSource.ExecuteNonQuery(
                $@"DELETE FROM {DataSource.SQLTablePrefix}ConnectionHandbookHistory WHERE ID = ?",
                parameters.ToArray());
        }

        /// <summary>
        /// Returns null when offline documentation is unsupported or the query returns no table.
        /// Every page of the repository is listed, but a page whose Data size exceeds the limit
        /// comes back with Data NULL, which LoadHandbookPage leaves unset. For maximumSizeInMB = 5
        /// the limit is 5 * 1024 * 1024 = 5,242,880; from 2048 MB on the int product exceeds the
        /// int range.
        /// </summary>
        public override ConnectionHandbookPage[] GetAllConnectionsHandbooksBelowMaximumSize(string repositoryID, int maximumSizeInMB)
        {
            if (!IsSupported || !DataSource.SupportOfflineDocumentation)
            {
                return null;
            }

            // {0} is the parent's size function name, {1} the table prefix and {2} the literal
            // RepositoryID, giving @RepositoryID; this query uses named @ parameters instead of ?
            // placeholders. Its column list must include every column LoadHandbookPage reads,
            // because that method indexes them without checking that they exist.
            const string sql =
                @"SELECT
    CASE WHEN {0}(h.Data) <= @MaxSize THEN h.DATA ELSE NULL END AS Data,
    h.ID, h.ConnectionID, h.Name, h.CreationDate, h.CreationUsername, h.CreationLoggedUserName, h.ModifiedDate,
    h.ModifiedUsername, h.ModifiedLoggedUserName, h.GroupName, h.SortPriority, h.IsDefault, h.DocumentationType
FROM {1}ConnectionHandbook h
    INNER JOIN {1}Connections c ON c.ID = h.ConnectionID
WHERE c.RepositoryID = @{2};";

            var parameters = new[]
            {
                DataSource.CreateParameter("@RepositoryID", DataSource.GetGuidDBValue(repositoryID, ConnectionDefinitionManager.DefaultRepositoryID)),
                DataSource.CreateParameter("@MaxSize", maximumSizeInMB * 1024 * 1024)
            };

            var dataTable = DataSource.GetData(string.Format(sql, DataSource.SQLGetDataSize, DataSource.SQLTablePrefix, "RepositoryID"), parameters);

            if (dataTable == null)
            {
                return null;
            }

            var retVal = new List<ConnectionHandbookPage>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                retVal.Add(LoadHandbookPage(dataRow));
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// An empty ID, or a parent without offline documentation support, returns null before any
        /// query runs. Only the first row of the result is mapped, and an empty result also returns
        /// null.
        /// </summary>
        public override ConnectionHandbookPage GetHandbookPageByID(string documentationID, Connection connection)
        {
            if (string.IsNullOrEmpty(documentationID))
            {
                return null;
            }

            if (!IsSupported || !DataSource.SupportOfflineDocumentation)
            {
                return null;
            }

            var parameters = new[]
            {
                DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(documentationID))
            };

            var result = DataSource.GetData(
                $@"SELECT {DataSource.SQLTop(1)} * FROM {DataSource.SQLTablePrefix}ConnectionHandbook WHERE ID = ?;",
                parameters);
            if (result?.Rows == null || result.Rows.Count == 0)
            {
                return null;
            }

            return LoadHandbookPage(result.Rows[0]);
        }

        /// <summary>
        /// A null connection returns null, as does a query that yields no table; a connection with
        /// no pages yields an empty array.
        /// </summary>
        public override ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            if (!IsSupported)
            {
                return Array.Empty<ConnectionHandbookPage>();
            }

            var parameters = new[]
            {
                DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID))
            };

            var dataTable = DataSource.GetData(
                $@"SELECT * FROM {DataSource.SQLTablePrefix}ConnectionHandbook WHERE ConnectionID = ?;",
                parameters);
            if (dataTable == null)
            {
                return null;
            }

            var retVal = new List<ConnectionHandbookPage>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                retVal.Add(LoadHandbookPage(dataRow));
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Unlike the page readers, this one does not check IsSupported. It returns every history
        /// row stored for the connection, across all of its pages, and null for a null connection
        /// or when no table comes back.
        /// </summary>
        public override ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            const string sql = "SELECT * FROM {0}ConnectionHandbookHistory WHERE ConnectionID = ?";
            var parameters = new[] { DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)) };

            var dataTable = DataSource.GetData(string.Format(sql, DataSource.SQLTablePrefix), parameters);
            if (dataTable == null)
            {
                return null;
            }

            var retVal = new List<ConnectionHandbookPageHistory>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                retVal.Add(LoadHandbookPageHistory(dataRow));
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// A null or empty filter returns null rather than matching everything.
        /// </summary>
        public override ConnectionHandbookPage[] GetHandbookPagesWithDataFilter(Connection connection, string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                return null;
            }

            if (!IsSupported)
            {
                return Array.Empty<ConnectionHandbookPage>();
            }

            // Wrapping the filter in % turns the search into a contains match on Data or Name; for
            // "vpn" the pattern becomes "%vpn%". Any % or _ inside the filter still acts as a LIKE
            // wildcard, and the query has no ConnectionID condition, so pages of every connection
            // can match.
            filter = $"%{filter}%";

            var parameters = new[]
            {
                DataSource.CreateParameter("@Filter", filter)
            };

            const string sql = "SELECT * FROM {0}ConnectionHandbook WHERE Data LIKE @Filter OR Name LIKE @Filter";
            var dataTable = DataSource.GetData(string.Format(sql, DataSource.SQLTablePrefix), parameters);
            if (dataTable == null)
            {
                return null;
            }

            var retVal = new List<ConnectionHandbookPage>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                retVal.Add(LoadHandbookPage(dataRow));
            }

            return retVal.ToArray();
        }

        public override void UpdateHandbookPage(ConnectionHandbookPage handbookPage, Connection connection = null)
        {
            if (handbookPage == null)
            {
                return;
            }

            var parameters = new[]
            {
                DataSource.CreateParameter("@ConnectionID", handbookPage.ConnectionID),
                DataSource.CreateParameter("@Name", handbookPage.Name),
                DataSource.CreateParameter("@Data", handbookPage.Data),
                DataSource.CreateParameter("@SortPriority", handbookPage.SortPriority),
                DataSource.CreateParameter("@IsDefault", handbookPage.Default),
                DataSource.CreateParameter("@ModifiedDate", handbookPage.ModifiedDate),
                DataSource.CreateParameter("@ModifiedUsername", handbookPage.ModifiedUsername),
                DataSource.CreateParameter("@ModifiedLoggedUserName", handbookPage.ModifiedLoggedUsername),
                DataSource.CreateParameter("@DocumentationType", handbookPage.DocumentationType),
                DataSource.CreateParameter("@ID", handbookPage.ID)
            };

            //Update handbook count in the connection table, this is expensive but it will be used to check if handbook are in syncs
            DataSource.ExecuteNonQuery($@"UPDATE {DataSource.SQLTablePrefix}ConnectionHandbook SET ConnectionID = ?, Name = ?, Data = ?, SortPriority = ?, IsDefault = ?, ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ?, DocumentationType = ? WHERE ID = ?;
UPDATE {DataSource.SQLTablePrefix}Connections SET HandbookCount = HandbookCount WHERE ID = @ConnectionID", 
                parameters.ToArray());

        }

        /// <summary>
        /// Builds a page from a row, copying each column only when it is not null, DBNull or empty,
        /// so missing values keep the defaults of a new ConnectionHandbookPage. Every column is
        /// indexed directly, so a row whose table lacks any of them makes the indexer throw.
        /// </summary>
        private static ConnectionHandbookPage LoadHandbookPage(DataRow dataRow)
        {
            var retVal = new ConnectionHandbookPage();

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ID"]))
            {
                retVal.ID = dataRow["ID"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ConnectionID"]))
            {
                retVal.ConnectionID = dataRow["ConnectionID"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["Name"]))
            {
                retVal.Name = dataRow["Name"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["Data"]))
            {
                retVal.Data = dataRow["Data"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["SortPriority"]))
            {
                // The unboxing cast needs the column to arrive as a boxed int; another numeric
                // type such as long or short throws InvalidCastException, unlike the
                // Convert.ToBoolean used for IsDefault.
                retVal.SortPriority = (int)dataRow["SortPriority"];
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["IsDefault"]))
            {
                retVal.Default = Convert.ToBoolean(dataRow["IsDefault"]);
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationDate"]))
            {
                // Dates round-trip through ToString and DateTime.Parse, so both conversions use
                // the current culture's formats.
                retVal.CreationDate = DateTime.Parse(dataRow["CreationDate"].ToString());
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationUsername"]))
            {
                retVal.CreationUsername = dataRow["CreationUsername"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationLoggedUserName"]))
            {
                retVal.CreationLoggedUsername = dataRow["CreationLoggedUserName"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedDate"]))
            {
                retVal.ModifiedDate = DateTime.Parse(dataRow["ModifiedDate"].ToString());
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedUsername"]))
            {
                retVal.ModifiedUsername = dataRow["ModifiedUsername"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedLoggedUserName"]))
            {
                retVal.ModifiedLoggedUsername = dataRow["ModifiedLoggedUserName"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["DocumentationType"]))
            {
                // Unboxing straight to the enum works only when the stored value is boxed as the
                // enum's underlying integer type.
                retVal.DocumentationType = (DocumentationType)dataRow["DocumentationType"];
            }

            return retVal;
        }

        /// <summary>
        /// Maps a history row the same way, but the creation columns and DocumentationType are read
        /// only when the row's table has them, so rows lacking those columns still load; the first
        /// nine columns are indexed unconditionally.
        /// </summary>
        private static ConnectionHandbookPageHistory LoadHandbookPageHistory(DataRow dataRow)
        {
            var retVal = new ConnectionHandbookPageHistory();

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ID"]))
            {
                retVal.ID = dataRow["ID"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["HistoryType"]))
            {
                retVal.HistoryType = dataRow["HistoryType"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ConnectionHandbookID"]))
            {
                // The ConnectionHandbookID column fills ConnectionHandbookPageID, linking the
                // entry to its page.
                retVal.ConnectionHandbookPageID = dataRow["ConnectionHandbookID"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ConnectionID"]))
            {
                retVal.ConnectionID = dataRow["ConnectionID"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["Name"]))
            {
                retVal.Name = dataRow["Name"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["Data"]))
            {
                retVal.Data = dataRow["Data"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedDate"]))
            {
                retVal.ModifiedDate = DateTime.Parse(dataRow["ModifiedDate"].ToString());
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedUsername"]))
            {
                retVal.ModifiedUsername = dataRow["ModifiedUsername"].ToString();
            }

            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedLoggedUserName"]))
            {
                retVal.ModifiedLoggedUsername = dataRow["ModifiedLoggedUserName"].ToString();
            }

            if (dataRow.Table.Columns.Contains("CreationDate") && !DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationDate"]))
            {
                retVal.CreationDate = DateTime.Parse(dataRow["CreationDate"].ToString());
            }

            if (dataRow.Table.Columns.Contains("CreationUsername") && !DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationUsername"]))
            {
                retVal.CreationUsername = dataRow["CreationUsername"].ToString();
            }

            if (dataRow.Table.Columns.Contains("CreationLoggedUserName") && !DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationLoggedUserName"]))
            {
                retVal.CreationLoggedUserName = dataRow["CreationLoggedUserName"].ToString();
            }

            if (dataRow.Table.Columns.Contains("DocumentationType") && !DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["DocumentationType"]))
            {
                retVal.DocumentationType = (DocumentationType)dataRow["DocumentationType"];
            }

            return retVal;
        }
    }
}
