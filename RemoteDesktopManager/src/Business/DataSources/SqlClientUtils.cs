/*
 * Static helpers over Microsoft.Data.SqlClient that run text commands, scalars, readers and
 * data-set fills, and that manage whole databases: create, drop, back up, restore, move and kill
 * sessions. Most entry points either take a connection string and open and close their own
 * connection, or take an existing connection or transaction whose lifetime stays with the caller.
 * Commands built from text pass through PrepareDbCommand, which turns "?" placeholders into the
 * attached parameter names in order. Backup, restore and move point the connection string at
 * master and may call KillDatabaseConnections first, to end sessions that hold the target
 * database.
 */
using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Utils;

public static class SqlClientUtils
{
    /// <summary>
    /// Builds a new SqlParameter for each list, so no parameter instance ends up in two
    /// collections. When format is given, value fills its {0}: format "%{0}%" with value "abc"
    /// stores "%abc%".
    /// </summary>
    public static void AddParametersToLists(IEnumerable<List<IDbDataParameter>> parametersLists, string label, string value, string format = null)
    {
        foreach (var parameterList in parametersLists)
        {
            parameterList.Add(format != null ? new SqlParameter(label, string.Format(format, value)) : new SqlParameter(label, value));
        }
    }

    // ReSharper disable BadExpressionBraces
    public static bool BackupDatabase(string databaseName, string connectionString, string outputFilename)
    {
        // Uses the process-wide DefaultSqlCommandTimeout and always kills open sessions on the
        // database before the backup.
        return BackupDatabase(databaseName, connectionString, outputFilename, DefaultSqlCommandTimeout, true);
    }

    public static bool BackupDatabase(string databaseName, string connectionString, string outputFilename, int commandTimeout, bool isKillConnections)
    {
        // The output folder is created on the local machine. The backup file itself is written by
        // the server, so both sides must resolve the path to the same place.
        var folder = Path.GetDirectoryName(outputFilename);
        if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        // Sessions are killed through master, so the session issuing the kills is not itself
        // counted among the target database's connections.
        var newMasterConnectionString = ChangeConnectionStringDatabaseToMaster(connectionString);
        if (isKillConnections)
        {
            KillDatabaseConnections(databaseName, newMasterConnectionString);
        }

        // The backup runs on the original connection string, not the master one. The new session
        // is opened after the kills, so it is not among those ended.
        using var sqlConnection = CreateSqlConnection(connectionString);
        sqlConnection.Open();

        try
        {
            var command = sqlConnection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandTimeout = commandTimeout;
            // Single quotes in the path are doubled and "]" in the name is doubled, so both stay
            // inside their literal and bracketed identifier. WITH INIT overwrites any backup sets
            // already in the file.
            command.CommandText = $"DECLARE @FileName varchar(400); SET @FileName = '{outputFilename.Replace("'", "''")}'; BACKUP DATABASE [{databaseName.Replace("]", "]]")}] TO DISK = @FileName WITH INIT;";
            command.ExecuteNonQuery();

            // File.Exists checks the local file system. True is returned only when the file the
            // server wrote is visible at that path from this process; otherwise an exception is
            // thrown even though the server may have succeeded.
            if (File.Exists(outputFilename))
            {
                return true;
            }

            throw new Exception("Unable to create backup file.");
        }
        finally
        {
            sqlConnection.Close();
        }
    }

// ReSharper restore BadExpressionBraces

    public static string ChangeConnectionStringDatabase(string connectionString, string databaseName)
    {
        // Null or empty input, or an empty database name, returns the connection string unchanged.
        if (string.IsNullOrEmpty(connectionString) || string.IsNullOrEmpty(databaseName))
        {
            return connectionString;
        }

        var sb = new System.Text.StringBuilder();
        // Every segment, including the last, gets a ';' appended. "Server=x;Initial Catalog=y"
        // becomes "Server=x;Database=master;". A trailing ';' in the input yields an empty final
        // segment, so the result ends in ";;". A string with no Database or Initial Catalog key
        // gets no database added.
        foreach (var keyValue in connectionString.Split(';'))
        {
            if (keyValue.TrimStart().StartsWith("Database", StringComparison.OrdinalIgnoreCase)
                || keyValue.TrimStart().StartsWith("Initial Catalog", StringComparison.OrdinalIgnoreCase))
            {
                sb.Append($"Database={databaseName}");
            }
            else
            {
                sb.Append(keyValue);
            }

            sb.Append(';');
        }

        return sb.ToString();
    }

