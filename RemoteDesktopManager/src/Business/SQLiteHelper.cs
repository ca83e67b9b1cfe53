/*
 * Wraps System.Data.SQLite for a file that stores connection data: it builds connection strings,
 * opens short-lived connections, runs non-query, scalar, reader and table queries, and manages the
 * file's password, existence and deletion. Most query methods open their own connection from a
 * connection string. They bind parameters, turn '?' placeholders into parameter names through
 * PrepareDbCommand, and on error log the SQL and exception, then return -1, default or null unless
 * told to rethrow. One static reader-writer lock is taken only by the ReadLock and WriteLock
 * variants. The maintenance routines (integrity check, reindex, vacuum, cache analysis) send their
 * findings line by line through a report callback.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security;
using System.Threading;
using System.Xml;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class SQLiteHelper
    {
        /// <summary>
        /// Exception message raised by SQLite when the file is not a database.
        /// </summary>
        public const string FILE_ENCRYPTED_OR_NOT_DATABASE = "file is encrypted or is not a database";

        /// <summary>
        /// Shared by every caller in the process, but only the ReadLock and WriteLock paths take
        /// it, so plain ExecuteNonQuery, ExecuteScalar and ExecuteReader calls are not ordered
        /// against them. It uses the default no-recursion policy, so a thread still holding a read
        /// lock from ExecuteReaderReadLock cannot take the lock again.
        /// </summary>
        private static readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        /// <summary>
        /// A non-empty password opens the database with the given connection string and re-keys it
        /// to that password. An empty password goes to ClearPassword, so passing empty removes the
        /// protection. Returns false for an empty connection string or when opening or re-keying
        /// fails.
        /// </summary>
        public static bool ChangePassword(string? connectionString, SecureString? password)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                return false;
            }

            if (!String.IsNullOrEmpty(password.FromSecureString()))
            {
                using var newConnection = new SQLiteConnection(connectionString);
                try
                {
                    newConnection.Open();
                    newConnection.ChangePassword(password.FromSecureString());
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return ClearPassword(connectionString);
        }

        /// <summary>
        /// Empties every table listed in SQLITE_MASTER and keeps the schema. ClearTable reports
        /// failure as -1 instead of throwing, so the catch mostly sees a failed listing:
        /// GetDataTable then returns null and reading Rows throws.
        /// </summary>
        public static bool ClearDB(string? connectionString)
        {
            try
            {
                foreach (DataRow row in GetDataTable(connectionString, "select NAME from SQLITE_MASTER where type='table' order by NAME;").Rows)
                {
                    ClearTable(connectionString, row["NAME"].ToString());
                }

                return true;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return false;
            }
        }

        /// <summary>
        /// Opens with the current connection string, which must hold the existing password if the
        /// file has one, and re-keys the file to an empty password.
        /// </summary>
        public static bool ClearPassword(string? connectionString)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                return false;
            }

            using var newConnection = new SQLiteConnection(connectionString);
            try
            {
                newConnection.Open();
                newConnection.ChangePassword(String.Empty);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The table name is spliced into the SQL text, not bound, so it must be a valid
        /// identifier. Returns the number of deleted rows, or -1 on error.
        /// </summary>
        public static int ClearTable(string connectionString, string table)
        {
            return ExecuteNonQuery(connectionString, $"delete from {table};");
        }

        /// <summary>
        /// FileMode.Create makes a zero-byte file, truncating one that already exists. The handle
        /// is closed at once so a later SQLite open finds it free.
        /// </summary>
        public static void CreateFile(string databaseFileName)
        {
            File.Create(databaseFileName).Close();
        }

        public static bool DatabaseExists(string databaseFile)
        {
            return File.Exists(databaseFile);
        }

        /// <summary>
        /// True only when the path is non-empty, the file exists and a connection from
        /// connectionString opens. The file check runs first, so a missing file returns false
        /// before any open is tried.
        /// </summary>
        public static bool DatabaseExists(string? filePath, string? connectionString)
        {
            if (String.IsNullOrEmpty(filePath))
            {
                return false;
            }

            if (!File.Exists(filePath))
            {
                return false;
            }

            using var newConnection = new SQLiteConnection(connectionString);
            try
            {
                newConnection.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the file named by the connection string's Data Source. Pools are cleared before
        /// anything else so pooled connections let go of the file. An empty string, an empty data
        /// source, an absent file and a failed delete all end silently.
        /// </summary>
        public static void Delete(string connectionString)
        {
            SQLiteConnection.ClearAllPools();

            if (string.IsNullOrEmpty(connectionString))
            {
                return;
            }

            var dataSourcePath = new SQLiteConnectionStringBuilder(connectionString).DataSource;

            if (string.IsNullOrEmpty(dataSourcePath))
            {
                return;
            }

            if (!File.Exists(dataSourcePath))
            {
                return;
            }

            try
            {
                File.Delete(dataSourcePath);
            }
            catch
            {
                // ignored
            }
        }

        public static int Delete(string connectionString, string tableName, string where)
        {
            // Same delete with no bound parameters, so the where text must be complete on its own.
            return Delete(connectionString, tableName, where, null);
        }

        /// <summary>
        /// Table name and where clause are spliced as text. Values belong in parameters, with '?'
        /// placeholders in where that PrepareDbCommand maps to the parameter names in order.
        /// </summary>
        public static int Delete(string connectionString, string tableName, string where, SQLiteParameter[] parameters)
        {
            return ExecuteNonQuery(connectionString,
                $"delete from {tableName} where {where};", parameters);
        }

        public static int ExecuteNonQuery(string connectionString, string sql, bool rethrow = false)
        {
            return ExecuteNonQuery(connectionString, sql, null, rethrow);
        }

        /// <summary>
        /// Each call opens a new connection, binds the parameters, rewrites placeholders, prepares
        /// the statement and returns the affected row count. On any error it profiles the SQL and
        /// logs the exception. It then rethrows or returns -1, so callers that need the exception
        /// must pass rethrow true.
        /// </summary>
        public static int ExecuteNonQuery(string connectionString, string sql,
            SQLiteParameter[]? parameters, bool rethrow = false)
        {
            using SQLiteConnection newConnection = new SQLiteConnection(connectionString);
            try
            {
                newConnection.Open();

                using SQLiteCommand command = new SQLiteCommand(newConnection);
                command.CommandText = sql;
                if (parameters != null)
                {
                    command.Parameters.AddRange(parameters);
                }

                // Must run before Prepare so the statement is compiled with named placeholders
                // that match the bound parameters.
                PrepareDbCommand(command);
                command.Prepare();
                return command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                LogSQLDetails(sql, parameters);
                LogManager.LogDebug(ex);

                if (rethrow)
                {
                    throw;
                }

                return -1;
            }
        }

        /// <summary>
        /// Like ExecuteNonQuery, but only the execution step runs under the shared write lock.
        /// Opening and preparing happen outside it, so the lock is held only while SQLite writes.
        /// </summary>
        public static int ExecuteNonQueryWriteLock(string connectionString, string sql, SQLiteParameter[]? parameters,
            bool rethrow = false)
        {
            using SQLiteConnection newConnection = new SQLiteConnection(connectionString);
            try
            {
                newConnection.Open();

                using SQLiteCommand command = new SQLiteCommand(newConnection);
                command.CommandText = sql;
                if (parameters != null)
                {
                    command.Parameters.AddRange(parameters);
                }

                PrepareDbCommand(command);
                command.Prepare();
                return WriteLock(() => command.ExecuteNonQuery());
            }
            catch (Exception ex)
            {
                LogSQLDetails(sql, parameters);
                LogManager.LogDebug(ex);

                if (rethrow)
                {
                    throw;
                }

                return -1;
            }
        }

        /// <summary>
        /// Opens the caller's connection and returns a live reader over it; the caller owns both
        /// and must close the reader and dispose the connection. A null connection gives null, and
        /// errors are not caught here.
        /// </summary>
        public static SQLiteDataReader? ExecuteReader(SQLiteConnection? connection, string sql,
            SQLiteParameter[]? parameters)
        {
            if (connection == null)
            {
                return null;
            }
            
            connection.Open();

            using SQLiteCommand command = new SQLiteCommand(connection);
            command.CommandText = sql;
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }

            PrepareDbCommand(command);

            return command.ExecuteReader();
        }

        /// <summary>
        /// Like ExecuteReader, but the read lock is entered with exit false, so it is still held
        /// after the reader is returned. The same thread must call ReleaseReadLock when it is done
        /// with the reader, because ReaderWriterLockSlim ties a held lock to the thread that took
        /// it.
        /// </summary>
        public static SQLiteDataReader? ExecuteReaderReadLock(SQLiteConnection? connection, string sql,
            SQLiteParameter[]? parameters)
        {
            if (connection == null)
            {
                return null;
            }
            
            connection.Open();

            using SQLiteCommand command = new SQLiteCommand(connection);
            command.CommandText = sql;
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }

            PrepareDbCommand(command);

            return ReadLock(command.ExecuteReader, false);
        }

        public static T? ExecuteScalar<T>(string connectionString, string sql, bool rethrow = false,
            bool logError = true)
        {
            // Overload with no parameters; logError false suits probes whose failure is expected.
            return ExecuteScalar<T>(connectionString, sql, null, rethrow, logError);
        }

        /// <summary>
        /// Returns the first column of the first row cast to T; no row and a NULL value both give
        /// default(T). The cast is an unboxing cast, so T must match the boxed type exactly. For
        /// example, count(*) comes back as a long, so ExecuteScalar&lt;int&gt; would throw, and
        /// without rethrow it also returns default. logError false keeps failed probes such as
        /// TestConnection out of the log.
        /// </summary>
        public static T? ExecuteScalar<T>(string connectionString, string sql, SQLiteParameter[]? parameters,
            bool rethrow = false, bool logError = true)
        {
            using SQLiteConnection newConnection = new SQLiteConnection(connectionString);
            try
            {
                newConnection.Open();

                using SQLiteCommand command = new SQLiteCommand(newConnection);
                command.CommandText = sql;
                if (parameters != null)
                {
                    command.Parameters.AddRange(parameters);
                }

                PrepareDbCommand(command);

                var returnValue = command.ExecuteScalar();
                if (returnValue == null || returnValue == DBNull.Value)
                {
                    return default;
                }

                return (T) returnValue;
            }
            catch (Exception ex)
            {
                if (logError)
                {
                    LogSQLDetails(sql, parameters);
                    LogManager.LogDebug(ex);
                }

                if (rethrow)
                {
                    throw;
                }

                return default;
            }
        }

        public static T? ExecuteScalarReadLock<T>(string connectionString, string sql, SQLiteParameter[]? parameters,
            bool rethrow = false)
        {
            using SQLiteConnection newConnection = new SQLiteConnection(connectionString);
            try
            {
                newConnection.Open();

                using SQLiteCommand command = new SQLiteCommand(newConnection);
                command.CommandText = sql;
                if (parameters != null)
                {
                    command.Parameters.AddRange(parameters);
                }

                PrepareDbCommand(command);

                // The lock covers only the execution and is released right after it, before the
                // result is converted.
                var returnValue = ReadLock(command.ExecuteScalar);
                if (returnValue == DBNull.Value)
                {
                    return default;
                }

                return (T) returnValue;
            }
            catch (Exception ex)
            {
                LogSQLDetails(sql, parameters);
                LogManager.LogDebug(ex);

                if (rethrow)
                {
                    throw;
                }

                return default;
            }
        }

        /// <summary>
        /// Builds a connection string for an existing file and adds the password only when it is
        /// non-empty. A missing file gives an empty string.
        /// </summary>
        public static string GetConnectionString(string inputFile, string? password = null)
        {
            if (!File.Exists(inputFile))
            {
                return string.Empty;
            }

            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder($"Data Source={inputFile}");

            if (!String.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }

            return builder.ToString();
        }
        
        /// <summary>
        /// Joins each key=value pair with '; ' and keeps the final ';'. For Data Source=a.db and
        /// Version=3 the loop builds 'Data Source=a.db; Version=3; '. Trim drops the trailing
        /// space, and Substring cuts to the untrimmed length minus one, which is exactly the
        /// trimmed length, giving 'Data Source=a.db; Version=3;'.
        /// </summary>
        public static string GetConnectionString(Dictionary<string, string> connectionOpts)
        {
            var connectionString = string.Empty;

            foreach (var keyValue in connectionOpts)
            {
                connectionString += $"{keyValue.Key}={keyValue.Value}; ";
            }

            connectionString = connectionString.Trim().Substring(0, connectionString.Length - 1);

            return connectionString;
        }

        /// <summary>
        /// Loads the whole result set into a DataTable. Parameters are added as given, without the
        /// PrepareDbCommand rewrite, so placeholders in sql stay as written. On error it profiles
        /// the SQL, logs the exception and returns null, so callers that read Rows must check for
        /// null.
        /// </summary>
        public static DataTable GetDataTable(string connectionString, string sql, SQLiteParameter[] parameters)
        {
            DataTable table = new DataTable();

            using (SQLiteConnection newConnection = new SQLiteConnection(connectionString))
            {
                try
                {
                    newConnection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(newConnection))
                    {
                        command.CommandText = sql;
                        if (parameters != null)
                        {
                            foreach (SQLiteParameter param in parameters)
                            {
                                command.Parameters.Add(param);
                            }
                        }

                        var returnValue = command.ExecuteReader();

                        table.Load(returnValue);

                        returnValue.Close();
                        newConnection.Close();

                        return table;
                    }
                }
                catch (Exception ex)
                {
                    LogSQLDetails(sql, parameters);
                    LogManager.LogDebug(ex);

                    return null;
                }
            }
        }

        public static DataTable GetDataTable(string connectionString, string sql)
        {
            return GetDataTable(connectionString, sql, null);
        }

        public static int Insert(string connectionString, string tableName, Dictionary<string, string> data)
        {
            var columns = string.Empty;
            var values = string.Empty;
            var parameters = new List<SQLiteParameter>();

            foreach (var keyValue in data)
            {
                columns += $" {keyValue.Key},";
                values += " ?,";
                parameters.Add(new SQLiteParameter($"@p{parameters.Count}", keyValue.Value));
            }

            // Drops the trailing comma left by the loop from each list.
            columns = columns.Substring(0, columns.Length - 1);
            values = values.Substring(0, values.Length - 1);

            return ExecuteNonQuery(connectionString,
                $"insert into {tableName}({columns}) values({values});", parameters.ToArray());
        }

        public static void IntegrityCheckAndReindex(string connectionString, bool cache, Action<string> report)
        {
            string? dataSourcePath = new SQLiteConnectionStringBuilder(connectionString)?.DataSource;
            if (string.IsNullOrEmpty(dataSourcePath) || !File.Exists(dataSourcePath))
            {
                report.Invoke($"File does not exist ({dataSourcePath})");
                return;
            }

            using SQLiteConnection newConnection = new SQLiteConnection(connectionString);
            try
            {
                report.Invoke("PRAGMA integrity_check;");
                // The reader runs on newConnection; ExecuteReader opens it and the using disposes
                // it.
                var returnValue = ExecuteReader(newConnection, "PRAGMA integrity_check;", null);
                bool hasError = false;

                if (returnValue != null)
                {
                    bool isFirstRow = true;
                    while (returnValue.Read())
                    {
                        string columnValue = returnValue.GetString(0);
                        if (isFirstRow)
                        {
                            isFirstRow = false;
                            // SQLite returns a single 'ok' row for a sound file. Any other first
                            // row starts a list of problems: a separator is reported once, and
                            // then every row, the first included, is echoed.
                            if (columnValue == "ok")
                            {
                                break;
                            }
                            report.Invoke("======================");
                        }
                        hasError = true;
                        report.Invoke(returnValue.GetString(0));
                    }

                    returnValue.Close();
                }
                
                // A blank line closes the problem list only when one was printed.
                if(hasError){
                    report.Invoke(string.Empty);
                }
            }
            catch (Exception ex)
            {
                report.Invoke(ex.Message);
            }

            try
            {
                report.Invoke("REINDEX DatabaseInfo;");
                // rethrow is true so the error reaches this catch and its message is reported
                // instead of only being logged.
                ExecuteNonQuery(connectionString, "REINDEX DatabaseInfo;", true);
            }
            catch (Exception ex)
            {
                report.Invoke(ex.Message);
            }

            try
            {
                report.Invoke("REINDEX Connections;");
                ExecuteNonQuery(connectionString, "REINDEX Connections;", true);
            }
            catch (Exception ex)
            {
                report.Invoke(ex.Message);
            }

            // Without cache, the method returns before the Properties reindex and the closing
            // blank line.
            if (!cache)
            {
                return;
            }

            try
            {
                report.Invoke("REINDEX Properties;");
                ExecuteNonQuery(connectionString, "REINDEX Properties;", true);
            }
            catch (Exception ex)
            {
                report.Invoke(ex.Message);
            }

            report.Invoke(string.Empty);
        }

        /// <summary>
        /// True only when the path begins with '/Volumes'. Any other path, or an empty one, counts
        /// as not on a network drive.
        /// </summary>
        public static bool IsNetworkDrive(string? path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            return path.StartsWith("/Volumes");
        }

        /// <summary>
        /// Tries to open the file with no password. Any error message from TestConnection counts as
        /// protected, so a damaged or non-SQLite file also returns true. Empty or missing paths
        /// give false.
        /// </summary>
        public static bool IsPasswordProtected(string? path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            if (!File.Exists(path))
            {
                return false;
            }

            return !string.IsNullOrEmpty(TestConnection(path, string.Empty, false));
        }

        /// <summary>
        /// Empty or missing paths count as valid, so a password is rejected only when the file
        /// exists and TestConnection returns an error opening it with that password.
        /// </summary>
        public static bool IsValidPassword(string? path, string password)
        {
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }

            if (!File.Exists(path))
            {
                return true;
            }

            return string.IsNullOrEmpty(TestConnection(path, password, false));
        }

        /// <summary>
        /// The analysis of the data source whose engine's security provider the views hand in.
        /// </summary>
        public static void PerformCacheAnalysis(string connectionString, bool cache, Action<string> report, ConnectionEngine.SecurityProviderEngine securityProvider)
        {
            // Forwards to the data-source overload with the engine's data source.
            PerformCacheAnalysis(connectionString, cache, report, securityProvider.Engine.DataSource);
        }

        /// <summary>
        /// Writes a plain-text diagnostic report. It starts with the row count and version, and for
        /// a cache database adds the DatabaseInfo cache fields, a Properties listing and a write
        /// test. It then lists every connection with its decrypted name, group and type, and ends
        /// with the SQLite assemblies loaded in the process. Most sections catch their own errors
        /// and report the message, so later sections still run.
        /// </summary>
        public static void PerformCacheAnalysis(string connectionString, bool cache, Action<string> report, BaseConnectionDataSource dataSource)
        {
            report.Invoke("Information");
            report.Invoke("===========");

            // object? avoids an unboxing cast for the long from count(*) and for whatever
            // DatabaseInfo holds; a null result leaves the field empty after the label.
            report.Invoke("Connections rows : " + ExecuteScalar<object?>(connectionString, "select count(*) from Connections;")?.ToString());
            report.Invoke("Database version : " + ExecuteScalar<object?>(connectionString, "select DatabaseVersion from DatabaseInfo;")?.ToString());

            if(cache)
            {
                report.Invoke("CacheID : " + ExecuteScalar<object?>(connectionString, "select CacheID from DatabaseInfo;")?.ToString());
                report.Invoke("Offline expiry date : " + ExecuteScalar<object?>(connectionString, "select Expiration from DatabaseInfo;")?.ToString());

                string? settings = ExecuteScalar<string?>(connectionString, "select Settings from DatabaseInfo;");
                if(!string.IsNullOrEmpty(settings))
                {
                    settings = StringUtils.Trunc(settings!, 24, true);
                }
                report.Invoke("Settings : " + settings);
            }

            // Filled by the listing below; the write test uses it to pick an existing key.
            Dictionary<string, string> properties = new Dictionary<string, string>();
            if (cache)
            {
                using (SQLiteConnection newConnection = new SQLiteConnection(connectionString))
                {
                    try
                    {
                        report.Invoke(string.Empty);
                        report.Invoke("Properties");
                        report.Invoke("==========");
                        report.Invoke(string.Format("{0,-30} {1}", "Key", "Value"));
                        report.Invoke(string.Format("{0,-30} {1}", new string('-', 30), new string('-', 60)));

                        var returnValue = ExecuteReader(newConnection, "select * from Properties order by 1;", null);

                        while (returnValue!.Read())
                        {
                            string propertyKey = returnValue.GetString(0);
                            string value = returnValue.GetString(1);
                            properties.Add(propertyKey, value);

                            // Long values are cut for display only, and the dictionary keeps the
                            // full value. An 80-character value shows as its first 50 characters
                            // plus '...', 53 in all.
                            if(value.Length > 50)
                            {
                                value = value.Substring(0, 50) + "...";
                            }

                            report.Invoke(string.Format("{0,-30} {1}", propertyKey, value));
                        }
                    }
                    catch (Exception ex)
                    {
                        report.Invoke(ex.Message);
                    }
                }

                report.Invoke(string.Empty);
                report.Invoke("Properties Write Test");
                report.Invoke("=====================");

                // With at least one property, the key enumerated first is written back with its
                // own value, so the stored data does not change. With none, a temporary
                // 'myKey'='test' row is written and then deleted.
                var key = properties.Keys.FirstOrDefault();
                try
                {
                    string value = "test";
                    bool noKey = false;
                    if (string.IsNullOrEmpty(key))
                    {
                        noKey = true;
                        key = "myKey";
                    } else
                    {
                        value = properties[key];
                    }

                    SQLiteParameter[] parameters = new[]
                    {
                        new SQLiteParameter("@Key", key),
                        new SQLiteParameter("@Value", value)
                    };
                    // rethrow true makes any write failure show up as the reported message instead
                    // of 'Successful'.
                    ExecuteNonQuery(connectionString, "replace into [Properties] ([Key], [Value]) values (?, ?);", parameters, true);
                    if(noKey)
                    {
                        var parametersForDelete = new[]
                        {
                            new SQLiteParameter("@Key", key)
                        };
                        ExecuteNonQuery(connectionString, "delete from [Properties] where [Key] = ?;", parametersForDelete, true);
                    }
                    report.Invoke("Successful");
                }
                catch (Exception ex)
                {
                    report.Invoke(ex.Message);
                }
            }

            try
            {
                report.Invoke(string.Empty);
                report.Invoke("Sessions");
                report.Invoke("========");

                DataTable dt = GetDataTable(connectionString, "select * from Connections;");

                if(cache)
                {
                    report.Invoke(string.Format("{0,-36} {1,-16} {2, -32} {3,-32} {4,-10}", "Id", "Connection type", "Name", "Group",
                        "Action"));
                    report.Invoke(string.Format("{0,-36} {1,-16} {2, -32} {3,-32} {4,-10}", new string('-', 36),
                        new string('-', 16), new string('-', 32), new string('-', 32), new string('-', 10)));
                } else
                {
                    report.Invoke(string.Format("{0,-36} {1,-16} {2, -32} {3,-32}", "Id", "Connection type", "Name", "Group"));
                    report.Invoke(string.Format("{0,-36} {1,-16} {2, -32} {3,-32}", new string('-', 36),
                        new string('-', 16), new string('-', 32), new string('-', 32)));
                }

                var rows = dt.Rows;

                // Settings are loaded if needed and the security provider initialized before rows
                // are read, because each row's XML may be encrypted and is decrypted with the
                // current provider, keyed by the row's Id.
                ConnectionEngine engine = dataSource.Engine;
                if (!engine.IsDataSourceSettingsLoaded)
                {
                    dataSource.LoadDataSourceSettings();
                }

                engine.SecurityProvider.Initialize();

                ISecurityProvider? sp = engine.SecurityProvider.Current;

                foreach (DataRow row in rows)
                {
                    // Column 0 holds the Id, column 1 the XML, and column 2, read only for cache,
                    // the action status.
                    string id = row[0].ToString()!;
                    string actionStatus = cache ? row[2].ToString()! : string.Empty;
                    string name = string.Empty;
                    string group = string.Empty;
                    string connectionType = string.Empty;

                    string xml = row[1].ToString()!;
                    if (!string.IsNullOrEmpty(xml))
                    {
                        XmlDocument doc = new XmlDocument();
                        if (sp != null)
                        {
                            // With a provider present, the Id must parse as a GUID; otherwise
                            // Guid.Parse throws and the catch ends the whole Sessions section.
                            xml = sp.Decrypt(dataSource, Guid.Parse(id), xml);
                        }

                        doc.LoadXml(xml);

                        // Missing elements become empty strings so the row can still be formatted.
                        name = GetElementValueByName(doc, "Name") ?? string.Empty;
                        group = GetElementValueByName(doc, "Group") ?? string.Empty;
                        connectionType = GetElementValueByName(doc, "ConnectionType") ?? string.Empty;
                    }

                    report.Invoke(string.Format("{0,-36} {1,-16} {2, -32} {3,-20} {4,-10}", id, StringUtils.Trunc(connectionType, 16, true),  StringUtils.Trunc(name, 32, true),
                        StringUtils.Trunc(group, 32, true), actionStatus));
                }
            }
            catch (Exception e)
            {
                report.Invoke(e.Message);
            }

            report.Invoke(string.Empty);
            report.Invoke("Loaded Assemblies");
            report.Invoke("=================");
            // Selects loaded assemblies whose full name contains 'Sqlite' in any case. When
            // Location is empty the path comes from CodeBase: slashes become backslashes and the
            // resulting 'file:' prefix with three backslashes is removed. Only the first
            // space-separated token of the file version is kept. Assemblies from the global cache
            // sort first, then by path.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                                      .Where(a => a.FullName.IndexOf("Sqlite", StringComparison.OrdinalIgnoreCase) >= 0)
                                      .Select(
                                          l => new
                                              {
                                                  Location = !string.IsNullOrEmpty(l.Location) ? l.Location : l.CodeBase.Replace("/", "\\").Replace("file:\\\\\\", string.Empty),
                                                  l.GlobalAssemblyCache,
                                                  l.ImageRuntimeVersion,
                                                  FileVersion =  FileVersionInfo.GetVersionInfo(string.IsNullOrEmpty(l.Location) ? l.CodeBase.Replace("/", "\\").Replace("file:\\\\\\", string.Empty) : l.Location).FileVersion.Split(
                                                      ' ')
                                                                               .FirstOrDefault()
                                              })
                                      .OrderBy(l => !l.GlobalAssemblyCache)
                                      .ThenBy(l => l.Location)
                                      .ToList();

            report.Invoke(string.Format("{0,-14} {1,-12} {2}", "Assembly Cache", "File Version", "File"));
            // The separator under File is as wide as the longest path; DefaultIfEmpty(0) makes it
            // empty when no assembly matched.
            report.Invoke(string.Format("{0,-14} {1,-12} {2}", new string('-', 14), new string('-', 12),
                                        new string('-', assemblies.Select(t => t.Location.Length).DefaultIfEmpty(0).Max())));

            foreach (var assembly in assemblies)
            {
                report.Invoke(string.Format("{0,-14} {1,-12} {2}",
                                            assembly.GlobalAssemblyCache,
                                            assembly.FileVersion,
                                            assembly.Location));
            }

            report.Invoke(string.Empty);
        }

        public static void PrepareDbCommand(System.Data.IDbCommand dbCommand)
        {
            if (dbCommand.Parameters.Count == 0)
            {
                return;
            }
            
            string commandText = dbCommand.CommandText;
            foreach (System.Data.IDbDataParameter parameter in dbCommand.Parameters)
            {
                commandText = StringUtils.ReplaceFirst(commandText, "?", parameter.ParameterName);
            }

            dbCommand.CommandText = commandText;
        }

        /// <summary>
        /// Exits the read lock only if the current thread holds one, so it does nothing when no
        /// read-locked reader was taken. Each call releases one hold taken by
        /// ExecuteReaderReadLock.
        /// </summary>
        public static void ReleaseReadLock()
        {
            if (readerWriterLock.IsReadLockHeld)
            {
                readerWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Moves the password out of the connection string and applies it with
        /// SQLiteConnection.SetPassword on a connection built from the rest; that connection is not
        /// opened here. No password means nothing to set, and the method returns true. Any failure
        /// returns false.
        /// </summary>
        public static bool SetPassword(string connectionString)
        {
            var connectionStringBuilder = new SQLiteConnectionStringBuilder(connectionString);

            var password = connectionStringBuilder.Password;
            connectionStringBuilder.Password = null;
            
            if (string.IsNullOrEmpty(password))
            {
                return true;
            }

            using (var cnn = new SQLiteConnection(connectionStringBuilder.ConnectionString))
            {
                try
                {
                    cnn.SetPassword(password);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks whether the file opens with the given password by running a query that needs no
        /// user table; variables in the path are expanded first. Returns an empty string on success
        /// and the exception message otherwise. The query's result, including default when
        /// sqlite_master has no rows, is ignored.
        /// </summary>
        public static string TestConnection(string? dbFilename, string password, bool logError = true)
        {
            try
            {
                dbFilename = VariableManager.ExpandVariables(dbFilename);
                //Use a fake Sqlite query to test password is working. No need for a real table.
                ExecuteScalar<long>(GetConnectionString(dbFilename!, password), "SELECT 1 FROM sqlite_master limit 1;",
                    true, logError);

                return string.Empty;
            }
            catch (Exception ex)
            {
                if (logError)
                {
                    LogSQLDetails("SELECT 1 FROM sqlite_master limit 1;", null);
                    LogManager.LogDebug(ex);
                }

                return ex.Message;
            }
        }

        public static int Update(string? connectionString, string tableName, Dictionary<string, string> data,
            string where)
        {
            var @params = string.Empty;
            var parameters = new List<SQLiteParameter>();

            if (data.Count >= 1)
            {
                foreach (var keyValue in data)
                {
                    @params += $" {keyValue.Key} = ?,";
                    parameters.Add(new SQLiteParameter($"@p{parameters.Count}", keyValue.Value));
                }

                @params = @params.Substring(0, @params.Length - 1);
            }

            return ExecuteNonQuery(connectionString,
                $"update {tableName} set {@params} where {where};", parameters.ToArray());
        }

        /// <summary>
        /// Reports the path, then the size before and after VACUUM. Sizes are bytes divided twice
        /// by 1024, so 5,242,880 bytes shows as '5.00 MB'. A missing file is reported and nothing
        /// runs. Because rethrow is true, a failed VACUUM is reported through the catch and the
        /// second size is skipped.
        /// </summary>
        public static void Vacuum(string connectionString, Action<string> report)
        {
            string dataSourcePath = new SQLiteConnectionStringBuilder(connectionString).DataSource;
            if (string.IsNullOrEmpty(dataSourcePath) || !File.Exists(dataSourcePath))
            {
                report.Invoke($"File does not exist ({dataSourcePath})");
                return;
            }

            try
            {
                report.Invoke(dataSourcePath);
                var size = FileUtils.GetFileSize(dataSourcePath) / 1024.0 / 1024.0;
                report.Invoke($"Size: {size:N2} MB");
                report.Invoke("VACUUM;");
                ExecuteNonQuery(connectionString, "VACUUM;", true);
                size = FileUtils.GetFileSize(dataSourcePath) / 1024.0 / 1024.0;
                report.Invoke($"Size: {size:N2} MB");
            }
            catch (Exception ex)
            {
                report.Invoke(ex.Message);
            }

            report.Invoke(string.Empty);
        }

        /// <summary>
        /// Returns the inner XML of the first element with this tag anywhere in the document, or
        /// null when there is none. InnerXml keeps child markup and escaped entities as they stand.
        /// </summary>
        private static string? GetElementValueByName(XmlDocument doc, string name)
        {
            var values = doc.GetElementsByTagName(name);
            
            if (values.Count > 0)
            {
                return values[0]!.InnerXml;
            }

            return null;
        }

        /// <summary>
        /// Writes only when profiling is on: first the SQL, then each parameter as name:value
        /// joined by newlines, both tagged with the thread id.
        /// </summary>
        private static void LogSQLDetails(string sql, SQLiteParameter[] parameters)
        {
            if (!ProfileService.IsEnabled) return;
            
            ProfileService.LogDebug(DebugStopwatchManager.AppendThreadId(sql), ProfilerLevel.Narration);

            if (parameters != null && !parameters.IsNullOrEmpty())
            {
                ProfileService.LogDebug(DebugStopwatchManager.AppendThreadId(
                    parameters
                    .Select(p => $"{p.ParameterName}:{p.Value}")
                    .Aggregate((n, p) => n + "\n" + p)
                ), ProfilerLevel.Narration);
            }
        }

        /// <summary>
        /// Runs the function under the shared read lock. With exit false the lock stays held on
        /// return; ExecuteReaderReadLock uses this so the reader is consumed under the lock until
        /// ReleaseReadLock.
        /// </summary>
        private static T ReadLock<T>(Func<T> function, bool exit = true)
        {
            try
            {
                readerWriterLock.EnterReadLock();
                return function();
            }
            finally
            {
                if (exit)
                {
                    readerWriterLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Runs the function under the write lock only when no reader is queued. If readers are
        /// waiting once the write lock is taken, it releases the lock, sleeps 10 ms and tries
        /// again, so queued readers go first. For example, two waiting readers delay the write by
        /// at least one 10 ms round. Each retry is a recursive call, one stack frame per round.
        /// </summary>
        private static T WriteLock<T>(Func<T> function)
        {
            try
            {
                readerWriterLock.EnterWriteLock();
                if (readerWriterLock.WaitingReadCount <= 0)
                {
                    return function();
                }
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }

            Thread.Sleep(10);
            return WriteLock(function);
        }
    }
}
#nullable disable
