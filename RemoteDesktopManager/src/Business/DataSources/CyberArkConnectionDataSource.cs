/*
 * Exposes a CyberArk vault as a connection data source. It logs in through the dashboard
 * connection and turns the accounts of the chosen safe into connections, plus one machine entry
 * for each distinct remote machine name. It also fills lookup dictionaries that later account,
 * delete and favorite calls read, so GetConnections must run before those calls find anything.
 * Data-source settings live in one account of the RDM_Settings safe on the DaldevelRDM platform:
 * serialized, compressed, encrypted and spread over DataN platform properties, and reading
 * reverses that chain. A timed failure flag stops a declined or failed first-time setup from being
 * retried until the flag expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class CyberArkConnectionDataSource : BaseConnectionDataSource
    {
        /// <summary>
        /// Key passed to EncryptBasic and DecryptBasic for the settings payload; changing it makes
        /// settings already stored in the vault unreadable.
        /// </summary>
        const string KEY = "OBFUSCATION_KEY_PLACEHOLDER";
        const string PLATFORM = "DaldevelRDM";
        const string SAFE_NAME = "RDM_Settings";

        /// <summary>
        /// Backing field for Connection; it stays null until the getter creates it lazily or a
        /// value is assigned, which is what Host and ShouldSerializeConnection check.
        /// </summary>
        private Connection cyberArkConnection;
        /// <summary>
        /// Cached result of GetDashboardConnection, cleared by SaveDataSourceSettings so that the
        /// next read merges again with the new settings.
        /// </summary>
        private Connection dashboardConnection;
        private DataSourceSettings dataSourceSettings;
        private string resolvedVirtualDirectory;
        private Connection root;

        /// <summary>
        /// Accounts from the last GetConnections, keyed by the GUID that StringToGuidUsingMD5
        /// derives from each account ID, which is also the connection ID that DeleteConnection and
        /// the favorite code look up.
        /// </summary>
        private Dictionary<Guid, CyberArkAccountV10> accountDictionary = new Dictionary<Guid, CyberArkAccountV10>();
        /// <summary>
        /// Favorites keyed by connection ID string, rebuilt by GetUserRoamingSettings and diffed
        /// against by SaveUserRoamingSettings.
        /// </summary>
        private Dictionary<string, CyberArkAccountV10> favoriteDictionary = new Dictionary<string, CyberArkAccountV10>();
        /// <summary>
        /// Set when the first-time setup is declined or fails; while it holds true and has not
        /// expired, DoAuthenticate does nothing and GetDataSourceSettingAccount throws
        /// UserCancelConnectionException.
        /// </summary>
        private TimedCache<bool> initialSetupFailed = new TimedCache<bool>(10000);
        /// <summary>
        /// Remote machine name to the accounts that list it, compared case-insensitively.
        /// </summary>
        private Dictionary<string, CyberArkAccountV10[]> machineDictionary = new Dictionary<string, CyberArkAccountV10[]>();

        public CyberArkConnectionDataSource()
        {
            PrivateVaultConnectionType = PrivateVaultConnectionType.SharedPasswordTemplate;
        }

        public Connection Connection
        {
            // Created on first access, so reading this property always yields an instance, while
            // Host reads the field and can still return null.
            get => cyberArkConnection ?? (cyberArkConnection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.CyberArk, true, null));
            set => cyberArkConnection = value;
        }

        public Connection DashboardConnection => GetDashboardConnection();

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.SimpleWithAccount;

        public override DataSourceType DataSourceType => DataSourceType.CyberArk;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.SecretVault;

        public string Host => cyberArkConnection?.Host;

        public override bool IsAdvancedDataSource => true;

        public override bool IsAuthenticateSupported => true;

        [XmlIgnore]
        internal CyberArkContext CyberArkContext { get; private set; }

        /// <summary>
        /// Computed once from the dashboard settings and then cached for the life of the instance.
        /// </summary>
        public string ResolvedVirtualDirectory => resolvedVirtualDirectory ?? (resolvedVirtualDirectory = Connection.CyberArkDashboard.GetResolvedVirtualDirectory());

        public override bool SupportFavoriteFolders => false;

        public override SupportRoamingSetting SupportRoamingSettings => SupportRoamingSetting.RoamingSetting;

        public override string SvgName => SvgNames.CyberArk;

        public override string TypeName => BusinessResources.DataSourceType_CyberArk;

        public override SaveDataRowResult AddOrUpdateLicense(DataSourceLicense license)
        {
            // This is the cached settings object itself, not a copy, so the change below is made
            // in memory even if saving fails. It is also read straight from the field, so
            // GetDataSourceSettings must already have loaded it.
            var temp = dataSourceSettings;

            var licenses = temp.CyberArk.Licenses.ToList();
            var exist = licenses.Any(l => l.ID == license.ID);
            // An existing license with the same ID is removed and the new one appended, so an
            // edited license moves to the end of the array.
            if (exist)
            {
                licenses.Remove(l => l.ID == license.ID);
            }

            licenses.Add(license);
            temp.CyberArk.Licenses = licenses.ToArray();
            try
            {
                SaveDataSourceSettings(temp);
            }
            catch (Exception e)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(e);
                return SaveDataRowResult.Error;
            }

            if (!exist)
            {
                return SaveDataRowResult.Add;
            }

            return SaveDataRowResult.Edit;
        }

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            base.Assign(dataSource);

            var d = dataSource as CyberArkConnectionDataSource;

            if (d == null)
            {
                return;
            }

            // Copies this instance's name and a clone of its connection onto the data source that
            // was passed in.
            d.Name = this.Name;
            d.Connection = this.Connection.Clone(false, false);
        }

        public override FeatureSubDataSource CreateFeatureSubDataSource() => new CyberArkFeatureSubDataSource();

        public override Connection CreateRoot(Guid? id)
        {
            // Only the first call builds the root; later calls return the same object whatever id
            // they pass.
            if (root != null)
            {
                return root;
            }

            root = base.CreateRoot(id);

            root.Root.DataVersion = int.MaxValue; //always refresh

            return root;
        }

        public override bool DeleteConnection(Connection connection)
        {
            // Works only for IDs present in accountDictionary, so it returns false before
            // GetConnections has run and for any connection whose ID is not an account key.
            var acc = GetAccount(connection.ID);
            if (acc == null)
            {
                return false;
            }
            return CyberArkManager.DeleteAccount(CyberArkContext, acc.ID);
        }

        public override bool DeleteLicense(DataSourceLicense license)
        {
            var temp = dataSourceSettings;

            var licenses = temp.CyberArk.Licenses.ToList();
            // An unknown ID makes FirstOrDefault return null, Remove then changes nothing, and the
            // settings are still saved and true returned.
            licenses.Remove(licenses.FirstOrDefault(l => l.ID == license.ID));
            
            temp.CyberArk.Licenses = licenses.ToArray();
            try
            {
                SaveDataSourceSettings(temp);
            }
            catch (Exception e)
            {
                LogManager.LogDebugErrorWithoutErrorHandling(e);
                return false;
            }
            return true;
        }

        public CyberArkAccountV10[] GetAccount(string name)
        {
            // Machine names are tried first, case-insensitively. Otherwise the name is hashed
            // exactly as given and looked up as an account-ID key, which gives a one-element array
            // or null.
            if (machineDictionary.TryGetValue(name, out var accounts))
            {
                return accounts;
            }

            var list = GetAccount(CyberArkAccountV10.StringToGuidUsingMD5(name));

            if (list != null)
            {
                return new CyberArkAccountV10[] { list };
            }

            return null;
        }

        public CyberArkAccountV10 GetAccount(Guid id)
        {
            return accountDictionary.GetValueOrDefault(id);
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                engine = Engine;
            }

            try
            {
                // DoAuthenticate may return without a token, for example while the failure flag is
                // set, and that case is caught by the token check below.
                DoAuthenticate();

                engine.Context.RefreshRepositories();

                if (string.IsNullOrEmpty(CyberArkContext?.Token))
                {
                    return Array.Empty<Connection>();
                }

                var safeName = engine.Repository?.Name;
                // With no repository on the engine, the first repository from Security is used and
                // remembered in RepositoryID.
                if (string.IsNullOrEmpty(safeName))
                {
                    var item = this.Security.GetRepositories(false).Item1.FirstOrDefault();
                    safeName = item?.Name;
                    this.RepositoryID = item?.IDString;
                }

                if (string.IsNullOrEmpty(safeName))//No Safe
                {
                    return Array.Empty<Connection>();
                }

                var result = CyberArkManager.GetAllAccounts(CyberArkContext, safeName);

                // A null account list is treated as an expired token: the context is dropped,
                // login runs again and the query is retried once.
                if (result.Item1 == null) //refresh token
                {
                    RefreshToken();
                    result = CyberArkManager.GetAllAccounts(CyberArkContext, safeName);
                }

                accountDictionary = result.Item1.ToDictionary(a => CyberArkAccountV10.StringToGuidUsingMD5(a.ID));

                var list = result.Item1.Select(a => a.ToConnection()).ToList();

                // For example, account A with machines srv1 and srv2 and account B with SRV1 give
                // the keys srv1 with [A, B] and srv2 with [A]. Accounts with no machines and blank
                // names are skipped.
                machineDictionary = result.Item1
                                      .Where(a => !a.RemoteMachines.IsNullOrEmpty())
                                      .SelectMany(a => a.RemoteMachines, (Account, MachineName) => new { Account, MachineName })
                                      .Where(g => !string.IsNullOrEmpty(g.MachineName))
                                      .GroupBy(g => g.MachineName, t => t.Account, StringComparer.OrdinalIgnoreCase)
                                      .ToDictionary(g => g.Key, t => t.ToArray(), StringComparer.OrdinalIgnoreCase);

                // Machine entries get IDs from the lower-cased name, so differently cased
                // spellings map to the same ID.
                var machines = machineDictionary.Keys.Select(m => ToCyberArkMachine(m)).ToArray();

                if (!machines.IsNullOrEmpty())
                {
                    list.AddRange(machines);
                }

                return list.ToArray();
            }
            catch (Exception e)
            {
                // Any failure, including the retry, is logged and an empty list is returned
                // instead of an exception.
                LogManager.LogDebug(e);
                return Array.Empty<Connection>();
            }
        }

        public override string GetCustomDeleteMessage(Connection[] connectionsToDelete)
        {
            if (connectionsToDelete == null)
            {
                return string.Empty;
            }

            string message;
            // More than one item gets a count message; otherwise the text uses the expanded name
            // of the first item.
            if (connectionsToDelete.Length > 1)
            {
                message = string.Format(MsgResources.CyberArkDeleteAccounts, connectionsToDelete.Length);
            }
            else
            {
                var con = connectionsToDelete[0];
                message = string.Format(MsgResources.CyberArkDeleteAccount, con.GetNameExpanded());
            }

            return message;
        }

        public override DataSourceSettings GetDataSourceSettings()
        {
            if (dataSourceSettings != null)
            {
                return dataSourceSettings;
            }

            var account = GetDataSourceSettingAccount();
            // Only properties whose key starts with "Data" are used. They are ordered by the
            // number after those four characters, so Data10 follows Data9 rather than Data1, and
            // the values are joined in that order.
            var data = MergeDecryptDecompress(account.PlatformProperties.Where(kv => kv.Key.StartsWith("Data", StringComparison.Ordinal)).OrderBy(kv => Convert.ToInt16(kv.Key.Substring(4, kv.Key.Length - 4))).Select(t => t.Value).ToArray());
            if (!string.IsNullOrEmpty(data))
            {
                dataSourceSettings = Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<DataSourceSettings>(data);
            }

            if (dataSourceSettings == null)
            {
                // If nothing is stored or it fails to load, defaults with offline mode enabled are
                // used.
                dataSourceSettings = new DataSourceSettings { OfflineMode = OfflineMode.Enable };
            }

            // These overrides are applied only when the settings are loaded; later calls return
            // the cached object as it is.
            dataSourceSettings.AllowRevealPassword = false;
            dataSourceSettings.AllowLocalPasswordTemplates = false;
            dataSourceSettings.AllowSharedPasswordTemplates = false;
            dataSourceSettings.AllowSubConnection = DefaultBoolean.True;
            return dataSourceSettings;
        }

        public override string GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId)
        {
            if (settingType != UserRoamingSettingType.FavoritesConnection)
            {
                return null;
            }

            // Rebuilt on every read so that SaveUserRoamingSettings diffs against what the vault
            // held most recently.
            favoriteDictionary.Clear();

            var favorites = CyberArkManager.GetFavorites(this.CyberArkContext, 0);
            var fav = new FavoriteFolderContainer();
            // All favorites go into a single folder with an empty name.
            var folder = new FavoriteFolder() { Name = "" };

            var list = new List<string>();

            foreach (var f in favorites.Item1)
            {
                var con = f.ToConnection();

                folder.UpdatePayload(con);
                list.Add(con.ID.ToString());
                favoriteDictionary.Add(con.ID.ToString(), f);
            }

            folder.IDs = list.ToArray();

            fav.Folders.Add(folder);

            return SerializationManager.SaveObjectToString(fav);
        }

        public void RefreshToken()
        {
            // Clearing the context makes DoAuthenticate's token check fail, so it logs in again
            // unless the failure flag is active.
            this.CyberArkContext = null;
            this.DoAuthenticate();
        }

        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            return null;
        }

        public override void SaveDataSourceSettings(DataSourceSettings settings)
        {
            // Dropping the cached merge makes DashboardConnection rebuild from the new settings.
            dashboardConnection = null;
            dataSourceSettings = settings;
            var account = GetDataSourceSettingAccount();

            var list = CompressEncryptSplit(Daldevel.RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(settings));
            // All 60 DataN slots are written, and slots past the payload are set to empty strings
            // so that no leftover parts of a longer earlier payload are joined on the next read.
            for (var i = 0; i < 60; i++)
            {
                var data = list.Length > i ? list[i] : string.Empty;
                account.PlatformProperties[$"Data{i}"] = data;
                CyberArkManager.UpdateAccount(this.CyberArkContext, account);
            }
        }

        public override void SaveUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
        {
            if (settingType != UserRoamingSettingType.FavoritesConnection)
            {
                return;
            }

            var container = SerializationManager.LoadObjectFromString<FavoriteFolderContainer>(data);

            var ids = new List<string>();
            foreach (var folder in container.Folders)
            {
                ids.AddRange(folder.IDs);
            }

            // Favorites that are no longer among the incoming IDs are removed from the vault and
            // from the dictionary.
            this.favoriteDictionary.Where(kv => !ids.Contains(kv.Key.ToString()))
                                  .Select(kv => kv.Key.ToString())
                                  .ForEach(id =>
            {
                var fav = this.favoriteDictionary[id];
                CyberArkManager.DeleteFavoriteAccount(this.CyberArkContext, fav);
                this.favoriteDictionary.Remove(id);
            });

            // New IDs are added only when they match an account from the last GetConnections;
            // unknown ones are skipped. Each ID must be in GUID format for the Guid constructor.
            ids.Where(key => !this.favoriteDictionary.ContainsKey(key))
                              .ForEach(id =>
                              {
                                  var guid = new Guid(id);
                                  if (!this.accountDictionary.TryGetValue(guid, out var fav))
                                  {
                                      return;
                                  }
                                  CyberArkManager.AddFavoriteAccount(this.CyberArkContext, fav);
                                  this.favoriteDictionary.Add(id, fav);
                              });

            
        }

        /// <summary>
        /// Follows the XmlSerializer ShouldSerialize convention: Connection is written only when
        /// the field is set, so the lazy getter is not triggered by serialization.
        /// </summary>
        public bool ShouldSerializeConnection()
        {
            return this.cyberArkConnection != null;
        }

        internal static Connection ToCyberArkMachine(string name)
        {
            return new Connection() { ID = CyberArkAccountV10.StringToGuidUsingMD5(name?.ToLower()), Name = name, ConnectionType = ConnectionType.CyberArkMachine };
        }

        protected override SecuritySubDataSource CreateSecuritySubDataSource() => new CyberArkSecuritySubDataSource();

        protected override bool GetIsLogged() => this.CyberArkContext != null && !string.IsNullOrEmpty(this.CyberArkContext.Token);

        private static string MergeDecryptDecompress(string[] items)
        {
            // No parts means nothing stored, and the null result sends GetDataSourceSettings to
            // its defaults.
            if (items.IsNullOrEmpty())
            {
                return null;
            }

            // The parts are joined in the given order before decryption, so the caller must pass
            // them in slot order.
            return CompressionUtils.DecompressBase64AsString(Managers.EncryptionManager.DecryptBasic(items.Aggregate((p, n) => p + n), KEY), CompressionUtilsMode.DotNetGZipStream);
        }

        /// <summary>
        /// The reverse of MergeDecryptDecompress: the settings compressed, encrypted with KEY and cut into pieces of at most
        /// DataPartLength characters, one for each "DataN" property of the account.
        /// </summary>
        private static string[] CompressEncryptSplit(string value)
        {
            var data = Managers.EncryptionManager.EncryptBasic(CompressionUtils.CompressStringBase64(value, CompressionUtilsMode.DotNetGZipStream), KEY);
            var parts = new List<string>();
            // For example, 2500 characters give the parts 0–999, 1000–1999 and 2000–2499, with the
            // last one shorter.
            for (var i = 0; i < data.Length; i += DataPartLength)
            {
                parts.Add(data.Substring(i, Math.Min(DataPartLength, data.Length - i)));
            }

            return parts.ToArray();
        }

        private const int DataPartLength = 1000;

        private static void MergeElements(XElement target, XElement source)
        {
            foreach (var newElement in source.Elements())
            {
                // Elements named ID are skipped at every depth, so the target keeps its own IDs.
                if (newElement.Name == "ID") //don't erase id
                {
                    continue;
                }

                // Only the first target element with the same name is matched, so repeated
                // siblings all merge into that one.
                var existingElement = target.Element(newElement.Name);
                if (existingElement != null)
                {
                    if (newElement.HasElements)
                    {
                        MergeElements(existingElement, newElement);
                    }
                    else
                    {
                        existingElement.Value = newElement.Value;
                    }
                }
                else
                {
                    // Elements missing from the target are added as copies; target elements absent
                    // from the source are left as they are.
                    target.Add(new XElement(newElement));
                }
            }
        }

        private void DoAuthenticate()
        {
            // Skips login while a recent setup failure is flagged or a token is already held.
            if ((!this.initialSetupFailed.IsExpired && this.initialSetupFailed.Value) || !string.IsNullOrEmpty(CyberArkContext?.Token))
            {
                return;
            }

            try
            {
                CyberArkContext = CyberArkDashboardManager.Login(Connection.CyberArkDashboard);
            }
            catch (Exception ex) when (ex is not UserCancelConnectionException)
            {
                // A bad request that carries a message is shown to the user and swallowed, leaving
                // CyberArkContext as it was. User cancellation and every other exception
                // propagate.
                if (ex is CyberArkDashboardManager.BadRequestException br && !string.IsNullOrEmpty(br.Message))
                {
                    UIManager.ShowErrorMessage(br.Message);
                    LogManager.LogDebug(ex.Message, DebugLevel.Error);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Runs on success and on every exception path, so the wait indicator is hidden
                // whatever happens.
                UIManager.HideWaitProgress();
            }
        }

        private Connection GetDashboardConnection()
        {
            if (dashboardConnection != null)
            {
                return dashboardConnection;
            }

            // The saved dashboard connection is the base, and the current connection's elements
            // are merged over it, except ID elements.
            var source = XDocument.Parse(Daldevel.RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(GetDataSourceSettings().CyberArk.Connection));
            var target = XDocument.Parse(Daldevel.RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(Connection));

            MergeElements(source.Root, target.Root);

            var merge = source.ToString();

            return dashboardConnection = Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<Connection>(merge);
        }

        private CyberArkAccountV10 GetDataSourceSettingAccount()
        {
            DoAuthenticate();

            // The flag can be set by an earlier call, so a recently declined setup fails here
            // without asking the user again.
            if (!this.initialSetupFailed.IsExpired)
            {
                if (this.initialSetupFailed.Value)
                {
                    throw new UserCancelConnectionException();
                }
            }

            var platform = CyberArkManager.GetPlatform(CyberArkContext, PLATFORM);

            if (platform == null)
            {
                // A missing platform is created only after the user agrees. Declining, or a failed
                // creation below, sets the failure flag, clears the login and throws a
                // cancellation.
                if (UIManager.ShowHelpYesNoMessage(MsgResources.ForRDMCyberArkDataSourceToProperlyIntegrateWithCyberArk, "https://help.example/cyberark-data-source-first-connection") != System.Windows.Forms.DialogResult.Yes)
                {
                    this.initialSetupFailed.Value = true;
                    CyberArkContext = null;
                    throw new UserCancelConnectionException();
                }

                platform = CyberArkManager.GetPlatform(CyberArkContext, PLATFORM, true);

                if (platform == null)
                {
                    UIManager.ShowErrorMessage(string.Format(MsgResources.CouldNotCreateTheXPlatformOnCyberArk, PLATFORM));
                    this.initialSetupFailed.Value = true;
                    CyberArkContext = null;
                    throw new UserCancelConnectionException();
                }
            }

            CyberArkManager.GetSafe(CyberArkContext, SAFE_NAME, true, true);

            // The first account in the safe whose name contains "DataSourceSettings" is taken,
            // with an ordinal comparison.
            var account = CyberArkManager.GetAccounts(CyberArkContext, SAFE_NAME, 0, "", false, true).Item1.FirstOrDefault(a => a.Name.Contains("DataSourceSettings", StringComparison.Ordinal));

            // The first use creates the settings account. Existing accounts go through
            // InjectExtendedProperties before being returned; a newly added one does not.
            if (account == null)
            {
                account = new CyberArkAccountV10
                {
                    Name = "DataSourceSettings",
                    PlatformID = PLATFORM,
                    SafeName = SAFE_NAME
                };

                CyberArkManager.AddAccount(CyberArkContext, account);
            }
            else
            {
                CyberArkManager.InjectExtendedProperties(CyberArkContext, account);
            }

            return account;
        }
    }
}
