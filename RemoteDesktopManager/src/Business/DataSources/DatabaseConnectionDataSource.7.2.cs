/*
 * Persists per-user connection overrides and roaming settings as single-row UPDATE statements, and
 * retries decrypting and deserializing a connection record that failed to load. Each statement
 * uses positional "?" placeholders, so the parameter arrays must list values in the same order as
 * the columns in the SET and WHERE clauses. The row is chosen by the current user's ID from
 * Context.User. Override save failures are logged and shown to the user, while roaming-setting
 * failures propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Security;
using System.Text.Json;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
{
    [DefaultValue(60)]
    public int CommandTimeout { get; set; } = 60;

    protected DatabaseConnectionDataSource()
    {

    }

    private void UpdateUserOverrides(string content)
    {
        // A null content is hashed as an empty string, so a non-null cache ID is always written
        // even when there are no overrides.
        string cacheId = Utils.StringUtils.GetHashCode32(content ?? string.Empty).ToString();

        // language=sqlite
        string query =
            $"UPDATE {SQLTablePrefix}UserAccount SET ConnectionOverridesSafe = ?, ConnectionOverridesCacheID = ?, ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ? WHERE ID = ?;";
        // Order must match the placeholders: five SET values, then the user ID for WHERE; the two
        // user names are passed with a 256 limit.
        IDbDataParameter[] parameters =
        [
            CreateParameter("@ConnectionOverridesSafe", ToDBString(content)),
            CreateParameter("@ConnectionOverridesCacheID", ToDBString(cacheId)),
            CreateParameter("@ModifiedDate", DateTime.UtcNow),
            CreateParameter("@ModifiedUsername", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
            CreateParameter("@ModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256)),
            CreateParameter("@ID", GetGuidDBValue(Context.User.UserID)),
        ];

        try
        {
            ExecuteNonQuery(query, parameters);
        }
        catch (Exception ex)
        {
            LogManager.LogError(ex);
            UIManager.ShowValidationMessage(MsgResources.UnableToSaveConnectionOverridesCrLfCrLf + ex.Message);
        }
    }

    private void UpdateUserOverridesLegacy(string content)
    {
        // Unlike the newer path, empty content stores NULL in both the overrides column and the
        // cache ID instead of a hash of an empty string.
        string cacheId = !string.IsNullOrEmpty(content) ? Utils.StringUtils.GetHashCode32(content).ToString() : null;

        // language=sqlite
        string query =
            $"UPDATE {SQLTablePrefix}UserAccount SET ConnectionOverrides = ?, ConnectionOverridesCacheID = ? WHERE ID = ?;";
        IDbDataParameter[] parameters =
        [
            CreateParameter("@ConnectionOverrides", !string.IsNullOrEmpty(content) ? content : DBNull.Value),
            CreateParameter("@ConnectionOverridesCacheID", !string.IsNullOrEmpty(cacheId) ? cacheId : DBNull.Value),
            CreateParameter("@ID", GetGuidDBValue(Context.User.UserID)),
        ];

        try
        {
            ExecuteNonQuery(query, parameters);
        }
        catch (Exception ex)
        {
            LogManager.LogError(ex);
            UIManager.ShowValidationMessage(MsgResources.UnableToSaveConnectionOverridesCrLfCrLf + ex.Message);
        }
    }

    private void UpdateUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
    {
        // Unlike the query text below, the parameters are built first, but their order still
        // follows the placeholders: four SET values, then UserID and the numeric setting type.
        IDbDataParameter[] parameters =
        [
            CreateParameter("@Setting", ToDBString(data)),
            CreateParameter("@CacheID", ToDBString(cacheId)),
            CreateParameter("@ModifiedUserName", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
            CreateParameter("@ModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256)),
            CreateParameter("@UserID", GetGuidDBValue(Context.User.UserID)),
            CreateParameter("@SettingType", (int)settingType),
        ];

        // language=sqlite
        string query =
            $"UPDATE {SQLTablePrefix}UserRoamingSettings SET Setting = ?, CacheID = ?, ModifiedUserName = ?, ModifiedLoggedUserName = ? WHERE UserID = ? AND SettingType = ?";

        // Not wrapped in try/catch, so a database error reaches the caller instead of being shown
        // as a message.
        ExecuteNonQuery(query, parameters);
    }

    /// <summary>
    /// Returns true when the record already holds a deserialized connection, or when running
    /// multithreaded, where no retry is attempted. Otherwise it decrypts first, since deserializing
    /// needs the decrypted Data. It returns false if Data stays empty, and true only if
    /// deserializing then produced a Connection.
    /// </summary>
    bool VerifyDecryptAndDesrializeConnections(ConnectionEngine engine, DatabaseConnectionInformation connectionInformation)
    {
        if (connectionInformation.Connection != null)
        {
            return true;
        }

        if (RunMultiThreaded)
        {
            return true;
        }

        bool log = OptionManager.Options.IsDebugLevel(DebugLevel.DataSource);
        
        connectionInformation.DecryptData(engine, true, null);

        if (log)
        {
            LogManager.LogDebug($"Decrypt trying again... {(string.IsNullOrEmpty(connectionInformation.Data) ? "failed" : "worked")}", DebugLevel.DataSource, false);
        }

        if (string.IsNullOrEmpty(connectionInformation.Data))
        {
            return false;
        }

        connectionInformation.DeserializeData(false);

        if (log)
        {
            LogManager.LogDebug($"Deserialize trying again... {(connectionInformation.Connection == null ? "failed" : "worked")}", DebugLevel.DataSource, false);
        }

        return connectionInformation.Connection != null;
    }

    /// <summary>
    /// Holds the state gathered while reading connection rows; Items and Result can only be set at
    /// construction.
    /// </summary>
    private sealed class ReadConnectionResult
    {
        public string CacheID { get; set; }
        public byte[] CacheVersion { get; set; }
        public int DeleteCount { get; set; }
        public List<DatabaseConnectionInformation> Items { get; init; }
        public RepositoryEntity Repository { get; set; }
        public List<Connection> Result { get; init; }
    }
}
