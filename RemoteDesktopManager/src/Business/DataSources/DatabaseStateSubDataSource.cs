/*
 * Stores per-entry connection states (check-out, edit lock, running) as rows of a ConnectionState
 * table in the parent database data source, and reads them back. Every public method first returns
 * a neutral result (false or null) when the sub data source is not supported, when connection
 * states are disabled in the data source settings, or when the application is offline. Writes
 * insert one row per state, stamped with the current repository, user, machine and creation audit
 * fields. Releases delete the rows that match an entry and a state. CheckOut asks CheckOutExists
 * before inserting, and GetAllConnectionStates purges expired or old rows before listing what
 * remains for the current repository.
 */
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Collections.Generic;
using System.Data;
using Daldevel.Utils;
using Microsoft.Data.SqlClient;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Statements use positional ? placeholders, so each parameter array is built in the same order
    /// as the columns or conditions its SQL lists.
    /// </summary>
    public class DatabaseStateSubDataSource: StateSubDataSource
    {
        /// <summary>
        /// Null when the parent is not a DatabaseConnectionDataSource, since the as-cast yields
        /// null instead of throwing.
        /// </summary>
        private DatabaseConnectionDataSource DataSource => Parent as DatabaseConnectionDataSource;
        /// <summary>
        /// Ends a check-out by deleting every CheckOut row for the entry, whichever user or machine
        /// created it; returns true only when at least one row was removed.
        /// </summary>
        public override bool CheckIn(Guid connectionID)
        {
            if (!IsSupported) return false;
            return ReleaseConnectionState(connectionID, ConnectionStateType.CheckOut);
        }

        /// <summary>
        /// Records a check-out by the current user and machine. expirationDate may be null, and
        /// such a row stays current until released, because the existence checks treat a null
        /// expiry as never expiring.
        /// </summary>
        public override bool CheckOut(Connection connection, string comment, DateTime? expirationDate)
        {
            if (!IsSupported) return false;

            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates) return false;
            
            if (OfflineManager.IsOffline)
                return false;

            if (connection == null) return false;
            if (connection.ID == Guid.Empty) return false;

            // Any unexpired check-out row for this entry blocks a new one, and the caller gets
            // false, the same result as in the disabled or offline cases.
            if (CheckOutExists(connection.ID))
                return false;

            // A fresh row ID is generated on each call, and CreationDate is taken in UTC so it
            // matches the UTC comparisons made by the purge and the expiry checks.
            var args = new[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@ConnectionID", connection.ID),
                DataSource.CreateParameter("@RepositoryID", RepositoryManager.RepositoryID),
                DataSource.CreateParameter("@UserID", Context.User.UserID),
                DataSource.CreateParameter("@State", ConnectionStateType.CheckOut),
                DataSource.CreateParameter("@Comment", comment),
                DataSource.CreateParameter("@ExpirationDate", expirationDate),
                DataSource.CreateParameter("@MachineName", Environment.MachineName),
                DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                DataSource.CreateParameter("@CreationUsername", SecurityManager.CurrentWindowsUserName),
                DataSource.CreateParameter("@CreationLoggedUserName", DataSource.Context.User.CurrentLoggedUserName),
            };

            // Returns true once the insert runs, without checking the affected count; a database
            // exception is not caught here and reaches the caller.
            DataSource.ExecuteNonQuery($"INSERT INTO {DataSource.SQLTablePrefix}ConnectionState (ID, ConnectionID, RepositoryID, UserID, State, Comment, ExpirationDate, MachineName, CreationDate, CreationUsername, CreationLoggedUserName) VALUES (?,?,?,?,?,?,?,?,?,?,?)", args);
            return true;
        }
        
        /// <summary>
        /// Removes rows of every state type for the entry, across all users, machines and
        /// repositories, since the delete filters only on ConnectionID; returns true when at least
        /// one row was deleted.
        /// </summary>
        public override bool DeleteAllStatesFromConnection(Guid connectionID)
        {
            if (!IsSupported) return false;
            
            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates) return false;
            
            if (OfflineManager.IsOffline)
                return false;

            if (connectionID == Guid.Empty) return false;

            if (DataSource == null) return false;

            var args = new[]
            {
                DataSource.CreateParameter("@ConnectionID", connectionID),
            };

            return DataSource.ExecuteNonQuery($"delete from {DataSource.SQLTablePrefix}ConnectionState where ConnectionID = ?", args) > 0;
        }

        /// <summary>
        /// Returns null when states are unavailable. When the query fails it returns an array,
        /// possibly empty, because exceptions are only logged at debug level and the rows read so
        /// far are still returned.
        /// </summary>
        public override ConnectionStateInformation[] GetAllConnectionStates()
        {
            if (!IsSupported)
                return null;
            
            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
                return null;
            
            if (OfflineManager.IsOffline)
                return null;

            var result = new List<ConnectionStateInformation>();

            // {0} receives the table prefix through string.Format, and only the repository ID is a
            // bound parameter; ordering by ID, a random Guid per row, gives a repeatable order but
            // not a chronological one.
            const string s =
@"select ConnectionID, UserID, State, ExpirationDate, MachineName
from {0}ConnectionState
where RepositoryID = ?
order by ID";

            var args = new[]
            {
                DataSource.CreateParameter("@RepositoryID", RepositoryManager.RepositoryID),
            };

            try
            {
                // One connection serves both the purge and the read, so the listing sees the table
                // after the purge has run.
                using (var conn = DataSource.CreateDbConnection())
                {
                    DataSource.OpenConnection(conn);

                     // Purges rows for all repositories, not just the current one, when their
                     // expiry is in the past or their creation is more than 30 days old by
                     // database UTC time; for example, a check-out created 31 days ago with a null
                     // ExpirationDate is deleted here.
                     DataSource.ExecuteNonQuery(
                        $"delete from {DataSource.SQLTablePrefix}ConnectionState where ExpirationDate < {DataSource.SQLGetUtcDate} or CreationDate < {DataSource.SQLGetDateAdd("day", -30, DataSource.SQLGetUtcDate)};", conn);

                    using (IDataReader reader = DataSource.ExecuteReader(
                        string.Format(s, DataSource.SQLTablePrefix), conn, args))
                    {
                        while (reader.Read())
                        {
                            var info = new ConnectionStateInformation()
                            {
                                ConnectionID = DataReaderUtils.ReadGuid(reader, 0),
                                UserID = DataReaderUtils.ReadGuid(reader, 1),
                                State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 2),
                                ExpirationDate = DataReaderUtils.ReadNullableDateTime(reader, 3),
                                MachineName = DataReaderUtils.ReadString(reader, 4),
                            };

                            result.Add(info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Finds the newest unexpired check-out row of the entry. Any exception outside the row
        /// mapping is logged, and when canRetry is true the whole lookup runs once more with
        /// canRetry false, so there are at most two attempts; a second failure ends in null.
        /// </summary>
        public override ConnectionStateInformationDetail GetCheckOut(string connectionID, bool canRetry = true)
        {
            if (!IsSupported)
                return null;

            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
                return null;
            
            if (OfflineManager.IsOffline)
                return null;

            if (string.IsNullOrEmpty(connectionID)) return null;

            // {SQL-TOP} and {SQL-LIMIT} are replaced below with whatever the provider returns for
            // a one-row limit, and {0} later with the table prefix; combined with the descending
            // CreationDate order, this yields only the newest matching row.
            var sql =
                @"select {SQL-TOP} ConnectionID, RepositoryID, UserID, State, Comment, ExpirationDate, MachineName, CreationDate, CreationUsername, CreationLoggedUserName
from {0}ConnectionState
where ConnectionID = ? and State = ? and (ExpirationDate is null or ExpirationDate > ?)
order by CreationDate desc
{SQL-LIMIT}";


            // Bound in the order of the three ? marks: the entry, the CheckOut state, then the
            // current UTC time, which excludes expired rows while a null ExpirationDate still
            // counts as unexpired.
            var args = new[]
            {
                DataSource.CreateParameter("@ConnectionID", connectionID),
                DataSource.CreateParameter("@State", ConnectionStateType.CheckOut),
                DataSource.CreateParameter("@DateTimeUtcNow", DateTime.UtcNow),
            };


            //New to SQL Server 2005, replacing the use of TOP (https://msdn.microsoft.com/en-us/library/ms189463.aspx)
            //New to MySql (https://dev.mysql.com/doc/refman/8.0/en/select.html)
            //New to MariaDb (https://mariadb.com/kb/en/limit/)
            //Not standard, variable depending on the database provider.			
            sql = sql
                .Replace("{SQL-TOP}", DataSource.SQLTop(1))
                .Replace("{SQL-LIMIT}", DataSource.SQLLimit(1));

            try
            {
                using (var conn = DataSource.CreateDbConnection())
                {
                    DataSource.OpenConnection(conn);
                    using (IDataReader reader = DataSource.ExecuteReader(String.Format(sql, DataSource.SQLTablePrefix), conn, args))
                    {
                        // Only the first row is read; when none matches, control falls through to
                        // the final return null.
                        if (reader.Read())
                        {
                            try
                            {
                                return new ConnectionStateInformationDetail
                                {
                                    ConnectionID = DataReaderUtils.ReadGuid(reader, 0),
                                    RepositoryID = DataReaderUtils.ReadGuid(reader, 1),
                                    UserID = DataReaderUtils.ReadGuid(reader, 2),
                                    State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 3),
                                    Comment = DataReaderUtils.ReadString(reader, 4),
                                    ExpirationDate = DataReaderUtils.ReadNullableDateTime(reader, 5),
                                    MachineName = DataReaderUtils.ReadString(reader, 6),
                                    CreationDate = DataReaderUtils.ReadDateTime(reader, 7),
                                    CreationUsername = DataReaderUtils.ReadString(reader, 8),
                                    CreationLoggedUserName = DataReaderUtils.ReadString(reader, 9)
                                };
                            }
                            catch (Exception ex)
                            {
                                // A row that cannot be mapped is logged at debug level and treated
                                // as if no row existed, without a retry.
                                LogManager.LogDebug(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);

                if (canRetry)
                {
                    LogManager.LogError("Failed to get check out information. Retrying.");
                    return GetCheckOut(connectionID, false);
                }
            }

            return null;
        }
        /// <summary>
        /// Returns the newest LockEdit row of the entry, or null. The query does not filter on
        /// expiry, and exceptions from opening the connection or reading are not caught in this
        /// method.
        /// </summary>
        public override ConnectionStateInformationDetail GetLockEdit(string connectionID)
        {
            if (!IsSupported)
                return null;

            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
                return null;

            if (OfflineManager.IsOffline)
                return null;

            if (string.IsNullOrEmpty(connectionID))
                return null;

            var sql =
                @"select {SQL-TOP} ConnectionID, RepositoryID, UserID, State, MachineName, CreationDate, CreationUsername, CreationLoggedUserName
from {0}ConnectionState
where ConnectionID = ? and State = ?
order by CreationDate desc
{SQL-LIMIT}";

            var args = new[]
            {
                DataSource.CreateParameter("@ConnectionID", connectionID),
                DataSource.CreateParameter("@State", ConnectionStateType.LockEdit),
                DataSource.CreateParameter("@DateTimeUtcNow", DateTime.UtcNow),
            };


            //New to SQL Server 2005, replacing the use of TOP (https://msdn.microsoft.com/en-us/library/ms189463.aspx)
            //New to MySql (https://dev.mysql.com/doc/refman/8.0/en/select.html)
            //New to MariaDb (https://mariadb.com/kb/en/limit/)
            //Not standard, variable depending on the database provider.			
            sql = sql
                .Replace("{SQL-TOP}", DataSource.SQLTop(1))
                .Replace("{SQL-LIMIT}", DataSource.SQLLimit(1));

            using (var conn = DataSource.CreateDbConnection())
            {
                DataSource.OpenConnection(conn);

                using (IDataReader reader =
                       DataSource.ExecuteReader(String.Format(sql, DataSource.SQLTablePrefix), conn, args))
                {
                    if (reader.Read())
                    {
                        try
                        {
                            return new ConnectionStateInformationDetail
                            {
                                ConnectionID = DataReaderUtils.ReadGuid(reader, 0),
                                RepositoryID = DataReaderUtils.ReadGuid(reader, 1),
                                UserID = DataReaderUtils.ReadGuid(reader, 2),
                                State = DataReaderUtils.ReadEnum<ConnectionStateType>(reader, 3),
                                MachineName = DataReaderUtils.ReadString(reader, 4),
                                CreationDate = DataReaderUtils.ReadDateTime(reader, 5),
                                CreationUsername = DataReaderUtils.ReadString(reader, 6),
                                CreationLoggedUserName = DataReaderUtils.ReadString(reader, 7),
                            };
                        }
                        catch (Exception ex)
                        {
                            LogManager.LogDebug(ex);
                        }
                    }

                    // Reached both when no row exists and when mapping the row failed.
                    return null;
                }

            }
        }



        /// <summary>
        /// Marks the entry as being edited by inserting a LockEdit row that expires 20 minutes
        /// after creation; virtual group entries are never locked. No existing lock is looked for
        /// first, so repeated calls add further rows.
        /// </summary>
        public override bool LockEdit(Connection connection)
        {
            if (!IsSupported) 
                return false;

            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates) 
                return false;
            
            if (OfflineManager.IsOffline)
                return false;

            if (connection == null) return false;
            if (connection.ID == Guid.Empty) return false;

            if (connection.ConnectionType == ConnectionType.Group && connection.GroupDetails.IsVirtual)
                return false;

            // UTC, matching the UtcNow comparisons used elsewhere; for example, a lock taken at
            // 10:00 UTC carries an expiry of 10:20 UTC.
            var expirationDate = DateTime.UtcNow.AddMinutes(20);

            var args = new[]
            {
                DataSource.CreateParameter("@ID", Guid.NewGuid()),
                DataSource.CreateParameter("@ConnectionID", connection.ID),
                DataSource.CreateParameter("@RepositoryID", RepositoryManager.RepositoryID),
                DataSource.CreateParameter("@UserID", Context.User.UserID),
                DataSource.CreateParameter("@State", ConnectionStateType.LockEdit),
                DataSource.CreateParameter("@ExpirationDate", expirationDate),
                DataSource.CreateParameter("@MachineName", Environment.MachineName),
                DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                DataSource.CreateParameter("@CreationUsername", SecurityManager.CurrentWindowsUserName),
                DataSource.CreateParameter("@CreationLoggedUserName", DataSource.Context.User.CurrentLoggedUserName),
            };

            try
            {
                // A SqlException that ErrorManager.IsSQLException matches to error number 547 is
                // treated as success; any other SqlException, and any exception of another type,
                // reaches the caller.
                DataSource.ExecuteNonQuery($"INSERT INTO {DataSource.SQLTablePrefix}ConnectionState (ID, ConnectionID, RepositoryID, UserID, State, ExpirationDate, MachineName, CreationDate, CreationUsername, CreationLoggedUserName) VALUES (?,?,?,?,?,?,?,?,?,?)", args);
            }
            catch (SqlException ex)
            {
                // SQLSERVER
                if (ErrorManager.IsSQLException(ex, new[] { 547 }))
                {
                    return true;
                }

                throw;
            }

            return true;
        }


        /// <summary>
        /// Removes only the Running rows of the entry created by the current user on this machine,
        /// so other users' and machines' running states are kept; returns true whenever the delete
        /// executes, even if no row matched.
        /// </summary>
        public override bool MarkAsClosed(Guid connectionID)
        {
            if (!IsSupported)
                return false;

            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates) 
                return false;

            if (OfflineManager.IsOffline)
                return false;

            if (connectionID == Guid.Empty) return false;


            var args = new[]
            {
                DataSource.CreateParameter("@ConnectionID", connectionID),
                DataSource.CreateParameter("@State", ConnectionStateType.Running),
                DataSource.CreateParameter("@UserID", Context.User.UserID),
                DataSource.CreateParameter("@MachineName", Environment.MachineName)
            };

            var sql = $@"delete from {DataSource.SQLTablePrefix}ConnectionState
where ConnectionID = ? and State = ? and UserID = ? and MachineName = ?";

            DataSource.ExecuteNonQuery(sql, args);
            return true;
        }

        /// <summary>
        /// Unlike MarkAsClosed, removes the Running rows of the entry for every user and machine,
        /// and returns true only if at least one was deleted.
        /// </summary>
        public override bool MarkAsClosedRunnings(Guid connectionID)
        {
            if (!IsSupported)
                return false;
            
            return ReleaseConnectionState(connectionID, ConnectionStateType.Running);
        }

        /// <summary>
        /// Removes every LockEdit row of the entry, whoever created it.
        /// </summary>
        public override bool ReleaseLockEdit(Guid connectionID)
        {
            if (!IsSupported) 
                return false;

            return ReleaseConnectionState(connectionID, ConnectionStateType.LockEdit);
        }

        /// <summary>
        /// True when at least one CheckOut row of the entry has a null or future expiry; a null
        /// result from ExecuteScalar means no row matched. Being virtual, this check can be
        /// replaced by a derived source, and CheckOut relies on whatever it returns.
        /// </summary>
        protected virtual bool CheckOutExists(Guid connectionID)
        {
            if (!IsSupported)
                return false;

            if (connectionID == Guid.Empty) return false;

            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates)
                return false;
            
            if (OfflineManager.IsOffline)
                return false;

            var args = new[]
            {
                DataSource.CreateParameter("@ConnectionID", connectionID),
                DataSource.CreateParameter("@State", ConnectionStateType.CheckOut),
                DataSource.CreateParameter("@DateTimeUtcNow", DateTime.UtcNow),
            };

            return DataSource.ExecuteScalar<object>($"select 1 from {DataSource.SQLTablePrefix}ConnectionState where ConnectionID = ? and State = ? and (ExpirationDate is null or ExpirationDate > ?)", args) != null;
        }

        /// <summary>
        /// Shared delete behind CheckIn, MarkAsClosedRunnings and ReleaseLockEdit. It repeats their
        /// guards, then deletes rows matching the entry and state with no user, machine or
        /// repository filter; an affected-row count above zero becomes the result.
        /// </summary>
        private bool ReleaseConnectionState(Guid connectionID, ConnectionStateType stateType)
        {
            if (!IsSupported) 
                return false;

            if (!DataSource.Context.DataSourceSettings.AllowConnectionStates) 
                return false;
            
            if (OfflineManager.IsOffline)
                return false;

            if (connectionID == Guid.Empty) return false;

            if (DataSource == null) return false;

            var args = new[]
            {
                DataSource.CreateParameter("@ConnectionID", connectionID),
                DataSource.CreateParameter("@State", stateType),
            };

            return DataSource.ExecuteNonQuery($"delete from {DataSource.SQLTablePrefix}ConnectionState where ConnectionID = ? and State = ?", args) > 0;
        }

    }

    
}
