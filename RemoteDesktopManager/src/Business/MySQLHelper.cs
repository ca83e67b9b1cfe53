/*
 * Opens MySQL connections with retries, runs plain statements, checks for and creates schemas, and
 * exports a database's structure as an XML string. NewConnectionSafe hands back a connection that
 * OpenConnectionSafe has already opened, or null. Callers then call OpenConnectionSafe again,
 * which returns true at once for an open connection. GetDatabaseSchema runs the multi-statement
 * MYSQL_SCHEMA_DUMP into one DataSet, reads its result tables by position into the private record
 * classes, and groups them per table into an XElement tree. One ExecuteNonQuery overload works
 * inside a caller's transaction; the others open and close their own connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using MySqlConnector;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The class holds no state beyond the dump text. Each public method except the transaction
    /// overload of ExecuteNonQuery creates, uses and disposes its own connection.
    /// </summary>
    public static class MySQLHelper
    {
        /// <summary>
        /// Seven result sets come back in a fixed order, and GetDatabaseSchema reads them as
        /// Tables[0] to Tables[6], so adding or reordering a statement shifts every mapping below.
        /// {DatabaseInfo} is replaced before running with one of two spellings of the table name.
        /// Column aliases must match the names passed to GetStringValue; DataTable column lookup
        /// falls back to a case-insensitive match, so "engine" is found as "Engine". Lengths of
        /// 65535 or more come back as null, so those columns get no Length element.
        /// </summary>
        private const string MYSQL_SCHEMA_DUMP = @"
select
	(select DatabaseVersion from {DatabaseInfo} limit 1)
	,database()
	,@@hostname
    ,(select ID from versioning) as Timestamp
    ,@@default_storage_engine
    ,@@version;
	
SELECT c.table_name as 'Table', c.column_name as 'Name', c.COLUMN_DEFAULT as 'Default', c.IS_NULLABLE as 'Nullable', c.DATA_TYPE as 'Type', case when c.CHARACTER_MAXIMUM_LENGTH >= 65535 then null else c.CHARACTER_MAXIMUM_LENGTH END as 'Length', t.engine, c.character_set_name, c.collation_name, t.TABLE_COLLATION, t.ROW_FORMAT
FROM INFORMATION_SCHEMA.COLUMNS c
	inner join INFORMATION_SCHEMA.TABLES t on c.TABLE_SCHEMA = t.TABLE_SCHEMA and c.table_name = t.table_name 
WHERE c.table_schema = database()
order by 1, 2;

-- triggers
select EVENT_OBJECT_TABLE as 'Table', trigger_name as 'Name', ACTION_TIMING as 'Timing', EVENT_MANIPULATION as 'Event', ACTION_ORIENTATION as 'Orientation', action_statement as 'Code', DEFINER
from INFORMATION_SCHEMA.TRIGGERS
WHERE trigger_schema = database()
order by 1;

-- procedures/functions
select ROUTINE_NAME as 'Name', ROUTINE_TYPE as 'Type', DATA_TYPE as 'DataType', ROUTINE_DEFINITION as 'Code', DEFINER
from INFORMATION_SCHEMA.ROUTINES
WHERE routine_schema = database()
order by 1;

-- views
select table_NAME as 'Name', view_DEFINITION as 'Code', DEFINER
from information_schema.views
WHERE table_schema = database()
order by 1;

-- constraints
select constraint_name as 'Name', TABLE_NAME as 'Table', CONSTRAINT_TYPE as 'Type'
from INFORMATION_SCHEMA.TABLE_CONSTRAINTS
WHERE CONSTRAINT_SCHEMA = database()
order by 2, 1;

-- constraint columns
select Table_NAME as 'Table', CONSTRAINT_NAME as 'Name', COLUMN_NAME as 'Column', Ordinal_Position as 'Position', Referenced_table_name as 'ReferencedTable', Referenced_Column_Name as 'ReferencedColumn'
from INFORMATION_SCHEMA.KEY_COLUMN_USAGE
WHERE CONSTRAINT_SCHEMA = database()
order by CONSTRAINT_NAME, ORDINAL_POSITION;
";

        /// <summary>
        /// Create a database schema if not exists
        /// </summary>
        /// <param name="schema">Schema to create</param>
        /// <param name="connectionString">Connection string required to access the database server</param>
        public static void CreateSchema(string schema, string connectionString)
        {
            // A schema that already exists makes the call return without doing anything, so
            // calling it twice is harmless. SchemaExists uses its own separate connection.
            if (MySQLHelper.SchemaExists(schema, connectionString))
            {
                return;
            }

            // NewConnectionSafe returns the connection already open, so the OpenConnectionSafe
            // call inside the try returns true straight away.
            using (var connection = NewConnectionSafe(connectionString))
            {
                try
                {
                    OpenConnectionSafe(connection);
                    // The statement must run on a transaction because the transaction overload of
                    // ExecuteNonQuery gets its connection from the transaction and returns -1
                    // without running anything when it has none.
                    var tran = connection.BeginTransaction();
                    // Backticks in the name are doubled so it stays one quoted identifier; for
                    // example a`b becomes `a``b`. A null schema becomes an empty name because
                    // ProtectBacktick cannot take null.
                    ExecuteNonQuery($"CREATE DATABASE `{ProtectBacktick(schema ?? string.Empty)}`", null, tran);
                    tran.Commit();
                }
                catch (MySqlException ex)
                {
                    // Only MySqlException is caught and shown to the user, with the server message
                    // appended to the resource text. Any other exception propagates to the caller.
                    UIManager.ShowErrorMessage(MsgResources.FailedToCreateSchema + ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Executes the specified MySQL on the transaction
        /// </summary>
        /// <param name="sql">The SQL statement.</param>
        /// <param name="transaction">The transaction.</param>
        public static int ExecuteNonQuery(string sql, MySqlParameter[] parameters, MySqlTransaction transaction)
        {
            // The connection comes from the transaction. A missing transaction or connection gives
            // -1, and nothing is sent to the server.
            if (transaction == null)
            {
                return -1;
            }

            var connection = transaction.Connection;
            if (connection == null)
            {
                return -1;
            }

            var cmd = connection.CreateCommand();
            // MySqlConnector rejects a command on a connection with an active transaction unless
            // the command's Transaction is set to it.
            cmd.Transaction = transaction;
            // A null or empty parameter array is skipped, so callers can pass null for plain SQL.
            if (!ArrayUtils.IsNullOrEmpty(parameters))
            {
                cmd.Parameters.AddRange(parameters);
            }

            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            // The connection is left open: the caller owns the transaction and must commit or roll
            // it back.
            return cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Executes a query with the specified parameters
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="parameters">The parameters.</param>
        public static int ExecuteNonQuery(string sql, IDbDataParameter[] parameters, string connectionString)
        {
            // Null or empty SQL returns -1 before any connection is made.
            if (string.IsNullOrEmpty(sql))
            {
                return -1;
            }

            // Each call uses its own connection. The finally block closes it and the using
            // disposes it, so nothing done here shares a transaction with another call.
            using (var connection = NewConnectionSafe(connectionString))
            {
                OpenConnectionSafe(connection);
                try
                {
                    var cmd = connection.CreateCommand();
                    if (!ArrayUtils.IsNullOrEmpty(parameters))
                    {
                        cmd.Parameters.AddRange(parameters);
                    }

                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = sql;

                    return cmd.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// A shortcut for statements without parameters; it passes null, which the parameter check
        /// skips.
        /// </summary>
        public static int ExecuteNonQuery(string sql, string connectionString)
        {
            return ExecuteNonQuery(sql, null, connectionString);
        }

        /// <summary>
        /// Tries up to retryCount times and returns the first connection that opens, or null. With
        /// the default of 3 and no data source, attempts 1, 2 and 3 run before null is returned.
        /// When dataSource.ConnectViaSSH is true, the loop condition fails after the first attempt,
        /// so only one try is made. Because this is a do-while, a retryCount of 0 or less still
        /// makes one attempt. An empty connection string returns null without trying.
        /// </summary>
        public static MySqlConnection NewConnectionSafe(string connectionString, MySQLConnectionDataSource dataSource = null, int retryCount = 3)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return null;
            }

            var currentRetryCount = 0;
            MySqlConnection connection;
            do
            {
                currentRetryCount++;
                connection = new MySqlConnection(connectionString);
                if (OpenConnectionSafe(connection, dataSource))
                {
                    return connection;
                }
                // Each failed connection is closed and disposed before the next attempt, so a
                // failed attempt does not leave a connection behind.
                connection.Close();
                connection.Dispose();
            } while ((currentRetryCount < retryCount) && ((dataSource == null) || !dataSource.ConnectViaSSH));

            return null;
        }

        /// <summary>
        /// Returns true when the connection is already open or opens now. It returns false for
        /// null, for any state other than Open or Closed (for example Connecting or Broken), for a
        /// FormatException, and for the "Out of sync with server" MySqlException. Every other
        /// exception is rethrown unchanged.
        /// </summary>
        public static bool OpenConnectionSafe(IDbConnection dbConnection, MySQLConnectionDataSource dataSource = null)
        {
            if (dbConnection == null)
            {
                return false;
            }
            if (dbConnection.State == ConnectionState.Open)
            {
                return true;
            }
            if (dbConnection.State != ConnectionState.Closed)
            {
                return false;
            }

            try
            {
                dbConnection.Open();
                return true;
            }
            catch (FormatException ex)
            {
                // workaround known bug in MySQL connector
                MySqlConnection connection = dbConnection as MySqlConnection;
                // ClearPool drops the pooled connections for this connection's string, so a retry
                // from NewConnectionSafe opens a new physical connection rather than reusing a
                // pooled one.
                if (connection != null)
                {
                    ProfileService.LogDebug(DebugStopwatchManager.IndentMessage("*** MySQL format exception, clearing connection pool [" + ex.Message + "]"));
                    MySqlConnection.ClearPool(connection);
                }

                return false;
            }
            catch (Exception ex)
            {
                // ErrorService.IsException decides whether ex is the out-of-sync MySqlException.
                // Only that case becomes a false return; the bare throw keeps the original stack
                // trace.
                if (ErrorService.IsException<MySqlException>(ex, "Out of sync with server"))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Doubles each backtick so the text can sit inside a backtick-quoted identifier; for
        /// example my`db becomes my``db. Null input throws, because String.Replace is called on it.
        /// </summary>
        public static string ProtectBacktick(string stringToProtect)
        {
            return stringToProtect.Replace("`", "``");
        }

        /// <summary>
        /// Protect all single quote of a string for sql statement
        /// </summary>
        /// <param name="stringToProtect">The string to protect.</param>
        public static string ProtectSingleQuote(string stringToProtect)
        {
            // Doubles each single quote for use inside a quoted SQL literal; for example it's
            // becomes it''s.
            return stringToProtect.Replace("'", "''");
        }

        /// <summary>
        /// Counts matching rows in INFORMATION_SCHEMA.SCHEMATA through a bound parameter, so the
        /// name is not spliced into the SQL. Only a count whose text is exactly "1" gives true;
        /// zero, null or DBNull give false.
        /// </summary>
        public static bool SchemaExists(string schemaName, string connectionString)
        {
            using (var connection = NewConnectionSafe(connectionString))
            {
                OpenConnectionSafe(connection);
                try
                {
                    var cmd = connection.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT count(*) FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = @schema";
                    cmd.Parameters.Add(new MySqlParameter("schema", schemaName));

                    var count = cmd.ExecuteScalar();
                    var result = false;
                    if (!count.IsNullOrDBNull() && count != null)
                    {
                        result = (count.ToString() == "1");
                    }
                    return result;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// The caller reads the column's DataType once and passes it in, because Field&lt;T&gt;
        /// needs the exact boxed type: Field&lt;long&gt; on a boxed int throws
        /// InvalidCastException. DBNull gives null. A ulong above long.MaxValue, or a value of
        /// another type outside the int range, makes Convert throw OverflowException; the caller's
        /// try then leaves that section empty.
        /// </summary>
        private static long? GetLongValue(DataRow row, string name, Type type)
        {
            if (row.IsNull(name))
                return null;

            if (type == typeof(long))
                return row.Field<long>(name);
            if (type == typeof(UInt64))
                return Convert.ToInt64(row.Field<UInt64>(name));
            if (type == typeof(uint))
                return Convert.ToInt64(row.Field<uint>(name));
            if (type == typeof(int))
                return Convert.ToInt64(row.Field<int>(name));
            return Convert.ToInt32(row.Field<object>(name));
        }

        /// <summary>
        /// Field&lt;string&gt; turns DBNull into null, so missing values become defaultValue (empty
        /// by default). A non-string column throws InvalidCastException, and an unknown column name
        /// throws ArgumentException; the caller's try turns either into an empty section.
        /// </summary>
        private static string GetStringValue(DataRow row, string name, string defaultValue = "")
        {
            return row.Field<String>(name) ?? defaultValue;
        }
        /// <summary>
        /// Any failure reading the field, such as an index past the row's columns, is swallowed and
        /// gives null, as does a null row. A DBNull field gives an empty string through ToString.
        /// </summary>
        private static string GetValue(DataRow row, int fieldIndex)
        {
            try
            {
                if (row != null)
                    return row[fieldIndex].ToString();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Builds the XML description of the schema behind connectionString. Failures are logged
        /// rather than thrown, so the caller always gets a Schema document, with empty values and
        /// lists for whatever could not be read.
        /// </summary>
        public static string GetDatabaseSchema(string connectionString)
        {
            // A null connection makes both Fill calls throw. Both failures are caught and logged,
            // which leaves the DataSet empty.
            var connection = NewConnectionSafe(connectionString);
            var statement = new MySqlDataAdapter(MYSQL_SCHEMA_DUMP.Replace("{DatabaseInfo}", "DatabaseInfo"), connection);
            DataSet reader = new DataSet();
            bool wrongCaseFileSystem = false;

            // Any exception from the first fill triggers the retry with the lower-case table name,
            // not only a failure caused by name case.
            try
            {
                statement.Fill(reader);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                wrongCaseFileSystem = true;
            }

            //  Retrying because mysql table name case on windows vs linux
            if (wrongCaseFileSystem)
            {
                try
                {
                    statement.Dispose();
                    statement = new MySqlDataAdapter(MYSQL_SCHEMA_DUMP.Replace("{DatabaseInfo}", "databaseinfo"), connection);
                    // This second attempt fills the same DataSet; if it fails too, the failure is
                    // only logged and parsing goes on with whatever the DataSet holds.
                    statement.Fill(reader);
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }
            }

            // The adapter and connection are released here. Everything after this point reads only
            // the in-memory DataSet.
            statement.Dispose();
            connection?.Dispose();

            var databaseVersion = string.Empty;
            var databaseName = string.Empty;
            var databaseServerName = string.Empty;
            var databaseTimestamp = string.Empty;
            var defaultEngine = string.Empty;
            var databaseServerVersion = string.Empty;
            // Positions 0 to 5 follow the column order of the first SELECT in the dump. If that
            // result set is missing or has no row, all six header values stay empty.
            if (reader.Tables.Count > 0 && reader.Tables[0].Rows.Count > 0)
            {
                DataRow row = reader.Tables[0].Rows[0];
                databaseVersion = GetValue(row, 0);
                databaseName = GetValue(row, 1);
                databaseServerName = GetValue(row, 2);
                databaseTimestamp = GetValue(row, 3);
                defaultEngine = GetValue(row, 4);
                databaseServerVersion = GetValue(row, 5);
            }

            /* Columns */
            var columns = new List<Column>();
            // Each section has its own try, so a missing result set or column empties only that
            // list. For example, if only Tables[0] loaded, Tables[1] throws and columns stays
            // empty. ToList forces the query here, so such errors surface inside the try and not
            // later while building the XML.
            try
            {
                // This is the declared type of the Length column, which GetLongValue needs to
                // unbox each row correctly.
                var x = reader.Tables[1].Columns["Length"].DataType;
                columns = (from DataRow d in reader.Tables[1].Rows
                           select new Column
                           {
                               Table = GetStringValue(d, "Table"),
                               Name = GetStringValue(d, "Name"),
                               Default = GetStringValue(d, "Default"),
                               Nullable = GetStringValue(d, "Nullable"),
                               Type = GetStringValue(d, "Type"),
                               Length = GetLongValue(d, "Length", x),
                               Engine = GetStringValue(d, "Engine"),
                               CharacterSet = GetStringValue(d, "character_set_name"),
                               Collation = GetStringValue(d, "collation_name"),
                               TableCollation = GetStringValue(d, "TABLE_COLLATION"),
                               RowFormat = GetStringValue(d, "ROW_FORMAT"),
                           }).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            /* Triggers */
            var triggers = new List<Trigger>();
            // Missing Timing, Code or Definer values become empty strings. Code in particular must
            // not be null, because it is later wrapped in XCData.
            try
            {
                triggers = (from DataRow d in reader.Tables[2].Rows
                            select new Trigger
                            {
                                Table = GetStringValue(d, "Table"),
                                Name = GetStringValue(d, "Name"),
                                Timing = GetStringValue(d, "Timing"),
                                Event = GetStringValue(d, "Event"),
                                Orientation = GetStringValue(d, "Orientation"),
                                Code = GetStringValue(d, "Code"),
                                Definer = GetStringValue(d, "Definer"),
                            }).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            /* Procedures/Functions */
            var procedures = new List<Routine>();
            // Read from the fourth result set; a missing result set or column leaves procedures
            // empty.
            try
            {
                procedures = (from DataRow d in reader.Tables[3].Rows
                              select new Routine
                              {
                                  Name = GetStringValue(d, "Name"),
                                  Type = GetStringValue(d, "Type"),
                                  DataType = GetStringValue(d, "DataType"),
                                  Code = GetStringValue(d, "Code"),
                                  Definer = GetStringValue(d, "Definer"),
                              }).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            /* Views */
            var views = new List<View>();
            // Read from the fifth result set, with the same rule of an empty list on failure.
            try
            {
                views = (from DataRow d in reader.Tables[4].Rows
                         select new View
                         {
                             Name = GetStringValue(d, "Name"),
                             Code = GetStringValue(d, "Code"),
                             Definer = GetStringValue(d, "Definer"),
                         }).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            /* Constraints */
            var constraints = new List<Constraint>();
            // Constraint names are not unique across tables; every table's primary key is named
            // PRIMARY, for example. Each constraint therefore keeps its Table, which is used later
            // when matching its columns.
            try
            {
                constraints = (from DataRow d in reader.Tables[5].Rows
                               select new Constraint
                               {
                                   Table = GetStringValue(d, "Table"),
                                   Name = GetStringValue(d, "Name"),
                                   Type = GetStringValue(d, "Type")
                               }).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            /* Constraints Columns */
            var constraintColumns = new List<ConstraintColumn>();
            try
            {
                // This is the declared type of the Position column, used when reading Position
                // values in the same way as Length above.
                var x = reader.Tables[6].Columns["Position"].DataType;
                constraintColumns = (from DataRow d in reader.Tables[6].Rows
                                     select new ConstraintColumn
                                     {
                                         Table = GetStringValue(d, "Table"),
                                         Name = GetStringValue(d, "Name"),
                                         ColumnName = GetStringValue(d, "Column"),
                                         Position = GetLongValue(d, "Position", x),
                                         ReferencedTable = GetStringValue(d, "ReferencedTable"),
                                         ReferencedColumn = GetStringValue(d, "ReferencedColumn")
                                     }).ToList();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            // The table list comes only from column rows. A constraint or trigger whose table has
            // no column rows is never written out. Engine, TableCollation and RowFormat repeat on
            // every column row of a table, so the first row's values are taken.
            var query = from c in columns
                        group c by c.Table into t
                        select new { Name = t.Key, Engine = t.First().Engine, TableCollation = t.First().TableCollation, RowFormat = t.First().RowFormat };
            var queryList = query.OrderBy(t => t.Name).ToList();

            // XElement ignores null content, so each conditional that yields null leaves out an
            // element holding a default value. Those defaults are: table collation empty or
            // "utf8", row format empty or "Dynamic", column Default empty or "NULL", Length null,
            // column collation "utf8_general_ci", and character set "utf8". Sorting by name at
            // each level makes the output order independent of the order the rows came back in.
            var tables = new XElement("Tables", queryList.Select(t => new XElement("Table",
                    new XElement("Name", t.Name),
                    new XElement("Engine", t.Engine),
                    string.IsNullOrEmpty(t.TableCollation) || t.TableCollation == "utf8" ? null : new XElement("Collation", t.TableCollation),
                    string.IsNullOrEmpty(t.RowFormat) || t.RowFormat == "Dynamic" ? null : new XElement("RowFormat", t.RowFormat),
                    new XElement("Columns", columns.Where(c => c.Table == t.Name).OrderBy(c => c.Name).Select(c => new XElement("Column",
                            new XElement("Name", c.Name),
                            string.IsNullOrEmpty(c.Default) || c.Default == "NULL" ? null : new XElement("Default", c.Default),
                            new XElement("Nullable", c.Nullable),
                            new XElement("Type", c.Type),
                            c.Length == null ? null : new XElement("Length", c.Length),
                            string.IsNullOrEmpty(c.Collation) || c.Collation == "utf8_general_ci" ? null : new XElement("Collation", c.Collation),
                            string.IsNullOrEmpty(c.CharacterSet) || c.CharacterSet == "utf8" ? null : new XElement("CharacterSet", c.CharacterSet)
                        ))),
                    new XElement("Constraints", constraints.Where(c => c.Table == t.Name).OrderBy(c => c.Name).Select(c => new XElement("Constraint",
                            new XElement("Name", c.Name),
                            new XElement("Type", c.Type),
                            new XElement("Columns", constraintColumns.Where(cc => cc.Name == c.Name && cc.Table == c.Table).OrderBy(cc => cc.Position).Select(cc =>
                                    new XElement("Column",
                                        new XElement("Name", cc.ColumnName),
                                        string.IsNullOrEmpty(cc.ReferencedTable) ? null : new XElement("ReferencedTable", cc.ReferencedTable),
                                        string.IsNullOrEmpty(cc.ReferencedColumn) ? null : new XElement("ReferencedColumn", cc.ReferencedColumn)
                                    )
                                ))
                        ))),
                    new XElement("Triggers", triggers.Where(c => c.Table == t.Name).OrderBy(c => c.Name).Select(c => new XElement("Trigger",
                            new XElement("Name", c.Name),
                            new XElement("Timing", c.Timing),
                            new XElement("Event", c.Event),
                            new XElement("Orientation", c.Orientation),
                            new XElement("Definer", c.Definer),
                            new XElement("Code", new XCData(c.Code))
                        )))
            )));

            // Routines and views are not tied to a table, so they sit at schema level after
            // Tables. RDMVersion records the running assembly version next to the database's own
            // DatabaseVersion.
            var database = new XElement("Schema",
                    new XElement("RDMVersion", SystemService.AssemblyVersion),
                    new XElement("DatabaseVersion", databaseVersion),
                    new XElement("Database", databaseName),
                    new XElement("Timestamp", databaseTimestamp),
                    new XElement("Server", databaseServerName),
                    new XElement("ServerVersion", databaseServerVersion),
                    new XElement("DefaultEngine", defaultEngine),
                    tables,
                    new XElement("Routines", procedures.OrderBy(c => c.Name).Select(c => new XElement("Routine",
                        new XElement("Name", c.Name),
                        new XElement("Type", c.Type),
                        new XElement("DataType", c.DataType),
                        new XElement("Definer", c.Definer),
                        new XElement("Code", new XCData(c.Code))
                    ))),
                    new XElement("Views", views.OrderBy(c => c.Name).Select(c => new XElement("View",
                        new XElement("Name", c.Name),
                        new XElement("Definer", c.Definer),
                        new XElement("Code", new XCData(c.Code))
                    )))
            );


            // ToString produces indented XML text of the whole tree.
            return database.ToString();
        }

        /// <summary>
        /// Returns an empty string when a query on the Connections table runs, and the exception
        /// message otherwise. The data source must not be null, because its connection string is
        /// read outside the try.
        /// </summary>
        public static string TestSchemaConnection(MySQLConnectionDataSource mySqlConnectionDataSource)
        {
            using (var connection = NewConnectionSafe(mySqlConnectionDataSource.MySqlConnectionString))
            {
                try
                {
                    // At medium debug level the connection string is shown to the user after
                    // rebuilding it through MySqlConnectionStringBuilder, so a non-empty password
                    // appears only as asterisks.
                    if (OptionManager.Options.IsDebugLevel(DebugLevel.Medium))
                    {
                        MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder(mySqlConnectionDataSource.MySqlConnectionString);
                        if (!string.IsNullOrEmpty(b.Password))
                        {
                            b.Password = "*******";
                        }
                        UIService.ShowMessage(string.Format(MsgResources.UsingConnectionStringX, b));
                    }
                    OpenConnectionSafe(connection);
                    // The query succeeds only if the schema is reachable and has a Connections
                    // table. A null connection from NewConnectionSafe makes the command throw, and
                    // the message is returned.
                    MySqlCommand cmd = new MySqlCommand("select count(*) from Connections", connection);
                    cmd.ExecuteReader();
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }
        }

        /// <summary>
        /// Holds one row of the second result set. Engine, TableCollation and RowFormat belong to
        /// the table and repeat on each of its column rows.
        /// </summary>
        private class Column
        {
            public string Default { get; set; }
            /// <summary>
            /// This is null when the column has no maximum character length, or when that length is
            /// 65535 or more.
            /// </summary>
            public long? Length { get; set; }
            public string Name { get; set; }
            public string Nullable { get; set; }
            public string Table { get; set; }
            public string Type { get; set; }
            public string Engine { get; set; }
            public string CharacterSet { get; set; }
            public string Collation { get; set; }
            public string TableCollation { get; set; }
            public string RowFormat { get; set; }
        }

        /// <summary>
        /// Holds one row of the fifth result set. Name alone is not unique across tables.
        /// </summary>
        private class Constraint
        {
            public string Name { get; set; }
            public string Table { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Holds one key-column row, where Name is the constraint's name and ColumnName the
        /// column's. The referenced fields are empty unless the row points at another table.
        /// </summary>
        private class ConstraintColumn
        {
            public string ColumnName { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// This orders the columns of a multi-column constraint in the XML.
            /// </summary>
            public long? Position { get; set; }
            public string ReferencedColumn { get; set; }
            public string ReferencedTable { get; set; }
            public string Table { get; set; }
        }

        /// <summary>
        /// Holds one routine from the fourth result set. Type tells whether it is a procedure or a
        /// function.
        /// </summary>
        private class Routine
        {
            public string Code { get; set; }
            public string Definer { get; set; }
            public string DataType { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Holds one trigger from the third result set, which is placed in the XML under its Table.
        /// </summary>
        private class Trigger
        {
            public string Code { get; set; }
            public string Definer { get; set; }
            public string Event { get; set; }
            public string Name { get; set; }
            public string Orientation { get; set; }
            public string Table { get; set; }
            public string Timing { get; set; }
        }

        /// <summary>
        /// Holds one view from the fifth statement of the dump. Views are written at schema level.
        /// </summary>
        private class View
        {
            public string Code { get; set; }
            public string Definer { get; set; }
            public string Name { get; set; }
        }
    }
}
