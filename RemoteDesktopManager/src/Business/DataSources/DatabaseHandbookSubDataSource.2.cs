/*
 * Stores and reads connection documentation pages and their history in the ConnectionHandbook and
 * ConnectionHandbookHistory tables through the parent database data source. Every query goes
 * through DataSource, which builds parameters, applies the table prefix and runs the command, so
 * Parent must be a DatabaseConnectionDataSource. Writes take a page object and map its properties
 * to positional parameters. Reads turn each returned DataRow into an entity through
 * LoadHandbookPage or LoadHandbookPageHistory. Read methods return null for missing input or when
 * GetData returns null, and an empty array when the feature is not supported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

/// <summary>
/// All four capability flags return true, so the IsSupported guards in the read methods never take
/// their early return here.
/// </summary>
public class DatabaseHandbookSubDataSource : HandbookSubDataSource
{
    public override bool IsSupported
    {
        get { return true; }
    }

    public override bool IsSupportedDeletedHistory
    {
        get { return true; }
    }

    public override bool IsSupportedDocumentationType
    {
        get { return true; }
    }

    public override bool SearchSupported
    {
        get { return true; }
    }

    /// <summary>
    /// The cast yields null when Parent is some other data source, and every method below would
    /// then throw a NullReferenceException on first use.
    /// </summary>
    protected DatabaseConnectionDataSource DataSource
    {
        get { return Parent as DatabaseConnectionDataSource; }
    }

    /// <summary>
    /// A null page is ignored. Otherwise the caller must fill in the ID and the creation and
    /// modification audit fields, since they are inserted as given.
    /// </summary>
    public override void CreateHandbookPage(ConnectionHandbookPage handbook)
    {
        if (handbook == null)
        {
            return;
        }

        // The thirteen values must stay in the same order as the column list in the INSERT,
        // because the placeholders are positional.
        IDbDataParameter[] parameters =
        [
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
            DataSource.CreateParameter("@DocumentationType", handbook.DocumentationType),
        ];

        // language=sqlite
        string query =
            $"INSERT INTO {DataSource.SQLTablePrefix}ConnectionHandbook (ID, ConnectionID, Name, Data, SortPriority, IsDefault,  CreationDate, CreationUsername, CreationLoggedUserName, ModifiedDate, ModifiedUsername, ModifiedLoggedUserName, DocumentationType) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";


        DataSource.ExecuteNonQuery(query, parameters);
    }

    public override void DeleteAllHandbookPageHistories(Guid connectionID, Guid connectionHandbookID)
    {
        // If either key is Guid.Empty, the method returns without running any DELETE, so a
        // half-filled key can never widen the deletion.
        if (connectionID == Guid.Empty || connectionHandbookID == Guid.Empty)
        {
            return;
        }

        string query = "DELETE FROM {0}ConnectionHandbookHistory WHERE ConnectionID = ? AND ConnectionHandbookID = ?";

        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@ConnectionID", connectionID),
            DataSource.CreateParameter("@ConnectionHandbookID", connectionHandbookID),
        ];

        // The table prefix is inserted with string.Format into the {0} slot, while the two IDs
        // stay bound parameters.
        DataSource.ExecuteNonQuery(string.Format(query, DataSource.SQLTablePrefix), parameters);
    }

    public override void DeleteHandbookPage(ConnectionHandbookPage handbook)
    {
        if (handbook == null)
        {
            return;
        }

        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@ID", handbook.ID),
        ];

        // language=sqlite
        string query =
            $"DELETE FROM {DataSource.SQLTablePrefix}ConnectionHandbook WHERE ID = ?";


        // Removes only the page row. Its history rows are removed separately through
        // DeleteAllHandbookPageHistories.
        DataSource.ExecuteNonQuery(query, parameters);
    }

    public override void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
    {
        if (handbookPageHistory == null)
        {
            return;
        }

        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@ID", handbookPageHistory.ID),
        ];

        string query =
            $"DELETE FROM {DataSource.SQLTablePrefix}ConnectionHandbookHistory WHERE ID = ?";

        DataSource.ExecuteNonQuery(query, parameters);
    }

    /// <summary>
    /// Returns every page of one repository. A page's content is included only when it fits the
    /// size limit, so callers can cache documentation offline without loading large pages.
    /// </summary>
    public override ConnectionHandbookPage[] GetAllConnectionsHandbooksBelowMaximumSize(string repositoryID, int maximumSizeInMB)
    {
        if (!IsSupported || !DataSource.SupportOfflineDocumentation)
        {
            return null;
        }

        // The repository ID falls back to the default repository when repositoryID yields no GUID.
        // The limit is converted to bytes: 5 MB becomes 5 * 1024 * 1024 = 5,242,880. In an int
        // this only fits up to 2047 MB, and 2048 wraps to a negative value in the default
        // unchecked context.
        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@RepositoryID", DataSource.GetGuidDBValue(repositoryID, ConnectionDefinitionManager.DefaultRepositoryID)),
            DataSource.CreateParameter("@MaxSize", maximumSizeInMB * 1024 * 1024)
        ];

        // Oversized pages still come back as rows, with Data selected as NULL, so they stay listed
        // but carry no content. The size function is supplied by the data source, which lets each
        // database engine use its own.
        string query =
            $$"""
            SELECT
                CASE WHEN {{DataSource.SQLGetDataSize}}(h.Data) <= @MaxSize THEN h.DATA ELSE NULL END AS Data,
                h.ID, h.ConnectionID, h.Name, h.CreationDate, h.CreationUsername, h.CreationLoggedUserName, h.ModifiedDate,
                h.ModifiedUsername, h.ModifiedLoggedUserName, h.GroupName, h.SortPriority, h.IsDefault, h.DocumentationType
            FROM {{DataSource.SQLTablePrefix}}ConnectionHandbook h
                INNER JOIN {{DataSource.SQLTablePrefix}}Connections c ON c.ID = h.ConnectionID
            WHERE c.RepositoryID = @{{"RepositoryID"}};
            """;

        DataTable data = DataSource.GetData(query, parameters);

        if (data == null)
        {
            return null;
        }

        List<ConnectionHandbookPage> pages = new List<ConnectionHandbookPage>();
        // Rows with a NULL Data column leave the page's Data property at its default, because
        // LoadHandbookPage skips null values.
        foreach (DataRow dataRow in data.Rows)
        {
            pages.Add(LoadHandbookPage(dataRow));
        }

        return pages.ToArray();
    }

    /// <summary>
    /// Returns null for an empty ID, when offline documentation is not supported, or when no row
    /// matches. Otherwise it loads the first row of the result, which is limited to one row.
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

        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@ID", DataSource.GetGuidDBValue(documentationID)),
        ];

        // language=sqlite
        string query = $"SELECT {DataSource.SQLTop(1)} * FROM {DataSource.SQLTablePrefix}ConnectionHandbook WHERE ID = ?;";

        DataTable data = DataSource.GetData(query, parameters);
        // Checks both a null table and zero rows before indexing Rows[0].
        if (data?.Rows == null || data.Rows.Count == 0)
        {
            return null;
        }

        return LoadHandbookPage(data.Rows[0]);
    }

    /// <summary>
    /// A null connection yields null, while an unsupported source yields an empty array, so callers
    /// must handle both results.
    /// </summary>
    public override ConnectionHandbookPage[] GetHandbookPages(Connection connection)
    {
        if (connection == null)
        {
            return null;
        }

        if (!IsSupported)
        {
            return [];
        }

        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)),
        ];

        // language=sqlite
        string query = $"SELECT * FROM {DataSource.SQLTablePrefix}ConnectionHandbook WHERE ConnectionID = ?;";

        DataTable data = DataSource.GetData(query, parameters);

        if (data == null)
        {
            return null;
        }

        List<ConnectionHandbookPage> pages = new List<ConnectionHandbookPage>();
        foreach (DataRow dataRow in data.Rows)
        {
            pages.Add(LoadHandbookPage(dataRow));
        }

        return pages.ToArray();
    }

    /// <summary>
    /// Reads every history entry for the connection without any capability check, and maps each row
    /// through LoadHandbookPageHistory.
    /// </summary>
    public override ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
    {
        if (connection == null)
        {
            return null;
        }

        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@ConnectionID", DataSource.GetGuidDBValue(connection.ID)),
        ];

        // language=sqlite
        string query =
            $"SELECT * FROM {DataSource.SQLTablePrefix}ConnectionHandbookHistory WHERE ConnectionID = ?";

        DataTable data = DataSource.GetData(query, parameters);

        if (data == null)
        {
            return null;
        }

        List<ConnectionHandbookPageHistory> pages = new List<ConnectionHandbookPageHistory>();
        foreach (DataRow dataRow in data.Rows)
        {
            pages.Add(LoadHandbookPageHistory(dataRow));
        }

        return pages.ToArray();
    }

    /// <summary>
    /// Searches page content and names across all connections. An empty filter returns null, not an
    /// empty array.
    /// </summary>
    public override ConnectionHandbookPage[] GetHandbookPagesWithDataFilter(Connection connection, string filter)
    {
        if (string.IsNullOrEmpty(filter))
        {
            return null;
        }

        if (!IsSupported)
        {
            return [];
        }

        // Wraps the text for a substring match: "vpn" becomes "%vpn%" and matches any Name or Data
        // containing it. Any % or _ typed by the user also act as wildcards.
        filter = "%" + filter + "%";

        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@Filter", filter),
        ];

        // language=sqlite
        string query =
            $"SELECT * FROM {DataSource.SQLTablePrefix}ConnectionHandbook WHERE Data LIKE @Filter OR Name LIKE @Filter";
        DataTable data = DataSource.GetData(query, parameters);


        if (data == null)
        {
            return null;
        }

        List<ConnectionHandbookPage> pages = new List<ConnectionHandbookPage>();
        foreach (DataRow dataRow in data.Rows)
        {
            pages.Add(LoadHandbookPage(dataRow));
        }

        return pages.ToArray();
    }

    /// <summary>
    /// Rewrites the editable fields and modification audit of an existing page, matched by ID. The
    /// creation fields are not in the SET list, so they are kept as first inserted.
    /// </summary>
    public override void UpdateHandbookPage(ConnectionHandbookPage handbookPage, Connection connection = null)
    {
        if (handbookPage == null)
        {
            return;
        }

        // The order follows the placeholders of the first statement: eight SET values, then the ID
        // for its WHERE.
        IDbDataParameter[] parameters =
        [
            DataSource.CreateParameter("@ConnectionID", handbookPage.ConnectionID),
            DataSource.CreateParameter("@Name", handbookPage.Name),
            DataSource.CreateParameter("@Data", handbookPage.Data),
            DataSource.CreateParameter("@SortPriority", handbookPage.SortPriority),
            DataSource.CreateParameter("@IsDefault", handbookPage.Default),
            DataSource.CreateParameter("@ModifiedDate", handbookPage.ModifiedDate),
            DataSource.CreateParameter("@ModifiedUsername", handbookPage.ModifiedUsername),
            DataSource.CreateParameter("@ModifiedLoggedUserName", handbookPage.ModifiedLoggedUsername),
            DataSource.CreateParameter("@ID", handbookPage.ID),
        ];

        // language=sqlite
        string query =
            $"UPDATE {DataSource.SQLTablePrefix}ConnectionHandbook SET ConnectionID = ?, Name = ?, Data = ?, SortPriority = ?, IsDefault = ?, ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ? WHERE ID = ?;\r\nUPDATE {DataSource.SQLTablePrefix}Connections SET HandbookCount = HandbookCount WHERE ID = @ConnectionID";

        DataSource.ExecuteNonQuery(query, parameters);
    }

    /// <summary>
    /// Starts from a new page and copies only columns that are not null, DBNull or empty, so
    /// missing values keep the entity's defaults. Every column read here must be present in the
    /// result set, or the DataRow indexer throws.
    /// </summary>
    private static ConnectionHandbookPage LoadHandbookPage(DataRow dataRow)
    {
        ConnectionHandbookPage handbookPage = new ConnectionHandbookPage();

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ID"]))
        {
            handbookPage.ID = dataRow["ID"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ConnectionID"]))
        {
            handbookPage.ConnectionID = dataRow["ConnectionID"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["Name"]))
        {
            handbookPage.Name = dataRow["Name"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["Data"]))
        {
            handbookPage.Data = dataRow["Data"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["SortPriority"]))
        {
            // A direct unboxing cast, so the provider must return this column as Int32; any other
            // numeric type throws InvalidCastException.
            handbookPage.SortPriority = (int)dataRow["SortPriority"];
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["IsDefault"]))
        {
            handbookPage.Default = Convert.ToBoolean(dataRow["IsDefault"]);
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationDate"]))
        {
            // Dates are read back by formatting the stored value to text and parsing it again
            // under the current culture.
            handbookPage.CreationDate = DateTime.Parse(dataRow["CreationDate"].ToString());
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationUsername"]))
        {
            handbookPage.CreationUsername = dataRow["CreationUsername"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationLoggedUserName"]))
        {
            handbookPage.CreationLoggedUsername = dataRow["CreationLoggedUserName"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedDate"]))
        {
            handbookPage.ModifiedDate = DateTime.Parse(dataRow["ModifiedDate"].ToString());
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedUsername"]))
        {
            handbookPage.ModifiedUsername = dataRow["ModifiedUsername"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedLoggedUserName"]))
        {
            handbookPage.ModifiedLoggedUsername = dataRow["ModifiedLoggedUserName"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["DocumentationType"]))
        {
            // Unboxed straight into the enum, which requires the column to come back as the enum's
            // underlying integer type.
            handbookPage.DocumentationType = (DocumentationType)dataRow["DocumentationType"];
        }

        return handbookPage;
    }

    /// <summary>
    /// Maps a history row the same way as LoadHandbookPage. The columns read before the Contains
    /// checks must exist in the result set.
    /// </summary>
    private static ConnectionHandbookPageHistory LoadHandbookPageHistory(DataRow dataRow)
    {
        ConnectionHandbookPageHistory handbookPageHistory = new ConnectionHandbookPageHistory();

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ID"]))
        {
            handbookPageHistory.ID = dataRow["ID"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["HistoryType"]))
        {
            handbookPageHistory.HistoryType = dataRow["HistoryType"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ConnectionHandbookID"]))
        {
            handbookPageHistory.ConnectionHandbookPageID = dataRow["ConnectionHandbookID"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ConnectionID"]))
        {
            handbookPageHistory.ConnectionID = dataRow["ConnectionID"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["Name"]))
        {
            handbookPageHistory.Name = dataRow["Name"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["Data"]))
        {
            handbookPageHistory.Data = dataRow["Data"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedDate"]))
        {
            handbookPageHistory.ModifiedDate = DateTime.Parse(dataRow["ModifiedDate"].ToString());
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedUsername"]))
        {
            handbookPageHistory.ModifiedUsername = dataRow["ModifiedUsername"].ToString();
        }

        if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["ModifiedLoggedUserName"]))
        {
            handbookPageHistory.ModifiedLoggedUsername = dataRow["ModifiedLoggedUserName"].ToString();
        }

        // The creation and documentation-type columns are read only when present, so result sets
        // without them still load. The matching properties then keep their defaults.
        if (dataRow.Table.Columns.Contains("CreationDate"))
        {
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationDate"]))
            {
                handbookPageHistory.CreationDate = DateTime.Parse(dataRow["CreationDate"].ToString());
            }
        }

        if (dataRow.Table.Columns.Contains("CreationUsername"))
        {
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationUsername"]))
            {
                handbookPageHistory.CreationUsername = dataRow["CreationUsername"].ToString();
            }
        }

        if (dataRow.Table.Columns.Contains("CreationLoggedUserName"))
        {
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["CreationLoggedUserName"]))
            {
                handbookPageHistory.CreationLoggedUserName = dataRow["CreationLoggedUserName"].ToString();
            }
        }

        if (dataRow.Table.Columns.Contains("DocumentationType"))
        {
            if (!DataSetUtils.IsNullOrDBNullOrEmpty(dataRow["DocumentationType"]))
            {
                handbookPageHistory.DocumentationType = (DocumentationType)dataRow["DocumentationType"];
            }
        }


        return handbookPageHistory;
    }
}
