/*
 * Keeps a list of connections in one file, either on a local disk path or online through the
 * Dropbox API, writing it as XML and reading three other formats as read-only imports. Reads go
 * through GetConnections, which in online mode checks or renews the access token, compares the
 * remote file's server modified date, downloads the file into the data source directory only when
 * it is newer, and then parses that local copy. Writes reload the current list, merge the changes
 * in and pass the whole list to SaveObjectToDropBox. That method writes the file locally and
 * uploads it; if the upload fails, it stores the list in a buffer that Tick saves again. Between
 * BeginBatch and EndBatch, changes collect in BatchConnections, and the password, token and secret
 * are held only in encrypted form in the Safe* properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Properties;
using CancellationTokenSource = System.Threading.CancellationTokenSource;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using System.Net;
using System.Linq.Expressions;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Dropbox.Api.FileProperties;
using Dropbox.Api;
using Dropbox.Api.Files;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [global::System.Serializable()]
    [global::System.Xml.Serialization.XmlSerializerAssemblyAttribute("Core.XmlSerializers")]
    public class DropBoxConnectionDataSource : BaseXmlConnectionDataSource
    {
        /// <summary>
        /// Holds the last list whose upload failed. SaveConnectionBuffer sets it to null before
        /// retrying, so a retry that fails again refills it through PersistBuffer.
        /// </summary>
        private Connection[] buffer;

        /// <summary>
        /// Because this is constant true, Mode alone decides whether GetConnections and
        /// SaveObjectToDropBox take the local-directory branch.
        /// </summary>
        public static bool SupportLocal => true;

        public override Daldevel.Drawing.Image DashboardImageLarge => Daldevel.RemoteDesktopManager.Managers.ImageResources.DashboardDropBoxLarge;
        public override Daldevel.Drawing.Image ImageLarge => Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgLargeImage(Managers.SvgNames.DropBox);

        public override Daldevel.Drawing.Image ImageSmall => Daldevel.RemoteDesktopManager.Managers.ImageResources.GetSvgSmallImage(Managers.SvgNames.DropBox);



        /// <summary>
        /// Folder part of the file path. In local mode its leading backslashes are trimmed so it
        /// combines under LocalPath; online, its backslashes become forward slashes and a leading
        /// '/' is added.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")]
        public string Directory { get; set; } = string.Empty;

        public DropBoxConnectionDataSource()
        {
            BatchConnections = new List<Connection>();

            Email = string.Empty;
            FileName = string.Empty;
            Directory = string.Empty;
            LocalPath = string.Empty;
            this.SafeUserToken = string.Empty;
            this.SafeUserSecret = string.Empty;
            this.RefreshToken = string.Empty;
            // These values match the DefaultValue attributes and
            // ShouldSerializeAutoRefreshInterval, so settings left unchanged are omitted from the
            // serialized XML.
            AutoRefreshInterval = 300;
            UseCurrentDropBoxSession = true;
            ManualAuthentication = false;
            UseExpect100Continue = false;
            ForceSsl3 = false;
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool AllowRetry { get; set; }



        public override bool IsDeprecated => true;
        public override DataSourceType DataSourceType => DataSourceType.Dropbox;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Manual;

        /// <summary>
        /// A new instance has an empty FileName, so this returns true until SetDefaultSettings
        /// fills it in.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override bool DefaultSettingsRequired
        {
            get { return string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(FileName); }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string Email { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string FileName { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ForceSsl3 { get; set; }

        public override bool IsAuthenticateSupported => true;

        [System.ComponentModel.DefaultValueAttribute("")]
        public string LocalPath { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ManualAuthentication { get; set; }

        /// <summary>
        /// LocalDirectory reads and writes LocalPath\Directory\FileName on disk; any other value
        /// uses the Dropbox API path and a cached copy.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(DropboxMode.Online)]
        public DropboxMode Mode { get; set; }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Password
        {
            get
            {
                // An empty stored value maps to an empty string without decrypting, and the setter
                // stores empty input as empty, so an empty password never passes through
                // encryption in either direction.
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafePassword, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string RefreshToken { get; set; }

        /// <remarks/>
        public string SafePassword { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeUserSecret { get; set; }

        [System.ComponentModel.DefaultValueAttribute("")]
        public string SafeUserToken { get; set; }

        public override bool SupportMasterKey => true;

        public override bool SupportOfflineMode => true;

        public override string SvgName
        {
            get { return SvgNames.DropBox; }
        }

        public override string TypeName
        {
            get { return BusinessResources.DataSourceType_Dropbox; }
        }

        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool UseCurrentDropBoxSession { get; set; }

        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool UseExpect100Continue { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string UserSecret
        {
            get
            {
                // Same empty-in, empty-out rule as Password, with the same Key().
                if (string.IsNullOrEmpty(SafeUserSecret))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafeUserSecret, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeUserSecret = string.Empty;
                }
                else
                {
                    SafeUserSecret = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string UserToken
        {
            get
            {
                // The decrypted token is what GetDropBoxClient receives; DoValidateToken may
                // replace it, and the replacement is re-encrypted here.
                if (string.IsNullOrEmpty(SafeUserToken))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafeUserToken, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeUserToken = string.Empty;
                }
                else
                {
                    SafeUserToken = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        /// <summary>
        /// Set once in the constructor and never null. BeginBatch refills it with a snapshot, and
        /// SaveConnection and DeleteConnection change it while a batch is open.
        /// </summary>
        private List<Connection> BatchConnections { get; set; }

        // Dummy call - Normaly DropBox only need a Token then does not need to get the user info
        public static bool ValidateAccessToken(string accessToken)
        {
            // Blocks on a current-account request and returns false for an empty token or a failed
            // call. If any flattened inner exception is a WebException, it logs it and rethrows
            // the original exception, so a network failure reaches the caller instead of making
            // DoValidateToken request new tokens.
            try
            {
                if (string.IsNullOrEmpty(accessToken)) return false;

                var client = DropBoxManager.GetDropBoxClient(accessToken);
                return client?.Users.GetCurrentAccountAsync().Result != null;
            }
            catch (Exception ex)
            {
                var exceptionList = new List<Exception>();

                // Failures from .Result arrive wrapped in AggregateException, so the inner
                // exceptions are flattened before the WebException check.
                if (ex is AggregateException agEx)
                {
                    exceptionList.AddRange(agEx.Flatten().InnerExceptions);
                }
                else
                {
                    exceptionList.Add(ex);
                }

                foreach (var exception in exceptionList)
                {
                    if (exception is WebException webException)
                    {
                        LogManager.LogSilentError(webException);
                        throw;
                    }
                }

                return false;
            }
        }

        public override void Assign(BaseConnectionDataSource dataSource)
        {
            // The argument is the target: the lines below copy this instance's settings onto it,
            // and nothing happens if it is another data source type.
            base.Assign(dataSource);

            var drop = dataSource as DropBoxConnectionDataSource;

            if (drop == null)
                return;

            drop.FileName = this.FileName;
            drop.Email = this.Email;
            drop.AlwaysAskForPassword = this.AlwaysAskForPassword;
            drop.AllowRetry = this.AllowRetry;
            // Copying through the decrypted wrappers makes the target encrypt the values again
            // into its own Safe* properties.
            drop.Password = this.Password;
            drop.Directory = this.Directory;
            drop.UserSecret = this.UserSecret;
            drop.UserToken = this.UserToken;
            drop.RefreshToken = this.RefreshToken;
            drop.UseCurrentDropBoxSession = this.UseCurrentDropBoxSession;
            drop.Mode = this.Mode;
            drop.LocalPath = this.LocalPath;
        }

        public override void BeginBatch()
        {
            // Checked before base.BeginBatch marks the batch, so a call made while already in a
            // batch keeps the changes collected so far instead of reloading.
            if (!IsInBatch)
            {
                var con = GetConnections();
                BatchConnections.Clear();
                BatchConnections.AddRange(con);
            }

            base.BeginBatch();
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();

            this.Password = string.Empty;
            this.Email = string.Empty;
        }

        public override bool DeleteConnection(Connection connection)
        {
            List<Connection> conList;

            // In a batch the removal applies to the snapshot, but the whole snapshot is still
            // saved at once below rather than at EndBatch.
            if (this.IsInBatch)
            {
                conList = this.BatchConnections;
            }
            else
            {
                conList = new List<Connection>();

                var connections = this.GetConnections();

                if (!ArrayUtils.IsNullOrEmpty(connections))
                    conList.AddRange(connections);
            }

            DoRemove(conList, connection);

            return this.SaveObjectToDropBox(conList, true);
        }

        public override void EndBatch()
        {
            base.EndBatch();

            // Saves only once the base class reports the batch closed, merging the collected
            // connections into a fresh read through SaveConnections.
            if (!this.IsInBatch)
                SaveConnections(this.BatchConnections);
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            if (SupportLocal && Mode == DropboxMode.LocalDirectory)
            {
                // The path is LocalPath, then Directory without leading backslashes, then
                // FileName, with variables expanded afterwards. A missing file gives an empty list
                // rather than an error.
                var pathToExpand = FileUtils.Combine(LocalPath, Directory.TrimStart('\\'));
                pathToExpand = FileUtils.Combine(pathToExpand, FileName);
                var path = VariableManager.ExpandVariables(pathToExpand);

                if (!File.Exists(path))
                {
                    return Array.Empty<Connection>();
                }

                var content = FileUtils.ReadAllText(path);
                try
                {
                    return ReadContent(content);
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);

                    // Parse errors are logged and rethrown; only XML deserialization failures also
                    // show the user the raw file content.
                    if (e is XmlDeserializationException)
                    {
                        UIManager.ShowWarningMessage(MsgResources.UnableToDeserializeTheDropboxContentCrLfX + content);
                    }

                    throw;
                }
            }

            // With internet access turned off, the result is an empty list, not the offline
            // exception thrown below.
            if (!SystemManager.AllowInternetAccess)
            {
                return Array.Empty<Connection>();
            }

            try
            {
                
                // May exchange the refresh token and save the options, or throw
                // UserCancelConnectionException when no new token is returned.
                DoValidateToken();
                
                var dropBoxClient = DropBoxManager.GetDropBoxClient(this.UserToken);
                // For example, Directory "Team\RDM" and FileName "connections.xml" give
                // "Team/RDM/connections.xml", then "/Team/RDM/connections.xml"; an empty Directory
                // gives "/connections.xml".
                var fullPath = Path.Combine(Directory, FileName).Replace("\\", "/");

                if (!fullPath.StartsWith('/'))
                {
                    fullPath = "/" + fullPath;
                }

                var serverModifiedDate = GetServerModifiedDate(dropBoxClient, fullPath);

                // NeedsRefresh validates the token again before comparing dates.
                if (NeedsRefresh(serverModifiedDate))
                {
                    byte[] content;
                    using (var response = dropBoxClient.Files.DownloadAsync(fullPath).Result)
                    {
                        content = response.GetContentAsByteArrayAsync().Result;
                    }
                    
                    // Downloaded bytes are checked before they reach disk; the cancel exception
                    // passes through the first catch unchanged.
                    if (MalwareHelper.IsMalware(content, fullPath))
                    {
                        throw new UserCancelConnectionException();
                    }

                    File.WriteAllBytes(FileUtils.Combine(FileManager.GetDataSourceDirectory(this), FileName), content);
                    // Updated only after the file is written, so a failed download is tried again
                    // on the next call.
                    this.lastServerModifiedDate = serverModifiedDate;
                }

                // The cached copy is parsed even when no download happened, so an unchanged remote
                // file is served from disk.
                return LoadFileData(FileUtils.Combine(FileManager.GetDataSourceDirectory(this), FileName));
            }
            catch (UserCancelConnectionException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var exceptionList = new List<Exception>();

                if (ex is AggregateException agEx)
                {
                    exceptionList.AddRange(agEx.Flatten().InnerExceptions);
                }
                else
                {
                    exceptionList.Add(ex);
                }

                // A metadata error, such as the file not existing yet, yields an empty list. Any
                // other failure is logged and turned into TryGoOfflineException.
                foreach (var exception in exceptionList)
                {
                    if (exception is ApiException<GetMetadataError>)
                    {
                        // Most likely does not exist
                        return Array.Empty<Connection>();
                    }
                }

                LogManager.LogDebug(ex);
                throw new TryGoOfflineException();
            }
        }

        public override IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
        {
            // Always parses the file in CurrentDataSourceDirectory as XML, whatever FileName's
            // extension, inside a timing scope.
            using (DebugStopwatchManager.Create(nameof(LoadConnectionsFromCustomOfflineFile)))
            {
                return LoadData();
            }
        }

        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            // During a batch the connection is only appended; any existing entry for it is
            // replaced later, when EndBatch merges the list through SaveConnections.
            if (this.IsInBatch)
            {
                this.BatchConnections.Add(connection);
                return true;
            }
            else
            {
                // Outside a batch, the current list is reloaded, the matching entry is removed
                // through DoRemove, and the new one is appended. A null connection just saves the
                // reloaded list again.
                var conList = new List<Connection>();

                var connections = this.GetConnections();

                if (!ArrayUtils.IsNullOrEmpty(connections))
                    conList.AddRange(connections);

                if (connection != null)
                {
                    DoRemove(conList, connection);
                    conList.Add(connection);
                }

                return this.SaveObjectToDropBox(conList, true);
            }
        }

        /// <summary>
        /// Permet de sauvegarder le tampon
        /// </summary>
        public void SaveConnectionBuffer()
        {
            // The buffer is cleared before saving, so a failed save fills it again through
            // PersistBuffer. The save result is ignored.
            if (this.buffer == null)
                return;

            var lstConnection = this.buffer.ToList();
            this.buffer = null;
            this.SaveObjectToDropBox(lstConnection, true);
        }

        public bool? SaveConnections(List<Connection> connectionList)
        {
            // Each incoming connection replaces its match in a fresh read; connectionList must not
            // be null because Count is read.
            var conList = new List<Connection>();

            var connections = this.GetConnections(null);

            if (!ArrayUtils.IsNullOrEmpty(connections))
                conList.AddRange(connections);

            if (connectionList.Count > 0)
            {
                foreach (var con in connectionList)
                {
                    DoRemove(conList, con);
                    conList.Add(con);
                }
            }

            return this.SaveObjectToDropBox(conList, true);
        }

        public override void SetDefaultSettings()
        {
            base.SetDefaultSettings();
            this.Name = "Dropbox";
            this.FileName = "connections.xml";
        }

        public override bool ShouldSerializeAutoRefreshInterval()
        {
            // Leaves the default of 300 out of the XML, matching the constructor.
            return !(this.AutoRefreshInterval == 300);
        }

        public override void Tick()
        {
            base.Tick();
            // Each tick retries any list left over from a failed upload.
            this.SaveConnectionBuffer();
        }

        private static DateTime? GetServerModifiedDate(DropboxClient dropBoxClient, string fileName)
        {
            // Blocks on the metadata call. A non-file entry gives null, which NeedsRefresh treats
            // as no refresh once a download has happened.
            var result = dropBoxClient.Files.GetMetadataAsync(fileName).Result;

            if (result?.AsFile == null)
            {
                return null;
            }

            return result.AsFile.ServerModified;
        }

        /// <summary>
        /// Shared by the Password, UserSecret and UserToken wrappers; changing it leaves values
        /// already stored in Safe* properties unreadable.
        /// </summary>
        private static string Key()
        {
            return "{OBFUSCATION-KEY-PLACEHOLDER}";
        }

        protected Connection[] LoadData()
        {
            // Reads the same location SaveObjectToDropBox writes its local copy to.
            var tmp = FileUtils.ReadAllText(FileUtils.Combine(FileManager.CurrentDataSourceDirectory, this.FileName));
            
            return ReadXml(tmp);
        }

        protected Connection[] ReadContent(string content)
        {
            // The extension decides the parser, compared exactly as returned. The three imported
            // formats mark the source read-only, and anything else, including ".xml", is parsed as
            // XML.
            switch (FileUtils.GetExtension(FileName))
            {
                case ".rts": 
                    IsReadOnly = true;
                    return Importers.RoyalTSImporter.ImportFromFileContent(content);
                case ".rtsx":
                    IsReadOnly = true;
                    return Importers.RoyalTSV3Importer.ImportFromFileContent(content);
                case ".rtsz":
                    IsReadOnly = true;
                    return Importers.RoyalTSV3Importer.ImportFromFileContent(content);
            }
            
            return ReadXml(content);
        }

        private void DoValidateToken()
        {
            // A valid token needs nothing more. Otherwise the refresh token is exchanged for a new
            // pair, both values are replaced, and the sensitive options are saved so the pair
            // persists.
            if (ValidateAccessToken(this.UserToken))
            {
                return;
            }

            (this.UserToken, this.RefreshToken) = DropBoxManager.GetTokenInfo(this.RefreshToken);

            if (string.IsNullOrEmpty(this.UserToken))
            {
                throw new UserCancelConnectionException();
            }

            this.SaveDataSource();
        }

        /// <summary>
        /// Unlike ReadContent, only an exact ".xml" is parsed as XML. Every other extension makes
        /// the source read-only, and an unknown one, such as ".XML", returns an empty list.
        /// </summary>
        private Connection[] LoadFileData(string path)
        {
            if (Path.GetExtension(FileName) == ".xml")
            {
                return ReadXml(File.ReadAllText(path));
            }

            IsReadOnly = true;
            switch (Path.GetExtension(FileName))
            {
                case ".rts":
                    return Importers.RoyalTSImporter.Import(path);
                case ".rtsx":
                    return Importers.RoyalTSV3Importer.Import(path);
                case ".rtsz":
                    return Importers.RoyalTSV3Importer.Import(path);
                default:
                    return Array.Empty<Connection>();
            }
        }



        /// <summary>
        /// A private field, so XmlSerializer does not store it. Each new instance starts at null,
        /// and its first online read always downloads.
        /// </summary>
        private DateTime? lastServerModifiedDate;

        private bool NeedsRefresh(DateTime? fetchedServerModifiedDate)
        {
            // For example, a stored date T and a fetched date of T plus five minutes return true;
            // equal dates return false.
            DoValidateToken();
            
            // If last serverModifiedDate is null -> there was no refresh yet (first time)
            if (!lastServerModifiedDate.HasValue)
            {
                return true;
            }

            // If fetchedServerModifiedDate is null -> we could not fetch the date, no refresh
            if (!fetchedServerModifiedDate.HasValue)
            {
                return false;
            }

            return lastServerModifiedDate.Value < fetchedServerModifiedDate;
        }

        private bool PersistBuffer(List<Connection> list, bool useBuffer)
        {
            if (useBuffer)
            {
                // The return value tells callers the save is treated as done: true when the list
                // was buffered for Tick to retry, false when no buffer was requested.
                this.buffer = list.ToArray();
            }

            return useBuffer;
        }

        private void SaveDataSource()
        {
            // Stores the renewed tokens in the sensitive options store and writes it out.
            OptionManager.OptionSensitive.AddOrUpdateDataSource(this);
            OptionManager.SaveOptionsSensitive();
        }

        private bool SaveObjectToDropBox(List<Connection> list, bool useBuffer)
        {
            // Local mode builds the same path as GetConnections and fails if the folder does not
            // exist. It retries the write up to five times, 250 ms apart, and never uses the
            // buffer.
            if (SupportLocal && this.Mode == DropboxMode.LocalDirectory)
            {
                var path = FileUtils.Combine(LocalPath, Directory.TrimStart('\\'));
                path = FileUtils.Combine(path, FileName);
                path = VariableManager.ExpandVariables(path);

                var file = Path.GetDirectoryName(path);

                // DirectoryName could be null or empty if the path is to the root of the drive or if the path to the file is missing in path
                if (!string.IsNullOrEmpty(file) && !System.IO.Directory.Exists(file))
                {
                    UIManager.ShowErrorMessage($"{MsgResources.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf}{file}");
                    return false;
                }

                // An empty serialization result returns false without touching the file.
                string strFileContent = this.WriteXml(list.ToArray());

                if (string.IsNullOrEmpty(strFileContent))
                {
                    return false;
                }

                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        File.WriteAllText(path, strFileContent);
                        return true;
                    }
                    catch (Exception)
                    {
                        // Something is wrong, lets retry, we could be hitting the dropbox file while Dropbox is replacing the file
                        UIManager.Sleep(250);
                    }
                }

                // Reached only after all five writes throw, about a second of waiting in total.
                return false;
            }

            try
            {
                // No Need for the no longer hierarchy prop
                DoRemove(list, null);

                var content = this.WriteXml(list.ToArray());
                if (string.IsNullOrEmpty(content))
                {
                    return false;
                }

                // The local copy is written first, and the upload reads from that same file.
                File.WriteAllText(FileUtils.Combine(FileManager.CurrentDataSourceDirectory, this.FileName), content);

                try
                {
                    var fullPath = Path.Combine(this.Directory, FileName).Replace("\\", "/");
                    if (!fullPath.StartsWith('/'))
                    {
                        fullPath = "/" + fullPath;
                    }

                    var dropBoxClient = DropBoxManager.GetDropBoxClient(this.UserToken);
                    using (var stream = new FileStream(FileUtils.Combine(FileManager.CurrentDataSourceDirectory, this.FileName), FileMode.Open))
                    {
                        // Overwrites the remote file and blocks until the upload finishes.
                        dropBoxClient.Files.UploadAsync(fullPath, WriteMode.Overwrite.Instance, false, DateTime.Now, false, null, false, null, stream).Wait();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }

                // An upload failure after a successful local write always buffers the list and
                // returns true, whatever useBuffer says.
                return PersistBuffer(list, true);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                // Failures before the upload, such as serialization or the local write, buffer
                // only when useBuffer is set.
                return PersistBuffer(list, useBuffer);
            }
        }
    }
}
