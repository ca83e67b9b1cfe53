/*
 * Stores and updates access requests for connections and vaults in database tables named with
 * SQLTablePrefix, and supplies shared helpers for the queries: Guid conversion, connection
 * opening, command preparation and version reads. The queries use positional '?' placeholders next
 * to named parameters; PrepareDbCommand rewrites each '?' in turn into the next parameter's name,
 * so every parameter array must follow its placeholders' order. Connection access requests can
 * form a parent with linked children, and the status, approve, deny, lock and unlock updates for
 * them match on either ID or ParentID. Vault approval and the connection re-save each run inside
 * an explicit transaction that commits or rolls back as one unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Utils;
using Newtonsoft.Json;
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
  public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
  {
    /// <summary>
    /// Inserts the request first and then each linked request, in array order, with one INSERT per
    /// row. Locked always starts at 0, and Guid-like fields go through GetGuidDBValue, so a blank
    /// or unparseable ID is stored as DBNull.
    /// </summary>
    public override void CreateAccessRequest(
      AccessRequestEntity accessRequest,
      AccessRequestEntity[] linkedAccessRequests = null)
    {
      Action<AccessRequestEntity> action = (Action<AccessRequestEntity>) (request =>
      {
        // A null entry is skipped quietly, for the main request and for any null slot in the
        // linked array.
        if (request == null)
          return;
        this.ExecuteNonQuery($"INSERT INTO {this.SQLTablePrefix}AccessRequest (ID, ConnectionID, RequestedAction, RequestMessage, RequestedDate, RequestedExpirationDate, RequestedUserID, RequestedUserName, RequestedLoggedUserName, RequestedToID, Status, Locked, ConnectionNameResolved, ConnectionGroupResolved, RequestedDuration, CreationDate, ParentID, ConnectionType, ConnectionSubType, RequestedPermissionSetID, RequestedPermissionSetName) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", this.CreateParameter("@ID", this.GetGuidDBValue((object) request.ID)), this.CreateParameter("@ConnectionID", this.GetGuidDBValue((object) request.ConnectionID)), this.CreateParameter("@RequestedAction", (object) (int) request.RequestedAction), this.CreateParameter("@RequestMessage", (object) request.RequestMessage), this.CreateParameter("@RequestedDate", (object) request.RequestedDate), this.CreateParameter("@RequestedExpirationDate", (object) request.RequestedExpirationDate), this.CreateParameter("@RequestedUserID", this.GetGuidDBValue((object) request.RequestedUserID)), this.CreateParameter("@RequestedUserName", (object) request.RequestedUserName), this.CreateParameter("@RequestedLoggedUserName", (object) request.RequestedLoggedUserName), this.CreateParameter("@RequestedToID", (object) request.RequestedToID), this.CreateParameter("@Status", (object) (int) request.Status), this.CreateParameter("@Locked", (object) 0), this.CreateParameter("@ConnectionNameResolved", (object) request.ConnectionNameResolved), this.CreateParameter("@ConnectionGroupResolved", (object) request.ConnectionGroupResolved), this.CreateParameter("@RequestedDuration", (object) request.RequestedDuration), this.CreateParameter("@CreationDate", (object) request.CreationDate), this.CreateParameter("@ParentID", this.GetGuidDBValue((object) request.ParentID)), this.CreateParameter("@ConnectionType", (object) (int) request.ConnectionType), this.CreateParameter("@ConnectionSubType", (object) request.ConnectionSubType), this.CreateParameter("@RequestedPermissionSetID", this.GetGuidDBValue((object) request.RequestedPermissionSetID)), this.CreateParameter("@RequestedPermissionSetName", (object) request.RequestedPermissionSetName));
      });
      action(accessRequest);
      // With no linked array, only the main request is written.
      if (linkedAccessRequests == null)
        return;
      ((IEnumerable<AccessRequestEntity>) linkedAccessRequests).ForEach<AccessRequestEntity>(action);
    }

    /// <summary>
    /// Writes a single vault request row with Locked set to 0; a null request writes nothing.
    /// </summary>
    public override void CreateVaultAccessRequest(RepositoryAccessRequestEntity accessRequest)
    {
      if (accessRequest == null)
        return;
      this.ExecuteNonQuery($"INSERT INTO {this.SQLTablePrefix}RepositoryAccessRequest (ID, RepositoryID, RequestMessage, RequestedDate, RequestedExpirationDate, RequestedUserID, RequestedUserName, RequestedLoggedUserName, Status, Locked, RequestedDuration, CreationDate) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", this.CreateParameter("@ID", this.GetGuidDBValue((object) accessRequest.ID)), this.CreateParameter("@ConnectionID", this.GetGuidDBValue((object) accessRequest.RepositoryID)), this.CreateParameter("@RequestMessage", (object) accessRequest.RequestMessage), this.CreateParameter("@RequestedDate", (object) accessRequest.RequestedDate), this.CreateParameter("@RequestedExpirationDate", (object) accessRequest.RequestedExpirationDate), this.CreateParameter("@RequestedUserID", this.GetGuidDBValue((object) accessRequest.RequestedUserID)), this.CreateParameter("@RequestedUserName", (object) accessRequest.RequestedUserName), this.CreateParameter("@RequestedLoggedUserName", (object) accessRequest.RequestedLoggedUserName), this.CreateParameter("@Status", (object) (int) accessRequest.Status), this.CreateParameter("@Locked", (object) 0), this.CreateParameter("@RequestedDuration", (object) accessRequest.RequestedDuration), this.CreateParameter("@CreationDate", (object) accessRequest.CreationDate));
    }

    /// <summary>
    /// Writes status 2 together with the authorization fields. The matching rule ID = id OR
    /// ParentID = id applies the same approval to the parent and to all of its linked children. The
    /// approver's ID and logged name come from Context.User, while the dates, message and
    /// permission set come from the entity.
    /// </summary>
    public override void ApproveAccessRequest(
      Guid id,
      string authorizedUserName,
      AccessRequestEntity accessRequest)
    {
      // A missing AuthorizedAction is written as a null int, and the value otherwise goes in as
      // its integer code.
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}AccessRequest SET Status = ?, AuthorizationDate = ?, AuthorizationMessage = ?, AuthorizationExpirationDate = ?, AuthorizedUserID = ?, AuthorizedUserName = ?, AuthorizedLoggedUserName = ?, AuthorizedAction = ?, AuthorizedPermissionSetID = ?, AuthorizedPermissionSetName = ? WHERE ID = ? OR ParentID = ?", this.CreateParameter("@Status", (object) 2), this.CreateParameter("@AuthorizationDate", (object) accessRequest.AuthorizationDate), this.CreateParameter("@AuthorizationMessage", (object) accessRequest.AuthorizationMessage), this.CreateParameter("@AuthorizationExpirationDate", (object) accessRequest.AuthorizationExpirationDate), this.CreateParameter("@AuthorizedUserID", this.GetGuidDBValue((object) this.Context.User.UserID)), this.CreateParameter("@AuthorizedUserName", (object) authorizedUserName), this.CreateParameter("@AuthorizedLoggedUserName", (object) this.Context.User.CurrentLoggedUserName), this.CreateParameter("@AuthorizedAction", !accessRequest.AuthorizedAction.HasValue ? (object) (int?) null : (object) (int) accessRequest.AuthorizedAction.Value), this.CreateParameter("@AuthorizedPermissionSetID", this.GetGuidDBValue((object) accessRequest.AuthorizedPermissionSetID)), this.CreateParameter("@AuthorizedPermissionSetName", (object) accessRequest.AuthorizedPermissionSetName), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)), this.CreateParameter("@ParentID", this.GetGuidDBValue((object) id)));
    }

    /// <summary>
    /// Marks the vault request approved (status 2) and then sets the requester as a member of the
    /// vault. The update changes only the row with this ID, because vault requests have no parent
    /// link.
    /// </summary>
    public override void ApproveVaultAccessRequest(
      Guid id,
      string authorizedUserName,
      RepositoryAccessRequestEntity accessRequest,
      PamRoleType pamRoleToGrant = PamRoleType.None)
    {
      using (IDbConnection connection1 = this.CreateDbConnection())
      {
        // With no connection, the method returns and writes nothing.
        if (connection1 == null)
          return;
        this.OpenConnection(connection1);
        using (IDbTransaction connection2 = connection1.BeginTransaction())
        {
          // Only this status update runs inside the transaction; the membership change below goes
          // through Security, which is not handed the transaction, and any exception rolls back
          // and is passed on to the caller.
          try
          {
            this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}RepositoryAccessRequest SET Status = ?, AuthorizationDate = ?, AuthorizationMessage = ?, AuthorizationExpirationDate = ?, AuthorizedUserID = ?, AuthorizedUserName = ?, AuthorizedLoggedUserName = ? WHERE ID = ?", (IDbTransaction) connection2, new IDbDataParameter[] { this.CreateParameter("@Status", (object) 2), this.CreateParameter("@AuthorizationDate", (object) accessRequest.AuthorizationDate), this.CreateParameter("@AuthorizationMessage", (object) accessRequest.AuthorizationMessage), this.CreateParameter("@AuthorizationExpirationDate", (object) accessRequest.AuthorizationExpirationDate), this.CreateParameter("@AuthorizedUserID", this.GetGuidDBValue((object) this.Context.User.UserID)), this.CreateParameter("@AuthorizedUserName", (object) authorizedUserName), this.CreateParameter("@AuthorizedLoggedUserName", (object) this.Context.User.CurrentLoggedUserName), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)) });
            // RepositoryID is converted with ToGuid, and that value is used both to fetch
            // assignments and to match them.
            Guid vaultID = accessRequest.RepositoryID.ToGuid();
            List<RepositoryAssignmentEntity> list = this.Security.GetRepositoryUsers(vaultID)?.ToList<RepositoryAssignmentEntity>();
            if (list != null)
            {
              // An assignment matches when it belongs to this vault and its UserId as a string
              // equals RequestedUserID. For example, a requester with no assignment row gives
              // index -1, so membership is left as it is while the status change still commits.
              int index = list.FindIndex((Predicate<RepositoryAssignmentEntity>) (a =>
              {
                if (a.RepositoryId == vaultID)
                  return a.UserId.ToString() == accessRequest.RequestedUserID;
                return false;
              }));
              if (index >= 0)
              {
                list[index].IsMember = true;
                // Assignments flagged IsRole are left out of the list written back, so only user
                // assignments go to UpdateRepositoryUsers.
                this.Security.UpdateRepositoryUsers(vaultID, (IEnumerable<RepositoryAssignmentEntity>) list.Where<RepositoryAssignmentEntity>((Func<RepositoryAssignmentEntity, bool>) (r => !r.IsRole)));
              }
            }
            connection2.Commit();
          }
          catch (Exception ex)
          {
            this.Rollback(connection2);
            throw;
          }
        }
      }
    }

    /// <summary>
    /// Writes status 3 to the request and its linked children through the same ID-or-ParentID
    /// match. AuthorizationDate is the current UTC time, not a date from the entity, and no
    /// expiration date is written.
    /// </summary>
    public override void DenyAccessRequest(Guid id, string authorizedUserName, AccessRequestEntity accessRequest)
    {
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}AccessRequest SET Status = ?, AuthorizationDate = ?, AuthorizationMessage = ?, AuthorizedUserID = ?, AuthorizedUserName = ?, AuthorizedLoggedUserName = ? WHERE ID = ? OR ParentID = ?", this.CreateParameter("@Status", (object) 3), this.CreateParameter("@AuthorizationDate", (object) DateTime.UtcNow), this.CreateParameter("@AuthorizationMessage", (object) accessRequest.AuthorizationMessage), this.CreateParameter("@AuthorizedUserID", this.GetGuidDBValue((object) this.Context.User.UserID)), this.CreateParameter("@AuthorizedUserName", (object) authorizedUserName), this.CreateParameter("@AuthorizedLoggedUserName", (object) this.Context.User.CurrentLoggedUserName), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)), this.CreateParameter("@ParentID", this.GetGuidDBValue((object) id)));
    }

    /// <summary>
    /// Vault version of the deny: status 3 and a UTC timestamp, for the single row whose ID
    /// matches.
    /// </summary>
    public override void DenyVaultAccessRequest(
      Guid id,
      string authorizedUserName,
      RepositoryAccessRequestEntity accessRequest)
    {
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}RepositoryAccessRequest SET Status = ?, AuthorizationDate = ?, AuthorizationMessage = ?, AuthorizedUserID = ?, AuthorizedUserName = ?, AuthorizedLoggedUserName = ? WHERE ID = ?", this.CreateParameter("@Status", (object) 3), this.CreateParameter("@AuthorizationDate", (object) DateTime.UtcNow), this.CreateParameter("@AuthorizationMessage", (object) accessRequest.AuthorizationMessage), this.CreateParameter("@AuthorizedUserID", this.GetGuidDBValue((object) this.Context.User.UserID)), this.CreateParameter("@AuthorizedUserName", (object) authorizedUserName), this.CreateParameter("@AuthorizedLoggedUserName", (object) this.Context.User.CurrentLoggedUserName), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)));
    }

    /// <summary>
    /// Inserts rows that are already authorized, with the request and authorization fields filled
    /// in, for the main request and then each linked one. Every row gets a fresh Guid.NewGuid() ID,
    /// so request.ID is not used. The method returns true whenever no exception is thrown.
    /// </summary>
    public override bool GrantTemporaryAccess(
      AccessRequestEntity accessRequest,
      AccessRequestEntity[] linkedRequests = null)
    {
      Action<AccessRequestEntity> action = (Action<AccessRequestEntity>) (request =>
      {
        // Null requests, or null entries in linkedRequests, are skipped.
        if (request == null)
          return;
        this.ExecuteNonQuery($"INSERT INTO {this.SQLTablePrefix}AccessRequest (ID, ConnectionID, RequestedAction, RequestMessage, RequestedDate, RequestedExpirationDate, RequestedUserID, RequestedUserName, RequestedLoggedUserName, RequestedToID, Status, AuthorizationDate, AuthorizationMessage, AuthorizationExpirationDate, AuthorizedUserID, AuthorizedUserName, AuthorizedLoggedUserName, Locked, ConnectionNameResolved, ConnectionGroupResolved, RequestedDuration, CreationDate, ParentID, ConnectionType, ConnectionSubType, AuthorizedPermissionSetID, AuthorizedPermissionSetName) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", this.CreateParameter("@ID", this.GetGuidDBValue((object) Guid.NewGuid())), this.CreateParameter("@ConnectionID", this.GetGuidDBValue((object) request.ConnectionID)), this.CreateParameter("@AuthorizedAction", (!request.AuthorizedAction.HasValue ? (object) (int?) null : (object) (int) request.AuthorizedAction.GetValueOrDefault())), this.CreateParameter("@RequestMessage", (object) request.RequestMessage), this.CreateParameter("@RequestedDate", (object) request.RequestedDate), this.CreateParameter("@RequestedExpirationDate", (object) request.RequestedExpirationDate), this.CreateParameter("@RequestedUserID", this.GetGuidDBValue((object) request.RequestedUserID)), this.CreateParameter("@RequestedUserName", (object) request.RequestedUserName), this.CreateParameter("@RequestedLoggedUserName", (object) request.RequestedLoggedUserName), this.CreateParameter("@RequestedToID", this.GetGuidDBValue((object) request.RequestedToID)), this.CreateParameter("@Status", (object) (int) request.Status), this.CreateParameter("@AuthorizationDate", (object) request.AuthorizationDate), this.CreateParameter("@AuthorizationMessage", (object) request.AuthorizationMessage), this.CreateParameter("@AuthorizationExpirationDate", (object) request.AuthorizationExpirationDate), this.CreateParameter("@AuthorizedUserID", this.GetGuidDBValue((object) request.AuthorizedUserID)), this.CreateParameter("@AuthorizedUserName", (object) request.AuthorizedUserName), this.CreateParameter("@AuthorizedLoggedUserName", (object) request.AuthorizedLoggedUserName), this.CreateParameter("@Locked", (object) 0), this.CreateParameter("@ConnectionNameResolved", (object) request.ConnectionNameResolved), this.CreateParameter("@ConnectionGroupResolved", (object) request.ConnectionGroupResolved), this.CreateParameter("@RequestedDuration", (object) request.RequestedDuration), this.CreateParameter("@CreationDate", (object) request.CreationDate), this.CreateParameter("@ParentID", this.GetGuidDBValue((object) request.ParentID)), this.CreateParameter("@ConnectionType", (object) (int) request.ConnectionType), this.CreateParameter("@ConnectionSubType", (object) request.ConnectionSubType), this.CreateParameter("@AuthorizedPermissionSetID", this.GetGuidDBValue((object) request.AuthorizedPermissionSetID)), this.CreateParameter("@AuthorizedPermissionSetName", (object) request.AuthorizedPermissionSetName));
      });
      action(accessRequest);
      if (linkedRequests != null)
        ((IEnumerable<AccessRequestEntity>) linkedRequests).ForEach<AccessRequestEntity>(action);
      return true;
    }

    /// <summary>
    /// Sets the status code on the request and on every row whose ParentID is this ID, so linked
    /// children follow their parent.
    /// </summary>
    public override void UpdateAccessRequestStatus(Guid id, AccessRequestStatus status)
    {
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}AccessRequest SET Status = ? WHERE ID = ? OR ParentID = ?", this.CreateParameter("@Status", (object) (int) status), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)), this.CreateParameter("@ParentID", this.GetGuidDBValue((object) id)));
    }

    /// <summary>
    /// Only request.Status is read from the entity; the row is picked by the id argument, not by
    /// request.ID.
    /// </summary>
    public override void UpdateVaultAccessRequestStatus(Guid id, RepositoryAccessRequestEntity request)
    {
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}RepositoryAccessRequest SET Status = ? WHERE ID = ?", this.CreateParameter("@Status", (object) (int) request.Status), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)));
    }

    /// <summary>
    /// Sets Locked to 1 and records the current user in LockedByID, for the request and its linked
    /// children.
    /// </summary>
    public override void LockAccessRequest(Guid id)
    {
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}AccessRequest SET Locked = ?, LockedByID = ? WHERE ID = ? OR ParentID = ?", this.CreateParameter("@Locked", (object) 1), this.CreateParameter("@LockedByID", this.GetGuidDBValue((object) this.Context.User.UserID)), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)), this.CreateParameter("@ParentID", this.GetGuidDBValue((object) id)));
    }

    /// <summary>
    /// Vault lock, applied to the single row with this ID.
    /// </summary>
    public override void LockVaultAccessRequest(Guid id)
    {
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}RepositoryAccessRequest SET Locked = ?, LockedByID = ? WHERE ID = ?", this.CreateParameter("@Locked", (object) 1), this.CreateParameter("@LockedByID", this.GetGuidDBValue((object) this.Context.User.UserID)), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)));
    }

    /// <summary>
    /// Clears the lock by setting Locked to 0 and LockedByID to DBNull, for the request and its
    /// children.
    /// </summary>
    public override void UnlockAccessRequest(Guid id)
    {
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}AccessRequest SET Locked = ?, LockedByID = ? WHERE ID = ? OR ParentID = ?", this.CreateParameter("@Locked", (object) 0), this.CreateParameter("@LockedByID", (object) DBNull.Value), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)), this.CreateParameter("@ParentID", this.GetGuidDBValue((object) id)));
    }

    /// <summary>
    /// Vault unlock, applied to the single row with this ID.
    /// </summary>
    public override void UnlockVaultAccessRequest(Guid id)
    {
      this.ExecuteNonQuery($"UPDATE {this.SQLTablePrefix}RepositoryAccessRequest SET Locked = ?, LockedByID = ? WHERE ID = ?", this.CreateParameter("@Locked", (object) 0), this.CreateParameter("@LockedByID", (object) DBNull.Value), this.CreateParameter("@ID", this.GetGuidDBValue((object) id)));
    }

    public override string GetDataSourceSettingHistoryData(int historyId)
    {
      string sql = $"SELECT Data FROM {this.SQLTablePrefix}DataSourceSettingHistory WHERE ID = @ID";
      IDbDataParameter[] parameters = new IDbDataParameter[1]
      {
        this.CreateParameter("@ID", (object) historyId)
      };
      DataTable data = this.GetData(sql, parameters);
      // An empty string is returned unless exactly one row comes back. For example, zero rows, or
      // two rows sharing an ID, both give "".
      return data.Rows.Count != 1 ? string.Empty : data.Rows[0][0].ToString();
    }

    /// <summary>
    /// Calls the transaction overload with null, so the settings are read outside any transaction.
    /// </summary>
    public override DataSourceSettings GetDataSourceSettings()
    {
      return this.GetDataSourceSettings((IDbTransaction) null);
    }

    /// <summary>
    /// Runs a query on its own newly opened connection and collects the first column of each row as
    /// text, timed under the SQL profiler level.
    /// </summary>
    public string[] GetDataStrings(string sql, IDbDataParameter[] parameters)
    {
      using (DebugStopwatchManager.Create(this.FormatLogSQL(sql), true, ProfilerLevel.SQL, false, false))
      {
        using (IDbConnection connection = this.CreateDbConnection())
        {
          this.OpenConnection(connection);
          using (IDbCommand command = this.CreateDbCommand(sql, connection, parameters))
          {
            List<string> stringList = new List<string>();
            using (IDataReader dataReader = command.ExecuteReader())
            {
              while (dataReader.Read())
              {
                // DBNull values and empty strings are dropped, so the array can be shorter than
                // the row count. For example, rows "a", NULL, "" and "b" give ["a", "b"].
                if (!dataReader.IsDBNull(0))
                {
                  string str = dataReader.GetString(0);
                  if (!string.IsNullOrEmpty(str))
                    stringList.Add(str);
                }
              }
            }
            return stringList.ToArray();
          }
        }
      }
    }

    /// <summary>
    /// Returns every Connections row when there is no Security object or repositories are
    /// unsupported; otherwise it returns only the rows of the current repository.
    /// </summary>
    public override DataTable GetDiagnosticDataRAW()
    {
      if (this.Security == null || !this.Security.IsRepositorySupported)
        return this.GetData($"SELECT * FROM {this.SQLTablePrefix}Connections;");
      IDbDataParameter[] parameters = new IDbDataParameter[1]
      {
        this.CreateParameter("@RepositoryID", this.GetGuidDBValue((object) this.RepositoryID, (object) ConnectionDefinitionManager.DefaultRepositoryID))
      };
      return this.GetData((string) $"SELECT * FROM {this.SQLTablePrefix}Connections WHERE {"RepositoryID"} = @{"RepositoryID"};", parameters);
    }

    /// <summary>
    /// Turns an ID into a value a parameter can hold. A Guid is returned unchanged, and a string
    /// that parses as a Guid becomes that Guid. Null, blank or unparseable strings and any other
    /// type become defaultValue, or DBNull when no default is given. For example, "abc" with no
    /// default gives DBNull.
    /// </summary>
    public virtual object GetGuidDBValue(object id, object defaultValue = null)
    {
      if (id == null)
        return defaultValue ?? (object) DBNull.Value;
      switch (id)
      {
        case Guid _:
          return id;
        // Whitespace-only strings are treated like null before parsing is tried.
        case string s1:
          if (string.IsNullOrWhiteSpace(s1))
            return defaultValue ?? (object) DBNull.Value;
          Guid guid;
          if (Guid.TryParse(s1, out guid))
            return (object) guid;
          return defaultValue ?? (object) DBNull.Value;
        default:
          return defaultValue ?? (object) DBNull.Value;
      }
    }

    /// <summary>
    /// Returns null here; being virtual, a derived source can supply a schema.
    /// </summary>
    public virtual string GetSchemaXml() => (string) null;

    /// <summary>
    /// Reads the highest version in Connections and in ConnectionHistory with a single two-subquery
    /// SELECT, and converts each one to bytes.
    /// </summary>
    public override byte[][] GetServerVersions()
    {
      string format = "select (select max(version) from {0}Connections{1}), (select max(version) from {0}ConnectionHistory{1})";
      IDbDataParameter[] parameters = Array.Empty<IDbDataParameter>();
      // When repositories are supported, both subqueries get the same RepositoryID filter, and the
      // single @RepositoryID parameter covers both occurrences. Otherwise the {1} slot is filled
      // with an empty string and no parameters are passed.
      if (this.Security.IsRepositorySupported)
      {
        string str = " where RepositoryID = @RepositoryID";
        parameters = new IDbDataParameter[1]
        {
          this.CreateParameter("@RepositoryID", this.GetGuidDBValue((object) this.RepositoryID, (object) ConnectionDefinitionManager.DefaultRepositoryID))
        };
        format = string.Format(format, (object) this.SQLTablePrefix, (object) str);
      }
      else
        format = string.Format(format, (object) this.SQLTablePrefix, (object) string.Empty);
      DataTable data = this.GetData(format, parameters);
      // Null is returned unless the result has exactly two columns and at least one row. Only the
      // first row is read.
      if (data.Columns.Count != 2 || data.Rows.Count <= 0)
        return (byte[][]) null;
      DataRow row = data.Rows[0];
      return new List<byte[]>(2)
      {
        this.ConvertVersionToBytes(row[0]),
        this.ConvertVersionToBytes(row[1])
      }.ToArray();
    }

    /// <summary>
    /// Returns the stored setting of this type for the current user whose CacheID differs from the
    /// given one, and null while offline.
    /// </summary>
    public override string GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId)
    {
      if (OfflineManager.IsOffline)
        return (string) null;
      // A missing cacheId is replaced by a new Guid, so the CacheID != ? filter excludes almost
      // nothing and any stored row can match.
      if (string.IsNullOrEmpty(cacheId))
        cacheId = Guid.NewGuid().ToString();
      IDbDataParameter[] parameters = new IDbDataParameter[3]
      {
        this.CreateParameter("@UserID", this.GetGuidDBValue((object) this.Context.User.UserID)),
        this.CreateParameter("@SettingType", (object) (int) settingType),
        this.CreateParameter("@CacheID", (object) cacheId)
      };
      return this.ExecuteScalar<string>($"SELECT Setting FROM {this.SQLTablePrefix}UserRoamingSettings WHERE UserID = ? AND SettingType = ? AND CacheID != ?", parameters);
    }

    /// <summary>
    /// True only when the exception is recognised by ErrorManager as a
    /// UserCancelConnectionException.
    /// </summary>
    public bool HandleCancelError(Exception ex) => ErrorManager.IsException<UserCancelConnectionException>(ex);

    /// <summary>
    /// With intelligent caching off, this always reports a change, so callers reload every time.
    /// Otherwise it compares the engine's version with the maximum session version from the
    /// database.
    /// </summary>
    public override bool HasSessionChanged(ConnectionEngine engine)
    {
      if (!this.IsIntelligentCachingEnabled)
        return true;
      // A null engine falls back to this.Engine before the version check.
      if (engine == null)
        engine = this.Engine;
      return !engine.VersionEqual(this.GetMaxSessionVersion(engine));
    }

    /// <summary>
    /// Acts only when the user name is editable. CreateDbConnection is called before SetUser, and
    /// its result is not kept.
    /// </summary>
    public override void PrepareGetUserEditable()
    {
      if (!this.UserNameEditable)
        return;
      this.CreateDbConnection();
      this.SetUser(this.ConnectionUserName);
    }

    /// <summary>
    /// Any exception from ValidateTwoFactor turns into false rather than being passed on.
    /// </summary>
    public override bool PromptForTwoFactorBeforeGoingOffline()
    {
      try
      {
        return this.ValidateTwoFactor(true);
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    /// <summary>
    /// Pass-through logging methods that forward to LogManager with fixed flags.
    /// </summary>
    public void LogDebug(Exception ex) => LogManager.LogDebug(ex, false, true);

    public void LogDebug(string message) => LogManager.LogDebug(message);

    public void LogInfo(string message) => LogManager.LogInfo(message);

    public void LogSilentError(string message) => LogManager.LogSilentError(message, true);

    public void LogSilentError(Exception ex) => LogManager.LogSilentError(ex, true);

    /// <summary>
    /// After the base handling, an already dirty cache is left dirty. Otherwise the flag is set,
    /// then cleared again when the original is a DatabaseConnectionDataSource and OriginalCompare
    /// reports false for all three of login name, password and advanced parameters.
    /// </summary>
    public override void OfflineCacheDirty(BaseConnectionDataSource original)
    {
      base.OfflineCacheDirty(original);
      if (this.IsOfflineCacheDirty)
        return;
      this.IsOfflineCacheDirty = true;
      if (!(original is DatabaseConnectionDataSource connectionDataSource) || BaseConnectionDataSource.OriginalCompare(connectionDataSource.DBLoginUserName, this.DBLoginUserName) || BaseConnectionDataSource.OriginalCompare(connectionDataSource.DBLoginPassword, this.DBLoginPassword) || BaseConnectionDataSource.OriginalCompare(connectionDataSource.AdvancedParameters, this.AdvancedParameters))
        return;
      this.IsOfflineCacheDirty = false;
    }

    /// <summary>
    /// Opens only a closed connection, leaving one in any other state untouched, then marks the
    /// source ready. A null connection changes nothing, IsReady included.
    /// </summary>
    public virtual void OpenConnection(IDbConnection dbConnection)
    {
      if (dbConnection == null)
        return;
      if (dbConnection.State == ConnectionState.Closed)
        dbConnection.Open();
      this.IsReady = true;
    }

    public virtual void PrepareDbCommand(IDbCommand dbCommand)
    {
      if (dbCommand == null)
        return;
      string commandText = dbCommand.CommandText;
      foreach (IDbDataParameter parameter in dbCommand.Parameters)
        commandText = StringUtils.ReplaceFirst(commandText, "?", parameter.ParameterName);
      dbCommand.CommandText = commandText;
      // The command timeout is only ever raised. A configured timeout of zero or less, or one no
      // larger than the command's own, leaves the command as it is.
      if (this.CommandTimeout <= 0 || this.CommandTimeout <= dbCommand.CommandTimeout)
        return;
      dbCommand.CommandTimeout = this.CommandTimeout;
    }

    /// <summary>
    /// Saves all connections, and the data source settings when given and supported, in one
    /// transaction, so both are committed together or neither is. It returns false when no
    /// connection can be created.
    /// </summary>
    public override bool ReSaveConnections(
      Connection[] connections,
      DataSourceSettings dataSourceSettings)
    {
      using (IDbConnection connection1 = this.CreateDbConnection())
      {
        if (connection1 == null)
          return false;
        this.OpenConnection(connection1);
        using (IDbTransaction connection2 = connection1.BeginTransaction())
        {
          try
          {
            this.SaveConnections((IEnumerable<Connection>) connections, connection2, this.Engine.SecurityProvider.Current);
            if (dataSourceSettings != null && this.SupportStoredDataSourceSettings)
              this.SaveDataSourceSettings(dataSourceSettings, connection2);
            connection2.Commit();
            return true;
          }
          catch (Exception ex)
          {
            this.Rollback(connection2);
            UIManager.ShowErrorMessage(ex.ToString());
            return false;
          }
        }
      }
    }

    /// <summary>
    /// Does nothing here; being virtual, a derived source can override it.
    /// </summary>
    public virtual void ResetConnectionHistorySQL()
    {
    }
  }
}