    public static string ChangeConnectionStringDatabaseToMaster(string connectionString)
    {
        return ChangeConnectionStringDatabase(connectionString, "master");
    }

    /// <summary>
    /// Readiness means a connection opens and a trivial query runs. Any exception, including a
    /// failure to open, is turned into false.
    /// </summary>
    public static bool CheckAzureDatabaseReady(string databaseName, string connectionString)
    {
        using var sqlConnection = CreateSqlConnection(connectionString);
        try
        {
            sqlConnection.Open();
            var sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.Parameters.AddWithValue("@databaseName", databaseName);
            sqlCommand.CommandText = "SELECT 1";
            sqlCommand.ExecuteNonQuery();
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            sqlConnection.Close();
        }

        return true;
    }

    /// <summary>
    /// Runs against whatever database the connection string names. maxSize is inserted without
    /// quotes, while edition and serviceObjective are quoted with their single quotes doubled.
    /// </summary>
    public static void CreateAzureDatabase(string databaseName, string connectionString, string maxSize, string edition, string serviceObjective)
    {
        using var sqlConnection = CreateSqlConnection(connectionString);
        sqlConnection.Open();

        try
        {
            var command = sqlConnection.CreateCommand();
            command.CommandType = CommandType.Text;
            // Azure database creation can take minutes, so the timeout is raised to 600 seconds,
            // far above the 30-second default.
            command.CommandTimeout = 600;
            var options = $"MAXSIZE = {maxSize}, EDITION = '{edition?.Replace("'", "''")}', SERVICE_OBJECTIVE = '{serviceObjective?.Replace("'", "''")}'";
            // The collation is fixed to Latin1_General_CI_AS for every created database,
            // regardless of server default.
            command.CommandText = $"CREATE DATABASE [{databaseName.Replace("]", "]]")}] COLLATE Latin1_General_CI_AS ({options})";
            command.ExecuteNonQuery();
        }
        finally
        {
            sqlConnection.Close();
        }
    }

    public static void CreateDatabase(string databaseName, string connectionString)
    {
        using var sqlConnection = CreateSqlConnection(connectionString);
        sqlConnection.Open();

        try
        {
            var command = sqlConnection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = $"CREATE DATABASE [{databaseName.Replace("]", "]]")}] COLLATE Latin1_General_CI_AS";
            command.ExecuteNonQuery();
        }
        finally
        {
            sqlConnection.Close();
        }
    }

    public static IDbCommand CreateDbCommand(string sql, IDbConnection dbConnection)
    {
        // A null connection yields a null command. Callers that use the result at once rely on a
        // non-null connection.
        if (dbConnection == null) return null;
        var dbCommand = dbConnection.CreateCommand();
        dbCommand.CommandText = sql;
        return dbCommand;
    }

    public static DbConnection CreateDbConnection(string connectionString)
    {
        return CreateSqlConnection(connectionString);
    }

    public static IDbDataAdapter CreateDbDataAdapter(IDbCommand dbCommand)
    {
        // SqlDataAdapter.SelectCommand is typed as SqlCommand, so the IDbCommand is assigned
        // through the IDbDataAdapter interface instead.
        SqlDataAdapter adapter = new SqlDataAdapter();
        ((IDbDataAdapter)adapter).SelectCommand = dbCommand;
        return adapter;
    }

    public static SqlParameter CreateParameter()
    {
        return new SqlParameter();
    }

    public static SqlParameter CreateParameter(string name, object value)
    {
        SqlParameter sqlParameter = CreateParameter();
        sqlParameter.ParameterName = name;
        // A null Value on an ADO.NET parameter means the value was not supplied. DBNull.Value
        // makes the statement receive SQL NULL instead.
        if (value == null)
        {
            sqlParameter.Value = DBNull.Value;
        }
        else
        {
            sqlParameter.Value = value;
        }

        return sqlParameter;
    }

    public static bool DatabaseExists(string databaseName, string connectionString)
    {
        using var sqlConnection = CreateSqlConnection(connectionString);
        sqlConnection.Open();
        try
        {
            var sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandType = CommandType.Text;
            // The match uses LIKE, so '%' or '_' in the name act as wildcards.
            sqlCommand.CommandText = "SELECT count(*) from sys.databases where name like @dbn";
            sqlCommand.Parameters.Add(new SqlParameter("dbn", databaseName));
            var result = sqlCommand.ExecuteScalar();
            var exists = false;

            if (!DataSetUtils.IsNullOrDBNull(result) && result != null)
            {
                // Only a count of exactly one gives true. A wildcard pattern matching two
                // databases returns false. count(*) comes back as int, which is why the unboxing
                // cast to int works.
                exists = (int)result == 1;
            }

            return exists;
        }
        finally
        {
            sqlConnection.Close();
        }
    }

    public static void DropDatabase(string databaseName, string connectionString)
    {
        using var sqlConnection = CreateSqlConnection(connectionString);
        sqlConnection.Open();

        try
        {
            var command = sqlConnection.CreateCommand();
            command.CommandType = CommandType.Text;
            // Dropping fails on the server while other sessions use the database; no sessions are
            // killed here.
            command.CommandText = $"DROP DATABASE [{databaseName.Replace("]", "]]")}]";
            command.ExecuteNonQuery();
        }
        finally
        {
            sqlConnection.Close();
        }
    }

    public static int ExecuteNonQuery(string sql, IDbDataParameter[] parameters, SqlTransaction transaction)
    {
        return ExecuteNonQuery(sql, transaction, parameters);
    }

    public static int ExecuteNonQuery(string sql, IDbDataParameter[] parameters, string connectionString)
    {
        return ExecuteNonQuery(sql, connectionString, parameters);
    }

    public static int ExecuteNonQuery(string sql, IDbTransaction transaction, IDbDataParameter[] parameters = null)
    {
        // With no transaction or no connection on it, -1 is returned and nothing runs. This
        // overload does not call PrepareDbCommand, so "?" placeholders are sent to the server as
        // written.
        if (transaction is not { Connection: not null } )
        {
            return -1;
        }
        IDbCommand sqlCommand = transaction.Connection.CreateCommand();
        sqlCommand.Transaction = transaction;

        if (parameters is { Length: > 0 })
        {
            parameters.ForEach(p => sqlCommand.Parameters.Add(p));
        }

        sqlCommand.CommandType = CommandType.Text;
        sqlCommand.CommandText = sql;

        return sqlCommand.ExecuteNonQuery();
    }

    public static int ExecuteNonQuery(string sql, string connectionString, IDbDataParameter[] parameters = null)
    {
        // The connection is opened here and disposed when the method returns, after the overload
        // below has run the command on it.
        using var sqlConnection = CreateDbConnection(connectionString);
        sqlConnection.Open();
        return ExecuteNonQuery(sql, sqlConnection, parameters);
    }

    public static int ExecuteNonQuery(string sql, IDbConnection dbConnection, IDbDataParameter[] parameters = null)
    {
        if (dbConnection == null)
        {
            // A null connection returns 0 rows affected without running anything. The connection
            // must already be open.
            return 0;
        }
        using var command = CreateDbCommand(sql, dbConnection);
        AddParameters(command, parameters);
        PrepareDbCommand(command);
            
        return command.ExecuteNonQuery();
    }

    public static IDataReader ExecuteReader(IDbConnection dbConnection, string sql, IDbDataParameter[] parameters = null)
    {
        using var command = CreateDbCommand(sql, dbConnection);
        AddParameters(command, parameters);
        PrepareDbCommand(command);
            
        // SequentialAccess requires columns to be read in order, and a large value can only be
        // read once per row. The reader holds the caller's connection busy until it is closed.
        return command.ExecuteReader(CommandBehavior.SequentialAccess);
    }

    public static IDataReader ExecuteReader(IDbTransaction transaction, string sql, IDbDataParameter[] parameters = null)
    {
        // The transaction must carry a live connection, since its Connection property is used
        // without a null check.
        using var command = CreateDbCommand(sql, transaction.Connection);
        command.Transaction = transaction;
        AddParameters(command, parameters);
        PrepareDbCommand(command);
            
        return command.ExecuteReader(CommandBehavior.SequentialAccess);
    }

    public static T ExecuteScalar<T>(string sql, IDbDataParameter[] parameters, string connectionString)
    {
        return ExecuteScalar<T>(sql, connectionString, parameters);
    }

    public static T ExecuteScalar<T>(string sql, string connectionString, IDbDataParameter[] parameters = null)
    {
        using var sqlConnection = CreateSqlConnection(connectionString);
        sqlConnection.Open();
        try
        {
            var sqlCommand = sqlConnection.CreateCommand();
            if (!ArrayUtils.IsNullOrEmpty(parameters))
            {
                sqlCommand.Parameters.AddRange(parameters);
            }

            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = sql;

            // DBNullCheck unboxes with a direct cast, so T must match the returned CLR type
            // exactly. A count(*) result is int, and asking for long throws InvalidCastException.
            return DBNullCheck<T>(sqlCommand.ExecuteScalar());
        }
        finally
        {
            sqlConnection.Close();
        }
    }

    public static T ExecuteScalar<T>(string sql, IDbDataParameter[] parameters, SqlTransaction transaction)
    {
        return ExecuteScalar<T>(sql, transaction, parameters);
    }

    public static T ExecuteScalar<T>(string sql, SqlTransaction transaction, IDbDataParameter[] parameters = null)
    {
        // A null transaction returns default(T) without running the statement. Unlike the string
        // overloads, "?" placeholders are not rewritten here.
        if (transaction == null)
        {
            return default(T);
        }
            
        var sqlCommand = transaction.Connection.CreateCommand();
        sqlCommand.Transaction = transaction;
        if (!ArrayUtils.IsNullOrEmpty(parameters))
        {
            sqlCommand.Parameters.AddRange(parameters);
        }

        sqlCommand.CommandType = CommandType.Text;
        sqlCommand.CommandText = sql;

        return DBNullCheck<T>(sqlCommand.ExecuteScalar());
    }

    public static T ExecuteScalar<T>(string sql, SqlConnection dbConnection, IDbDataParameter[]? parameters = null)
    {
        // The caller owns and must have opened the connection; it is neither opened nor closed
        // here.
        if (dbConnection == null)
        {
            return default(T);
        }
            
        var sqlCommand = dbConnection.CreateCommand();
        if (!ArrayUtils.IsNullOrEmpty(parameters))
        {
            sqlCommand.Parameters.AddRange(parameters);
        }

        sqlCommand.CommandType = CommandType.Text;
        sqlCommand.CommandText = sql;

        return DBNullCheck<T>(sqlCommand.ExecuteScalar());
    }

    public static DataTable GetData(string sql, IDbDataParameter[] parameters, string connectionString)
    {
        return GetData(sql, connectionString, parameters);
    }

    public static DataTable? GetData(string sql, string connectionString, IDbDataParameter[]? parameters = null)
    {
        // The whole result is filled into a DataSet and only the first table is returned. The
        // statement must produce at least one result set, or indexing Tables[0] throws.
        using var connection = CreateDbConnection(connectionString);
        connection.Open();
        using var dbCommand = CreateDbCommand(sql, connection);
        AddParameters(dbCommand, parameters);
        PrepareDbCommand(dbCommand);

        var dbDataAdapter = CreateDbDataAdapter(dbCommand);
        var dataSet = new DataSet();
        dbDataAdapter.Fill(dataSet);

        return dataSet.Tables[0];
    }

    public static DataTable? GetData(SqlConnection sqlConnection, string sql, IDbDataParameter[]? parameters = null)
    {
        // Delegates to the GetDataSet overload that uses an already opened connection and leaves
        // it open.
        return GetDataSet(sql, sqlConnection, parameters).Tables[0];
    }

    public static DataSet GetDatabaseFileInformation(string databaseName, string connectionString)
    {
        // The batch switches to the target database, reads sysfiles, then switches back to master.
        // Size counts 8 KB pages, so 1280 pages give 1280*8/1024.0 = 10.00, shown as "10.00 MB"
        // with SizeInMB = 10.00.
        var sqlCommand = "use [" + databaseName.Replace("]", "]]") + "];\r\n\r\nSELECT Name, Filename, convert(varchar, convert(decimal(20,2), Size*8/1024.0)) + ' MB' as FileSize, convert(decimal(20,2), Size*8/1024.0) as SizeInMB FROM sysfiles;\r\n\r\nuse master;\r\n";
        return GetDataSet(sqlCommand, null, false, connectionString);
    }

    public static DataSet GetDataSet(string sql, IDbDataParameter[] dataParameters, string connectionString)
    {
        return GetDataSet(sql, connectionString, dataParameters);
    }

    public static DataSet GetDataSet(SqlCommand sqlCommand, bool schemaOnly, string connectionString)
    {
        // A null command returns null. Otherwise the command is bound to a fresh connection that
        // is opened for the fill and closed afterwards.
        if (sqlCommand == null)
        {
            return null;
        }

        var dataAdapter = new SqlDataAdapter();
        dataAdapter.SelectCommand = sqlCommand;

        var dataSet = new DataSet();

        using var sqlConnection = CreateSqlConnection(connectionString);
        sqlConnection.Open();
        try
        {
            sqlCommand.Connection = sqlConnection;
            if (!schemaOnly)
            {
                dataAdapter.Fill(dataSet);
            }
            else
            {
                // With schemaOnly, FillSchema loads only the column definitions and keys of the
                // result, with no rows.
                dataAdapter.FillSchema(dataSet, SchemaType.Source);
            }
        }
        finally
        {
            sqlConnection.Close();
        }

        return dataSet;
    }

    public static DataSet GetDataSet(string sql, SqlConnection sqlConnection, IDbDataParameter[] dataParameters = null)
    {
        // Empty SQL or a null connection returns null. The supplied connection must already be
        // open and is left open.
        if (string.IsNullOrEmpty(sql) || sqlConnection == null)
        {
            return null;
        }
            
        using var sqlCommand = CreateDbCommand(sql, sqlConnection);
        AddParameters(sqlCommand, dataParameters);
        PrepareDbCommand(sqlCommand);

        var dataAdapter = CreateDbDataAdapter(sqlCommand);
        var dataSet = new DataSet();
        dataAdapter.Fill(dataSet);
                        
        return dataSet;
    }

    public static DataSet GetDataSet(SqlCommand sqlCommand, bool schemaOnly, SqlTransaction sqlTransaction)
    {
        if (sqlCommand == null)
        {
            return null;
        }

        // Both the command and the transaction are required; either being null returns null. The
        // command is bound to the transaction's connection, which stays open.
        if (sqlTransaction == null)
        {
            return null;
        }
            
        var dataAdapter = new SqlDataAdapter { SelectCommand = sqlCommand };
        var dataSet = new DataSet();

        sqlCommand.Connection = sqlTransaction.Connection;
        sqlCommand.Transaction = sqlTransaction;
            
        if (!schemaOnly)
        {
            dataAdapter.Fill(dataSet);
        }
        else
        {
            dataAdapter.FillSchema(dataSet, SchemaType.Source);
        }

        return dataSet;
    }

    public static DataSet GetDataSet(string sql, string connectionString, IDbDataParameter[] dataParameters = null)
    {
        if (string.IsNullOrEmpty(sql))
        {
            return null;
        }
        // The command is created without a connection. The overload at the end sets one from the
        // connection string. This path does not call PrepareDbCommand, so "?" placeholders are
        // left as written.
        var sqlCommand = new SqlCommand(sql);

        if (dataParameters != null)
        {
            foreach (var dataParameter in dataParameters)
            {
                sqlCommand.Parameters.Add(dataParameter);
            }
        }

        return GetDataSet(sqlCommand, false, connectionString);
    }

    public static DataSet GetDataSet(string sql, IDbDataParameter[] sqlParameters, bool metaDataOnly, string connectionString)
    {
        if (string.IsNullOrEmpty(sql))
        {
            return null;
        }

        var sqlCommand = new SqlCommand(sql);

        if (sqlParameters != null)
        {
            foreach (var dataParameter in sqlParameters)
            {
                sqlCommand.Parameters.Add(dataParameter);
            }
        }

        return GetDataSet(sqlCommand, metaDataOnly, connectionString);
    }

    public static DataSet GetDataSet(string sql, IDbDataParameter[] sqlParameters, SqlTransaction sqlTransaction)
    {
        return GetDataSet(sql, sqlTransaction, sqlParameters);
    }

    public static DataSet GetDataSet(string sql, SqlTransaction sqlTransaction, IDbDataParameter[] sqlParameters = null)
    {
        if (string.IsNullOrEmpty(sql))
        {
            return null;
        }
            
        // Placeholders are rewritten before the command is bound to the transaction.
        // PrepareDbCommand only edits the text and does not need a connection.
        var sqlCommand = new SqlCommand(sql);
        AddParameters(sqlCommand, sqlParameters);
        PrepareDbCommand(sqlCommand);

        return GetDataSet(sqlCommand, false, sqlTransaction);
    }

    public static DataSet GetTableFieldNames(string tableName, string connectionString)
    {
        var param = new SqlParameter("@TableName", tableName);
        // Lists every column of the named table with its type name. object_id resolves the name in
        // the database the connection string points to. Rows are sorted by column name.
        var result = GetDataSet("SELECT   syscolumns.*, systypes.Name AS TypeName FROM SysColumns join systypes on (syscolumns.xtype = systypes.xtype) WHERE   SysColumns.Id= object_id(@TableName) ORDER BY name",
            new IDbDataParameter[] { param }, false, connectionString);
        return result;
    }

    public static DataSet GetTableNames(string connectionString)
    {
        var result = GetDataSet("SELECT * FROM SysObjects WHERE Type = 'u'", null, false, connectionString);
        return result;
    }

    public static DataSet GetTableRelations(string tableName, string connectionString)
    {
        var param = new SqlParameter("@TableName", tableName);
        // Rows describe foreign keys declared on the given table. ParentTable and ParentField name
        // the referencing side, and ChildTable and ChildField name the referenced side, ordered by
        // key position.
        var result = GetDataSet(@"SELECT
  object_name(fkeyid) as [ParentTable],
  parent.name as [ParentField],
  object_name(rkeyid) as [ChildTable],
  child.name as [ChildField]
FROM sysforeignkeys, syscolumns parent, syscolumns child
WHERE sysforeignkeys.fkeyid = parent.id and
      sysforeignkeys.fkey = parent.colid and
      sysforeignkeys.rkeyid = child.id and
      sysforeignkeys.rkey = child.colid and
      fkeyid = object_id(@TableName)
Order By Keyno", new IDbDataParameter[] { param }, false, connectionString);
        return result;
    }

    public static DataSet GetViewNames(string connectionString)
    {
        // Type 'V' selects views. Names starting with SYS are excluded, which hides system views.
        var result = GetDataSet("SELECT * FROM SysObjects WHERE Type = 'V' AND NAME NOT LIKE 'SYS%'", null, false, connectionString);
        return result;
    }

// ReSharper disable StringLiteralTypo

    public static bool KillDatabaseConnections(string databaseName, string connectionString)
    {
        // An empty name returns false without touching the server. Every other path returns true,
        // whether or not any session was killed.
        if (string.IsNullOrEmpty(databaseName))
        {
            return false;
        }

        // Clearing the client pools first closes this process's idle pooled connections, so they
        // do not stay attached to the database.
        SqlConnection.ClearAllPools();

        using var sqlConnection = CreateSqlConnection(connectionString);
        sqlConnection.Open();
        try
        {
            var dataTable = new DataTable();
            var command = sqlConnection.CreateCommand();
            command.CommandText = "SP_WHO";
            command.CommandType = CommandType.StoredProcedure;

            var adapter = new SqlDataAdapter() { SelectCommand = command };
            adapter.Fill(dataTable);

            // The command is reused: it is switched to text and its text is cleared so KILL
            // statements can be appended to it.
            command.CommandType = CommandType.Text;
            command.CommandText = string.Empty;
            foreach (DataRow processInfo in dataTable.Rows)
            {
                var dbName = processInfo.ReadValueAsString("dbname");
                var spid = processInfo.ReadValueAsString("spid");
                // Only rows whose database name equals databaseName, ignoring case, and that carry
                // a session id are killed. All matching KILLs run as one batch, for example "KILL
                // 53;\r\nKILL 61;\r\n".
                if (dbName.Trim().AreCaseInsensitiveEquals(databaseName)
                    && !string.IsNullOrEmpty(spid))
                {
                    command.CommandText = command.CommandText + "KILL " + spid + ";\r\n";
                }
            }

            if (!string.IsNullOrEmpty(command.CommandText))
            {
                command.ExecuteNonQuery();
            }
        }
        finally
        {
            sqlConnection.Close();
        }

        return true;
    }
// ReSharper restore StringLiteralTypo

    public static string MoveDatabase(string databaseName, string newFileDirectory, string connectionString)
    {
        // These three steps run outside the try below, so failures here propagate as exceptions
        // instead of being returned as a message.
        var newMasterConnectionString = ChangeConnectionStringDatabaseToMaster(connectionString);
        var result = GetDatabaseFileInformation(databaseName, newMasterConnectionString);
        KillDatabaseConnections(databaseName, newMasterConnectionString);
        var dir = string.Empty;
        if (result.Tables[0].Rows.Count > 0)
        {
            // The current directory is taken from the first file row only. It is used just to
            // detect whether the move would be a no-op.
            dir = Path.GetDirectoryName(result.Tables[0].Rows[0]["FileName"].ToString()?.Trim());
        }

        // The target directory is created locally before the comparison, even when the move turns
        // out to be unnecessary.
        if (!Directory.Exists(newFileDirectory) && newFileDirectory != null)
        {
            Directory.CreateDirectory(newFileDirectory);
        }

        // This is an exact, case-sensitive string comparison, so "D:\Data" and "D:\Data\" count as
        // different and lead to a full detach and move.
        if (newFileDirectory == dir)
        {
            return string.Empty;
        }

        using var sqlConnection = CreateSqlConnection(newMasterConnectionString);
        sqlConnection.Open();
        try
        {
            var command = sqlConnection.CreateCommand();
            // The second argument of sp_detach_db is @skipchecks; 'true' skips the statistics
            // update during detach.
            command.CommandText = "EXEC sp_detach_db [" + databaseName.Replace("]", "]]") + "], 'true'";
            command.CommandType = CommandType.Text;
            command.ExecuteNonQuery();

            foreach (DataRow row in result.Tables[0].Rows)
            {
                var fileDestination = newFileDirectory + "\\" + Path.GetFileName(row["FileName"].ToString()?.Trim());
                var fileSource = row["FileName"].ToString()?.Trim();
                if (fileSource != null)
                {
                    // File.Move works on the local file system, so the paths reported by the
                    // server must be reachable from this process. If a move fails after the
                    // detach, the database stays detached and the error message is returned.
                    File.Move(fileSource, fileDestination);
                }
            }

            // Builds one @filenameN argument per file, numbered from 1. With two files this gives
            // @filename1 = N'D:\New\x.mdf', then @filename2 = N'D:\New\x_log.ldf', with commas
            // only between entries.
            var sb = new System.Text.StringBuilder();
            sb.Append("EXEC sp_attach_db @dbname = N'");
            sb.Append(databaseName.Replace("'", "''"));
            sb.Append("',\r\n");
            for (var i = 0; i < result.Tables[0].Rows.Count; i++)
            {
                sb.Append("    @filename");
                sb.Append(i + 1);
                sb.Append(" = N'");
                sb.Append((newFileDirectory + "\\" + Path.GetFileName(result.Tables[0].Rows[i]["FileName"].ToString()?.Trim())).Replace("'", "''"));
                sb.Append('\'');
                if (i != result.Tables[0].Rows.Count - 1)
                {
                    sb.Append(",\r\n");
                }
            }

            command.CommandText = sb.ToString().Trim();
            command.CommandType = CommandType.Text;
            command.ExecuteNonQuery();
        }
        catch (Exception e)
        {
            // Errors from detach, move or attach come back as their message. An empty string means
            // the move succeeded or was not needed.
            return e.Message;
        }
        finally
        {
            sqlConnection.Close();
        }

        return string.Empty;
    }

    public static void PrepareDbCommand(IDbCommand dbCommand)
    {
        if (dbCommand == null)
        {
            return;
        }

        // Each "?" is replaced, left to right, by the next parameter's name. "a=? AND b=?" with @a
        // and @b becomes "a=@a AND b=@b". Extra parameters change nothing, and extra "?" marks
        // stay as written.
        string result = dbCommand.CommandText;

        foreach (IDbDataParameter dataParameter in dbCommand.Parameters)
        {
            result = ReplaceFirst(result, "?", dataParameter.ParameterName);
        }

        dbCommand.CommandText = result;
    }

    public static bool RestoreDatabase(string databaseName, string connectionString, string inputFilename)
    {
        // The default restore timeout is 300 seconds, independent of DefaultSqlCommandTimeout.
        return RestoreDatabase(databaseName, connectionString, inputFilename, 300);
    }

    public static bool RestoreDatabase(string databaseName, string connectionString, string inputFilename, int commandTimeout)
    {
        // The existence check is local. When the server reads a path this process cannot see,
        // false is returned without trying the restore.
        if (!File.Exists(inputFilename))
        {
            return false;
        }

        // Sessions are killed from master, and the restore itself also runs on master, so this
        // session does not hold the target database.
        var originalMasterConnectionString = ChangeConnectionStringDatabaseToMaster(connectionString);
        KillDatabaseConnections(databaseName, originalMasterConnectionString);

        using var sqlConnection = CreateSqlConnection(originalMasterConnectionString);
        sqlConnection.Open();

        try
        {
            var command = sqlConnection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandTimeout = commandTimeout;
            // RESTORE without REPLACE or MOVE restores to the file locations recorded in the
            // backup. Server-side errors surface as exceptions rather than false.
            command.CommandText = $"DECLARE @FileName varchar(400); SET @FileName = '{inputFilename.Replace("'", "''")}'; RESTORE DATABASE [{databaseName.Replace("]", "]]")}] FROM DISK = @FileName;";
            command.ExecuteNonQuery();

            return true;
        }
        finally
        {
            sqlConnection.Close();
        }
    }

    private static void AddParameters(IDbCommand dbCommand, IDbDataParameter[] dbParameters)
    {
        // Null or empty arrays add nothing. Parameters are added as given, so an instance already
        // in another command's collection cannot be added again.
        if (dbParameters == null || dbParameters.Length <= 0)
        {
            return;
        }
        foreach (var dataParameter in dbParameters)
        {
            dbCommand.Parameters.Add(dataParameter);
        }
    }
        
    private static SqlConnection CreateSqlConnection(string connectionString)
    {
        // Null or empty input gives null. Callers that call Open directly on the result depend on
        // a non-empty connection string.
        if (string.IsNullOrEmpty(connectionString))
        {
            return null;
        }
        // Rewrites the spaced key "Trust Server Certificate" into the single-word
        // TrustServerCertificate keyword before the string is parsed.
        connectionString = connectionString.Replace("Trust Server Certificate", "TrustServerCertificate");
        return new SqlConnection(connectionString);
    }

    private static T DBNullCheck<T>(object value)
    {
        // DBNull becomes default(T). Any other value, including null, is cast straight to T.
        return value == DBNull.Value ? default(T) : (T)value;
    }

    private static string ReplaceFirst(string str, string old, string @new)
    {
        // The search is ordinal, so only the exact character sequence matches, regardless of
        // culture.
        int index = str.IndexOf(old, StringComparison.Ordinal);
        if (index < 0)
        {
            return str;
        }

        string result;

        if (index == 0)
        {
            result = string.Empty;
        }
        else
        {
            result = str.Substring(0, index);
        }

        string result1;

        // When the match is the final character, the suffix is empty. Otherwise it is everything
        // after the match: "a=?;" with "@a" gives "a=" + "@a" + ";".
        if (index == str.Length - 1)
        {
            result1 = string.Empty;
        }
        else
        {
            result1 = str.Substring(index + old.Length, str.Length - index - old.Length);
        }

        return result + @new + result1;
    }
        
    /// <summary>
    /// Process-wide value in seconds, shared by every caller. Only the short BackupDatabase
    /// overload reads it.
    /// </summary>
    public static int DefaultSqlCommandTimeout { get; set; } = 30;
}
