/*
 * Holds the user's sensitive options: data sources, stored keys, refresh tokens, known
 * certificates, passwords and string settings, saved and loaded through XmlSerializer. Collections
 * the serializer does not write directly, such as dictionaries and binding lists, are kept in
 * ignored members. They are exposed through array properties whose getters return a snapshot and
 * whose setters clear and refill them, and the ShouldSerialize methods let empty ones be left out.
 * Data sources live in a sortable binding list with a cached sorted array, which each method that
 * changes the list resets. Dwl keys are pipe-separated strings looked up by their first field;
 * encryption service keys are grouped per data source id; refresh tokens are matched by their
 * "rsub" claim.
 */
using System.ComponentModel;
using System.Globalization;
using System.Security;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// Encapsulate Remote Desktop Manager Options For Encrypted file that are general and user specific options.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class OptionSensitive
    {
        /// <summary>
        /// Gets or sets whether the application had a first time opening or not.
        /// </summary>
        [DefaultValue(true)]
        public bool FirstTimeOpening { get; set; } = true;

        /// <summary>
        /// Marked XmlIgnore, so it is never saved or loaded and starts as false on each
        /// deserialized instance.
        /// </summary>
        [XmlIgnore] 
        public bool IsLoaded;

        /// <summary>
        /// Saved only through ApplicationKnownCertificatesArray; the binding list itself is never
        /// handed to the serializer.
        /// </summary>
        [XmlIgnore]
        private readonly SortableBindingList<string> applicationKnownCertificates = new SortableBindingList<string>();

        /// <summary>
        /// Known certificates, this basically let specify certificates that can be re-used to avoid certificate exception
        /// trigger for the user.
        /// </summary>
        [XmlIgnore]
        public SortableBindingList<string> ApplicationKnownCertificates =>
            this.applicationKnownCertificates;

        /// <summary>
        /// Same as ApplicationKnownCertificates but as a string array that can be handled.
        /// </summary>
        public string[] ApplicationKnownCertificatesArray
        {
            // Returns a new array, so changing the returned array does not touch the stored list.
            get => this.applicationKnownCertificates.ToArray();
            set
            {
                // Clearing first makes an assignment replace the list rather than append to it; a
                // null value leaves the list empty.
                this.applicationKnownCertificates.Clear();
                if (value == null)
                {
                    return;
                }

                foreach (string certificate in value)
                {
                    this.applicationKnownCertificates.Add(certificate);
                }
            }
        }

        /// <summary>
        /// The Cytenia settings.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> CyteniaSettings { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The Cytenia settings.
        /// Returns each setting in form of "setting name" = "setting value", setting value is optional.
        /// </summary>
        public string[] CyteniaSettingsArray
        {
            // Each pair becomes one line, e.g. key "Timeout" with value "30" gives "Timeout = 30";
            // the setter below parses the same form back.
            get => this.CyteniaSettings.Select(s => s.Key + " = " + s.Value).ToArray();
            set
            {
                this.CyteniaSettings.Clear();
                foreach (string valueString in value)
                {
                    // With a count of 2, only the first " = " splits, so "a = b = c" gives key "a"
                    // and value "b = c", "a = " gives an empty value, and a line with no " = "
                    // yields one part and is dropped. A repeated key keeps the later value.
                    var valueParts = valueString.Split(" = ", 2);
                    if (valueParts.Length == 2)
                    {
                        this.CyteniaSettings[valueParts[0]] = valueParts[1];
                    }
                }
            }
        }

        /// <summary>
        /// Collects XML elements that match no member of this class, so they are carried through to
        /// the next save instead of being lost.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[]? UnknownProperties { get; set; }

        private DataSourceEncryptionServiceKeys[]? dataSourceEncryptionServiceKeys;

        [DefaultValue(null)]
        public DataSourceEncryptionServiceKeys[] DataSourceEncryptionServiceKeys
        {
            // Never returns null: a null field is replaced by an empty array on first read, so
            // callers such as Array.FindIndex can use it directly.
            get => this.dataSourceEncryptionServiceKeys ??= Array.Empty<DataSourceEncryptionServiceKeys>();
            set => this.dataSourceEncryptionServiceKeys = value;
        }

        /// <summary>
        /// Saved through the DataSources array. Each XmlArrayItem lists a concrete derived type, so
        /// the serializer can write and read every kind of source under an element named after its
        /// type.
        /// </summary>
        [XmlIgnore]
        private readonly SortableBindingList<BaseConnectionDataSource> dataSourceList = new SortableBindingList<BaseConnectionDataSource>();
        /// <summary>
        /// Active data sources for the current user.
        /// </summary>
        [XmlArrayItem(typeof(DaldevelOnlineDriveConnectionDataSource))]
        [XmlArrayItem(typeof(DropBoxConnectionDataSource))]
        [XmlArrayItem(typeof(FtpConnectionDataSource))]
        [XmlArrayItem(typeof(GoogleDriveConnectionDataSource))]
        [XmlArrayItem(typeof(MariaDBConnectionDataSource))]
        [XmlArrayItem(typeof(MySQLConnectionDataSource))]
        [XmlArrayItem(typeof(RDMOConnectionDataSource))]
        [XmlArrayItem(typeof(RDMSConnectionDataSource))]
        [XmlArrayItem(typeof(S3ConnectionDataSource))]
        [XmlArrayItem(typeof(SFTPConnectionDataSource))]
        [XmlArrayItem(typeof(SQLServerConnectionDataSource))]
        [XmlArrayItem(typeof(SQLiteConnectionDataSource))]
        [XmlArrayItem(typeof(WebConnectionDataSource))]
        [XmlArrayItem(typeof(WebDavConnectionDataSource))]
        [XmlArrayItem(typeof(XmlConnectionDataSource))]
        [XmlArrayItem(typeof(HubConnectionDataSource))]
        [XmlArrayItem(typeof(HubPersonalConnectionDataSource))]
        public BaseConnectionDataSource[] DataSources
        {
            get
            {
                // The cached array is returned until a method that changes the list sets it back
                // to null.
                if (this.dataSourceArray != null)
                {
                    return this.dataSourceArray;
                }

                // The list itself is sorted in place by Name with an ordinal comparison, so
                // uppercase sorts before lowercase: "alpha" and "Beta" come out as "Beta",
                // "alpha". The sorted result is then cached.
                dataSourceList.Sort((aDataSourceA, aDataSourceB) => String.CompareOrdinal(aDataSourceA.Name, aDataSourceB.Name));

                return this.dataSourceArray = dataSourceList.ToArray();
            }
            set
            {
                // Goes through DataSourceListClear, so Hub sources are logged off, the cache is
                // reset and PrivateConnectionManager's sources are cleared before the new ones are
                // added.
                DataSourceListClear();
                foreach (var dataSourceItem in value)
                {
                    dataSourceList.Add(dataSourceItem);
                }

                // This sort ignores case under the current culture ("alpha" before "Beta"). The
                // cache stays null after the clear above, so the next DataSources read sorts again
                // in ordinal order.
                dataSourceList.Sort((aDataSourceA, aDataSourceB) => String.Compare(aDataSourceA.Name, aDataSourceB.Name, StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>
        /// The list itself, for the options' DataSourceList.
        /// </summary>
        [XmlIgnore]
        public SortableBindingList<BaseConnectionDataSource> DataSourceList => this.dataSourceList;

        /// <summary>
        /// The first data source of the list.
        /// </summary>
        public BaseConnectionDataSource? FirstDataSource => this.dataSourceList.FirstOrDefault();

        /// <summary>
        /// Whether there is at least one data source.
        /// </summary>
        public bool HasDataSources => this.dataSourceList.Count > 0;

        /// <summary>
        /// Replace the data source with the same identity, or add it.
        /// </summary>
        public void AddOrUpdateDataSource(BaseConnectionDataSource dataSource)
        {
            // Removing first keeps one entry per identity. The new or updated source goes to the
            // end of the list until the next DataSources read sorts it.
            InvalidateDataSourceCache();
            RemoveDataSource(dataSource);
            this.dataSourceList.Add(dataSource);
        }

        /// <summary>
        /// Appends without checking for duplicates, unlike AddOrUpdateDataSource. A null or empty
        /// list returns before the cache is touched.
        /// </summary>
        public void AddRange(List<BaseConnectionDataSource> dataSources)
        {
            if (dataSources.IsNullOrEmpty())
            {
                return;
            }

            InvalidateDataSourceCache();
            this.dataSourceList.AddRange(dataSources);
        }

        public void RemoveDataSource(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            InvalidateDataSourceCache();
            // Tries the same instance first, then falls back to matching by ID, so an updated copy
            // with the same ID replaces the older object. Only the first source with that ID is
            // removed.
            if (!this.dataSourceList.Remove(dataSource))
            {
                var existingDataSource = this.dataSourceList.FirstOrDefault(d => d.ID == dataSource.ID);
                if (existingDataSource == null)
                {
                    return;
                }

                this.dataSourceList.Remove(existingDataSource);
            }
        }

        /// <summary>
        /// Add the local data source when there is none.
        /// </summary>
        public void InitializeOptionsSensitive(bool firstLaunchOnboarding = false)
        {
            // Runs only on an empty list, so an existing configuration is never changed. The
            // temporary flag is set before the default SQLite source, "Connections.db" in the
            // local application directory, is added.
            if (this.dataSourceList.Count == 0)
            {
                DataSourceManager.IsTemporaryDatasource = firstLaunchOnboarding;
                AddOrUpdateDataSource(new SQLiteConnectionDataSource
                {
                    Database = Path.Combine(FileManager.LocalApplicationDirectory, "Connections.db"),
                    Name = UIResources.gbLocalDataSource
                });
            }
        }

        /// <summary>
        /// Delete all the data sources.
        /// </summary>
        public void DataSourceListClear()
        {
            // Hub sources are logged off before the list is cleared. Any exception is swallowed so
            // one failed logoff does not stop the others or the clear.
            foreach (var dataSource in this.dataSourceList.Where(d => d.DataSourceType == DataSourceType.Hub))
            {
                try
                {
                    dataSource.Logoff(true);
                }
                catch 
                {
                }
            }
            this.dataSourceList.Clear();
            InvalidateDataSourceCache();
            // Also clears PrivateConnectionManager's data sources, so it does not keep sources
            // this list no longer holds.
            PrivateConnectionManager.ClearDataSources();
        }

        private void InvalidateDataSourceCache()
        {
            this.dataSourceArray = null;
        }

        /// <summary>
        /// Sorted snapshot returned by DataSources; null means it must be rebuilt from
        /// dataSourceList.
        /// </summary>
        private BaseConnectionDataSource[]? dataSourceArray;

        /// <summary>
        /// Each entry is "id|encoded key|friendly name|created|last used"; lookups compare only the
        /// first field.
        /// </summary>
        [XmlIgnore]
        private readonly List<string> dwlKeys = new List<string>();

        /// <summary>
        /// For the local user AccountPasswordDatabase only.
        /// </summary>
        public string[] DwlKeyArray
        {
            // Returns a copy of the stored entries; the setter replaces them all, and null leaves
            // none.
            get => this.dwlKeys.ToArray();
            set
            {
                this.dwlKeys.Clear();
                if (value == null)
                {
                    return;
                }

                this.dwlKeys.AddRange(value);
            }
        }

        /// <summary>
        /// Update an existing key or create a new one.
        /// </summary>
        public bool AddDwlKey(string id, byte[] mixKey, string friendlyName)
        {
            // A blank id or a null or empty key is rejected with false and nothing is stored.
            if (string.IsNullOrWhiteSpace(id) || mixKey.IsNullOrEmpty())
            {
                return false;
            }

            // The key is encoded by Cryptography.Utils.EncodeToBase64String. The created and
            // last-used fields both start as the current time in the current culture's format.
            string value = $"{id}|{Cryptography.Utils.EncodeToBase64String(mixKey)}|{friendlyName}|{DateTime.Now}|{DateTime.Now}";

            // An entry already stored under the id is replaced, so GetDwlKey returns the new key.
            this.RemoveDwlKey(id);
            this.dwlKeys.Add(value);

            return true;
        }

        /// <summary>
        /// Remove the key with the given id.
        /// </summary>
        public void RemoveDwlKey(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return;
            }

            // Loops over a copy because removing from the list being enumerated would throw. Only
            // the first entry whose id field matches is removed.
            foreach (string key in this.dwlKeys.ToArray())
            {
                string[] parts = key.Split('|');
                if (!parts.IsNullOrEmpty() && parts[0] == id)
                {
                    this.dwlKeys.Remove(key);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false and changes nothing if any of the three values is null or empty.
        /// </summary>
        public bool AddEncryptionServiceKey(string dataSourceId, string userId, string deviceEncryptedHubKey)
        {
            if (string.IsNullOrEmpty(dataSourceId) || string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(deviceEncryptedHubKey))
            {
                return false;
            }

            // Finds the group for this data source; -1 means none exists yet.
            int dataSourceIndex = Array.FindIndex(this.DataSourceEncryptionServiceKeys, k => k.DataSourceId == dataSourceId);
            if (dataSourceIndex == -1)
            {
                // AddToArray's result is assigned back, so the new group with its single user key
                // is kept.
                this.DataSourceEncryptionServiceKeys =
                    this.DataSourceEncryptionServiceKeys.AddToArray(new DataSourceEncryptionServiceKeys()
                    {
                        DataSourceId = dataSourceId,
                        EncryptionServiceKeys = new[]
                        {
                            new EncryptionServiceKey
                            {
                                UserId = userId,
                                Key = deviceEncryptedHubKey
                            }
                        }
                    });
            }
            else
            {
                // An existing group decides for itself whether to add this user's key or replace
                // it.
                this.DataSourceEncryptionServiceKeys[dataSourceIndex].AddOrUpdateEncryptionServiceKey(userId, deviceEncryptedHubKey);
            }

            return true;
        }

        public string? GetEncryptionServiceKey(string dataSourceId, string userId)
        {
            // Takes the first group for the data source, then that group's first key for the user;
            // null if either is missing.
            var encryptionServiceKey =  this.DataSourceEncryptionServiceKeys
                .Where(keys => keys.DataSourceId == dataSourceId)
                .FirstOrDefault()?.EncryptionServiceKeys
                .Where(k => k.UserId == userId)
                .FirstOrDefault();

            return encryptionServiceKey?.Key;
        }

        /// <summary>
        /// Keep only the encryption keys of the given data sources.
        /// </summary>
        public void UpdateDataSourceEncryptionkeys(IEnumerable<BaseConnectionDataSource> dataSources)
        {
            // Keeps only the key groups whose id equals some source's IDString. Passing no sources
            // removes every group.
            var ids = dataSources.Select(d => d.IDString);
            this.DataSourceEncryptionServiceKeys = this.DataSourceEncryptionServiceKeys.Where(d => ids.Contains(d.DataSourceId)).ToArray();
        }

        /// <summary>
        /// All the keys of the Device.
        /// </summary>
        [DefaultValue(null)]
        public LucidDeviceKey DeviceKey { get; set; } = null;

        /// <summary>
        /// Retrieve the Dwl keys.
        /// null data are remove during this operation.
        /// </summary>
        public string[] GetDwlData()
        {
            // Returns the non-blank entries and, as a side effect, deletes blank ones from the
            // stored list; a copy is enumerated so the removal is allowed.
            List<string> dataArray = new List<string>();
            foreach (var data in this.dwlKeys.ToArray())
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                     dataArray.Add(data);
                } else
                {
                    this.dwlKeys.Remove(data);
                }
            }
            return dataArray.ToArray();
        }

        /// <summary>
        /// Retrieve the Mix key.
        /// </summary>
        public byte[] GetDwlKey(string id)
        {
            // Overwrites the fifth field with the current time in invariant culture. An entry with
            // fewer than five fields throws here and is skipped by the catch below.
            string? UpdateLastUsed(string[] parts)
            {
                // Update the last used date.
                parts[4] = DateTime.Now.ToString(CultureInfo.InvariantCulture);
                // Persist
                return string.Join("|", parts);
            }

            if (string.IsNullOrWhiteSpace(id))
            {
                return Array.Empty<byte>();
            }

            // Exceptions are logged and the search continues, so one malformed entry does not stop
            // lookups of later ones. An empty array means no usable entry was found.
            for (int i = 0; i < this.dwlKeys.Count; i++)
            {
                try
                {
                    string[] parts = this.dwlKeys[i].Split('|');

                    if (parts[0] != id)
                    {
                        continue;
                    }

                    string? data = UpdateLastUsed(parts);
                    if (!string.IsNullOrWhiteSpace(data))
                    {
                        // The last-used time is stored back before the key is decoded, so it is
                        // updated even if decoding then fails and the loop moves on.
                        this.dwlKeys[i] = data;
                    }

                    return Cryptography.Utils.DecodeFromBase64(parts[1]);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    continue;
                }
            }

            return Array.Empty<byte>();
        }

        /// <summary>
        /// Cannot do detection on nullable Securestring (a flaw in the framework).
        /// </summary>
        [DefaultValue("")]
        public string OfflineSafePassword { get; set; } = String.Empty;

        /// <summary>
        /// Offline password.
        /// </summary>
        [XmlIgnore]
        public SecureString OfflinePassword
        {
            // Builds a new SecureString from the stored plain text on each read; an empty or null
            // stored value gives an empty SecureString.
            get
            {
                if (String.IsNullOrEmpty(OfflineSafePassword))
                {
                    return StringUtils.ToSecureString(String.Empty);
                }
                else
                {
                    return StringUtils.ToSecureString(OfflineSafePassword);
                }
            }
            set
            {
                // Stores the plain text in OfflineSafePassword, which is what gets saved, since
                // this property is XmlIgnore. An empty value is stored as String.Empty.
                if (String.IsNullOrEmpty(StringUtils.FromSecureString(value)))
                {
                    OfflineSafePassword = String.Empty;
                }
                else
                {
                    OfflineSafePassword = StringUtils.FromSecureString(value);
                }
            }
        }

        /// <summary>
        /// The Offline security level of offline database encryption, if true databse content are protected.
        /// by login password only.
        /// </summary>
        [DefaultValue(OfflineSecurity.None)]
        public OfflineSecurity OfflineSecurity { get; set; } = OfflineSecurity.None;

        /// <summary>
        /// Disable DPAPI usage for offline cache file.
        /// </summary>
        [DefaultValue(false)]
        public bool DisableDPAPIOnOfflineCache { get; set; } = false;

        /// <summary>
        /// List of Entra ID authentication records.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> EntraIDAuthenticationRecords { get; } = new Dictionary<string, string>();

        /// <summary>
        /// List of Entra ID authentication records.
        /// Returns each record in form of "host tenant endpoint" = "authentication record", authentication record value is optional.
        /// </summary>
        public string[] EntraIDAuthenticationRecordsArray
        {
            // Uses the same "key = value" line format as CyteniaSettingsArray.
            get => this.EntraIDAuthenticationRecords.Select(r => r.Key + " = " + r.Value).ToArray();
            set
            {
                this.EntraIDAuthenticationRecords.Clear();
                foreach (string valueString in value)
                {
                    // Same rule as the Cytenia settings: only the first " = " separates key and
                    // record, and lines lacking it are ignored.
                    var valueParts = valueString.Split(" = ", 2);
                    if (valueParts.Length == 2)
                    {
                        this.EntraIDAuthenticationRecords[valueParts[0]] = valueParts[1];
                    }
                }
            }
        }

        /// <summary>
        /// Application password for restful Daldevel account connection.
        /// </summary>
        public string? DaldevelAccountApplicationPassword { get; set; }

        /// <summary>
        /// YubiKey two factor authentication value for the next login.
        /// </summary>
        [DefaultValue("")]
        public string TwoFactorYubiKey { get; set; } = string.Empty;

        /// <summary>
        /// Duo two factor authentication value for the next login.
        /// </summary>
        [DefaultValue("")]
        public string TwoFactorDuo { get; set; } = string.Empty;

        /// <summary>
        /// GoogleAuthenticator two factor authentication for the next login.
        /// </summary>
        [DefaultValue("")]
        public string TwoFactorGoogleAuthenticator { get; set; } = string.Empty;

        [DefaultValue(false)]        
        public bool UseZipCryptoCompression { get; set; }

        /// <summary>
        /// For the local user ConnectionLocalDatabase only.
        /// </summary>
        [DefaultValue("")]
        public string ConnectionLocalOverrides { get; set; } = string.Empty;

        /// <summary>
        /// Saved through ZohoVaultSecureStorageArray, because the list itself is ignored by the
        /// serializer.
        /// </summary>
        [XmlIgnore]
        public List<string> ZohoVaultSecureStorageList { get; } = new List<string>();

        /// <summary>
        /// For Zoho Vault Storage.
        /// </summary>
        public string[] ZohoVaultSecureStorageArray
        {
            // Returns a copy; the setter replaces the whole list, and null leaves it empty.
            get { return this.ZohoVaultSecureStorageList.ToArray();}
            set
            {
                ZohoVaultSecureStorageList.Clear();
                if (value == null)
                {
                    return;
                }

                this.ZohoVaultSecureStorageList.AddRange(value);
            }
        }

        /// <summary>
        /// Last successful Hub Migration
        /// </summary>
        [DefaultValue(0)]
        public int MigrationVersion { get; set; } = 0;

        [DefaultValue("")]
        public string OptionMigrationVersion { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SshAlgorithmKexString { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SshAlgorithmCipherString { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SshAlgorithmMacString { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SshAlgorithmHostKeyString { get; set; } = string.Empty;

        /// <summary>
        /// Each entry pairs a string with that entry's user settings. The getter below never
        /// returns null.
        /// </summary>
        private (string, DataSourceUserSettings)[]? localUserSettings;

        [DefaultValue(null)]
        public (string, DataSourceUserSettings)[] LocalUserSettings
        {
            get => this.localUserSettings ??= Array.Empty<(string, DataSourceUserSettings)>();
            set => this.localUserSettings = value;
        }

        /// <summary>
        /// Holds at most one refresh token per "rsub" value when tokens are added through
        /// AddLucidRefreshToken.
        /// </summary>
        private readonly List<string> lucidRefreshTokens = new List<string>();

        public string[] LucidRefreshTokenArray
        {
            get => this.lucidRefreshTokens.ToArray();
            set
            {
                this.lucidRefreshTokens.Clear();
                if (value == null)
                {
                    return;
                }

                foreach (string refreshToken in value)
                {
                    this.lucidRefreshTokens.Add(refreshToken);
                }
            }
        }

        public void AddLucidRefreshToken(string refreshtoken)
        {
            if (string.IsNullOrEmpty(refreshtoken))
            {
                return;
            }

            // ReadJwtToken only parses the token and does not validate it. This call is outside
            // the try, so a new token that fails to parse throws to the caller and nothing is
            // stored.
            var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
            var jwtSecurityToken = handler.ReadJwtToken(refreshtoken);

            for (int i = 0; i < this.lucidRefreshTokens.Count; i++)
            {
                try
                {
                    var listedJwtSecurityToken = handler.ReadJwtToken(this.lucidRefreshTokens[i]);
                    // If the new token has no "rsub" claim, every iteration continues and the
                    // token is appended at the end.
                    var userId = jwtSecurityToken.Claims.FirstOrDefault(x => x.Type == "rsub")?.Value;

                    if (string.IsNullOrEmpty(userId))
                    {
                        continue;
                    }

                    // When the stored token has the same "rsub", it is replaced in place. Stored
                    // tokens that fail to parse are logged and skipped.
                    if (userId == listedJwtSecurityToken.Claims.FirstOrDefault(x => x.Type == "rsub")?.Value)
                    {
                        this.lucidRefreshTokens[i] = refreshtoken;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                }
            }
            this.lucidRefreshTokens.Add(refreshtoken);
        }

        /// <summary>
        /// Accepts either a whole token or a user id. Each stored token is compared to the raw
        /// string first, then by its "rsub" claim, and only the first match is removed.
        /// </summary>
        public void RemoveLucidRefreshToken(string userIdOrToken)
        {
            if (string.IsNullOrEmpty(userIdOrToken))
            {
                return;
            }

            for (int i = 0; i < this.lucidRefreshTokens.Count; i++)
            {
                if (this.lucidRefreshTokens[i] == userIdOrToken)
                {
                    this.lucidRefreshTokens.RemoveAt(i);
                    return;
                }
                
                var handler = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler();
                var jwtSecurityToken = handler.ReadJwtToken(this.lucidRefreshTokens[i]);
                var userId = jwtSecurityToken.Claims.FirstOrDefault(x => x.Type == "rsub")?.Value;

                if (userId == userIdOrToken)
                {
                    this.lucidRefreshTokens.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// XmlSerializer calls ShouldSerialize followed by a property's name to decide whether to
        /// write that property, so empty collections are left out of the file.
        /// </summary>
        public bool ShouldSerializeLucidRefreshTokenArray()
        {
            return !this.LucidRefreshTokenArray.IsNullOrEmpty();
        }
        
        public bool ShouldSerializeCyteniaSettingsArray()
        {
            return this.CyteniaSettings.Count > 0;
        }

        public bool ShouldSerializeApplicationKnownCertificatesArray()
        {
            return !this.ApplicationKnownCertificatesArray.IsNullOrEmpty();
        }

        public bool ShouldSerializeZohoVaultSecureStorageArray()
        {
            return !this.ZohoVaultSecureStorageArray.IsNullOrEmpty();
        }
        
        public bool ShouldSerializeDwlKeyArray()
        {
            return !this.DwlKeyArray.IsNullOrEmpty();
        }

        public bool ShouldSerializeLocalUserSettings()
        {
            // Written only when at least one entry has settings that are not empty.
            return !this.LocalUserSettings.IsNullOrEmpty() && this.LocalUserSettings.Any(x => !x.Item2.IsEmpty);
        }

        /// <summary>
        /// An empty dictionary writes nothing; on load the array setter then never runs and the
        /// dictionary stays empty.
        /// </summary>
        public bool ShouldSerializeEntraIDAuthenticationRecordsArray()
        {
            return this.EntraIDAuthenticationRecords.Count > 0;
        }
    }
}
