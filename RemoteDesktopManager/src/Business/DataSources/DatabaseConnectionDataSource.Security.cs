/*
 * Reads and writes the security data of a SQL-backed data source: users, roles, vaults (Repository
 * rows), business units, user-group links, personal connections and per-user settings. Every
 * member reaches the parent DatabaseConnectionDataSource through DataSource, which supplies
 * connections, parameters, the table prefix and dialect fragments such as SQLIsNullSyntax and
 * SQLVariableDeclare. Public save and delete methods usually open their own connection and
 * transaction, commit on success, and on failure roll back, log and often show a message. The
 * Insert, Update, Upsert and Exists helpers instead take the caller's transaction, so several of
 * them join into one atomic save. Optional columns depend on the Is...Supported flags, so one code
 * path serves schemas of different capability. The logged-in user is cached by the parameterless
 * GetUser, and that cache is cleared by ResetUserCache and after a settings update.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Info;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Microsoft.Data.SqlClient;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The parent is expected to be a DatabaseConnectionDataSource. Almost every member goes
    /// through the DataSource property, which is null for any other parent type, so only
    /// GetUserCount and ChangeSecurityProvider check for that case before using it.
    /// </summary>
    public class DatabaseSecuritySubDataSource : SecuritySubDataSource
    {
        #region Security database

        /// <summary>
        /// Cleared by ResetUserCache, which also runs after user settings are saved.
        /// </summary>
        UserEntity cachedUserEntity = null;

        public override bool IsContentEncryptionSupported => true;

        public override bool IsUserEmailRequired => false;

        /// <summary>
        /// Null here. It is shown with failed commands at the Detail debug level.
        /// </summary>
        protected virtual string ConnectionDetails => null;

        /// <summary>
        /// The 'as' cast is evaluated on each access and gives null instead of throwing when Parent
        /// has another type, which is why GetUserCount can test DataSource against null.
        /// </summary>
        private DatabaseConnectionDataSource DataSource => this.Parent as DatabaseConnectionDataSource;

        /// <summary>
        /// A rollback failure is swallowed so the caller still reports the first exception. A null
        /// transaction is ignored.
        /// </summary>
        public static void Rollback(IDbTransaction dbTransaction)
        {
            if (dbTransaction == null)
                return;

            try
            {
                dbTransaction.Rollback();
            }
            catch
            { }
        }

        /// <summary>
        /// Re-encrypts stored entries under a new provider, either for one vault (repositoryID set)
        /// or for every vault without its own provider plus the global one. Everything runs in one
        /// transaction, so a failure in any vault rolls back every vault already re-saved.
        /// </summary>
        public override bool ChangeSecurityProvider(IConnectionDataSource source, ISecurityProvider securityProvider, SecurityProviderConfigurationResult configurationResult, Guid? repositoryID = null)
        {
            // This repeats the cast behind the DataSource property so the method can return false,
            // with nothing changed, when the parent is not a database data source.
            var dataSource = this.Parent as DatabaseConnectionDataSource;

            if (dataSource == null)
                return false;

            var repositories = new List<RepositoryEntity>();

            // The connection is created before the vault list is built, but it is opened only
            // after the optional provider switch below, so a null connection returns false before
            // any provider state changes.
            using (var conn = dataSource.CreateDbConnection())
            {
                if (conn == null)
                    return false;

                // establish repositories that need to be decrypted
                if (repositoryID != null)
                {
                    // The single vault is looked up by the string form of its GUID through the
                    // parent's Security object, which goes back to GetRepository in this class.
                    repositories.Add(dataSource.Security.GetRepository(repositoryID.ToString()));
                }
                else
                {
                    // GetRepositories(true) keeps the default vault in the list. When vaults are
                    // unsupported, Item1 is null and the empty array stands in, so only the global
                    // entry added next is processed.
                    repositories.AddRange(dataSource.Security.GetRepositories(true).Item1 ?? Array.Empty<RepositoryEntity>());
                    // The global vault has no Repository row, so it is added by hand.
                    repositories.Add(new RepositoryEntity { ID = RepositoryConsts.GlobalRepositoryID });
                }

                // if we need to switch to a new configuration on the fly
                if (configurationResult != null)
                {
                    // With a configuration, the parent's cached client configuration is cleared
                    // and the new provider is initialized with it before the connection is opened.
                    // With a null configuration, the provider is used exactly as the caller passed
                    // it.
                    dataSource.SecurityProviderClientConfiguration = null;
                    securityProvider.Initialize(source, configurationResult);
                }

                // The connection must be open before BeginTransaction, and every read and write
                // below passes this transaction.
                dataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // safe backup of the engine before we switch security provider
                        var defaultEngine = dataSource.Engine;

                        // The data source's current vault is remembered because single-vault mode
                        // changes RepositoryID inside the loop. The line after the loop puts it
                        // back.
                        var beforeRepo = dataSource.RepositoryID;

                        // The loop goes vault by vault. In all-vault mode, vaults with their own
                        // provider are skipped, because their entries are not encrypted by the
                        // data-source-level provider that is being replaced.
                        foreach (var repository in repositories)
                        {
                            // do not update repo that already contain a security provider
                            if (repositoryID == null && repository.HasSecurityProvider)
                                continue;

                            // In single-vault mode the engine is switched to that vault, so its
                            // entries are decrypted with the vault's current provider. The
                            // previous RepositoryID is restored after the loop.
                            if (repositoryID != null)
                            {
                                // fetch the repository with the current configuration
                                dataSource.RepositoryID = repository.IDString;
                                // Engine is read again after RepositoryID changes, and
                                // SetRepository then gives it the vault entity, so the read below
                                // goes through the engine chosen for this vault.
                                defaultEngine = dataSource.Engine;
                                defaultEngine.SetRepository(repository);
                            }

                            // Entries must be read, and so decrypted, with the old engine before
                            // SaveConnections writes them with the new provider. Reversing these
                            // two steps would leave the data unreadable.
                            var fullConnections = dataSource.GetAllRepositoryEntries(defaultEngine, repository.ID, tran);

                            // once we set the DataSource.Context.SecurityProvider to something else
                            // we are loosing the information on how we decryt data, from there on
                            // we will save everything back with the new keys provider
                            dataSource.SaveConnections(fullConnections, tran, securityProvider);
                        }

                        // This restore runs only on the success path, after every vault has been
                        // re-saved and before the settings are written.
                        dataSource.RepositoryID = beforeRepo;


                        // Which provider setting is changed depends on the mode: in single-vault
                        // mode the vault's RepositorySettings are changed, and in all-vault mode
                        // the data source settings.
                        if (repositoryID != null)
                        {
                            // repository have there own security provider
                            // we need to set the configuration on the repository before we
                            // can save the repository

                            var repo = repositories.FirstOrDefault();
                            // repositories holds only the requested vault in this mode, so
                            // FirstOrDefault is that vault.
                            if (repo != null)
                            {
                                // A null configuration returns the vault to the default provider
                                // by clearing its name and settings.
                                if (configurationResult == null)
                                {
                                    repo.RepositorySettings.SecurityProviderName = null;
                                    repo.RepositorySettings.SecurityProviderSettings = null;
                                }
                                else
                                {
                                    repo.RepositorySettings.SecurityProviderName = securityProvider.Name;
                                    repo.RepositorySettings.SecurityProviderSettings = configurationResult.Configuration;
                                }

                                // UpdateRepository writes RepositorySettings only when its
                                // AllowSave flag is set, and clears that flag afterwards. The
                                // provider name and settings set above reach the row only if the
                                // vault's settings carry AllowSave.
                                this.UpdateRepository(repo, tran);
                                // Reset drops the provider state cached under the old settings.
                                dataSource.Engine.SecurityProvider.Reset();
                            }
                        }
                        else
                        {
                            // data source have there own security provider
                            // we need to set the configuration on the data source settings
                            var dataSourceSettings = dataSource.GetDataSourceSettings(tran) ?? dataSource.Context.DataSourceSettings ?? new DataSourceSettings();
                            // The settings come from the database inside this transaction first,
                            // then from the in-memory context, and are created empty only if both
                            // are null. With a null configuration, the provider name is still
                            // stored and its settings are written as null.
                            dataSourceSettings.SecurityProviderName = securityProvider.Name;
                            dataSourceSettings.SecurityProviderSettings = configurationResult?.Configuration;
                            dataSource.SaveDataSourceSettings(dataSourceSettings, tran);
                            // The context is reloaded from what was just saved, inside the same
                            // transaction, so it holds exactly the stored settings rather than the
                            // object built above.
                            dataSource.Context.DataSourceSettings = dataSource.GetDataSourceSettings(tran);
                            dataSource.Context.SecurityProvider.Reset();
                        }

                        // The commit comes after every vault re-save and the settings write. Until
                        // then, a failure anywhere undoes the whole provider change.
                        tran.Commit();
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // The rollback goes through the parent's Rollback, not the static helper
                        // of this class. Then the full exception text is shown and false is
                        // returned.
                        this.DataSource.Rollback(tran);
                        UIManager.ShowErrorMessage(ex.ToString());
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the account, security and profile rows for the logged-in name in one
        /// transaction, so a failure leaves none of them. The user is an administrator when a
        /// system or database administrator runs this.
        /// </summary>
        public override bool CreateInternalUserInfo()
        {
            // The logged-in user gets a row set of its own. The three inserts share one connection
            // and one transaction.
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // Only the name and the administrator flag are set on the new entity.
                        // Every other account, security and profile value keeps whatever
                        // UserEntity.Create gave it, including the IDs written below.
                        var interalUI = UserEntity.Create();
                        interalUI.UserSecurity.Name = this.CurrentLoggedUserName;
                        // Example: a login that is a database administrator but not a system
                        // administrator still gets IsAdministrator = true, since either flag is
                        // enough.
                        interalUI.UserSecurity.IsAdministrator = this.IsSystemAdministrator || this.IsDatabaseAdministrator;

                        // The account row is inserted first, then the security row and then the
                        // profile row, all through the same transaction. InsertUserAccount builds
                        // FullName from the profile's first and last names through GetFullName.
                        this.InsertUserAccount(interalUI, tran);
                        this.InsertUserSecurity(interalUI, tran);
                        this.InsertUserProfile(interalUI, tran);

                        tran.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {
                        Rollback(tran);
                        // The error is logged, and the user sees the save-failed message with the
                        // exception text. The method then falls through to return false.
                        this.Parent.LogError(ex, true);
                        UIManager.ShowValidationMessage(MsgResources.UnableToSaveUser + "\r\n\r\n" + ex.Message);
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes one BusinessUnit row inside its own transaction. Vault rows that refer to the
        /// unit through BusinessUnitID are not changed here. Failures show the same message that
        /// role deletion uses.
        /// </summary>
        public override bool DeleteBusinessUnit(Guid id)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {

                        // These parameters are bound by name (@ID and so on), so their order does
                        // not matter here, unlike the positional ? statements elsewhere in the
                        // class.
                        var sqlParameters = new IDbDataParameter[]
                        {
                            this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(id)),
                            this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                            this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                            this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString())
                        };

                        // The UPDATE is undone in effect by the DELETE in the same batch. Its only
                        // use is to record who deleted while the row still exists.
                        var sql = @"UPDATE {0}BusinessUnit
SET ModifiedDate = @ModifiedDate,
    ModifiedUsername = @ModifiedUsername,
    ModifiedLoggedUserName = @ModifiedLoggedUserName
WHERE ID = @ID;

DELETE FROM {0}BusinessUnit WHERE ID = @ID;";

                        // One string.Format fills the table prefix into both statements, and they
                        // run as a single batch in the transaction.
                        this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix), tran, sqlParameters);

                        tran.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {

                        // The rollback comes first, then the error is logged with its flag, and
                        // the message is shown. The method then returns false.
                        this.DataSource.Rollback(tran);

                        this.Parent.LogError(ex, true);

                        UIManager.ShowValidationMessage(MsgResources.UnableToDeleteTheRoleCrLfCrLf + ex.Message);

                    }
                    return false;
                }
            }
        }

        public override bool DeleteRepository(Guid repositoryId, Guid? newRepositoryID)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // A target vault only counts if its row exists. When newRepositoryID is
                        // given but has no Repository row, the else branch runs and the entries
                        // are deleted rather than moved.
                        var hasNewRepositoryID = newRepositoryID != null;

                        // The existence check for the target vault is passed only its own
                        // parameter array, not the transaction.
                        if (hasNewRepositoryID)
                        {
                            // ExecuteScalar returns null when SELECT 1 finds no row, so the result
                            // is compared with null to tell whether the target vault exists.
                            var sqlParameter = new IDbDataParameter[] { this.DataSource.CreateParameter("@NewRepositoryID", this.DataSource.GetGuidDBValue(newRepositoryID)) };
                            var idDataset = string.Format("SELECT 1 FROM {0}Repository WHERE ID = @NewRepositoryID", this.DataSource.SQLTablePrefix);
                            hasNewRepositoryID = this.DataSource.ExecuteScalar<object>(idDataset, sqlParameter) != null;
                        }

                        string sql;
                        // In the move branch, entries, their state rows and history rows of type
                        // 'D' move to the target vault. The target also gets a new CacheID, so its
                        // cached view no longer matches.
                        if (hasNewRepositoryID)
                        {
                            // Entries of ConnectionType 92 in the source vault are deleted rather
                            // than moved. IsRepositoryEmpty ignores the same type.
                            sql = @"DELETE FROM {0}Connections WHERE RepositoryID = @RepositoryID AND ConnectionType = 92;

UPDATE {0}Connections
SET RepositoryID = @NewRepositoryID,
    ModifiedDate = @ModifiedDate,
    ModifiedUsername = @ModifiedUsername,
    ModifiedLoggedUserName = @ModifiedLoggedUserName
WHERE RepositoryID = @RepositoryID;

UPDATE {0}ConnectionState
SET RepositoryID = @NewRepositoryID
WHERE RepositoryID = @RepositoryID;

UPDATE {0}ConnectionHistory
SET RepositoryID = @NewRepositoryID
WHERE HistoryType = 'D' AND RepositoryID = @RepositoryID;

-- Force refresh on the move-to repo
UPDATE {0}Repository
SET CacheID = NEWID()
WHERE ID = @NewRepositoryID;";
                        }
                        else
                        {
                            sql = @"UPDATE {0}Connections
SET ModifiedDate = @ModifiedDate,
    ModifiedUsername = @ModifiedUsername,
    ModifiedLoggedUserName = @ModifiedLoggedUserName
WHERE RepositoryID = @RepositoryID;

DELETE t
FROM {0}Todo t
    INNER JOIN {0}Connections c ON c.ID = t.ConnectionID
WHERE c.RepositoryID = @RepositoryID;

DELETE a
FROM {0}Attachment a
    INNER JOIN {0}Connections c ON c.ID = a.ConnectionID
WHERE c.RepositoryID = @RepositoryID;

DELETE FROM {0}ConnectionState WHERE RepositoryID = @RepositoryID;

DELETE FROM {0}Connections WHERE RepositoryID = @RepositoryID;";
                        }

                        // This batch is appended to both branches. The vault row is stamped with
                        // the modifier, then deleted.
                        sql += @"
UPDATE {0}Repository
SET ModifiedDate = @ModifiedDate,
    ModifiedUsername = @ModifiedUsername,
    ModifiedLoggedUserName = @ModifiedLoggedUserName
WHERE ID = @RepositoryID;

DELETE FROM {0}Repository WHERE ID = @RepositoryID;";

                        // @NewRepositoryID is always bound, as NULL when no target is given. The
                        // delete branch simply does not reference it.
                        var sqlParameters = new IDbDataParameter[]
                        {
                            this.DataSource.CreateParameter("@RepositoryID", this.DataSource.GetGuidDBValue(repositoryId)),
                            this.DataSource.CreateParameter("@NewRepositoryID", this.DataSource.GetGuidDBValue(newRepositoryID)),
                            this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                            this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                            this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                        };

                        // The whole script, including the appended vault deletion, runs as one
                        // command, so a failure in any statement rolls back all of them.
                        this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix), tran, sqlParameters);

                        tran.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {

                        this.DataSource.Rollback(tran);

                        this.Parent.LogError(ex, true);

                        UIManager.ShowValidationMessage(MsgResources.UnableToDeleteTheRoleCrLfCrLf + ex.Message);

                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes a role's memberships and its UserAccount row. The role is identified by
        /// role.UserAccount.ID, which UserRole stores as RoleID. The history capture works as the
        /// existing comment in the batch describes.
        /// </summary>
        public override bool DeleteRole(RoleEntity role)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {

                        // @UserID carries the role's account ID. The same value matches
                        // UserRole.RoleID, UserAccount.ID and UserInfoHistory.UserInfoID in the
                        // batch.
                        var sqlParameters = new IDbDataParameter[]
                        {
                            this.DataSource.CreateParameter("@UserID", this.DataSource.GetGuidDBValue(role.UserAccount.ID)),
                            this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                            this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                            this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString())
                        };

                        // The highest existing history ID for the role is captured first. History
                        // rows created by the deletes below get larger IDs, and only those rows
                        // are stamped with who deleted. If the role had no history before,
                        // @HistoryID stays NULL, ID > NULL is never true, and nothing is stamped.
                        var sql = @"{1} @HistoryID int;
SELECT @HistoryID = MAX(ID) FROM {0}UserInfoHistory WHERE UserInfoID = @UserID;
DELETE FROM {0}UserRole WHERE RoleID = @UserID;
DELETE FROM {0}UserAccount WHERE ID = @UserID;
UPDATE {0}UserInfoHistory
SET ModifiedDate = @ModifiedDate
   ,ModifiedUsername = @ModifiedUsername
   ,ModifiedLoggedUserName = @ModifiedLoggedUserName
WHERE ID > @HistoryID AND UserInfoID = @UserID;";

                        // {1} is filled with SQLVariableDeclare, the parent's keyword for
                        // declaring the @HistoryID variable used in the batch.
                        this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix, this.DataSource.SQLVariableDeclare), tran, sqlParameters);

                        tran.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {

                        this.DataSource.Rollback(tran);

                        this.Parent.LogError(ex, true);

                        UIManager.ShowValidationMessage(MsgResources.UnableToDeleteTheRoleCrLfCrLf + ex.Message);

                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Loads every business unit with one query, together with the current cache ID of the
        /// business-unit list. Stores without business units defer to the base class.
        /// </summary>
        public override (BusinessUnitEntity[] businessUnits, string cacheID) GetBusinessUnits()
        {
            if (!this.IsBusinessUnitSupported)
                return base.GetBusinessUnits();

            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                // GetCacheSql gives back a SQL fragment and the parameter it needs. The fragment
                // is appended to the query, and the parameter is passed with it.
                var cache = this.GetCacheSql(CacheName.BusinessUnit);

                // Two result sets come back: the units, then the cache ID. Row 0 of the second set
                // is read without a check.
                var sql = $"SELECT * FROM { this.DataSource.SQLTablePrefix }BusinessUnit;{cache.Item1}";

                // Both result sets come back in one round trip on this connection.
                var ds = this.DataSource.GetDataSet(sql, new IDbDataParameter[] { cache.Item2 }, conn);

                var bussinesses = ds.Tables[0].Rows.Cast<DataRow>().Select(row => BusinessUnitEntity.ToEntity(row)).ToArray();

                // The cache ID is the first cell of the second result set, turned into a string.
                var cacheRow = ds.Tables[1].Rows[0][0].ToString();

                return (bussinesses, cacheRow);
            }
        }

        /// <summary>
        /// Reads the stored ConnectionOverridesSafe text for UserID with no explicit connection or
        /// transaction. Errors are not caught here and reach the caller.
        /// </summary>
        public override string GetConnectionOverrides()
        {
            // The parameter name is not in the SQL text. The single ? placeholder takes this one
            // parameter by position.
            var parameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(this.UserID)) };
            var sql = string.Format("SELECT ConnectionOverridesSafe FROM {0}UserAccount WHERE ID = ?;", this.DataSource.SQLTablePrefix);

            return this.DataSource.ExecuteScalar<string>(sql, parameters);
        }

        /// <summary>
        /// Any query error falls back to the base hash.
        /// </summary>
        public override string GetConnectionOverridesHash()
        {
            // GetUser may return the cached entity. When no user is found, null is returned before
            // any query runs.
            var user = this.GetUser();

            if (user == null)
                return null;

            try
            {
                // Only the cache ID column is read. Callers can compare it instead of loading the
                // overrides themselves.
                var sql = string.Format("SELECT ConnectionOverridesCacheID FROM {0}UserAccount WHERE ID = ?", this.DataSource.SQLTablePrefix);
                // The parameter is named @UserInfoID but binds to the positional ? placeholder.
                // Its value is the account ID of the user just looked up.
                var parameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@UserInfoID", this.DataSource.GetGuidDBValue(user.UserAccount.ID)) };

                return this.DataSource.ExecuteScalar<string>(sql, parameters);
            }
            catch
            {
                return base.GetConnectionOverridesHash();
            }
        }

        /// <summary>
        /// Reads the PersonalConnections text of the context user. Any error is logged silently and
        /// gives null, the same value as a user with nothing stored.
        /// </summary>
        public override string GetPrivateConnections()
        {
            try
            {
                var sql = @"SELECT PersonalConnections FROM {0}UserAccount WHERE ID = ?;";
                sql = string.Format(sql, this.DataSource.SQLTablePrefix);
                // The user ID comes from the context, not from GetUser, so this works only after
                // the context has a UserID.
                var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(this.Context.User.UserID)) };

                return this.DataSource.ExecuteScalar<string>(sql, sqlParameters);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return null;
            }
        }

        /// <summary>
        /// The default vault is filtered out unless includeDefault is set. When vaults are
        /// unsupported, both parts are null.
        /// </summary>
        public override (RepositoryEntity[] repositories, string cacheID) GetRepositories(bool includeDefault = false)
        {
            if (!this.IsRepositorySupported)
                return (null, null);

            // The private overload is called with null, which loads every vault row together with
            // the vault cache ID.
            var data = this.GetRepositories(null);

            var repos = data.Repositories;

            // Example: with vaults A, B and the default vault, includeDefault = false returns A
            // and B. The cache ID is returned either way.
            return (includeDefault ? repos : repos.Where(r => r.ID != ConnectionDefinitionManager.DefaultRepositoryID).ToArray(), data.CacheID);
        }

        /// <summary>
        /// Returns one vault by its ID string, or null when vaults are unsupported, the ID is
        /// empty, or the lookup returns no row.
        /// </summary>
        public override RepositoryEntity GetRepository(string repositoryID)
        {
            if (!this.IsRepositorySupported)
                return null;

            if (string.IsNullOrEmpty(repositoryID))
                return null;

            // The private overload handles the global vault in memory and otherwise queries only
            // that ID, so at most one row is expected.
            var repos = this.GetRepositories(repositoryID).Repositories;

            if (repos.IsNullOrEmpty())
                return null;

            return repos.FirstOrDefault();
        }

        /// <summary>
        /// Roles are rows with UserType 1 and are loaded through the generic reader with RoleEntity
        /// as the element type.
        /// </summary>
        public override RoleEntity[] GetRoles()
        {
            return this.GetUsers<RoleEntity>(1);
        }

        /// <summary>
        /// No lighter query exists here. Summaries are the same full role entities.
        /// </summary>
        public override RoleEntity[] GetRolesSummaries()
        {
            return this.GetRoles();
        }

        /// <summary>
        /// A missing key or a parse failure both yield null; the failure is logged only at debug
        /// level.
        /// </summary>
        public override TwoFactorInfo GetTwoFactorInfo(Guid userInfoID)
        {
            try
            {
                // The two-factor data lives in UserAccount.SecurityKey as serialized text.
                var sql = $"SELECT SecurityKey FROM {this.DataSource.SQLTablePrefix}UserAccount WHERE ID = @ID";

                var iDataParameter = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(userInfoID)) };

                var securityKey = this.DataSource.ExecuteScalar<string>(sql, iDataParameter);

                if (string.IsNullOrEmpty(securityKey))
                    return null;

                // The stored text is deserialized into SecurityKeyInfo, and only its TwoFactorInfo
                // part is returned.
                var securityKeyInfo = SerializationManager.LoadObjectFromString<SecurityKeyInfo>(securityKey, false);

                return securityKeyInfo.TwoFactorInfo;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the logged-in user, cached after the first lookup. When offline it comes from
        /// the engine context without touching the database.
        /// </summary>
        public override UserEntity GetUser(bool refreshUser = false)
        {
            // Unsupported stores use the base implementation, which gets no refreshUser argument.
            if (!this.IsSupported)
                return base.GetUser();

            var engine = this.DataSource.Engine;

            // Offline mode returns the context's user and neither reads nor changes
            // cachedUserEntity.
            if (engine.IsOffline)
            {
                return engine.Context.User.UserEntity;
            }

            var userName = this.CurrentLoggedUserName;
            // The default GetNameAlias returns the name unchanged, so both query parameters carry
            // the same value unless a subclass maps the name.
            var alias = this.GetNameAlias(userName);

            // The cache is reused only when its name matches the login name or its alias, ignoring
            // case.
            if (cachedUserEntity != null && !refreshUser)
            {
                // The cache keeps its entity until ResetUserCache or a refresh, so a login under a
                // different name skips it here and queries again.
                if (cachedUserEntity.UserSecurity.Name.Equals(userName, StringComparison.OrdinalIgnoreCase) ||
                    cachedUserEntity.UserSecurity.Name.Equals(alias, StringComparison.OrdinalIgnoreCase))
                    return cachedUserEntity;
            }

            var parameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@Name", userName),
                this.DataSource.CreateParameter("@Alias", alias)
            };

            // Both fragments stay empty unless linked accounts are supported. The query then has
            // no s2 join and no LinkedAccountID columns.
            string isNull = string.Empty;
            string join = string.Empty;
            if (this.IsLinkedAccountSupported)
            {
                // LinkedAccountID falls back to the ID of an account that points at this one.
                // Example: if this account has no link but account B has LinkedAccountID = this
                // ID, the column returns B. LinkedAccountIDRaw keeps this account's own value.
                isNull = $"{this.DataSource.SQLIsNullSyntax}(s.LinkedAccountID, s2.ID) AS LinkedAccountID, s.LinkedAccountID AS LinkedAccountIDRaw, ";
                join += $@"
    LEFT OUTER JOIN {this.DataSource.SQLTablePrefix}UserSecurity s2 ON s2.LinkedAccountID = s.ID";
            }

            // Names are compared with UPPER on both sides, so the match ignores case. Only
            // UserType 0 rows are read, so a role with the same name never matches.
            var dataSet = this.DataSource.GetDataSet(string.Format(@"SELECT {1}a.*, s.*, p.*, p.ID AS 'UserProfile.ID'
FROM {0}UserAccount a
    INNER JOIN {0}UserSecurity s ON a.ID = s.ID
    LEFT OUTER JOIN {0}UserProfile p ON p.UserID = a.ID{2}
WHERE s.UserType = 0
 AND (UPPER(s.Name) = UPPER(@Name) OR UPPER(s.Name) = UPPER(@Alias));", this.DataSource.SQLTablePrefix, isNull, join), parameters);

            if (dataSet == null)
                return null;

            var dataTable = dataSet.Tables[0];

            UserEntity user = null;
            // Zero rows fall to the else branch and leave user null. One row is used as it is, and
            // several rows are narrowed by the loop below.
            if (dataTable.Rows.Count > 0)
            {

                DataRow row = dataTable.Rows[0];

                // There is a SQL Server bug in COLLATE (must have explicit collation and charset specified for NVARCHAR 
                // so we now return the exact case from the database, then we have to check all returned names to look 
                // for the exact match 
                if (dataTable.Rows.Count > 1)
                {
                    // The first row whose name equals the login name, ignoring case, wins. If only
                    // an alias row matched, row stays at the first row returned.
                    foreach (DataRow dtRow in dataTable.Rows)
                    {
                        if (((string)dtRow["Name"]).Equals(userName, StringComparison.OrdinalIgnoreCase))
                        {
                            row = dtRow;
                            break;
                        }

                    }

                    // The list of every returned name is built only at the Verbose level, so
                    // normal runs do not pay for it.
                    if (OptionManager.Options.IsDebugLevel(DebugLevel.Verbose))
                    {
                        var names = string.Empty;


                        foreach (DataRow dtRow in dataTable.Rows)
                            names += Environment.NewLine + (string)dtRow["Name"];
                        LogManager.LogDebug($"{nameof(SecuritySubDataSource)}.{nameof(this.GetUser)}() returned multiple rows for value [{this.CurrentLoggedUserName}].\r\nUsing: {(string)row["Name"]}\r\nNames:{names}", DebugLevel.Verbose);
                    }
                }


                // Account and security entities are read from the same joined row, because the
                // query returns a.*, s.* and p.* side by side.
                var userAccount = UserAccountEntity.ToEntity(row);
                var userSecurity = UserSecurityEntity.ToEntity(row);

                // Stores without profiles get an empty profile that carries the security ID, so
                // the entity is never built without one.
                var userProfile = this.IsUserProfileSupported ? UserProfileEntity.ToEntity(row) : new UserProfileEntity { ID = userSecurity.ID };
                // The profile ID is taken from the 'UserProfile.ID' column that the query adds, or
                // from the fallback profile above.
                user = new UserEntity(userAccount, userSecurity, userProfile);
                // MigrateUser runs before the entity is cached, so the cached copy already has the
                // migrated user type.
                this.MigrateUser(user);

                // The cache is replaced only when a user is found. A miss leaves the previous
                // cached entity in place.
                cachedUserEntity = user;
            }
            else
            {
                LogManager.LogDebug($"{nameof(SecuritySubDataSource)}.{nameof(this.GetUser)}() no rows returned value [{this.CurrentLoggedUserName}].", DebugLevel.Verbose);
            }
            // When no row matches, null is returned.
            return user;
        }

        /// <summary>
        /// The ID filter keeps only the requested user when linked-account joins return extra rows.
        /// </summary>
        public UserEntity GetUser(Guid userId, IDbTransaction dbTransaction)
        {
            // Passing userId makes GetUsersSQL add the a.ID filter and select full rows. The
            // transaction, if any, lets the read see uncommitted changes of the same save.
            return this.GetUsers<UserEntity>(0, userId, dbTransaction).FirstOrDefault(u => u.UserSecurity.ID == userId);
        }

        public override UserEntity GetUser(Guid userId)
        {
            // A null transaction makes GetUsers open its own connection.
            return this.GetUser(userId, null);
        }

        /// <summary>
        /// Returns -1 without a data source. Only UserType 0 rows count, so roles are excluded.
        /// </summary>
        public override int GetUserCount()
        {
            if (this.DataSource == null)
                return -1;

            var sql = $"SELECT COUNT(*) FROM {this.DataSource.SQLTablePrefix}UserSecurity WHERE UserType = 0;";

            // The count comes from the parent's non-generic ExecuteScalar as an int.
            return this.DataSource.ExecuteScalar(sql);
        }

        /// <summary>
        /// Loads every non-role user with UserType 0. Rows with the invisible authentication type
        /// are left out by GetUsersSQL.
        /// </summary>
        public override UserEntity[] GetUsers()
        {
            return this.GetUsers<UserEntity>(0);
        }

        public override string[] GetUsersLocked()
        {

            // Runs without a transaction. It returns only UserType 0 names, so locked roles never
            // appear.
            var dt = this.DataSource.GetData($"SELECT Name FROM {this.DataSource.SQLTablePrefix}UserSecurity WHERE UserType = 0 AND IsLockedOut = 1");


            var list = new List<string>();
            foreach (DataRow row in dt.Rows)
            {
                list.Add(row["Name"].ToString());
            }
            return list.ToArray();

        }

        /// <summary>
        /// Returns true when no entry of a type other than 92 is left in the vault.
        /// </summary>
        public override bool IsRepositoryEmpty(Guid repositoryID)
        {
            // Type 92 entries do not make a vault non-empty, matching DeleteRepository, which
            // deletes them instead of moving them.
            var sql = @"SELECT 1 FROM {0}Connections WHERE RepositoryID = @RepositoryID AND ConnectionType != 92;";
            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@RepositoryID", this.DataSource.GetGuidDBValue(repositoryID)) };

            // SELECT 1 yields null when no qualifying row exists, so a null result means the vault
            // is empty.
            return this.DataSource.ExecuteScalar<object>(string.Format(sql, this.DataSource.SQLTablePrefix), sqlParameters) == null;
        }

        /// <summary>
        /// Clears the stored two-factor data. Settings are reloaded by ID rather than taken from
        /// the passed entity, and written only if the serialized XML changed. Returns false only
        /// when the user or its custom security cannot be loaded.
        /// </summary>
        public override bool ResetMFA(UserEntity user)
        {
            // The user is reloaded by ID through the parent's Security object, so the settings
            // edited are those stored, not those on the passed entity. A null anywhere in the
            // chain returns false.
            var securityObject = this.DataSource.Security.GetUser(user.ID)?.UserSecurity?.CustomSecurityEntity;
            if (securityObject == null)
                return false;

            // save the customer only if something change
            var backup = securityObject.UserSettings.ToXml();

            // Only TwoFactorInfo is cleared. Every other user setting is left as it was.
            securityObject.UserSettings.TwoFactorInfo = null;

            var current = securityObject.UserSettings.ToXml();
            // The XML of the settings before and after the change is compared. When they are
            // equal, no write and no cache reset happen, and true is still returned.
            if (backup != current)
                DataSource.Security.SaveUserSettings(user, current);

            return true;
        }

        /// <summary>
        /// Drops the logged-in user cache, so the next GetUser without refresh goes back to the
        /// database.
        /// </summary>
        public override void ResetUserCache()
        {
            this.cachedUserEntity = null;
        }

        /// <summary>
        /// Inserts or updates one business unit in its own transaction and reports which one
        /// happened. Failures are logged but shown to nobody.
        /// </summary>
        public override SaveDataRowResult SaveBusinessUnit(BusinessUnitEntity businessUnit)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {

                        // UpsertBusinessUnit returns true when the row existed and was updated.
                        var wasUpdate = this.UpsertBusinessUnit(businessUnit, tran);

                        tran.Commit();

                        return wasUpdate ? SaveDataRowResult.Update : SaveDataRowResult.Insert;

                    }
                    catch (Exception ex)
                    {

                        this.DataSource.Rollback(tran);

                        this.Parent.LogError(ex, true);

                        // Nothing is shown to the user here. Error is the only sign of failure for
                        // the caller.
                        return SaveDataRowResult.Error;
                    }
                }
            }
        }

        /// <summary>
        /// A user without an account row gets one first. Security is then reloaded so
        /// Context.User.UserID is set before the update uses it.
        /// </summary>
        public override bool SavePersonalConnections(string content)
        {
            // Without a UserID, the account rows are created first. If that creation fails, false
            // is returned and nothing is saved.
            if (!this.Context.User.UserID.HasValue)
            {
                if (!this.CreateInternalUserInfo())
                    return false;

                // Reloading security fills Context.User.UserID, which UpdatePersonalConnections
                // uses as the row key.
                this.DataSource.Engine.LoadSecurity();
            }

            // UpdatePersonalConnections shows its own failures and returns no status, so true here
            // means the user existed or was created.
            this.UpdatePersonalConnections(content);

            return true;
        }

        /// <summary>
        /// A name already used by another vault aborts the save; the same vault keeping its own
        /// name is allowed. A new vault always gets a root entry in the same transaction.
        /// </summary>
        public override SaveDataRowResult SaveRepository(RepositoryEntity repository, Connection template = null)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // The name check runs inside the transaction, so it sees the same data the
                        // upsert will write against.
                        if (this.RepositoryNameExists(repository, tran))
                        {
                            DataSource.Rollback(tran);
                            UIManager.ShowErrorMessage(MsgResources.TheRepositoryAlreadyExists);
                            return SaveDataRowResult.Error;
                        }

                        // UpsertRepository returns true for an update, so false means the vault
                        // was just inserted.
                        var isUpdate = this.UpsertRepository(repository, tran);

                        if (!isUpdate)          // Insert only
                        {
                            // Only a new vault gets a root entry. Updates leave existing entries
                            // alone.
                            Connection connection;

                            if (template == null)
                                connection = Connection.CreateRoot();
                            else
                            {
                                // The template object itself is reused with a fresh ID and name,
                                // so the caller's instance is changed.
                                connection = template;
                                connection.ID = Guid.NewGuid();
                                connection.Name = "[Root]";
                            }

                            // The root entry is tied to the new vault through its ID string.
                            connection.RepositoryID = repository.IDString;

                            // New vaults start fully locked when the data source is locked down by
                            // default.
                            if (DataSource.Context.DataSourceSettings.IsLockedDownByDefault)
                            {
                                // TotalLockdown goes on the root entry only. Other entries of the
                                // vault are not touched here.
                                connection.Security.RoleOverride = SecurityRoleOverride.TotalLockdown;
                            }

                            // The root entry is saved in the same transaction, so a failure there
                            // also undoes the vault insert.
                            this.DataSource.SaveConnections(new[] { connection }, tran, this.DataSource.Context.SecurityProvider.DataSource);
                        }

                        tran.Commit();
                        return isUpdate ? SaveDataRowResult.Update : SaveDataRowResult.Insert;
                    }
                    catch (Exception ex)
                    {
                        // The rollback covers both the vault row and the root entry, and the error
                        // is logged without a message.
                        this.DataSource.Rollback(tran);

                        this.Parent.LogError(ex, true);

                        return SaveDataRowResult.Error;
                    }
                }
            }
        }

        /// <summary>
        /// Flags are processed one by one unless the value is int.MaxValue, which saves everything.
        /// The vault list is saved first in its own transaction, so a later role failure does not
        /// undo it. If that was the only flag, its result is returned.
        /// </summary>
        public override SaveDataRowResult SaveRole(RoleEntity role, SaveRoleElement saveElement)
        {
            // int.MaxValue stands for every element. That path skips SaveUserRepository, because
            // UpsertRole writes the Repositories column through UpdateUserSecurity or
            // InsertUserSecurity when vaults are supported.
            if ((int)saveElement != int.MaxValue)
            {

                var result = SaveDataRowResult.Error;
                // Example: saveElement = UserRepository alone saves only the vault list and
                // returns its result. UserRepository plus any other flag saves the vault list,
                // then runs the full role upsert below.
                if ((saveElement & SaveRoleElement.UserRepository) == SaveRoleElement.UserRepository)
                {
                    // SaveUserRepository commits on its own connection before the role transaction
                    // starts.
                    result = this.SaveUserRepository(role);

                    saveElement &= ~SaveRoleElement.UserRepository;
                }



                // When no flag is left after clearing UserRepository, the vault-list result is
                // returned. If no flag was set at all, Error is returned, because result starts as
                // Error.
                if (saveElement == SaveRoleElement.None)
                    return result;
            }
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // The full upsert writes the account and security rows in one transaction,
                        // whichever flags remain.
                        var wasUpdate = this.UpsertRole(role, tran);

                        tran.Commit();

                        return wasUpdate ? SaveDataRowResult.Update : SaveDataRowResult.Insert;

                    }
                    catch (Exception ex)
                    {

                        this.DataSource.Rollback(tran);

                        this.Parent.LogError(ex, true);

                        UIManager.ShowValidationMessage(MsgResources.UnableToSaveRole + Environment.NewLine + Environment.NewLine + ex.Message);
                    }

                    return SaveDataRowResult.Error;
                }
            }
        }

        /// <summary>
        /// Returns the distinct group IDs linked to a user or role. Table and column names come
        /// from constants, and the user ID is a named parameter.
        /// </summary>
        public override Guid[] GetUserGroupInfos(Guid userInfoID)
        {
            var sql = string.Format("SELECT {1} FROM {0}{2} WHERE {3} = @UserInfoID", this.DataSource.SQLTablePrefix,
                FieldConsts.USER_GROUP_INFO_GROUP_INFO_ID, TableConsts.USER_GROUP_INFO, FieldConsts.USER_GROUP_INFO_USER_INFO_ID);
            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@UserInfoID", this.DataSource.GetGuidDBValue(userInfoID)) };

            try
            {
                var ds = this.DataSource.GetDataSet(sql, sqlParameters);

                // Distinct drops repeated links to the same group.
                return ds.Tables[0].Rows.Cast<DataRow>().Select(row => row.ToGuid(FieldConsts.USER_GROUP_INFO_GROUP_INFO_ID)).Distinct().ToArray();
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                // A failed query is logged at debug level and gives an empty array, so a caller
                // cannot tell a failure from a user without groups.
                return Array.Empty<Guid>();
            }
        }

        /// <summary>
        /// Returns the whole link table for administration, with the table named after its
        /// constant.
        /// </summary>
        public override DataTable GetUserGroupInfosForAdministration()
        {
            var sql = string.Format("SELECT {1}, {2}, {3}, {4}, {5}, {6}, {7} FROM {0}{8}", this.DataSource.SQLTablePrefix,
                FieldConsts.USER_GROUP_INFO_ID, FieldConsts.USER_GROUP_INFO_USER_INFO_ID, FieldConsts.USER_GROUP_INFO_GROUP_INFO_ID,
                FieldConsts.USER_GROUP_INFO_CAN_ADD, FieldConsts.USER_GROUP_INFO_CAN_EDIT, FieldConsts.USER_GROUP_INFO_CAN_DELETE,
                FieldConsts.USER_GROUP_INFO_CREATION_DATE, TableConsts.USER_GROUP_INFO);

            try
            {
                var table = this.DataSource.GetDataSet(sql).Tables[0];
                // The table is renamed, so callers can find it by the constant's name, for example
                // inside a DataSet.
                table.TableName = TableConsts.USER_GROUP_INFO;
                return table;
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                // On error the base implementation supplies the result.
                return base.GetUserGroupInfosForAdministration();
            }
        }

        /// <summary>
        /// Replaces the user's or role's UserGroupInfo links with one link per group, in one transaction.
        /// </summary>
        public override bool SaveUserGroupInfos(Guid userInfoID, Guid[] groupInfoIDs)
        {
            // The old links are deleted and the new ones inserted on one connection and in one
            // transaction, so readers never see a half-replaced set after commit.
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // Every existing link of this user or role is deleted first, whatever
                        // groups are passed.
                        var sql = string.Format("DELETE FROM {0}{1} WHERE {2} = @UserInfoID;", this.DataSource.SQLTablePrefix,
                            TableConsts.USER_GROUP_INFO, FieldConsts.USER_GROUP_INFO_USER_INFO_ID);
                        this.DataSource.ExecuteNonQuery(sql, tran,
                            new[] { this.DataSource.CreateParameter("@UserInfoID", this.DataSource.GetGuidDBValue(userInfoID)) });

                        sql = string.Format("INSERT INTO {0}{1} ({2}, {3}, {4}, {5}, {6}) VALUES (@ID, @UserInfoID, @GroupInfoID, @CreationDate, @Settings);",
                            this.DataSource.SQLTablePrefix, TableConsts.USER_GROUP_INFO, FieldConsts.USER_GROUP_INFO_ID, FieldConsts.USER_GROUP_INFO_USER_INFO_ID,
                            FieldConsts.USER_GROUP_INFO_GROUP_INFO_ID, FieldConsts.USER_GROUP_INFO_CREATION_DATE, FieldConsts.USER_GROUP_INFO_SETTINGS);
                        // A null array counts as empty and leaves the user with no links. Distinct
                        // keeps a repeated group from being inserted twice.
                        foreach (var groupInfoID in (groupInfoIDs ?? Array.Empty<Guid>()).Distinct())
                        {
                            // The link entity supplies the ID and the Settings value that are
                            // written.
                            var link = new UserGroupInfoEntity { UserInfoID = userInfoID, GroupInfoID = groupInfoID, CreationDate = DateTime.UtcNow };
                            // The same INSERT text runs once per group with a fresh parameter
                            // array each time.
                            this.DataSource.ExecuteNonQuery(sql, tran, new[]
                            {
                                this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(link.ID)),
                                this.DataSource.CreateParameter("@UserInfoID", this.DataSource.GetGuidDBValue(userInfoID)),
                                this.DataSource.CreateParameter("@GroupInfoID", this.DataSource.GetGuidDBValue(groupInfoID)),
                                this.DataSource.CreateParameter("@CreationDate", link.CreationDate),
                                this.DataSource.CreateParameter("@Settings", link.Settings)
                            });
                        }

                        tran.Commit();

                        return true;
                    }
                    catch (Exception ex)
                    {
                        this.DataSource.Rollback(tran);

                        this.Parent.LogError(ex, true);
                    }

                    // This is reached only after a caught exception, once the rollback and logging
                    // have run.
                    return false;
                }
            }
        }

        /// <summary>
        /// Saves the context user's settings. A missing account is created first, and if that
        /// creation fails, nothing is saved.
        /// </summary>
        public override void SaveUserSettings()
        {
            if (!this.Context.User.UserID.HasValue)
            {
                if (!this.CreateInternalUserInfo())
                    return;
            }

            // The parameterless UpdateUserSettings takes the ID and the value from the context,
            // and the context UserID is not refreshed here after creation.
            this.UpdateUserSettings();
        }

        /// <summary>
        /// Saves a given user's settings string. A null user or ID is ignored without any message.
        /// </summary>
        public override void SaveUserSettings(UserEntity user, string userSettings)
        {
            if (user == null || user.ID == null)
                return;

            this.UpdateUserSettings(user.ID, userSettings);
        }

        /// <summary>
        /// The cached entity and the context user can be separate instances, so both are updated.
        /// </summary>
        public override void SetCachedUserOverrides(string value)
        {
            // Without a cached user, the context user's account is left unchanged too.
            if (cachedUserEntity == null)
                return;

            // The value is written only to in-memory entities. Nothing goes to the database here.
            cachedUserEntity.UserAccount.ConnectionOverridesSafe = value;

            var userAccount = this.DataSource.Context?.User?.UserEntity?.UserAccount;
            if (userAccount != null)
                userAccount.ConnectionOverridesSafe = value;
        }

        /// <summary>
        /// This store reports only ServerUserType.User. UpdateUserSecurity writes
        /// AuthenticationType only for types in this list.
        /// </summary>
        public override ServerUserType[] SupportedServerUserTypes()
        {
            return new[] { ServerUserType.User };
        }

        /// <summary>
        /// The positional ? placeholders are bound in list order, so parameters must follow the
        /// column order exactly.
        /// </summary>
        public virtual void UpdateUserAccount(UserEntity user, IDbTransaction dbTransaction)
        {
            string sql;
            IDbDataParameter[] sqlParameters;
            // some sql DB don't support this and this property should be self dependant
            if (this.IsUserMustChangePasswordAtNextLogonSupported)
            {
                // Both variants bind the same values in the same order, and the flagged variant
                // inserts UserMustChangePasswordAtNextLogon just before ID. Parameter names such
                // as @ModifiedUsername need not match the column spelling, because binding is by
                // position.
                sql = @"UPDATE {0}UserAccount
SET
    FullName = ?, IsTemplate = ?, Email = ?, Data = ?, ModifiedDate = ?, ModifiedUserName = ?, ModifiedLoggedUserName = ?, UserMustChangePasswordAtNextLogon = ?
WHERE ID = ?";
                sqlParameters = new[]
                    {
                this.DataSource.CreateParameter("@FullName", GetFullName(user)),
                this.DataSource.CreateParameter("@IsTemplate", user.UserAccount.IsTemplate),
                this.DataSource.CreateParameter("@Email", user.UserAccount.Email),
                this.DataSource.CreateParameter("@Data", user.GetMetaData().ToXml()),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@UserMustChangePasswordAtNextLogon", user.UserAccount.UserMustChangePasswordAtNextLogon),
                this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserAccount.ID)),
                };
            }
            else
            {
                sql = @"UPDATE {0}UserAccount
SET
    FullName = ?, IsTemplate = ?, Email = ?, Data = ?, ModifiedDate = ?, ModifiedUserName = ?, ModifiedLoggedUserName = ?
WHERE ID = ?";
                sqlParameters = new[]
                    {
                this.DataSource.CreateParameter("@FullName", GetFullName(user)),
                this.DataSource.CreateParameter("@IsTemplate", user.UserAccount.IsTemplate),
                this.DataSource.CreateParameter("@Email", user.UserAccount.Email),
                this.DataSource.CreateParameter("@Data", user.GetMetaData().ToXml()),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserAccount.ID)),
                };
            }

            // The statement runs inside the caller's transaction, and the table prefix is filled
            // in only at this point.
            this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters);
        }

        /// <summary>
        /// Never accepts without a prompt. Always prompts; the base prompt accepts. Any other
        /// setting rejects.
        /// </summary>
        public override bool ValidateOfflinePassword(SecurityInfo securityInfo)
        {
            // The result depends only on the data source's PromptForOfflinePassword setting.
            switch (this.DataSource.Context.DataSourceSettings.PromptForOfflinePassword)
            {
                case PromptForOfflinePassword.Never:
                    return true;

                case PromptForOfflinePassword.Always:
                    // With Always, a null securityInfo is rejected before any prompt.
                    if (securityInfo == null) return false;
                    // PromptOfflinePassword returns true here. A subclass can override it to
                    // prompt for the password.
                    return this.PromptOfflinePassword(securityInfo);

                default:
                    return false;
            }
        }



        /// <summary>
        /// A backslash marks a DOMAIN\name login, which only integrated security accepts for new
        /// users.
        /// </summary>
        public override bool ValidateUserName(string userName, bool integratedSecurity, bool isNew)
        {
            // A null or empty name is rejected without a message.
            if (String.IsNullOrEmpty(userName)) return false;
            // Example: "CORP\\jdoe" for a new user without integrated security is rejected with a
            // message. The same name with integrated security, or for an existing user, passes.
            if (isNew && !integratedSecurity && userName.Contains('\\'))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsInvalidUseTheWindowsAuthentication);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs one statement without parameters. SQL errors whose number is listed in errorCodes
        /// are rethrown. Every other failure is logged and recorded, and the caller goes on. With
        /// no codes, nothing is rethrown; with a null list, failures are only logged.
        /// </summary>
        internal void ExecuteNonQueryWithFailedCommands(string sql, IDbConnection dbConnection, IDbTransaction dbTransaction, List<FailedCommand> failedCommands, params int[] errorCodes)
        {
            try
            {
                // A null transaction runs the statement on the given connection. Otherwise the
                // transaction's connection is used and dbConnection is ignored.
                if (dbTransaction == null)
                {
                    DataSource.ExecuteNonQuery(sql, dbConnection, null);
                }
                else
                {
                    DataSource.ExecuteNonQuery(sql, dbTransaction, null);
                }
            }
            catch (SqlException ex)
            {
                // Example: with errorCodes [2627], a SqlException numbered 2627 is rethrown, while
                // one numbered 229 is logged and recorded. Errors that are not SqlException are
                // never rethrown.
                if (!errorCodes.IsNullOrEmpty() && errorCodes.Contains(ex.Number))
                    throw;

                LogManager.LogDebugErrorWithoutErrorHandling(ex);
                // The null-conditional call lets a caller pass no list and still have failures
                // logged.
                failedCommands?.Add(new FailedCommand(sql, ex));
            }
            catch (Exception ex)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
                failedCommands?.Add(new FailedCommand(sql, ex));
            }
        }

        /// <summary>
        /// The default alias is the name itself. GetUser matches rows on either value, so a
        /// subclass can map a login to a second stored name.
        /// </summary>
        internal virtual string GetNameAlias(string user)
        {
            return user;
        }

        /// <summary>
        /// The default accepts without prompting. ValidateOfflinePassword calls it only for the
        /// Always setting.
        /// </summary>
        internal virtual bool PromptOfflinePassword(SecurityInfo securityInfo)
        {
            return true;
        }

        /// <summary>
        /// Makes the user's UserRole rows match CustomRoles, while rows flagged IsDomain are kept.
        /// Requires a transaction; without one, or without custom security, nothing changes.
        /// </summary>
        internal virtual void UpdateUserRole(UserEntity user, IDbTransaction dbTransaction)
        {
            if (user == null)
                return;

            if (dbTransaction == null)
                return;

            // Without a custom security object, no membership row is changed.
            var customSecurity = user.UserSecurity.GetCustomSecurityObject();

            if (customSecurity == null)
                return;


            string sql;


            // Step 1 clears IsCustom on every row. Step 2 sets it back, or inserts a row, for each
            // listed role. Step 3 deletes non-domain rows still at IsCustom = 0. Example: rows R1
            // and R2, list [R2, R3]. R2 is re-flagged, R3 is inserted, and R1 is deleted. An empty
            // list deletes every non-domain row.
            sql = "UPDATE {0}UserRole SET IsCustom = 0, ModifiedDate = {1} WHERE UserID = @UserID AND IsCustom = 1;";
            // Step 1 runs before the loop, so every custom flag starts cleared, and only roles in
            // the current list are flagged again.
            DataSource.ExecuteNonQuery(
                string.Format(sql, this.DataSource.SQLTablePrefix, this.DataSource.SQLGetUtcDate), dbTransaction,
                new[]
                {
                    this.DataSource.CreateParameter("@UserID",
                        this.DataSource.GetGuidDBValue(user.UserSecurity.ID))
                });

            // Three commands are prepared once with a throwaway GUID for @RoleID. The loop only
            // swaps the parameter values, so each command is planned a single time.
            sql = "SELECT 1 FROM {0}UserRole WHERE UserID = @UserID AND RoleID = @RoleID";
            // Each command runs on the transaction's connection, and it must also be given the
            // transaction explicitly, since commands on a connection with an open transaction need
            // it.
            using var selectIdCommand = this.DataSource.CreateDbCommand(
                string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction.Connection);
            selectIdCommand.Transaction = dbTransaction;
            selectIdCommand.Parameters.Add(DataSource.CreateParameter("@UserID",
                        this.DataSource.GetGuidDBValue(user.UserSecurity.ID)));
            // The throwaway GUID only fixes the parameter's value and type before the command is
            // prepared. The loop sets the real role ID.
            var selectIdRoleParam = DataSource.CreateParameter("@RoleID", DataSource.GetGuidDBValue(Guid.NewGuid()));
            selectIdCommand.Parameters.Add(selectIdRoleParam);
            this.DataSource.PrepareDbCommand(selectIdCommand);


            sql = "UPDATE {0}UserRole SET IsCustom = 1, ModifiedDate = {1} WHERE UserID = @UserID AND RoleID = @RoleID AND IsCustom = 0";
            using var updateIdCommand = this.DataSource.CreateDbCommand(
                string.Format(sql, this.DataSource.SQLTablePrefix, this.DataSource.SQLGetUtcDate), dbTransaction.Connection);
            updateIdCommand.Transaction = dbTransaction;
            updateIdCommand.Parameters.Add(DataSource.CreateParameter("@UserID",
                        this.DataSource.GetGuidDBValue(user.UserSecurity.ID)));
            var updateIdRoleParam = DataSource.CreateParameter("@RoleID", DataSource.GetGuidDBValue(Guid.NewGuid()));
            updateIdCommand.Parameters.Add(updateIdRoleParam);
            this.DataSource.PrepareDbCommand(updateIdCommand);

            sql = "INSERT INTO {0}UserRole (UserID, RoleID, IsCustom, CreationDate) VALUES (@UserID, @RoleID, 1, {1});";
            using var insertCommand = this.DataSource.CreateDbCommand(
                string.Format(sql, this.DataSource.SQLTablePrefix, this.DataSource.SQLGetUtcDate), dbTransaction.Connection);
            insertCommand.Transaction = dbTransaction;
            insertCommand.Parameters.Add(DataSource.CreateParameter("@UserID",
                        this.DataSource.GetGuidDBValue(user.UserSecurity.ID)));
            var insertRoleParam = DataSource.CreateParameter("@RoleID", DataSource.GetGuidDBValue(Guid.NewGuid()));
            insertCommand.Parameters.Add(insertRoleParam);
            this.DataSource.PrepareDbCommand(insertCommand);

            // For each listed role, the three role parameters are set to the same ID before the
            // select decides between update and insert.
            foreach (var role in customSecurity.CustomRoles)
            {
                selectIdRoleParam.Value = DataSource.GetGuidDBValue(role);
                updateIdRoleParam.Value = DataSource.GetGuidDBValue(role);
                insertRoleParam.Value = DataSource.GetGuidDBValue(role);
                

                // ExecuteScalar returns null when no row matches, so a missing membership is
                // inserted. A role listed twice finds its row on the second pass, and that update
                // changes nothing.
                var id = selectIdCommand.ExecuteScalar();
                // The select and the write share the transaction, so a row inserted for an earlier
                // role is visible to the next lookup.
                if (id == null)
                {
                    insertCommand.ExecuteNonQuery();
                }
                else
                {
                    updateIdCommand.ExecuteNonQuery();
                }
            }

            // The delete runs last, after every listed role has been flagged or inserted. Rows
            // flagged IsDomain survive even when they are not in the list.
            sql = "DELETE FROM {0}UserRole WHERE UserID = @UserID AND IsCustom = 0 AND IsDomain = 0;";
            DataSource.ExecuteNonQuery(
                string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction,
                new[]
                {
                    this.DataSource.CreateParameter("@UserID",
                        this.DataSource.GetGuidDBValue(user.UserSecurity.ID))
                });

        }

        /// <summary>
        /// Roles use FullName as stored. Users join first and last names. Example: "Ada" and
        /// "Lovelace" give "Ada Lovelace"; an empty first name gives only the last name.
        /// </summary>
        protected static string GetFullName(UserEntity user)
        {
            // UserType 1 marks a role, whose stored FullName is used as it is.
            if (user.UserSecurity.UserType == 1)
            {
                return user.UserAccount.FullName;
            }
            else
            {
                string name = user.UserProfile.FirstName;

                // When both names are empty, the last name's value is returned, which can be null
                // or empty.
                if (string.IsNullOrEmpty(name))
                {
                    name = user.UserProfile.LastName;
                }
                else if (!string.IsNullOrEmpty(user.UserProfile.LastName))
                {
                    name += " " + user.UserProfile.LastName;
                }

                return name;
            }
        }

        /// <summary>
        /// T needs a constructor taking (UserAccountEntity, UserSecurityEntity, UserProfileEntity).
        /// userType 0 selects users and 1 selects roles.
        /// </summary>
        protected T[] GetUsers<T>(int userType, Guid? userId = null, IDbTransaction dbTransaction = null) where T : UserEntity
        {
            // Unsupported stores get null, not an empty array. GetUsers, GetRoles and
            // GetRolesSummaries pass that null through.
            if (!this.IsSupported)
                return null;

            var sql = this.GetUsersSQL(userId);

            var users = new List<T>();

            // With a transaction, no connection is created and the query runs on the transaction's
            // connection.
            var conn = dbTransaction == null ? this.DataSource.CreateDbConnection() : null;
            // A null connection is allowed in a using statement, which then disposes nothing. With
            // a transaction, the transaction's owner closes its connection.
            using (conn)
            {
                this.DataSource.OpenConnection(conn);
                // @AuthenticationType is always RdmInvisibleUser, so the query leaves invisible
                // users out of every list.
                var sqlParameters = new List<IDbDataParameter> { this.DataSource.CreateParameter("@UserType", userType),
                                                                              this.DataSource.CreateParameter("@AuthenticationType", (int)ServerUserType.RdmInvisibleUser) };

                // @UserId is added only when GetUsersSQL was also given the ID, because only then
                // does the SQL contain the filter.
                if (userId != null)
                {
                    sqlParameters.Add(this.DataSource.CreateParameter("@UserId", this.DataSource.GetGuidDBValue(userId.Value)));
                }

                // The overload follows the connection choice: with a transaction the read goes
                // through it, otherwise through the connection just opened.
                var ds = dbTransaction == null ? this.DataSource.GetDataSet(sql, sqlParameters.ToArray(), conn) : this.DataSource.GetDataSet(sql, sqlParameters.ToArray(), dbTransaction);

                foreach (DataRow dataRow in ds.Tables[0].Rows)
                {
                    var userSecurity = UserSecurityEntity.ToEntity(dataRow);
                    var userAccount = UserAccountEntity.ToEntity(dataRow);
                    var userProfile = this.IsUserProfileSupported ? UserProfileEntity.ToEntity(dataRow) : new UserProfileEntity { ID = userSecurity.ID };
                    // Activator finds the constructor through the runtime types of the three
                    // arguments. A T without that constructor throws MissingMethodException.
                    var user = (T)Activator.CreateInstance(typeof(T), userAccount, userSecurity, userProfile);
                    // Each loaded entity is migrated in memory before it is returned. The database
                    // row is not changed.
                    this.MigrateUser(user);

                    users.Add(user);
                }

                return users.ToArray();
            }
        }

        /// <summary>
        /// Builds the user or role query. Without userId, large columns are not fetched, and
        /// '[VALUE]' only marks that a value exists. With userId on account-supporting stores, full
        /// rows come back instead.
        /// </summary>
        protected virtual string GetUsersSQL(Guid? userId = null)
        {
            // HasUserVault is 1 when any entry uses the user's own ID as its RepositoryID.
            var select = @"
CASE WHEN uv.RepositoryID IS NULL THEN 0 ELSE 1 END AS HasUserVault,
CASE WHEN a.ConnectionOverrides IS NULL THEN NULL ELSE '[VALUE]' END AS ConnectionOverrides,
CASE WHEN a.ConnectionOverridesSafe IS NULL THEN NULL ELSE '[VALUE]' END AS ConnectionOverridesSafe,
    CASE WHEN a.PersonalConnections IS NULL THEN NULL ELSE '[VALUE]' END AS PersonalConnections,
    a.ID, a.FullName, a.IsTemplate, a.Email, a.IsOwner, a.Data, a.SecurityKey, a.ResetTwoFactor, a.PasswordFormat, a.UserMustChangePasswordAtNextLogon, a.UserSettings,
    s.Name, s.UserType, s.IsAdministrator, s.IsEnabled, s.IsLockedOut, s.Departments, s.SecurityKey, s.AccountSettings, s.CanAdd, s.CanDelete, s.CanEdit, s.CustomSecurity, s.CanAddCredentials, s.CanAddDataEntry, s.CanEditCredentials, s.CanEditDataEntry, s.CanDeleteCredentials, s.CanDeleteDataEntry, s.UPN, s.AuthenticationType, s.LoginEmail, s.Repositories, s.HasAccessRDM, s.HasAccessPVM, s.HasAccessWeb, s.HasAccessWebLogin, s.HasAccessLauncher, s.UserLicenceTypeMode, s.HasUserVaultAccess,
    p.FirstName, p.LastName, p.CompanyName, p.Phone, p.Fax, p.State, p.Address, p.CountryCode, p.CountryName, p.GravatarEmail, p.SubscribeToNewsletter, p.UserID, p.Workphone, p.CellPhone, p.JobTitle, p.Department, p.Serial, p.Culture{0}";


            // Despite its name, isNull ends up holding the ID filter. join and secondSelect
            // collect the optional linked-account and license fragments.
            var isNull = string.Empty;
            var join = string.Empty;
            var secondSelect = string.Empty;

            // An ID lookup without account support keeps the summary list with its '[VALUE]'
            // markers and adds only the ID filter.
            if (userId != null)
            {
                if (this.IsUserAccountSupported)
                {
                    if (this.IsLinkedAccountSupported)
                    {
                        // With userId the whole select list is replaced, so the {0} slot
                        // disappears and the later Format is harmless. When account data is
                        // unsupported, the list and its slot remain, and secondSelect stays empty.
                        select = $"{this.DataSource.SQLIsNullSyntax}(s.LinkedAccountID, s2.ID) AS LinkedAccountID, s.LinkedAccountID AS LinkedAccountIDRaw, a.*, s.*, p.*";
                        // The s2 join returns the account that points at this one, which the
                        // null-coalesce above falls back to.
                        join += $@"
    LEFT OUTER JOIN {this.DataSource.SQLTablePrefix}UserSecurity s2 ON s2.LinkedAccountID = s.ID";
                    }
                    else
                    {
                        // Without linked accounts, the full rows still come back, but with no
                        // LinkedAccountID columns.
                        select = "a.*, s.*, p.*";
                    }
                }
                // Despite its name, this variable carries the WHERE filter on the user ID.
                isNull = " AND a.ID = @UserId";
            }
            else
            {
                // The list query adds the linked-account columns through the {0} slot of the
                // summary list instead of replacing it.
                if (this.IsLinkedAccountSupported)
                {
                    secondSelect += $", {this.DataSource.SQLIsNullSyntax}(s.LinkedAccountID, s2.ID) AS LinkedAccountID, s.LinkedAccountID AS LinkedAccountIDRaw";
                    join += $@"
    LEFT OUTER JOIN {this.DataSource.SQLTablePrefix}UserSecurity s2 ON s2.LinkedAccountID = s.ID";
                }
                // s.Assigned is added only when licenses are supported, because the column may be
                // absent from other schemas.
                if (this.IsLicensesSupported)
                {
                    secondSelect += ", s.Assigned";
                }
            }

            // Example: with linked accounts and licenses on and no userId, {0} becomes the
            // linked-account columns followed by ", s.Assigned". Without either flag it is empty.
            select = string.Format(select, secondSelect);
            // Invisible users are excluded. AuthenticationType IS NULL is tested explicitly
            // because NULL != value is never true and would drop those rows.
            return string.Format(@"
SELECT
    {0},
    p.ID as 'UserProfile.ID'
FROM {2}UserAccount a
    INNER JOIN {2}UserSecurity s ON a.ID = s.ID
    LEFT OUTER JOIN {2}UserProfile p ON p.UserID = a.ID
    LEFT OUTER JOIN (SELECT DISTINCT RepositoryID FROM {2}Connections) uv ON uv.RepositoryID = s.ID{3}
WHERE s.UserType = @UserType AND (s.AuthenticationType IS NULL OR s.AuthenticationType != @AuthenticationType){1};", select, isNull, this.DataSource.SQLTablePrefix, join);
        }

        /// <summary>
        /// Parameter order must match the column list; placeholders are positional.
        /// </summary>
        protected virtual void InsertUserAccount(UserEntity user, IDbTransaction dbTransaction)
        {
            string sql;
            IDbDataParameter[] sqlParameters;
            // some sql DB don't support this and this property should be self dependant
            if (this.IsUserMustChangePasswordAtNextLogonSupported)
            {
                // Thirteen columns, thirteen placeholders and thirteen parameters, in the same
                // order. LastPasswordChangedDate is set to the insert time.
                sql = "INSERT INTO {0}UserAccount (ID, FullName, IsTemplate, Email, Data, CreationDate, CreatedByUserName, CreatedByLoggedUserName, ModifiedDate, ModifiedUserName, ModifiedLoggedUserName, UserMustChangePasswordAtNextLogon, LastPasswordChangedDate) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?);";
                sqlParameters = new[]
                    {
                    this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserAccount.ID)),
                    this.DataSource.CreateParameter("@FullName", GetFullName(user)),
                    this.DataSource.CreateParameter("@IsTemplate", user.UserAccount.IsTemplate),
                    this.DataSource.CreateParameter("@Email", user.UserAccount.Email),
                    this.DataSource.CreateParameter("@Data", user.GetMetaData().ToXml()),
                    this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                    this.DataSource.CreateParameter("@CreatedByUserName", SecurityManager.CurrentWindowsUserName.ToDBString()),
                    this.DataSource.CreateParameter("@CreatedByLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                    this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                    this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                    this.DataSource.CreateParameter("@UserMustChangePasswordAtNextLogon", user.UserAccount.UserMustChangePasswordAtNextLogon),
                    this.DataSource.CreateParameter("@LastPasswordChangedDate", DateTime.UtcNow)
                    };
            }
            else
            {
                // The reduced form drops the last two columns and their parameters, leaving eleven
                // in each list.
                sql = "INSERT INTO {0}UserAccount (ID, FullName, IsTemplate, Email, Data, CreationDate, CreatedByUserName, CreatedByLoggedUserName, ModifiedDate, ModifiedUserName, ModifiedLoggedUserName) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?);";
                sqlParameters = new[]
                    {
                    this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserAccount.ID)),
                    this.DataSource.CreateParameter("@FullName", GetFullName(user)),
                    this.DataSource.CreateParameter("@IsTemplate", user.UserAccount.IsTemplate),
                    this.DataSource.CreateParameter("@Email", user.UserAccount.Email),
                    this.DataSource.CreateParameter("@Data", user.GetMetaData().ToXml()),
                    this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                    this.DataSource.CreateParameter("@CreatedByUserName", SecurityManager.CurrentWindowsUserName.ToDBString()),
                    this.DataSource.CreateParameter("@CreatedByLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                    this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                    this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                    this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                    };
            }

            // It runs in the caller's transaction, and the table prefix is filled in only here.
            this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters);
        }

        /// <summary>
        /// Each optional block adds columns, placeholders and parameters together. They must grow
        /// in step, or the values shift.
        /// </summary>
        protected virtual void InsertUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            // The base statement has fifteen columns and fifteen placeholders. {1} and {2} receive
            // the optional column names and placeholders built below.
            var sql = "INSERT INTO {0}UserProfile (ID, UserID, Name, FirstName, LastName, CompanyName, Phone, Fax, State, Address, CountryCode, CountryName, GravatarEmail, CreationDate, Culture{1}) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?{2});";

            var parameters = new List<IDbDataParameter>();
            parameters.Add(this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserProfile.ID)));
            parameters.Add(this.DataSource.CreateParameter("@UserID", this.DataSource.GetGuidDBValue(user.UserProfile.UserID)));
            // The profile Name column is filled from the security name, not from a profile field.
            parameters.Add(this.DataSource.CreateParameter("@Name", user.UserSecurity.Name.ToDBString(100)));
            parameters.Add(this.DataSource.CreateParameter("@FirstName", user.UserProfile.FirstName.ToDBString(100)));
            parameters.Add(this.DataSource.CreateParameter("@LastName", user.UserProfile.LastName.ToDBString(100)));
            parameters.Add(this.DataSource.CreateParameter("@CompanyName", user.UserProfile.CompanyName.ToDBString(100)));
            parameters.Add(this.DataSource.CreateParameter("@Phone", user.UserProfile.Phone.ToDBString(50)));
            parameters.Add(this.DataSource.CreateParameter("@Fax", user.UserProfile.Fax.ToDBString(50)));
            parameters.Add(this.DataSource.CreateParameter("@State", user.UserProfile.State.ToDBString(50)));
            parameters.Add(this.DataSource.CreateParameter("@Address", user.UserProfile.Address.ToDBString(100)));
            parameters.Add(this.DataSource.CreateParameter("@CountryCode", user.UserProfile.CountryCode.ToDBString(5)));
            parameters.Add(this.DataSource.CreateParameter("@CountryName", user.UserProfile.CountryName.ToDBString(100)));
            parameters.Add(this.DataSource.CreateParameter("@GravatarEmail", user.UserProfile.GravatarEmail.ToDBString(100)));
            parameters.Add(this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow));
            parameters.Add(this.DataSource.CreateParameter("@Culture", user.UserProfile.Culture.ToDBString(15)));

            var columns = string.Empty;
            var values = string.Empty;
            // Example: with phone numbers and job title supported, four columns, four placeholders
            // and four parameters are added, giving nineteen.
            if (this.IsUserProfilePhoneNumbersSupported)
            {
                columns = ", Workphone, CellPhone";
                values = ", ?, ?";

                parameters.Add(this.DataSource.CreateParameter("@Workphone", user.UserProfile.Workphone.ToDBString(50)));
                parameters.Add(this.DataSource.CreateParameter("@CellPhone", user.UserProfile.CellPhone.ToDBString(50)));
            }

            if (this.IsUserProfileJobTitleSupported)
            {
                columns += ", JobTitle, Department";
                values += ", ?, ?";

                parameters.Add(this.DataSource.CreateParameter("@JobTitle", user.UserProfile.JobTitle.ToDBString(200)));
                parameters.Add(this.DataSource.CreateParameter("@Department", user.UserProfile.Department.ToDBString(200)));
            }

            if (this.DataSource.IsUsageProfileSupported)
            {
                columns += ", UsageProfile";
                values += ", ?";

                parameters.Add(this.DataSource.CreateParameter("@UsageProfile", (int)user.UserProfile.UsageProfile));
            }

            if (this.DataSource.SharedSettingsSupported)
            {
                columns += ", SharedSettings";
                values += ", ?";

                parameters.Add(this.DataSource.CreateParameter("@SharedSettings", user.UserProfile.SharedSettings));
            }

            // The prefix, optional columns and optional placeholders are filled in together, after
            // every optional parameter has been added in the same order.
            sql = string.Format(sql, this.DataSource.SQLTablePrefix, columns, values);


            this.DataSource.ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
        }

        /// <summary>
        /// UPN is stored as NULL when empty. LoginEmail is trimmed, and NULL is stored when blank.
        /// </summary>
        protected virtual void InsertUserSecurity(UserEntity user, IDbTransaction dbTransaction)
        {

            // The base statement has twenty-three columns and placeholders. The optional
            // linked-account, login-email, vault and license columns go through {1} and {2} in the
            // order the blocks below add them.
            var sql = "INSERT INTO {0}UserSecurity (ID, Name, UserType, IsAdministrator, IsEnabled, CanAdd, CanDelete, CanEdit, CustomSecurity, CreationDate, CreatedByUserName, CreatedByLoggedUserName, ModifiedDate, ModifiedUserName, ModifiedLoggedUserName, AuthenticationType, HasAccessRDM, HasAccessPVM, HasAccessWeb, HasAccessWebLogin, HasAccessLauncher, UPN, HasUserVaultAccess{1}) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?{2});";

            // The AuthenticationType column is filled from the entity's ServerUserType.
            var authenticationType = user.UserSecurity.ServerUserType;

            var parameters = new List<IDbDataParameter>
            {
                this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserSecurity.ID)),
                this.DataSource.CreateParameter("@Name", user.UserSecurity.Name),
                this.DataSource.CreateParameter("@UserType", user.UserSecurity.UserType),
                this.DataSource.CreateParameter("@IsAdministrator", user.UserSecurity.IsAdministrator),
                this.DataSource.CreateParameter("@IsEnabled", user.UserSecurity.IsEnabled),
                this.DataSource.CreateParameter("@CanAdd", user.UserSecurity.CanAdd),
                this.DataSource.CreateParameter("@CanDelete", user.UserSecurity.CanDelete),
                this.DataSource.CreateParameter("@CanEdit", user.UserSecurity.CanEdit),
                this.DataSource.CreateParameter("@CustomSecurity", user.UserSecurity.GetProtectCustomSecurity()),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@CreatedByUserName", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@CreatedByLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@AuthenticationType", authenticationType),
                this.DataSource.CreateParameter("@HasAccessRDM", user.UserSecurity.HasAccessRDM),
                this.DataSource.CreateParameter("@HasAccessPVM", user.UserSecurity.HasAccessPVM),
                this.DataSource.CreateParameter("@HasAccessWeb", user.UserSecurity.HasAccessWeb),
                this.DataSource.CreateParameter("@HasAccessWebLogin", user.UserSecurity.HasAccessWebLogin),
                this.DataSource.CreateParameter("@HasAccessLauncher", user.UserSecurity.HasAccessLauncher),
                this.DataSource.CreateParameter("@UPN", user.UserSecurity.UPN.Length == 0 ? null : user.UserSecurity.UPN),
                this.DataSource.CreateParameter("@HasUserVaultAccess", user.UserSecurity.HasUserVaultAccess)
            };

            var columns = string.Empty;
            var values = string.Empty;

            if (this.IsLinkedAccountSupported)
            {
                columns += ", LinkedAccountID";
                values += ", ?";
                // The link is sent with an explicit Guid type through ToDBGuid, so a missing link
                // is written as a typed value rather than an untyped null.
                parameters.Add(this.DataSource.CreateParameter("@LinkedAccountID", DbType.Guid, user.UserSecurity.LinkedAccountID.ToDBGuid()));
            }

            if (this.IsLoginEmailSupported)
            {
                // The email is trimmed, so one made only of spaces ends up empty and is stored as
                // NULL.
                string loginEmail = string.Empty;
                if (!string.IsNullOrEmpty(user.UserSecurity.LoginEmail))
                    loginEmail = user.UserSecurity.LoginEmail.Trim();

                columns += ", LoginEmail";
                values += ", ?";
                parameters.Add(this.DataSource.CreateParameter("@LoginEmail", !String.IsNullOrEmpty(loginEmail) ? loginEmail : (object)DBNull.Value));
            }

            if (this.IsRepositorySupported)
            {
                columns += ", Repositories";
                values += ", ?";
                // The vault list is written as the entity holds it.
                parameters.Add(this.DataSource.CreateParameter("@Repositories", user.UserSecurity.Repositories));
            }

            if (this.IsLicensesSupported)
            {
                columns += ", Assigned";
                values += ", ?";
                // The license assignment text is written only on stores with license support.
                parameters.Add(this.DataSource.CreateParameter("@Assigned", user.UserSecurity.Assigned));
            }

            // The prefix and both optional fragments are filled in together, after every parameter
            // has been added.
            sql = string.Format(sql, this.DataSource.SQLTablePrefix, columns, values);

            this.DataSource.ExecuteNonQuery(sql, dbTransaction, parameters.ToArray());
        }

        /// <summary>
        /// The user's own row is excluded, so keeping the same email is not a conflict. An empty
        /// email never conflicts.
        /// </summary>
        protected bool IsLoginEmailAlreadyInUsed(string userId, string loginEmail)
        {
            if (string.IsNullOrEmpty(loginEmail))
                return false;

            // Both placeholders are positional, so the email must be the first parameter and the
            // ID the second.
            var sql = $"SELECT 1 FROM {this.DataSource.SQLTablePrefix}UserSecurity WHERE LoginEmail = ? AND ID <> ?;";

            var sqlParameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@LoginEmail", loginEmail),
                this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(userId))
            };

            // Any matching row of another user means the email is taken.
            return this.DataSource.ExecuteScalar<object>(sql, sqlParameters) != null;
        }

        /// <summary>
        /// Moves valid licenses from the secondary account of a linked pair to the primary one,
        /// then clears the secondary's licenses. The passed user is treated as primary unless the
        /// linked account is flagged primary or forceMerge is set, in which case the roles swap.
        /// </summary>
        protected void MergeLinkedAccounts(UserEntity user, IDbTransaction dbTransaction, bool forceMerge = false)
        {
            // Nothing happens unless both linked accounts and licenses are supported and the user
            // has a link.
            if (!this.IsLinkedAccountSupported || !this.IsLicensesSupported || !user.UserSecurity.LinkedAccountID.HasValue)
                return;

            // The linked user is read inside the caller's transaction, so it reflects changes
            // already made in the same save.
            var linkedUser = this.GetUser(user.UserSecurity.LinkedAccountID.Value, dbTransaction);

            if (linkedUser == null)
                return;

            var primaryUser = user;
            // After the swap, primaryUser receives licenses and linkedUser loses all of its own.
            if (linkedUser.UserSecurity.IsPrimaryLinkedAccountID || forceMerge)
            {
                primaryUser = linkedUser;
                linkedUser = user;
            }

            // The primary's serials are kept whatever their state, so the union below never drops
            // one of them.
            var primaryUserLicense = primaryUser.UserSecurity.GetSerials().Select(x => (x.Serial, License: new DataSourceLicense(x.Serial))).Where(x => x.License != null).ToList();
            // Only valid, unexpired licenses of the secondary account can move. The primary's list
            // keeps expired ones so their serials are preserved in the union below.
            var linkedUserLicense = linkedUser.UserSecurity.GetSerials().Select(x => (x.Serial, License: new DataSourceLicense(x.Serial))).Where(x => (x.License != null) && x.License.IsValid && !x.License.IsExpired).ToList();

            // find extra license
            var extraLicense = new List<string>();
            // Each valid secondary license is checked against the primary's unexpired licenses of
            // the same product.
            foreach (var userLicense in linkedUserLicense)
            {
                // A license moves only if the primary has no unexpired license of the same
                // product. Example: the primary holds ProductA, expired; the secondary holds
                // ProductA and ProductB, both valid. Both move. If the primary's ProductA were
                // current, only ProductB would move.
                if (!primaryUserLicense.Any(x => x.License.ProductName == userLicense.License.ProductName && !x.License.IsExpired))
                    extraLicense.Add(userLicense.Serial);
            }

            // add extra license to master
            if (extraLicense.Any())
            {
                // Union drops duplicate serials before they are saved.
                var serials = primaryUserLicense.Select(x => x.Serial).Union(extraLicense).Select(x => new UserSerial(x)).ToArray();
                // The primary's serial list is replaced in memory, then written through the
                // transaction-bound SaveUserSerials.
                primaryUser.UserSecurity.SaveSerials(serials, false);
                SaveUserSerials(primaryUser, dbTransaction);
            }

            // remove all license from the other one
            linkedUser.UserSecurity.SaveSerials(null, false);
            // The secondary's licenses are cleared and saved even when nothing moved, for example
            // when the primary already held every product.
            SaveUserSerials(linkedUser, dbTransaction);
        }

        /// <summary>
        /// Roles are never migrated. Users saved with the legacy RDM type become plain server
        /// users.
        /// </summary>
        protected virtual void MigrateUser(UserEntity user)
        {
            if (user == null)
                return;

            if (user is RoleEntity)
                return;

            // users saved with the legacy RDM user type are migrated to the server user type
            if (user.UserSecurity.ServerUserType == ServerUserType.Rdm)
            {
                // IsServerUserTypeAssumed is cleared along with the type change. Users of any
                // other type are left untouched.
                user.UserSecurity.ServerUserType = ServerUserType.User;
                user.UserSecurity.IsServerUserTypeAssumed = false;
            }
        }

        /// <summary>
        /// Shared failure path for vault saves: roll back, log, show the save-failed message with
        /// the exception text, and return Error.
        /// </summary>
        protected SaveDataRowResult ProcessUnableToSaveRepository(IDbTransaction dbTransaction, Exception e)
        {
            this.DataSource.Rollback(dbTransaction);

            this.Parent.LogError(e, true);

            UIManager.ShowValidationMessage(MsgResources.UnableToSaveTheUserInTheDatabaseCrLfCrLf + e.Message);

            return SaveDataRowResult.Error;
        }

        /// <summary>
        /// Rolls back first. A duplicate-key error (SQL Server 2601) on the LoginEmail index is
        /// reported as Update, not Error, and is not logged. Any other error clears failedCommands,
        /// so no partial-success warning follows a failed save.
        /// </summary>
        protected SaveDataRowResult ProcessUnableToSaveUserInfo(IDbTransaction dbTransaction, Exception e, List<FailedCommand> failedCommands = null)
        {
            this.DataSource.Rollback(dbTransaction);

            // The duplicate-key test requires error number 2601 and the text "LoginEmail" in the
            // message. Duplicates on any other index take the generic path.
            if (e is SqlException sqlException && sqlException.Number == 2601 && sqlException.Message.Contains(nameof(UserSecurityEntity.LoginEmail)))
            {
                // DisableSaveFailedCommands also silences this message, not just the
                // failed-command warning.
                if (!DisableSaveFailedCommands)
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToSaveUserDuplicateLoginEmail);
                }
                return SaveDataRowResult.Update;
            }

            this.Parent.LogError(e, true);

            // The parent builds the message text from the exception.
            var message = this.DataSource.GetProcessUnableToSaveUserInfoMesage(e);

            failedCommands?.Clear();

            if (!DisableSaveFailedCommands)
            {
                UIManager.ShowValidationMessage(message + " " + e.Message);
            }

            return SaveDataRowResult.Error;
        }

        /// <summary>
        /// Matches only security rows with UserType 1, so a user row with the same ID does not
        /// count as a role.
        /// </summary>
        protected virtual bool RoleExists(RoleEntity role, IDbTransaction dbTransaction)
        {
            // The single ? placeholder receives the security ID.
            var sql = "SELECT 1 FROM {0}UserSecurity WHERE ID = ? AND UserType = 1";

            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(role.UserSecurity.ID)) };

            return this.DataSource.ExecuteScalar<object>(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters) != null;
        }

        /// <summary>
        /// Writes only the Repositories column and the modifier stamps for the user or role, in its
        /// own transaction. Failures go through ProcessUnableToSaveUserInfo.
        /// </summary>
        protected virtual SaveDataRowResult SaveUserRepository(UserEntity user)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {

                        // Five positional placeholders, matched in order by the parameters below.
                        var sql = $"UPDATE {this.DataSource.SQLTablePrefix}UserSecurity SET Repositories = ?, ModifiedDate = ?, ModifiedUserName = ?, ModifiedLoggedUserName = ? WHERE ID = ?;";

                        var sqlParameters = new IDbDataParameter[]
                        {
                            this.DataSource.CreateParameter("@Repositories", user.UserSecurity.Repositories),
                            this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                            this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                            this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                            this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserSecurity.ID)),
                        };

                        this.DataSource.ExecuteNonQuery(sql, tran, sqlParameters.ToArray());

                        tran.Commit();
                        // Update is returned even when no row matched the ID.
                        return SaveDataRowResult.Update;

                    }
                    catch (Exception ex)
                    {
                        return this.ProcessUnableToSaveUserInfo(tran, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the transaction-bound SaveUserSerials in its own connection and transaction.
        /// </summary>
        protected virtual SaveDataRowResult SaveUserSerials(UserEntity user)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        this.SaveUserSerials(user, tran);
                        tran.Commit();
                        return SaveDataRowResult.Update;

                    }
                    catch (Exception ex)
                    {
                        return this.ProcessUnableToSaveUserInfo(tran, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Below the Detail debug level, only the failed SQL is shown, tab-indented. Example:
        /// commands "A" and "B" become "\tA\n\tB". At Detail, the connection details and each error
        /// message are added. Aggregate cannot meet an empty list because of the guard above.
        /// </summary>
        protected void ShowFailedCommandsWarning(List<FailedCommand> failedCommands)
        {
            // Null or empty lists return at once, so the Aggregate calls below always get at least
            // one item.
            if (failedCommands.IsNullOrEmpty())
                return;

            // When failed-command messages are disabled, nothing is shown even at Detail level.
            if (DisableSaveFailedCommands)
                return;

            var commands = failedCommands.Select(f => f.Command).Aggregate((p, n) => p + Environment.NewLine + n);
            // Every line, including continuation lines inside a command, gets a leading tab.
            commands = "\t" + commands.Replace(Environment.NewLine, Environment.NewLine + "\t");

            if (!OptionManager.Options.IsDebugLevel(DebugLevel.Detail))
            {
                var message = $"{MsgResources.SaveSuccessfulButCommandsFailed}\r\n\r\n{commands}\r\n\r\n{MsgResources.PleaseMakeSureUserHasRequiredPrivileges}";
                UIManager.ShowAsteriskMessage(message);
                return;
            }

            // ConnectionDetails is null in this class, and concatenating null in C# adds nothing,
            // so the detail text starts with two line breaks.
            var commands2 = this.ConnectionDetails + Environment.NewLine + Environment.NewLine + failedCommands.Select(f => $"SQL: {f.Command}{Environment.NewLine}Error: {f.Exception.Message}").Aggregate((p, n) => p + Environment.NewLine + n);
            UIService.ShowMessage(MsgResources.SaveSuccessfulButCommandsFailed + Environment.NewLine + MsgResources.PleaseMakeSureUserHasRequiredPrivileges, commands2);
        }

        /// <summary>
        /// Updates a profile row. The base SET list has twelve positional placeholders, optional
        /// columns are appended in the same order as their parameters, and the ID comes last.
        /// </summary>
        protected virtual void UpdateUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            // {1} takes the optional "Column = ?" pairs. The WHERE placeholder comes after them.
            var sql = "UPDATE {0}UserProfile\r\nSET Name = ?, FirstName = ?, LastName = ?, CompanyName = ?, Phone = ?, Fax = ?, State = ?, Address = ?\r\n   ,CountryCode = ?, CountryName = ?, GravatarEmail = ?, Culture = ?{1}\r\nWHERE ID = ?;";

            var param = new List<IDbDataParameter>
            {
                this.DataSource.CreateParameter("@Name", user.UserSecurity.Name.ToDBString(100)),
                this.DataSource.CreateParameter("@FirstName", user.UserProfile.FirstName.ToDBString(100)),
                this.DataSource.CreateParameter("@LastName", user.UserProfile.LastName.ToDBString(100)),
                this.DataSource.CreateParameter("@CompanyName", user.UserProfile.CompanyName.ToDBString(100)),
                this.DataSource.CreateParameter("@Phone", user.UserProfile.Phone.ToDBString(50)),
                this.DataSource.CreateParameter("@Fax", user.UserProfile.Fax.ToDBString(50)),
                this.DataSource.CreateParameter("@State", user.UserProfile.State.ToDBString(50)),
                this.DataSource.CreateParameter("@Address", user.UserProfile.Address.ToDBString(100)),
                this.DataSource.CreateParameter("@CountryCode", user.UserProfile.CountryCode.ToDBString(5)),
                this.DataSource.CreateParameter("@CountryName", user.UserProfile.CountryName.ToDBString(100)),
                this.DataSource.CreateParameter("@GravatarEmail", user.UserProfile.GravatarEmail.ToDBString(100)),
                this.DataSource.CreateParameter("@Culture", user.UserProfile.Culture.ToDBString(15)),
            };

            var columns = string.Empty;

            // Example: with phone numbers and usage profile supported, three assignments and three
            // parameters are added, giving sixteen placeholders with the ID.
            if (this.IsUserProfilePhoneNumbersSupported)
            {
                columns += ", Workphone = ?, CellPhone = ?";

                param.Add(this.DataSource.CreateParameter("@Workphone", user.UserProfile.Workphone.ToDBString(50)));
                param.Add(this.DataSource.CreateParameter("@CellPhone", user.UserProfile.CellPhone.ToDBString(50)));
            }

            if (this.IsUserProfileJobTitleSupported)
            {
                columns += ", JobTitle = ?, Department = ?";

                param.Add(this.DataSource.CreateParameter("@JobTitle", user.UserProfile.JobTitle.ToDBString(200)));
                param.Add(this.DataSource.CreateParameter("@Department", user.UserProfile.Department.ToDBString(200)));
            }

            if (this.DataSource.IsUsageProfileSupported)
            {
                columns += ", UsageProfile = ?";

                param.Add(this.DataSource.CreateParameter("@UsageProfile", (int)user.UserProfile.UsageProfile));
            }

            if (this.DataSource.SharedSettingsSupported)
            {
                columns += ", SharedSettings = ?";

                param.Add(this.DataSource.CreateParameter("@SharedSettings", user.UserProfile.SharedSettings));
            }

            sql = string.Format(sql, this.DataSource.SQLTablePrefix, columns);
            // The ID is added after every optional parameter because WHERE ID = ? is the last
            // placeholder in the statement.
            param.Add(this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserProfile.ID)));


            this.DataSource.ExecuteNonQuery(sql, dbTransaction, param.ToArray());
        }

        /// <summary>
        /// Updates a security row, first running an optional batch that detaches accounts linked to
        /// it. Optional columns are chosen by the support flags and the user type, with the ID
        /// always last.
        /// </summary>
        protected virtual void UpdateUserSecurity(UserEntity user, IDbTransaction dbTransaction)
        {
            // {2} holds the detach batch, {0} the table prefix and {1} the optional columns. The
            // base SET list has seventeen placeholders.
            var sql = @"{2}
UPDATE {0}UserSecurity
SET Name = ?, IsAdministrator = ?, CanAdd = ?, CanDelete = ?, CanEdit = ?, IsEnabled = ?, CustomSecurity = ?,
    ModifiedDate = ?, ModifiedUserName = ?, ModifiedLoggedUserName = ?, HasAccessRDM = ?, HasAccessPVM = ?,
    HasAccessWeb = ?, HasAccessWebLogin = ?, HasAccessLauncher = ?, UPN = ?, HasUserVaultAccess = ?{1}
WHERE ID = ?;";

            var parameterList = new List<IDbDataParameter>();
            parameterList.AddRange(new[]
            {
                this.DataSource.CreateParameter("@Name", user.UserSecurity.Name),
                this.DataSource.CreateParameter("@IsAdministrator", user.UserSecurity.IsAdministrator),
                this.DataSource.CreateParameter("@CanAdd", user.UserSecurity.CanAdd),
                this.DataSource.CreateParameter("@CanDelete", user.UserSecurity.CanDelete),
                this.DataSource.CreateParameter("@CanEdit", user.UserSecurity.CanEdit),
                this.DataSource.CreateParameter("@IsEnabled", user.UserSecurity.IsEnabled),
                this.DataSource.CreateParameter("@CustomSecurity", user.UserSecurity.GetProtectCustomSecurity()),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUserName", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@HasAccessRDM", user.UserSecurity.HasAccessRDM),
                this.DataSource.CreateParameter("@HasAccessPVM", user.UserSecurity.HasAccessPVM),
                this.DataSource.CreateParameter("@HasAccessWeb", user.UserSecurity.HasAccessWeb),
                this.DataSource.CreateParameter("@HasAccessWebLogin", user.UserSecurity.HasAccessWebLogin),
                this.DataSource.CreateParameter("@HasAccessLauncher", user.UserSecurity.HasAccessLauncher),
                this.DataSource.CreateParameter("@UPN", user.UserSecurity.UPN),
                this.DataSource.CreateParameter("@HasUserVaultAccess", user.UserSecurity.HasUserVaultAccess),
            });

            // AuthenticationType and LoginEmail apply only to non-role rows (UserType other than
            // 1). AuthenticationType is written only for types this store supports.
            var isServerUser = user.UserSecurity.UserType != 1;
            // Optional columns are appended in this order: AuthenticationType, LoginEmail,
            // Repositories, Assigned, LinkedAccountID. The parameters are added in exactly the
            // same order.
            var columns = string.Empty;
            if (isServerUser)
            {
                if (this.IsAuthenticationTypeSupported)
                {
                    // The supported list comes from SupportedServerUserTypes, which here contains
                    // only User. Other types leave the stored AuthenticationType unchanged.
                    var list = this.DataSource.Security.SupportedServerUserTypes();
                    if (!list.IsNullOrEmpty() && list.Contains(user.UserSecurity.ServerUserType))
                    {
                        columns = ", AuthenticationType = ?";
                        parameterList.Add(this.DataSource.CreateParameter("@AuthenticationType", user.UserSecurity.ServerUserType));
                    }
                }
                if (this.IsLoginEmailSupported)
                {
                    columns += ", LoginEmail = ?";
                    // Blank or whitespace-only LoginEmail is stored as NULL.
                    parameterList.Add(this.DataSource.CreateParameter("@LoginEmail", !user.UserSecurity.LoginEmail.IsNullOrEmptyTrim() ? user.UserSecurity.LoginEmail : (object)DBNull.Value));
                }
            }

            if (this.IsRepositorySupported)
            {
                columns += ", Repositories = ?";
                parameterList.Add(this.DataSource.CreateParameter("@Repositories", user.UserSecurity.Repositories));
            }

            if (this.IsLicensesSupported)
            {
                columns += ", Assigned = ?";
                parameterList.Add(this.DataSource.CreateParameter("@Assigned", user.UserSecurity.Assigned));
            }

            // Link columns are written only when the entity was loaded with its link data. An
            // entity built some other way then cannot erase an existing link.
            var linkedAccount = string.Empty;
            // The detach batches refer to @ModifiedDate, @ModifiedUserName, @ID and
            // @LinkedAccountID by name, and those names match the parameters created in this
            // method. Renaming any of them would break the batch.
            if (this.IsLinkedAccountSupported && user.UserSecurity.LinkedAccountIDWasReadFromTheDataSource)
            {
                // A non-primary account stores its own link directly.
                if (!user.UserSecurity.IsPrimaryLinkedAccountID)
                {
                    // A non-primary account writes its own link, NULL included, and runs no detach
                    // batch.
                    columns += ", LinkedAccountID = ?";
                    parameterList.Add(this.DataSource.CreateParameter("@LinkedAccountID", DbType.Guid, user.UserSecurity.LinkedAccountID.ToDBGuid()));
                }
                else
                {
                    // A primary account without a link runs only the detach batch. Its own
                    // LinkedAccountID column is not written.
                    if (!user.UserSecurity.LinkedAccountID.HasValue)
                    {
                        // A primary account with no link detaches every account that pointed at
                        // it. This batch runs before the main UPDATE because it is spliced into
                        // placeholder {2}.
                        linkedAccount = $@"UPDATE {this.DataSource.SQLTablePrefix}UserSecurity
SET LinkedAccountID = NULL,
    ModifiedDate = @ModifiedDate,
    ModifiedUserName = @ModifiedUserName,
    ModifiedLoggedUserName = @ModifiedLoggedUserName
WHERE
    LinkedAccountID = @ID";
                    }
                    else
                    {
                        // If the target already links back to this account, the variable is nulled
                        // so the two rows never point at each other. The following WHERE ID <>
                        // @LinkedAccountID then compares with NULL and matches no row. Otherwise
                        // every other account that pointed here is detached, and only the target
                        // keeps its link. This batch uses T-SQL IF/BEGIN syntax.
                        linkedAccount = $@"
IF EXISTS (SELECT 1 FROM {this.DataSource.SQLTablePrefix}UserSecurity WHERE ID = @LinkedAccountID AND @ID = LinkedAccountID)
BEGIN
    SET @LinkedAccountID = NULL;
END;

UPDATE {this.DataSource.SQLTablePrefix}UserSecurity
SET LinkedAccountID = NULL,
    ModifiedDate = @ModifiedDate,
    ModifiedUserName = @ModifiedUserName,
    ModifiedLoggedUserName = @ModifiedLoggedUserName
WHERE
    LinkedAccountID = @ID AND ID <> @LinkedAccountID";

                        // The primary's own link is written after the detach batch, as the last
                        // optional column.
                        columns += ", LinkedAccountID = ?";
                        parameterList.Add(this.DataSource.CreateParameter("@LinkedAccountID", DbType.Guid, user.UserSecurity.LinkedAccountID.ToDBGuid()));
                    }
                }
            }

            // Placeholder {2} is the detach batch, so it runs before this row's own UPDATE. The
            // optional columns in {1} must follow the same order as the parameters that were
            // added.
            sql = string.Format(sql, this.DataSource.SQLTablePrefix, columns, linkedAccount);

            // ID is appended last because the WHERE ID = ? placeholder comes after every SET
            // placeholder, optional ones included.
            parameterList.Add(this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserSecurity.ID)));

            // The detach batch and the row update run as one command in the caller's transaction.
            this.DataSource.ExecuteNonQuery(sql, dbTransaction, parameterList.ToArray());
        }

        /// <summary>
        /// Returns true when it inserted. UpsertBusinessUnit and UpsertRepository return true when
        /// they updated.
        /// </summary>
        protected virtual bool UpsertUserAccount(UserEntity user, IDbTransaction dbTransaction)
        {
            // An existing account row is updated, otherwise a new one is inserted.
            if (this.UserAccountExists(user, dbTransaction))
            {
                this.UpdateUserAccount(user, dbTransaction);
                return false;
            }

            this.InsertUserAccount(user, dbTransaction);
            return true;
        }

        /// <summary>
        /// Chooses update or insert by the profile's ID and reports nothing back.
        /// </summary>
        protected virtual void UpsertUserProfile(UserEntity user, IDbTransaction dbTransaction)
        {
            if (this.UserProfileExists(user, dbTransaction))
                this.UpdateUserProfile(user, dbTransaction);
            else
                this.InsertUserProfile(user, dbTransaction);
        }

        /// <summary>
        /// The security row is updated or inserted, then the link check runs against the rows as
        /// they now stand in the transaction.
        /// </summary>
        protected virtual void UpsertUserSecurity(UserEntity user, IDbTransaction dbTransaction)
        {
            try
            {
                if (this.UserSecurityExists(user, dbTransaction))
                {
                    this.UpdateUserSecurity(user, dbTransaction);
                    return;
                }
                this.InsertUserSecurity(user, dbTransaction);
            }
            finally
            {
                // Because the check sits in finally, it also runs after a failed insert or update.
                // If it throws there, its exception replaces the one already in flight.
                ValidateLinkedAccount(user, dbTransaction);
            }
        }

        /// <summary>
        /// Checks only the account row's ID. The existence helpers below follow the same pattern
        /// for their own tables.
        /// </summary>
        protected virtual bool UserAccountExists(UserEntity user, IDbTransaction dbTransaction)
        {
            var sql = "SELECT 1 FROM {0}UserAccount WHERE ID = ?";

            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserAccount.ID)) };

            return this.DataSource.ExecuteScalar<object>(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters) != null;
        }

        /// <summary>
        /// The profile is found by its own ID, not by UserID.
        /// </summary>
        protected virtual bool UserProfileExists(UserEntity user, IDbTransaction dbTransaction)
        {
            var sql = "SELECT 1 FROM {0}UserProfile WHERE ID = ?";

            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserProfile.ID)) };

            return this.DataSource.ExecuteScalar<object>(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters) != null;
        }

        /// <summary>
        /// Checks the security row by ID whatever its UserType. RoleExists also filters on UserType
        /// 1.
        /// </summary>
        protected virtual bool UserSecurityExists(UserEntity user, IDbTransaction dbTransaction)
        {
            var sql = "SELECT 1 FROM {0}UserSecurity WHERE ID = ?";

            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserSecurity.ID)) };

            return this.DataSource.ExecuteScalar<object>(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters) != null;
        }

        /// <summary>
        /// A null unit counts as not existing.
        /// </summary>
        private bool BusinessUnitExists(BusinessUnitEntity businessUnit, IDbTransaction dbTransaction)
        {
            if (businessUnit == null)
                return false;

            var sql = "SELECT 1 FROM {0}BusinessUnit WHERE ID = ?";

            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(businessUnit.ID)) };

            return this.DataSource.ExecuteScalar<object>(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters) != null;
        }

        /// <summary>
        /// The global vault has no table row and is built in memory with no cache ID. A
        /// single-vault lookup skips the cache query, so its CacheID is null.
        /// </summary>
        private (RepositoryEntity[] Repositories, string CacheID) GetRepositories(string repositoryID)
        {
            // The ID string is turned into a nullable GUID. The global vault's ID short-circuits
            // to the in-memory entity.
            var repoGuid = repositoryID.ToGuidNullable();

            if (repoGuid == RepositoryManager.GlobalRepositoryID)
            {
                return (new[] { new RepositoryEntity { ID = RepositoryManager.GlobalRepositoryID, Name = "[Global]" } }, null);
            }

            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                List<IDbDataParameter> sqlParameters = new List<IDbDataParameter>();
                string cacheSql = null;
                IDbDataParameter cacheParam = null;

                var where = string.Empty;
                if (repoGuid != null)
                {
                    where = " WHERE ID = @RepositoryID";
                    // The filter parameter is built from the original string, which GetGuidDBValue
                    // converts.
                    sqlParameters.Add(this.DataSource.CreateParameter("@RepositoryID", this.DataSource.GetGuidDBValue(repositoryID)));
                }
                else
                {
                    (cacheSql, cacheParam) = this.GetCacheSql(CacheName.Repository);
                }

                // Without a filter every vault row is read, and the cache query follows in the
                // same batch.
                var sql = $@"SELECT * FROM {this.DataSource.SQLTablePrefix}Repository{where};{cacheSql}";
                if (cacheParam != null)
                {
                    sqlParameters.Add(cacheParam);
                }

                var ds = this.DataSource.GetDataSet(sql, sqlParameters.ToArray(), conn);

                var repositories = ds.Tables[0].Rows.Cast<DataRow>().Select(row => RepositoryEntity.ToEntity(row)).ToArray();
                // The cache result set exists only on the all-vault query.
                var cacheRow = ds.Tables.Count > 1 ? ds.Tables[1].Rows[0][0].ToString() : null;
                // The first result set becomes the entities. The cache ID is null for a
                // single-vault lookup.
                return (repositories, cacheRow);
            }
        }

        /// <summary>
        /// Inserts a business unit row with ten positional values. The creation and modification
        /// stamps are both set to the current user and time.
        /// </summary>
        private void InsertBusinessUnit(BusinessUnitEntity businessUnit, IDbTransaction dbTransaction)
        {
            // The Type enum is stored as its integer value.
            var sql = @"INSERT INTO {0}BusinessUnit (ID, Name, Type, Description, CreationDate, CreationUserName, CreationLoggedUserName, ModifiedDate, ModifiedUserName, ModifiedLoggedUserName) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?);";

            var sqlParameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(businessUnit.ID)),
                this.DataSource.CreateParameter("@Name", businessUnit.Name),
                this.DataSource.CreateParameter("@Type", (int)businessUnit.Type),
                this.DataSource.CreateParameter("@Description", businessUnit.Description),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@CreationUserName", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@CreationLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUserName", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
            };

            sql = string.Format(sql, this.DataSource.SQLTablePrefix);

            this.DataSource.ExecuteNonQuery(sql, dbTransaction, sqlParameters);
        }

        /// <summary>
        /// Inserts a vault row with twelve positional values. Unlike UpdateRepository,
        /// RepositorySettings is always written here, as XML or NULL, whatever AllowSave says.
        /// </summary>
        private void InsertRepository(RepositoryEntity repository, IDbTransaction dbTransaction)
        {

            var sql = @"INSERT INTO {0}Repository (ID, Name, Description, ImageBytes, ImageName, IsAllowedOffline, RepositorySettings, CreationDate, ModifiedDate, ModifiedUserName, ModifiedLoggedUserName, BusinessUnitID) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?);";

            // An empty or missing image is stored as NULL with an explicit binary type.
            var sqlParameters = new[]
            {
                this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(repository.ID)),
                this.DataSource.CreateParameter("@Name", repository.Name),
                this.DataSource.CreateParameter("@Description", repository.Description),
                this.DataSource.CreateParameter("@ImageBytes", DbType.Binary, repository.ImageBytes.IsNullOrEmpty() ? (object)DBNull.Value : repository.ImageBytes),
                this.DataSource.CreateParameter("@ImageName", repository.ImageName.ToDBString()),
                this.DataSource.CreateParameter("@IsAllowedOffline", repository.IsAllowedOffline),
                this.DataSource.CreateParameter("@RepositorySettings", DbType.String, repository.RepositorySettings == null ? DBNull.Value : (object)repository.RepositorySettings.ToXML()),
                this.DataSource.CreateParameter("@CreationDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUserName", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@BusinessUnitID", this.DataSource.GetGuidDBValue(repository.BusinessUnitID))
            };

            this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters);
        }

        /// <summary>
        /// A null vault counts as not existing, which sends UpsertRepository down the insert path.
        /// </summary>
        private bool RepositoryExists(RepositoryEntity repository, IDbTransaction dbTransaction)
        {
            if (repository == null)
                return false;

            var sql = "SELECT 1 FROM {0}Repository WHERE ID = ?";

            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(repository.ID)) };

            return this.DataSource.ExecuteScalar<object>(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters) != null;

        }

        /// <summary>
        /// Looks for another vault with the same name. The vault's own ID is excluded, so renaming
        /// to the current name is allowed.
        /// </summary>
        private bool RepositoryNameExists(RepositoryEntity repository, IDbTransaction dbTransaction)
        {
            if (repository == null)
                return false;

            // The name is compared with the database's own equality, so case handling follows the
            // column collation.
            var sql = string.Format("SELECT 1 FROM {0}Repository WHERE ID <> ? AND Name = ?", this.DataSource.SQLTablePrefix);

            var sqlParameters = new IDbDataParameter[] { this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(repository.ID)),
                    this.DataSource.CreateParameter("@Name", repository.Name)};

            return this.DataSource.ExecuteScalar<object>(sql, dbTransaction, sqlParameters) != null;
        }

        /// <summary>
        /// Writes only the Assigned license text and the modifier stamps through the caller's
        /// transaction.
        /// </summary>
        private void SaveUserSerials(UserEntity user, IDbTransaction dbTransaction)
        {

            // Five positional placeholders, bound in the order of the parameters below.
            var sql = $"UPDATE {this.DataSource.SQLTablePrefix}UserSecurity SET Assigned = ?, ModifiedDate = ?, ModifiedUserName = ?, ModifiedLoggedUserName = ? WHERE ID = ?;";

            var sqlParameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@Assigned", user.UserSecurity.Assigned),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(user.UserSecurity.ID)),
            };

            this.DataSource.ExecuteNonQuery(sql, dbTransaction, sqlParameters);

        }

        /// <summary>
        /// Updates a unit's name, type, description and modifier stamps. A null unit is ignored.
        /// </summary>
        private void UpdateBusinessUnit(BusinessUnitEntity businessUnit, IDbTransaction dbTransaction)
        {
            if (businessUnit == null)
                return;

            var sql = @"UPDATE {0}BusinessUnit SET Name = ?, Type = ?, Description = ?, ModifiedDate = ?, ModifiedUsername = ?, ModifiedLoggedUserName = ? WHERE ID = ?;";

            var sqlParameters = new List<IDbDataParameter>(new[]
            {
                this.DataSource.CreateParameter("@Name", businessUnit.Name),
                this.DataSource.CreateParameter("@Type", (int)businessUnit.Type),
                this.DataSource.CreateParameter("@Description", businessUnit.Description),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString())
            });

            // The ID is added last to match the final WHERE placeholder.
            sqlParameters.Add(this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(businessUnit.ID)));

            this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix), dbTransaction, sqlParameters.ToArray());
        }

        /// <summary>
        /// Writes the personal connections of the context user in its own transaction and returns
        /// nothing. Failures are rolled back, logged and shown.
        /// </summary>
        private void UpdatePersonalConnections(string content)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {
                        // Each save also stores a new PersonalConnectionCacheID, so the stored ID
                        // changes whenever the content is written.
                        string sql = @"UPDATE {0}UserAccount
SET PersonalConnections = ?,
    PersonalConnectionCacheID = ?
WHERE ID = ?;";

                        var sqlParameters = new IDbDataParameter[]
                        {
                            this.DataSource.CreateParameter("@PersonalConnections", content),
                            this.DataSource.CreateParameter("@PersonalConnectionCacheID", this.DataSource.GetGuidDBValue(Guid.NewGuid())),
                            this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(this.Context.User.UserID)),
                        };

                        this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix), tran, sqlParameters);

                        tran.Commit();

                        return;
                    }
                    catch (Exception ex)
                    {
                        // The static helper swallows rollback errors, so the original exception is
                        // the one logged and shown.
                        DatabaseSecuritySubDataSource.Rollback(tran);

                        this.Parent.LogError(ex);

                        UIManager.ShowValidationMessage(MsgResources.UnableToSavePersonalConnectionsCrLfCrLf + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Updates a vault's fields and always assigns a new CacheID generated by the database
        /// through SQLNewGuid. A null vault is ignored.
        /// </summary>
        private void UpdateRepository(RepositoryEntity repository, IDbTransaction dbTransaction)
        {
            if (repository == null)
                return;

            // settingCommand stays empty unless settings are to be written, so the SET list and
            // parameter list grow together.
            var settingCommand = string.Empty;
            var sqlParameters = new List<IDbDataParameter>(new[]
            {
                this.DataSource.CreateParameter("@Name", repository.Name),
                this.DataSource.CreateParameter("@Description", repository.Description),
                this.DataSource.CreateParameter("@ImageBytes", DbType.Binary, repository.ImageBytes.IsNullOrEmpty() ? (object) DBNull.Value : repository.ImageBytes),
                this.DataSource.CreateParameter("@ImageName", repository.ImageName.ToDBString()),
                this.DataSource.CreateParameter("@IsAllowedOffline", repository.IsAllowedOffline),
                this.DataSource.CreateParameter("@ModifiedDate", DateTime.UtcNow),
                this.DataSource.CreateParameter("@ModifiedUsername", SecurityManager.CurrentWindowsUserName.ToDBString()),
                this.DataSource.CreateParameter("@ModifiedLoggedUserName", this.DataSource.Context.User.CurrentLoggedUserName.ToDBString()),
                this.DataSource.CreateParameter("@BusinessUnitID", this.DataSource.GetGuidDBValue(repository.BusinessUnitID)),
            });

            // Settings are written only when AllowSave is set. The flag is then cleared, so a
            // second save leaves the column alone.
            if (repository.RepositorySettings?.AllowSave == true)
            {
                // The settings placeholder follows BusinessUnitID and comes before the ID,
                // matching the order of the parameters.
                settingCommand = ", RepositorySettings = ?";
                sqlParameters.Add(this.DataSource.CreateParameter("@RepositorySettings", DbType.String, repository.RepositorySettings.ToXML()));
                repository.RepositorySettings.AllowSave = false;
            }

            // The ID is added last because WHERE ID = ? follows every SET placeholder.
            sqlParameters.Add(this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(repository.ID)));


            // Every update gets a new CacheID, so clients that compare it reload the vault.
            var sql = $@"UPDATE {this.DataSource.SQLTablePrefix}Repository
SET Name = ?, Description = ?, ImageBytes = ?, ImageName = ?, IsAllowedOffline = ?, ModifiedDate = ?
   ,ModifiedUsername = ?, ModifiedLoggedUserName = ?, BusinessUnitID = ?, CacheID = {this.DataSource.SQLNewGuid}{settingCommand}
WHERE ID = ?;";

            // CacheID is filled by the SQL function, not by a parameter, so it adds no
            // placeholder.
            this.DataSource.ExecuteNonQuery(sql, dbTransaction, sqlParameters.ToArray());
        }

        /// <summary>
        /// Protects and stores a settings string for one account in its own transaction. Failures
        /// are rolled back, logged and shown, and nothing is returned.
        /// </summary>
        private void UpdateUserSettings(Guid? userID, string userSettingsValue)
        {
            using (var conn = this.DataSource.CreateDbConnection())
            {
                this.DataSource.OpenConnection(conn);

                using (var tran = conn.BeginTransaction())
                {
                    try
                    {

                        // Settings are protected with the user ID; a null ID uses Guid.Empty. The
                        // cache is cleared after commit so the next GetUser reads the new value.
                        var settingsV = UserSecurityEntity.ProtectUserInformation(userID ?? Guid.Empty, userSettingsValue);

                        // Only the UserSettings column is written. Modifier stamps are not updated
                        // here.
                        var sql = @"UPDATE {0}UserAccount SET UserSettings = ? WHERE ID = ?;";

                        var sqlParameters = new IDbDataParameter[]
                        {
                            this.DataSource.CreateParameter("@UserSettings", settingsV),
                            this.DataSource.CreateParameter("@ID", this.DataSource.GetGuidDBValue(userID)),
                        };

                        this.DataSource.ExecuteNonQuery(string.Format(sql, this.DataSource.SQLTablePrefix), tran, sqlParameters);
                        tran.Commit();

                        // The cache is reset only after a successful commit, so a failed save
                        // keeps the cached user.
                        this.ResetUserCache();

                        return;
                    }
                    catch (Exception ex)
                    {
                        Rollback(tran);

                        this.Parent.LogError(ex);

                        UIManager.ShowValidationMessage(MsgResources.UnableToSaveUser + "\r\n\r\n" + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the context's user ID and settings value, which SaveUserSettings relies on after
        /// making sure an account exists.
        /// </summary>
        private void UpdateUserSettings()
        {
            this.UpdateUserSettings(this.Context.User.UserID, this.Context.CustomSecurity.UserSettingsValue);
        }

        /// <summary>
        /// Returns true for an update and false for an insert, the opposite of UpsertUserAccount.
        /// </summary>
        private bool UpsertBusinessUnit(BusinessUnitEntity businessUnit, IDbTransaction dbTransaction)
        {
            if (this.BusinessUnitExists(businessUnit, dbTransaction))
            {
                this.UpdateBusinessUnit(businessUnit, dbTransaction);
                return true;
            }

            this.InsertBusinessUnit(businessUnit, dbTransaction);
            return false;
        }

        /// <summary>
        /// Returns true for an update and false for an insert. SaveRepository uses false to decide
        /// whether to create a root entry.
        /// </summary>
        private bool UpsertRepository(RepositoryEntity repository, IDbTransaction dbTransaction)
        {
            if (this.RepositoryExists(repository, dbTransaction))
            {
                this.UpdateRepository(repository, dbTransaction);
                return true;
            }

            this.InsertRepository(repository, dbTransaction);
            return false;
        }

        /// <summary>
        /// The result reflects only the security row. True means the role's security row already
        /// existed.
        /// </summary>
        private bool UpsertRole(RoleEntity role, IDbTransaction dbTransaction)
        {
            // The account row is upserted without being tied to the result. Only the security row
            // decides between Update and Insert.
            if (this.UserAccountExists(role, dbTransaction))
            {
                this.UpdateUserAccount(role, dbTransaction);
            }
            else
            {
                this.InsertUserAccount(role, dbTransaction);
            }

            // Only rows with UserType 1 count as roles here.
            if (this.RoleExists(role, dbTransaction))
            {
                // An existing role row is updated. Unlike UpsertUserSecurity, no linked-account
                // check follows here.
                this.UpdateUserSecurity(role, dbTransaction);
                return true;
            }

            this.InsertUserSecurity(role, dbTransaction);
            return false;
        }

        /// <summary>
        /// Throws once the link check finds any conflicting row. The exception reaches the caller's
        /// catch, which rolls back the whole save.
        /// </summary>
        private void ValidateLinkedAccount(UserEntity user, IDbTransaction dbTransaction)
        {
            // Stores without linked accounts skip the check entirely.
            if (!this.IsLinkedAccountSupported)
                return;

            if (user == null)
                return;

            // try to prevent the recursive link
            // UserInfo1.LinkedAccount = UserInfo2 while UserInfo2.LinkedAccount = UserInfo1
            // we will not alow this
            var sql = "SELECT COUNT(*) FROM " + this.DataSource.SQLTablePrefix + "UserSecurity " +
                "WHERE " +
                "(" +
                "ID IN (@ID, @LinkedAccountID) AND LinkedAccountID NOT IN (@ID, @LinkedAccountID)" +
                ") OR (" +
                "LinkedAccountID IN (@ID, @LinkedAccountID) AND ID NOT IN (@ID, @LinkedAccountID)" +
                ")";

            // The query counts rows in the pair {user, link} that point outside it, and rows
            // outside it that point in. Example: user A links to B, and B links to C. Row B points
            // outside the pair, so the count is 1 and the save throws. If B links back to A, or to
            // nothing, the count is 0.
            var sqlParameters = new IDbDataParameter[]
            {
                this.DataSource.CreateParameter("@ID", DbType.Guid, ((Guid?)user.ID).ToDBGuid()),
                this.DataSource.CreateParameter("@LinkedAccountID", DbType.Guid, user.UserSecurity.LinkedAccountID.ToDBGuid())
            };

            // The count runs in the caller's transaction, so it sees the row just written by
            // UpsertUserSecurity. When a NULL reaches @LinkedAccountID, NOT IN (…, NULL) is never
            // true in SQL, so neither clause matches.
            var numberOfRowAffected = this.DataSource.ExecuteScalar(sql, dbTransaction, sqlParameters);

            if (numberOfRowAffected > 0)
                throw new Exception(MsgResources.TheUserIsAlreadyLinked);
        }
        #endregion Security database
    }
}
