/*
 * Keeps connection and vault access requests in the AccessRequest and RepositoryAccessRequest
 * tables, and holds shared database helpers for the rest of the partial class. Requests are
 * created, approved, denied, locked, unlocked and given a new status through parameterized SQL.
 * Each statement has positional ? placeholders, and PrepareDbCommand renames them in
 * parameter-array order. For connection requests, most updates match the request ID against both
 * ID and ParentID, so a parent request and its linked child rows change together. Vault approval
 * runs in a transaction that also marks the requesting user as a member of the vault. The helpers
 * convert GUIDs for the database, open connections, read strings and version stamps, and fetch
 * roaming settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

// ReSharper disable once InconsistentNaming
public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
{
    #region "public method"

    /// <summary>
    /// Inserts the primary request first and then each linked request as its own row, so a group is
    /// just several rows whose ParentID values the caller has already set. Every new row starts
    /// unlocked (Locked = 0), whatever the entity holds.
    /// </summary>
    public override void CreateAccessRequest(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedAccessRequests = null)
    {
        // ReSharper disable once InconsistentNaming
        void CreateRequest(AccessRequestEntity request)
        {
            // A null primary request or a null entry in the linked array is skipped silently, so
            // the other requests are still inserted.
            if (request is null)
                return;

            // The order of this array must match the column list in the INSERT, because
            // PrepareDbCommand swaps each ? for the next parameter name in turn.
            var parameters = new[]
            {
                CreateParameter("@ID", GetGuidDBValue(request.ID)),
                CreateParameter("@ConnectionID", GetGuidDBValue(request.ConnectionID)),
                CreateParameter("@RequestedAction", (int)request.RequestedAction),
                CreateParameter("@RequestMessage", request.RequestMessage),
                CreateParameter("@RequestedDate", request.RequestedDate),
                CreateParameter("@RequestedExpirationDate", request.RequestedExpirationDate),
                CreateParameter("@RequestedUserID", GetGuidDBValue(request.RequestedUserID)),
                CreateParameter("@RequestedUserName", request.RequestedUserName),
                CreateParameter("@RequestedLoggedUserName", request.RequestedLoggedUserName),
                CreateParameter("@RequestedToID", request.RequestedToID),
                CreateParameter("@Status", (int)request.Status),
                CreateParameter("@Locked", 0),
                CreateParameter("@ConnectionNameResolved", request.ConnectionNameResolved),
                CreateParameter("@ConnectionGroupResolved", request.ConnectionGroupResolved),
                CreateParameter("@RequestedDuration", request.RequestedDuration),
                CreateParameter("@CreationDate", request.CreationDate),
                CreateParameter("@ParentID", GetGuidDBValue(request.ParentID)),
                CreateParameter("@ConnectionType", (int)request.ConnectionType),
                CreateParameter("@ConnectionSubType", request.ConnectionSubType),
                CreateParameter("@RequestedPermissionSetID", GetGuidDBValue(request.RequestedPermissionSetID)),
                CreateParameter("@RequestedPermissionSetName", request.RequestedPermissionSetName)
            };

            ExecuteNonQuery(string.Format("INSERT INTO {0}AccessRequest (ID, ConnectionID, RequestedAction, RequestMessage, RequestedDate, RequestedExpirationDate, RequestedUserID, RequestedUserName, RequestedLoggedUserName, RequestedToID, Status, Locked, ConnectionNameResolved, ConnectionGroupResolved, RequestedDuration, CreationDate, ParentID, ConnectionType, ConnectionSubType, RequestedPermissionSetID, RequestedPermissionSetName) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", this.SQLTablePrefix), parameters);
        }
        
        // The primary request is written before the linked ones.
        CreateRequest(accessRequest);
        linkedAccessRequests?.ForEach(CreateRequest);
    }

    /// <summary>
    /// Inserts one vault access request. There are no linked requests here, and the row starts
    /// unlocked.
    /// </summary>
    public override void CreateVaultAccessRequest(RepositoryAccessRequestEntity accessRequest)
    {
        if (accessRequest is null)
            return;

        // The parameter is named @ConnectionID but is bound to the RepositoryID column, because
        // its position in the array decides which column it fills.
        var parameters = new[]
        {
            CreateParameter("@ID", GetGuidDBValue(accessRequest.ID)),
            CreateParameter("@ConnectionID", GetGuidDBValue(accessRequest.RepositoryID)),
            CreateParameter("@RequestMessage", accessRequest.RequestMessage),
            CreateParameter("@RequestedDate", accessRequest.RequestedDate),
            CreateParameter("@RequestedExpirationDate", accessRequest.RequestedExpirationDate),
            CreateParameter("@RequestedUserID", GetGuidDBValue(accessRequest.RequestedUserID)),
            CreateParameter("@RequestedUserName", accessRequest.RequestedUserName),
            CreateParameter("@RequestedLoggedUserName", accessRequest.RequestedLoggedUserName),
            CreateParameter("@Status", (int)accessRequest.Status),
            CreateParameter("@Locked", 0),
            CreateParameter("@RequestedDuration", accessRequest.RequestedDuration),
            CreateParameter("@CreationDate", accessRequest.CreationDate)
        };

        ExecuteNonQuery(string.Format("INSERT INTO {0}RepositoryAccessRequest (ID, RepositoryID, RequestMessage, RequestedDate, RequestedExpirationDate, RequestedUserID, RequestedUserName, RequestedLoggedUserName, Status, Locked, RequestedDuration, CreationDate) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// Closes the request with the approval details. The approver ID and logged-in name come from
    /// the current context user, not from the entity.
    /// </summary>
    public override void ApproveAccessRequest(Guid id, string authorizedUserName, AccessRequestEntity accessRequest)
    {
        // The same id fills both @ID and @ParentID, so the approval also reaches every child row
        // linked to this request.
        var parameters = new[]
        {
            CreateParameter("@Status", (int)AccessRequestStatus.Closed),
            CreateParameter("@AuthorizationDate", accessRequest.AuthorizationDate),
            CreateParameter("@AuthorizationMessage", accessRequest.AuthorizationMessage),
            CreateParameter("@AuthorizationExpirationDate", accessRequest.AuthorizationExpirationDate),
            CreateParameter("@AuthorizedUserID", GetGuidDBValue(this.Context.User.UserID)),
            CreateParameter("@AuthorizedUserName", authorizedUserName),
            CreateParameter("@AuthorizedLoggedUserName", this.Context.User.CurrentLoggedUserName),
            CreateParameter("@AuthorizedAction", accessRequest.AuthorizedAction == null ? null : (int?)accessRequest.AuthorizedAction),
            CreateParameter("@AuthorizedPermissionSetID", GetGuidDBValue(accessRequest.AuthorizedPermissionSetID)),
            CreateParameter("@AuthorizedPermissionSetName", accessRequest.AuthorizedPermissionSetName),
            CreateParameter("@ID", GetGuidDBValue(id)),
            CreateParameter("@ParentID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}AccessRequest SET Status = ?, AuthorizationDate = ?, AuthorizationMessage = ?, AuthorizationExpirationDate = ?, AuthorizedUserID = ?, AuthorizedUserName = ?, AuthorizedLoggedUserName = ?, AuthorizedAction = ?, AuthorizedPermissionSetID = ?, AuthorizedPermissionSetName = ? WHERE ID = ? OR ParentID = ?", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// Updates the vault request and the vault membership in one database transaction. When
    /// CreateDbConnection gives no connection, the method returns without doing anything or raising
    /// an error.
    /// </summary>
    public override void ApproveVaultAccessRequest(Guid id, string authorizedUserName, RepositoryAccessRequestEntity accessRequest, Server.Managers.Pam.Enums.PamRoleType pamRoleToGrant = Server.Managers.Pam.Enums.PamRoleType.Unknown)
    {
        using var dbConnection = CreateDbConnection();
        if (dbConnection is null)
            return;

        OpenConnection(dbConnection);
        // The connection must be open before BeginTransaction, which is why OpenConnection comes
        // first.
        using var dbTransaction = dbConnection.BeginTransaction();

        try
        {
            var parameters = new[]
            {
                CreateParameter("@Status", (int)AccessRequestStatus.Closed),
                CreateParameter("@AuthorizationDate", accessRequest.AuthorizationDate),
                CreateParameter("@AuthorizationMessage", accessRequest.AuthorizationMessage),
                CreateParameter("@AuthorizationExpirationDate", accessRequest.AuthorizationExpirationDate),
                CreateParameter("@AuthorizedUserID", GetGuidDBValue(this.Context.User.UserID)),
                CreateParameter("@AuthorizedUserName", authorizedUserName),
                CreateParameter("@AuthorizedLoggedUserName", this.Context.User.CurrentLoggedUserName),
                CreateParameter("@ID", GetGuidDBValue(id))
            };

            // This overload takes the transaction, so the status change is rolled back if any
            // later step throws.
            ExecuteNonQuery(string.Format("UPDATE {0}RepositoryAccessRequest SET Status = ?, AuthorizationDate = ?, AuthorizationMessage = ?, AuthorizationExpirationDate = ?, AuthorizedUserID = ?, AuthorizedUserName = ?, AuthorizedLoggedUserName = ? WHERE ID = ?", this.SQLTablePrefix), dbTransaction, parameters);

            // RepositoryID holds the vault ID in a form that ToGuid turns into a Guid for the
            // lookup of vault users.
            var vaultId = accessRequest.RepositoryID.ToGuid();
            var repositoryUsers = Security.GetRepositoryUsers(vaultId)?.ToList();
            if (repositoryUsers != null)
            {
                // The UserId is compared as a string with RequestedUserID, so both must be in the
                // same GUID string format for a match. If no entry matches, membership is left as
                // it is and the request is still closed.
                var index = repositoryUsers.FindIndex(a => a.RepositoryId == vaultId && a.UserId.ToString() == accessRequest.RequestedUserID);
                if (index >= 0)
                {
                    repositoryUsers[index].IsMember = true;
                    // Role entries are filtered out, so only the user entries, including the one
                    // just changed, are written back.
                    Security.UpdateRepositoryUsers(vaultId, repositoryUsers.Where(r => !r.IsRole));
                }
            }

            dbTransaction.Commit();
        }
        catch (Exception)
        {
            // The exception is rethrown after the rollback, so the caller sees the failed approval.
            Rollback(dbTransaction);
            throw;
        }
    }

    /// <summary>
    /// Marks the request and its linked child rows as Denied. The authorization date is the current
    /// UTC time, not a date taken from the entity.
    /// </summary>
    public override void DenyAccessRequest(Guid id, string authorizedUserName, AccessRequestEntity accessRequest)
    {
        var parameters = new[]
        {
            CreateParameter("@Status", (int)AccessRequestStatus.Denied),
            CreateParameter("@AuthorizationDate", DateTime.UtcNow),
            CreateParameter("@AuthorizationMessage", accessRequest.AuthorizationMessage),
            CreateParameter("@AuthorizedUserID", GetGuidDBValue(this.Context.User.UserID)),
            CreateParameter("@AuthorizedUserName", authorizedUserName),
            CreateParameter("@AuthorizedLoggedUserName", this.Context.User.CurrentLoggedUserName),
            CreateParameter("@ID", GetGuidDBValue(id)),
            CreateParameter("@ParentID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}AccessRequest SET Status = ?, AuthorizationDate = ?, AuthorizationMessage = ?, AuthorizedUserID = ?, AuthorizedUserName = ?, AuthorizedLoggedUserName = ? WHERE ID = ? OR ParentID = ?", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// Vault version of the deny, matching on ID only, since vault requests have no ParentID column
    /// here.
    /// </summary>
    public override void DenyVaultAccessRequest(Guid id, string authorizedUserName, RepositoryAccessRequestEntity accessRequest)
    {
        var parameters = new[]
        {
            CreateParameter("@Status", (int)AccessRequestStatus.Denied),
            CreateParameter("@AuthorizationDate", DateTime.UtcNow),
            CreateParameter("@AuthorizationMessage", accessRequest.AuthorizationMessage),
            CreateParameter("@AuthorizedUserID", GetGuidDBValue(this.Context.User.UserID)),
            CreateParameter("@AuthorizedUserName", authorizedUserName),
            CreateParameter("@AuthorizedLoggedUserName", this.Context.User.CurrentLoggedUserName),
            CreateParameter("@ID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}RepositoryAccessRequest SET Status = ?, AuthorizationDate = ?, AuthorizationMessage = ?, AuthorizedUserID = ?, AuthorizedUserName = ?, AuthorizedLoggedUserName = ? WHERE ID = ?", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// Inserts already-authorized rows directly, with both the requested and the authorized fields
    /// filled, so no separate approval step is needed. It returns true whenever no exception
    /// escapes.
    /// </summary>
    public override bool GrantTemporaryAccess(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedRequests = null)
    {
        // ReSharper disable once InconsistentNaming
        void CreateRequest(AccessRequestEntity request)
        {
            if (request is null)
                return;

            // Each row gets a new random ID instead of the entity's ID, so calling this twice with
            // the same entity inserts two rows.
            var parameters = new[]
            {
                CreateParameter("@ID", GetGuidDBValue(Guid.NewGuid())),
                CreateParameter("@ConnectionID", GetGuidDBValue(request.ConnectionID)),
                CreateParameter("@AuthorizedAction", request.AuthorizedAction == null ? null : (int?)request.AuthorizedAction),
                CreateParameter("@RequestMessage", request.RequestMessage),
                CreateParameter("@RequestedDate", request.RequestedDate),
                CreateParameter("@RequestedExpirationDate", request.RequestedExpirationDate),
                CreateParameter("@RequestedUserID", GetGuidDBValue(request.RequestedUserID)),
                CreateParameter("@RequestedUserName", request.RequestedUserName),
                CreateParameter("@RequestedLoggedUserName", request.RequestedLoggedUserName),
                CreateParameter("@RequestedToID", GetGuidDBValue(request.RequestedToID)),
                CreateParameter("@Status", (int)request.Status),
                CreateParameter("@AuthorizationDate", request.AuthorizationDate),
                CreateParameter("@AuthorizationMessage", request.AuthorizationMessage),
                CreateParameter("@AuthorizationExpirationDate", request.AuthorizationExpirationDate),
                CreateParameter("@AuthorizedUserID", GetGuidDBValue(request.AuthorizedUserID)),
                CreateParameter("@AuthorizedUserName", request.AuthorizedUserName),
                CreateParameter("@AuthorizedLoggedUserName", request.AuthorizedLoggedUserName),
                CreateParameter("@Locked", 0),
                CreateParameter("@ConnectionNameResolved", request.ConnectionNameResolved),
                CreateParameter("@ConnectionGroupResolved", request.ConnectionGroupResolved),
                CreateParameter("@RequestedDuration", request.RequestedDuration),
                CreateParameter("@CreationDate", request.CreationDate),
                CreateParameter("@ParentID", GetGuidDBValue(request.ParentID)),
                CreateParameter("@ConnectionType", (int)request.ConnectionType),
                CreateParameter("@ConnectionSubType", request.ConnectionSubType),
                CreateParameter("@AuthorizedPermissionSetID", GetGuidDBValue(request.AuthorizedPermissionSetID)),
                CreateParameter("@AuthorizedPermissionSetName", request.AuthorizedPermissionSetName)
            };

            ExecuteNonQuery(string.Format("INSERT INTO {0}AccessRequest (ID, ConnectionID, RequestedAction, RequestMessage, RequestedDate, RequestedExpirationDate, RequestedUserID, RequestedUserName, RequestedLoggedUserName, RequestedToID, Status, AuthorizationDate, AuthorizationMessage, AuthorizationExpirationDate, AuthorizedUserID, AuthorizedUserName, AuthorizedLoggedUserName, Locked, ConnectionNameResolved, ConnectionGroupResolved, RequestedDuration, CreationDate, ParentID, ConnectionType, ConnectionSubType, AuthorizedPermissionSetID, AuthorizedPermissionSetName) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", this.SQLTablePrefix), parameters);
        }
        
        // The primary request is inserted first and then the linked requests; null entries are
        // skipped by the local function.
        CreateRequest(accessRequest);
        linkedRequests?.ForEach(CreateRequest);
        
        return true;
    }

    /// <summary>
    /// Sets the status on the request and on every row whose ParentID is this id.
    /// </summary>
    public override void UpdateAccessRequestStatus(Guid id, AccessRequestStatus status)
    {
        var parameters = new[]
        {
            CreateParameter("@Status", (int)status),
            CreateParameter("@ID", GetGuidDBValue(id)),
            CreateParameter("@ParentID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}AccessRequest SET Status = ? WHERE ID = ? OR ParentID = ?", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// The status is read from the entity, while the row to update is chosen by the separate id
    /// argument.
    /// </summary>
    public override void UpdateVaultAccessRequestStatus(Guid id, RepositoryAccessRequestEntity request)
    {
        var parameters = new[]
        {
            CreateParameter("@Status", (int)request.Status),
            CreateParameter("@ID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}RepositoryAccessRequest SET Status = ? WHERE ID = ?", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// Records the current user as the lock holder on the request and its child rows.
    /// </summary>
    public override void LockAccessRequest(Guid id)
    {
        var parameters = new[]
        {
            CreateParameter("@Locked", 1),
            CreateParameter("@LockedByID", GetGuidDBValue(this.Context.User.UserID)),
            CreateParameter("@ID", GetGuidDBValue(id)),
            CreateParameter("@ParentID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}AccessRequest SET Locked = ?, LockedByID = ? WHERE ID = ? OR ParentID = ?", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// Vault version of the lock, matching on ID only.
    /// </summary>
    public override void LockVaultAccessRequest(Guid id)
    {
        var parameters = new[]
        {
            CreateParameter("@Locked", 1),
            CreateParameter("@LockedByID", GetGuidDBValue(this.Context.User.UserID)),
            CreateParameter("@ID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}RepositoryAccessRequest SET Locked = ?, LockedByID = ? WHERE ID = ?", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// Clears both the flag and LockedByID; DBNull.Value is passed so the column is set to SQL
    /// NULL.
    /// </summary>
    public override void UnlockAccessRequest(Guid id)
    {
        var parameters = new[]
        {
            CreateParameter("@Locked", 0),
            CreateParameter("@LockedByID", DBNull.Value),
            CreateParameter("@ID", GetGuidDBValue(id)),
            CreateParameter("@ParentID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}AccessRequest SET Locked = ?, LockedByID = ? WHERE ID = ? OR ParentID = ?", this.SQLTablePrefix), parameters);
    }

    public override void UnlockVaultAccessRequest(Guid id)
    {
        var parameters = new[]
        {
            CreateParameter("@Locked", 0),
            CreateParameter("@LockedByID", DBNull.Value),
            CreateParameter("@ID", GetGuidDBValue(id))
        };

        ExecuteNonQuery(string.Format("UPDATE {0}RepositoryAccessRequest SET Locked = ?, LockedByID = ? WHERE ID = ?", this.SQLTablePrefix), parameters);
    }

    /// <summary>
    /// Returns the Data column of one history entry, or an empty string when the ID matches no row
    /// or more than one row.
    /// </summary>
    public override string GetDataSourceSettingHistoryData(int historyId)
    {
        // Named @ID is used directly here; the query has no ? placeholders.
        var sql = "SELECT Data FROM " + this.SQLTablePrefix + "DataSourceSettingHistory WHERE ID = @ID";
        var parameters = new[] { CreateParameter("@ID", historyId) };
        var table = GetData(sql, parameters);
        
        if(table.Rows.Count != 1)
            return string.Empty;
        
        return table.Rows[0][0].ToString();
    }
     
    /// <summary>
    /// The parameterless form just calls the overload with null.
    /// </summary>
    public override DataSourceSettings GetDataSourceSettings() =>
        GetDataSourceSettings(null);

    /// <summary>
    /// Runs a query and collects the first column of each row as a string, in reader order. DB
    /// nulls and empty strings are skipped, so a query that returns no usable values gives an empty
    /// array.
    /// </summary>
    public string[] GetDataStrings(string sql, IDbDataParameter[] parameters = null)
    {
        // The stopwatch wraps the whole read, so connection, command and reader time are all
        // included.
        using var sw = DebugStopwatchManager.Create(FormatLogSQL(sql), true, ProfilerLevel.ReadActionOnly);
        using var dbConnection = CreateDbConnection();
        OpenConnection(dbConnection);
        
        using var dbCommand = CreateDbCommand(sql, dbConnection, parameters);
        var results = new List<string>();
        using (var dbDataReader = dbCommand.ExecuteReader())
        {
            while (dbDataReader.Read())
            {
                if (dbDataReader.IsDBNull(0))
                    continue;

                var value = dbDataReader.GetString(0);
                if (!string.IsNullOrEmpty(value))
                {
                    results.Add(value);
                }
            }
        }
        return results.ToArray();
    }


    /// <summary>
    /// Returns raw Connections rows. When Security is missing or does not support repositories, all
    /// rows come back; otherwise only the current repository's rows are returned.
    /// </summary>
    public override DataTable GetDiagnosticDataRAW()
    {
        if (this.Security == null || !this.Security.IsRepositorySupported)
        {
            return this.GetData(String.Concat("SELECT * FROM " + this.SQLTablePrefix + "Connections;"), null);
        }
        else
        {
            IDbDataParameter[] parameters =
            {
                this.CreateParameter("@RepositoryID", this.GetGuidDBValue(this.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID)),
            };
            // Format fills {1} twice, which gives "WHERE RepositoryID = @RepositoryID".
            return this.GetData(String.Format("SELECT * FROM {0}Connections WHERE {1} = @{1};", this.SQLTablePrefix, "RepositoryID"), parameters);
        }
    }

    /// <summary>
    /// Turns an id into a value the database can store. A Guid is returned as is, and a parsable
    /// string becomes a Guid. Null, blank or unparsable input, and any other type, gives
    /// defaultValue when one is given and DBNull.Value otherwise. For example, "abc" with no
    /// default gives DBNull.Value.
    /// </summary>
    public virtual object GetGuidDBValue(object id, object defaultValue = null)
    {
        if (id is null)
            return defaultValue ?? DBNull.Value;

        if (id is Guid)
            return id;

        // Any object that is neither a Guid nor a string becomes null here and falls to the
        // default branch below.
        var s = id as string;
        if (string.IsNullOrWhiteSpace(s))
            return defaultValue ?? DBNull.Value;

        if (Guid.TryParse(s, out var guid))
            return guid;

        return defaultValue ?? DBNull.Value;
    }

    /// <summary>
    /// The base returns null; it is virtual so a derived source can supply a schema.
    /// </summary>
    public virtual string GetSchemaXml()
    {
        return null;
    }

    /// <summary>
    /// Reads the highest version stamp from Connections and from ConnectionHistory in a single
    /// query and returns the pair as two byte arrays. It returns null when the result does not have
    /// exactly two columns or has no row.
    /// </summary>
    public override byte[][] GetServerVersions()
    {
        // {0} is the table prefix and {1} is an optional WHERE clause. The clause is added to both
        // subqueries, so the two maxima cover the same repository.
        var sqlString = "select (select max(version) from {0}Connections{1}), (select max(version) from {0}ConnectionHistory{1})";
        IDbDataParameter[] parameters = Array.Empty<IDbDataParameter>();

        if (this.Security.IsRepositorySupported)
        {
            var vaultFilter = " where RepositoryID = @RepositoryID";
            parameters = new[]
            {
                this.CreateParameter("@RepositoryID", this.GetGuidDBValue(this.RepositoryID, ConnectionDefinitionManager.DefaultRepositoryID))
            };

            sqlString = string.Format(sqlString, this.SQLTablePrefix, vaultFilter);
        }
        else
        {
            sqlString = string.Format(sqlString, this.SQLTablePrefix, string.Empty);
        }

        var datatable = this.GetData(sqlString, parameters);

        if (datatable.Columns.Count != 2)
            return null;

        if (datatable.Rows.Count <= 0)
            return null;

        var row = datatable.Rows[0];
        return new List<byte[]> { ConvertVersionToBytes(row[0]),
            ConvertVersionToBytes(row[1]) }.ToArray();
    }

    /// <summary>
    /// Returns null while offline, without touching the database; otherwise it reads one setting
    /// string for the current user and setting type.
    /// </summary>
    public override string GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId)
    {
        if (OfflineManager.IsOffline)
            return null;

        // The query excludes rows whose CacheID equals the given one. A blank cacheId is swapped
        // for a new random GUID, which matches no stored row, so in effect no row is excluded.
        if (string.IsNullOrEmpty(cacheId))
        {
            cacheId = Guid.NewGuid().ToString();
        }

        var parameters = new[]
        {
            CreateParameter("@UserID", GetGuidDBValue(Context.User.UserID)),
            CreateParameter("@SettingType", (int)settingType),
            CreateParameter("@CacheID", cacheId)
        };

        return this.ExecuteScalar<string>(string.Format("SELECT Setting FROM {0}UserRoamingSettings WHERE UserID = ? AND SettingType = ? AND CacheID != ?", SQLTablePrefix), parameters);
    }

    public bool HandleCancelError(Exception ex)
    {
        return ErrorManager.IsException<UserCancelConnectionException>(ex);
    }

    /// <summary>
    /// When intelligent caching is off, the session always counts as changed, so callers reload.
    /// </summary>
    public override bool HasSessionChanged(ConnectionEngine engine)
    {
        if (!IsIntelligentCachingEnabled)
            return true;

        // A null engine falls back to this source's own Engine.
        engine ??= Engine;
        return engine.VersionEqual(GetMaxSessionVersion(engine)) == false;
    }

    /// <summary>
    /// Does nothing unless the user name is editable; otherwise it calls CreateDbConnection and
    /// then applies ConnectionUserName through SetUser.
    /// </summary>
    public override void PrepareGetUserEditable()
    {
        if (!UserNameEditable)
            return;
        this.CreateDbConnection();
        this.SetUser(this.ConnectionUserName);
    }

    /// <summary>
    /// Any exception from the two-factor check counts as a failed prompt, so false is returned
    /// instead of an error being thrown.
    /// </summary>
    public override bool PromptForTwoFactorBeforeGoingOffline()
    {
        try
        {
            return this.ValidateTwoFactor(true);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// These logging members forward to LogManager, with the debug overloads fixing their extra
    /// arguments.
    /// </summary>
    public void LogDebug(Exception ex)
    {
        LogManager.LogDebug(ex, false);
    }

    public void LogDebug(string message)
    {
        LogManager.LogDebug(message, DebugLevel.Info);
    }

    public void LogInfo(string message)
    {
        LogManager.LogInfo(message);
    }

    public void LogSilentError(string message)
    {
        LogManager.LogSilentError(message);
    }

    public void LogSilentError(Exception ex)
    {
        LogManager.LogSilentError(ex);
    }

    /// <summary>
    /// Sets IsOfflineCacheDirty and keeps it set when any OriginalCompare call on the login name,
    /// password or advanced parameters returns true. The flag is cleared again only when all three
    /// calls return false.
    /// </summary>
    public override void OfflineCacheDirty(BaseConnectionDataSource original)
    {
        base.OfflineCacheDirty(original);
        // When the flag is already set, it stays set, and the comparisons are not run.
        if (this.IsOfflineCacheDirty)
            return;

        this.IsOfflineCacheDirty = true;
        // When the original is not a database source, there is nothing to compare, so the flag
        // stays set.
        if (original is not DatabaseConnectionDataSource originalDatabgalvoTecSource)
            return;

        if (OriginalCompare(originalDatabgalvoTecSource.DBLoginUserName, this.DBLoginUserName))
            return;

        if (OriginalCompare(originalDatabgalvoTecSource.DBLoginPassword, this.DBLoginPassword))
            return;

        if (OriginalCompare(originalDatabgalvoTecSource.AdvancedParameters, this.AdvancedParameters))
            return;
            
        this.IsOfflineCacheDirty = false;
    }
    
    /// <summary>
    /// Opens only a closed connection, so calling it twice is harmless. IsReady is set even when
    /// the connection was already open.
    /// </summary>
    public virtual void OpenConnection(IDbConnection dbConnection)
    {
        if (dbConnection is null)
            return;
            
        if (dbConnection.State == ConnectionState.Closed)
            dbConnection.Open();
        this.IsReady = true;
    }

    public virtual void PrepareDbCommand(IDbCommand dbCommand)
    {
        if (dbCommand is null)
            return;

        var command = dbCommand.CommandText;
        
        foreach (IDbDataParameter dataParameter in dbCommand.Parameters)
            command = command.ReplaceFirst("?", dataParameter.ParameterName);

        dbCommand.CommandText = command;
        // The configured timeout can only raise the command's timeout. With 120 set and a command
        // default of 30, the command gets 120; a setting of 0 leaves it unchanged.
        if (CommandTimeout > 0 && CommandTimeout > dbCommand.CommandTimeout)
            dbCommand.CommandTimeout = CommandTimeout;
    }
    
    /// <summary>
    /// Writes the connections, and the settings when given and supported, in one transaction. A
    /// failure rolls back, shows the error text to the user and returns false instead of throwing.
    /// </summary>
    public override bool ReSaveConnections(Connection[] connections, DataSourceSettings dataSourceSettings)
    {
        using var dbConnection = CreateDbConnection();
        if (dbConnection is null)
            return false;

        OpenConnection(dbConnection);
        using var dbTransaction = dbConnection.BeginTransaction();
        try
        {
            SaveConnections(connections, dbTransaction, Engine.SecurityProvider.Current);

            // Settings are saved only when they are provided and this source supports stored
            // settings; otherwise only the connections are written.
            if (dataSourceSettings is not null && SupportStoredDataSourceSettings)
                SaveDataSourceSettings(dataSourceSettings, dbTransaction);

            dbTransaction.Commit();
            return true;
        }
        catch (Exception ex)
        {
            Rollback(dbTransaction);
            UIManager.ShowErrorMessage(ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// Empty in the base; it is virtual so a derived source can override it.
    /// </summary>
    public virtual void ResetConnectionHistorySQL()
    {
        
    }
    
    #endregion
}
