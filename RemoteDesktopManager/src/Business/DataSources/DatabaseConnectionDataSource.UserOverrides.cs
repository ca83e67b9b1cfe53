/*
 * Persists the current user's connection overrides and roaming settings to the UserAccount and
 * UserRoamingSettings tables, and lazily turns a stored connection record into a Connection
 * object. Both override writers stamp a 32-bit hash of the content as the cache ID. The current
 * writer also fills modification audit columns, while the legacy one stores NULL for empty
 * content. Override write failures are logged and shown to the user instead of being thrown,
 * whereas roaming setting failures reach the caller. Every statement uses unnamed ? placeholders,
 * so each parameter is bound by its position in the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using Daldevel.Analytics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public abstract partial class DatabaseConnectionDataSource : BaseConnectionDataSource, IDatabaseConnectionDataSource, IDatabaseUpdater
    {
        protected DatabaseConnectionDataSource()
        { }
        
        /// <summary>
        /// The attribute only advertises 60 as the default to designers and serializers; the
        /// initializer is what actually sets the value.
        /// </summary>
        [DefaultValue(60)]
        public int CommandTimeout { get; set; } = 60;
        
        /// <summary>
        /// Null content is hashed as an empty string, so a cache ID is written on every call, and
        /// null and empty content get the same ID. The row is picked by the logged user's ID and
        /// stamped with the UTC time and both user names, each passed to ToDBString with 256.
        /// </summary>
        private void UpdateUserOverrides(string content)
        {
            var id = StringUtils.GetHashCode32(content ?? string.Empty);
            var hash = id.ToString();

            //This will fail if user data is corrupted
            try
            {
                ExecuteNonQuery(
                    $@"UPDATE {SQLTablePrefix}UserAccount SET ConnectionOverridesSafe = ?, ConnectionOverridesCacheID = ?, ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ? WHERE ID = ?;",
                    CreateParameter("@ConnectionOverridesSafe", ToDBString(content)),
                    CreateParameter("@ConnectionOverridesCacheID", ToDBString(hash)),
                    CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    CreateParameter("@ModifiedUsername", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                    CreateParameter("@ModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256)),
                    CreateParameter("@ID", GetGuidDBValue(Context.User.UserID)));
            }
            catch (Exception e)
            {
                // The exception is swallowed after logging and showing the message, so callers
                // cannot tell that the save failed.
                LogManager.LogError(e);
                UIManager.ShowValidationMessage(MsgResources.UnableToSaveConnectionOverridesCrLfCrLf + e.Message);
            } 
        }
        
        /// <summary>
        /// Unlike UpdateUserOverrides, null or empty content sets both ConnectionOverrides and the
        /// cache ID to NULL, and no modification date or user names are written.
        /// </summary>
        private void UpdateUserOverridesLegacy(string content)
        {
            string hash = null;
            
            if (!string.IsNullOrEmpty(content))
            {
                var id = StringUtils.GetHashCode32(content);
                hash = id.ToString();
            }

            //This will fail if user data is corrupted
            try
            {
                ExecuteNonQuery(
                    $@"UPDATE {SQLTablePrefix}UserAccount SET ConnectionOverrides = ?, ConnectionOverridesCacheID = ? WHERE ID = ?;",
                    CreateParameter("@ConnectionOverrides", !string.IsNullOrEmpty(content) ? content : DBNull.Value),
                    CreateParameter("@ConnectionOverridesCacheID", !string.IsNullOrEmpty(hash) ? hash : DBNull.Value),
                    CreateParameter("@ID", GetGuidDBValue(Context.User.UserID)));
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
                UIManager.ShowValidationMessage(MsgResources.UnableToSaveConnectionOverridesCrLfCrLf + e.Message);
            } 
        }

        /// <summary>
        /// Only an existing row for this user and setting type is changed; if none exists the
        /// UPDATE affects nothing. No exception is caught here, so failures propagate to the
        /// caller.
        /// </summary>
        private void UpdateUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
        {
            var parameters = new[]
            {
                CreateParameter("@Setting", ToDBString(data)),
                CreateParameter("@CacheID", ToDBString(cacheId)),
                CreateParameter("@ModifiedUserName", ToDBString(SecurityManager.CurrentWindowsUserName, 256)),
                CreateParameter("@ModifiedLoggedUserName", ToDBString(Context.User.CurrentLoggedUserName, 256)),
                CreateParameter("@UserID", GetGuidDBValue(Context.User.UserID)),
                CreateParameter("@SettingType", (int)settingType)
            };
            
            ExecuteNonQuery(
                $"UPDATE {SQLTablePrefix}UserRoamingSettings SET Setting = ?, CacheID = ?, ModifiedUserName = ?, ModifiedLoggedUserName = ? WHERE UserID = ? AND SettingType = ?",
                parameters);
        }
        
        /// <summary>
        /// Returns true at once when the record already holds a Connection. Otherwise it decrypts
        /// Data with the given engine and returns false if that leaves Data empty, then
        /// deserializes and reports whether a Connection was produced. The database debug level is
        /// read once and gates both log lines.
        /// </summary>
        private bool VerifyDecryptAndDesrializeConnections(ConnectionEngine engine, DatabaseConnectionInformation connectionInformation)
        {
            
            if (connectionInformation.Connection != null)
            {
                return true;
            }

            // In multithreaded mode it returns true without decrypting, so Connection can still be
            // null after a true result.
            if (RunMultiThreaded)
            {
                return true;
            }

            var isDebugLevelOn = OptionManager.Options.IsDebugLevel(DebugLevel.Database);
            
            connectionInformation.DecryptData(engine);
                
            if (isDebugLevelOn)
            {
                LogManager.LogDebug($@"Decrypt trying again... {(string.IsNullOrEmpty(connectionInformation.Data) ? @"failed" : @"worked")}", DebugLevel.Database, false);
            }

            if (string.IsNullOrEmpty(connectionInformation.Data))
            {
                return false;
            }

            connectionInformation.DeserializeData(false);
                
            if (isDebugLevelOn)
            {
                LogManager.LogDebug($@"Deserialize trying again... {(connectionInformation.Connection == null ? @"failed" : @"worked")}", DebugLevel.Database, false);
            }
 
            return connectionInformation.Connection != null;
        }
        
        /// <summary>
        /// Private carrier whose Items and Result lists can only be set in an object initializer,
        /// while the cache ID, cache version bytes, delete count and repository stay settable
        /// afterwards.
        /// </summary>
        private sealed class ReadConnectionResult
        {
            public string CacheID { get; set; }
            public byte[] CacheVersion { get; set; }
            public int DeleteCount { get; set; }
            public List<DatabaseConnectionInformation> Items { get; init; }           
            public Entities.RepositoryEntity Repository { get; set; }
            public List<Connection> Result { get; init; }
        }
    }
}
