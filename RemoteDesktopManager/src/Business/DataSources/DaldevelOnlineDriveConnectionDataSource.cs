/*
 * Keeps a list of connections as XML in a local file and mirrors that file to an online drive
 * through a web API client. Reads first make sure a login exists, reusing the shared cloud session
 * when the user matches. The remote file is downloaded only when its modified date is newer than
 * the last one recorded, and it is written to the path that FullFileName works out. A file watcher
 * on that path refreshes the main view when the file changes on disk. Writes rebuild the whole
 * list, upload it and then write it locally under a lock shared with downloads; batches defer that
 * save to the outermost EndBatch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Azure;
using Daldevel.Cryptography;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The option LegacyOnlineDriveApi picks the transfer path: either the Client calls keyed by
    /// file name, or a per-file URL that is fetched once, cached and read with a conditional GET.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class DaldevelOnlineDriveConnectionDataSource : BaseXmlConnectionDataSource, IDaldevelOnlineDriveConnectionDataSource, ICloudDataSource
    {
        /// <summary>
        /// Created on demand by the Client property, or replaced by the shared cloud proxy in
        /// EnsureLoggedIn.
        /// </summary>
        private RDMOWebApiClient client;
        /// <summary>
        /// Cached legacy file URL. It is cleared after a null response, a Forbidden status or an
        /// AuthenticationFailure, so that the next use fetches a new one.
        /// </summary>
        private string daldevelDriveFileUrlLegacy;
        private string fileName;
        /// <summary>
        /// Cache for FullFileName. The FileName and UserName setters clear it so the path is worked
        /// out again.
        /// </summary>
        private string fullFileName;
        /// <summary>
        /// Null or empty means the Server getter falls back to the environment variable or the
        /// built-in address.
        /// </summary>
        private string server;
        private string userName;

        public override Image DashboardImageLarge
        {
            get { return ImageResources.GetSvgLargeImage(SvgNames.DOD, ImagePaletteType.Dashboard); }
        }

        public override Image ImageLarge
        {
            get { return ImageResources.GetSvgLargeImage(SvgNames.DOD); }
        }

        public override Image ImageSmall
        {
            get { return ImageResources.GetSvgSmallImage(SvgNames.DOD); }
        }

        /// <summary>
        /// EnableRaisingEvents also serves as the "watch running" flag: StartLocalWatch returns
        /// early while it is true, and the change handler turns it off while it works.
        /// </summary>
        private readonly FileSystemWatcher fileSystemWatcher = Kernel.FileService.CreateFileSystemWatcher();
        /// <summary>
        /// Serializes local file writes between the download paths and SaveData. Reads of the file
        /// do not take it.
        /// </summary>
        private readonly Object fileWriteLock = new object();

        /// <summary>
        /// A snapshot taken at the outermost BeginBatch. DoSave and DeleteConnection edit it in
        /// place until EndBatch saves it once.
        /// </summary>
        private List<Connection> BatchConnections { get; } = new List<Connection>();

        /// <summary>
        /// The interval of 30 matches the value that ShouldSerializeAutoRefreshInterval leaves out.
        /// DateTime.MinValue makes the first modified-date check treat any real remote date as
        /// newer.
        /// </summary>
        public DaldevelOnlineDriveConnectionDataSource()
        {
            this.CompressContent = true;
            this.AutoRefreshInterval = 30;
            this.UseDefaultDaldevelOnlineCredentials = true;
            this.DevolutionOnlineDriveFileDateTime = DateTime.MinValue;
            this.server = null;
        }

        /// <summary>
        /// Returns true when the local copy is empty, not encrypted, or opens with a known key.
        /// Otherwise it prompts until a key works (true) or the user cancels (false). A key that is
        /// accepted is kept in MasterKey.
        /// </summary>
        public bool ValidateMasterKey()
        {
            // Resetting the date forces a fresh download before the check. If the date lookup
            // fails, newDateTime stays at MinValue, MinValue >= MinValue holds, and no download
            // happens.
            this.DevolutionOnlineDriveFileDateTime = DateTime.MinValue;
            this.RefreshFromDaldevelOnlineDrive(this.FullFileName, this.fileName);

            string content = ReadFileName(this.FullFileName);
            if (string.IsNullOrEmpty(content))
            {
                return true;
            }

            // Removes the fixed-key layer added by SecondPassEncrypt, leaving whatever the base
            // class wrote.
            content = this.SecondPassDecrypt(content);
            // Compressed, XML, or containing a space after the first character counts as not
            // encrypted with a master key. Base64 text has no spaces, so a space means plain
            // content.
            if (this.IsCompressed(content) || SerializationManager.IsXml(content) || content.IndexOf(' ') > 0)
            {
				return true;
            }

            // MasterKeyPassword seeds MasterKey only when no key is held yet, so a key already
            // entered takes priority.
            if ((StringUtils.IsNullOrEmpty(this.MasterKey)) &&
                (!string.IsNullOrEmpty(this.MasterKeyPassword)))
            {
                this.MasterKey = StringUtils.ToSecureString(this.MasterKeyPassword);
            }

            if (TryDecrypt(content, StringUtils.FromSecureString(this.MasterKey)))
            {
                return true;
            }

            IXmlMasterKeyResult result;
            // The prompt runs on the UI thread. A wrong key shows it again, and the loop ends only
            // on a key that works or on cancel.
            do
            {
                result = ThreadManager.InvokeAndReturn(() => Kernel.UIService.ShowXmlMasteyKeyLogin());

                if (result.Canceled)
                {
                    return false;
                }
            } while (!TryDecrypt(content, result.MasterKey));

            this.MasterKey = StringUtils.ToSecureString(result.MasterKey);

            return true;
        }

        /// <summary>
        /// Events are turned off first, so a burst of Changed notifications triggers a single
        /// refresh. When this is not the active data source the handler returns with events still
        /// off. StartLocalWatch can turn them on again later because its guard sees them off.
        /// </summary>
        private void FileSystemWatcherOnChanged(object sender, FileSystemEventArgs args)
        {
            LogManager.LogDebug("DOD.WatchLocal - changed", DebugLevel.All);
            fileSystemWatcher.EnableRaisingEvents = false;
            if (ConnectionManager.DataSource != this)
            {
                return;
            }

            // The online switch, the view refresh and re-enabling the watcher all run on the UI
            // thread, in that order, so the watcher only fires again after the view has reloaded.
            ThreadManager.Invoke(() =>
                {
                    OfflineManager.GoOnline();

                    Kernel.UIService.FrmMain.RefreshView(true);
                    fileSystemWatcher.EnableRaisingEvents = true;
                }
            );
        }

        /// <summary>
        /// The Client login runs on the UI thread behind a wait indicator. It gets a label made of
        /// "TypeName - Name" and the decoded ApplicationPassword. forcePromptLucid is passed
        /// straight through.
        /// </summary>
        private void SetLoginInfo(bool forcePromptLucid)
        {
            using (new WaitProgressHandler(MsgResources.ConnectingToRemoteDesktopManagerOnline, 500))
            {
                this.LoginInfo = ThreadManager.InvokeAndReturn(() => this.Client.Login(this.UserName, forcePromptLucid, this.TypeName + " - " + this.Name, ApplicationPassword), false, true);
            }
        }

        /// <summary>
        /// Writes to the URL held in the field. The DaldevelDriveFileUrlLegacy getter is what fills
        /// that field.
        /// </summary>
        private void UploadText(string content)
        {
            Kernel.WebBrowserService.SaveFileStreamToWeb(this.daldevelDriveFileUrlLegacy, content);
        }

        private void UploadTextLegacy(string content)
        {
            this.UploadText(content);
        }

        [XmlIgnore]
        public Entities.RDMOLoginEntity LoginInfo { get; private set; }

        /// <summary>
        /// After the base assignment, the settings of this type are copied from this instance into
        /// the one passed in. A target of any other type receives only the base assignment.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            
            var source = dataSource as DaldevelOnlineDriveConnectionDataSource;
            if (source == null)
            {
                return;
            }

            source.UseDefaultDaldevelOnlineCredentials = this.UseDefaultDaldevelOnlineCredentials;
            source.UserName = this.UserName;
            source.FileName = this.FileName;
            source.MasterKeyPassword = this.MasterKeyPassword;
            source.ConnectionMode = this.ConnectionMode;
            source.AlwaysAskForPassword = this.AlwaysAskForPassword;
            source.ApplicationPassword = this.ApplicationPassword;
            source.Server = this.Server;
        }

        /// <summary>
        /// The snapshot is taken only when no batch is open yet, so nested BeginBatch calls keep
        /// the edits already made to BatchConnections.
        /// </summary>
        public override void BeginBatch()
        {
            if (this.IsInBatch == false)
            {
                var connections = this.GetConnections();
                this.BatchConnections.Clear();
                this.BatchConnections.AddRange(connections);
            }

            base.BeginBatch();
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            this.UserName = string.Empty;
        }

        /// <summary>
        /// Inside a batch the snapshot is edited and SaveData returns true without writing. Outside
        /// one, the current list is read again first, which may download from the drive.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            List<Connection> list;

            if (this.IsInBatch)
            {
                list = this.BatchConnections;
            }
            else
            {
                list = new List<Connection>();
                var connections = this.GetConnections();
                if (!ArrayUtils.IsNullOrEmpty(connections))
                {
                    list.AddRange(connections);
                }
            }

            DoRemove(list, connection);

            return this.SaveData(list);
        }

        /// <summary>
        /// The save happens only once base.EndBatch has closed the outermost batch, so nested
        /// batches write once in total.
        /// </summary>
        public override void EndBatch()
        {
            base.EndBatch();

            if (IsInBatch == false)
            {
                SaveData(this.BatchConnections);
            }
        }

        /// <summary>
        /// Logs in, refreshes the local copy, then parses it. A missing local file gives an empty
        /// array. The finally block starts the watch even when loading throws or returns early.
        /// </summary>
        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            this.EnsureLoggedIn();
            LogManager.LogDebug("DOD.loading", DebugLevel.All);

            var filename = FullFileName;

            try
            {
                using (DebugStopwatchManager.Create("DOD.GetConnections", true))
                {
                    if (OptionManager.Options.LegacyOnlineDriveApi)
                    {
                        this.RefreshFromDaldevelOnlineDriveLegacy(filename);
                    }
                    else
                    {
                        this.RefreshFromDaldevelOnlineDrive(this.FullFileName, this.fileName);
                    }

                    
                    if (!File.Exists(filename))
                    {
                        return Array.Empty<Connection>();
                    }

                    return this.LoadData(filename);
                }
            }
            finally
            {
                this.StartLocalWatch(filename);
            }
        }

        /// <summary>
        /// A null response counts as not bad. An empty body, or one containing '&lt;' or '&gt;', is
        /// logged and rejected, so a markup page such as "&lt;html&gt;" is never written to disk.
        /// An exception while reading Body is logged and treated as not bad.
        /// </summary>
        private static bool IsBadResponse(ModifiedSinceResponse response)
        {
            using (DebugStopwatchManager.Create("DOD.IsBadResponse", true))
            {
                if (response == null)
                {
                    return false;
                }

                try
                {
                    var body = response.Body;
                    if (string.IsNullOrEmpty(body))
                    {
                        LogBadResponse(response);
                        return true;
                    }

                    if (body.Contains('<') || body.Contains('>'))
                    {
                        LogBadResponse(response);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }

                return false;
            }
        }

        /// <summary>
        /// Logs nothing below DebugLevel.All. The body is logged only when the raw byte array is
        /// non-empty.
        /// </summary>
        private static void LogBadResponse(ModifiedSinceResponse response)
        {
            if (!OptionManager.Options.IsDebugLevel(DebugLevel.All))
            {
                return;
            }

            LogManager.LogDebug("DOD.loading - Status Code: " + response.StatusCode.ToString(), DebugLevel.All);
            if (ArrayUtils.IsNullOrEmpty(response.ByteArray))
            {
                return;
            }

            LogManager.LogDebug("DOD.loading - Response body: " + (response.Body ?? "NULL"), DebugLevel.All);
        }

        public override string GetDataSourceFileName()
        {
            return FullFileName;
        }

        /// <summary>
        /// Fails fast with NoInternetException when internet access is off and the source is in
        /// online mode, before any login is tried.
        /// </summary>
        public override DataSourceSettings GetDataSourceSettings()
        {
            if (SystemManager.AllowInternetAccess == false && this.OfflineMode == OfflineMode.Online)
            {
                throw new NoInternetException();
            }

            this.EnsureLoggedIn();

            try
            {
                return base.GetDataSourceSettings();
            }
            catch (ActionFailedRetryException ex)
            {
                LogManager.LogDebug(ex);
                throw;
            }
        }

        /// <summary>
        /// Works like GetConnections but returns the raw file text and does not log in first. It
        /// returns an empty string on a missing file or on any exception, and it starts the watch
        /// only when the file exists.
        /// </summary>
        public string GetXmlConnections()
        {
            LogManager.LogDebug("DOD.loading", DebugLevel.All);

            try
            {
                var filename = FullFileName;

                using (DebugStopwatchManager.Create("DOD.GetConnections", true))
                {
                    if (OptionManager.Options.LegacyOnlineDriveApi)
                    {
                        this.RefreshFromDaldevelOnlineDriveLegacy(filename);
                    }
                    else
                    {
                        this.RefreshFromDaldevelOnlineDrive(this.FullFileName, this.fileName);
                    }


                    if (!File.Exists(filename))
                    {
                        return string.Empty;
                    }

                    this.StartLocalWatch(filename);
                    return ReadFileName(filename);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads only the local copy, with no login or download, for offline use. A missing file
        /// gives an empty array.
        /// </summary>
        public override IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
        {
            using (DebugStopwatchManager.Create("LoadConnectionsFromCustomOfflineFile", true))
            {
                var filename = this.FullFileName;

                if (!File.Exists(filename))
                {
                    return Array.Empty<Connection>();
                }

                return LoadData(filename);
            }
        }
            
        /// <summary>
        /// A null LoginInfo gives a null Result and so falls to the default branch. Each failure
        /// shows a message and then throws: UserCancelConnectionException for InvalideDS,
        /// ActionFailedRetryException for the rest.
        /// </summary>
        public override void Login()
        {
            if (this.IsLogged)
            {
                return;
            }

            this.LoginInfo = null;

            this.SetLoginInfo(this.AlwaysAskForPassword);

            switch (this.LoginInfo?.Result)
            {
                case RDMOLoginResult.Success:
                    this.IsLogged = true;

                    // Filling UserName from the account email also clears the cached FullFileName,
                    // so the local path then uses that email.
                    if (string.IsNullOrEmpty(this.UserName))
                    {
                        this.UserName = LoginInfo.UserEntity?.UserAccount?.Email;
                    }

                    break;
                case RDMOLoginResult.LockedUser:
                    this.IsLogged = false;
                    UIManager.ShowErrorMessage(MsgResources.TheUserIsLocked);
                    throw new ActionFailedRetryException();
                case RDMOLoginResult.UserDoesNotExists:
                    UIManager.ShowErrorMessage(MsgResources.TheUserIsNotFound);
                    this.IsLogged = false;
                    throw new ActionFailedRetryException();
                case RDMOLoginResult.NoSubscription:
                    this.IsLogged = false;
                    UIManager.ShowErrorMessage(MsgResources.TheUserIsNotApproved);
                    throw new ActionFailedRetryException();
                case RDMOLoginResult.InvalideDS:
                    this.IsLogged = false;
                    UIManager.ShowErrorMessage(MsgResources.InvalidOrDeletedDataSource);
                    throw new UserCancelConnectionException();
                default:
                    this.IsLogged = false;
                    UIManager.ShowErrorMessage(MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials);
                    throw new ActionFailedRetryException();
            }
        }

        /// <summary>
        /// Resets the web client after the base logoff, so the next call does not reuse its
        /// session.
        /// </summary>
        public override void Logoff(bool resetCredentials = true, bool clearAuthContext = true)
        {
            base.Logoff(resetCredentials, clearAuthContext);

            this.Client.ResetWebClient();
        }

        /// <summary>
        /// A null key on either side means plain base64 UTF-8 rather than key encryption. A value
        /// that decodes to empty or whitespace is left as it is. Any failure is only logged,
        /// leaving SafeApplicationPassword unchanged.
        /// </summary>
        public void RekeyApplicationPassword(byte[] oldMasterKey, byte[] newMasterKey)
        {
            try
            {
                string value;

                if (oldMasterKey != null)
                {
                    value = Managed.DecryptWithKeyAsUtf8String(this.SafeApplicationPassword, oldMasterKey);
                }
                else
                {
                    value = Encoding.UTF8.GetString(StringUtils.DecodeBase64(this.SafeApplicationPassword));
                }

                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (newMasterKey != null)
                    {
                        this.SafeApplicationPassword = Managed.EncryptWithKeyAsBase64String(value, newMasterKey);
                    }
                    else
                    {
                        this.SafeApplicationPassword = StringUtils.EncodeBase64(Encoding.UTF8.GetBytes(value));
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
            }
        }


        /// <summary>
        /// One tick above DateTime.MinValue, so any real remote modified date is newer and the next
        /// refresh downloads again.
        /// </summary>
        public void ResetFileDateTime()
        {
            this.DevolutionOnlineDriveFileDateTime = new DateTime(1);
        }

        /// <summary>
        /// Replaces the whole stored list with the one given. Inside a batch, SaveData returns true
        /// and writes nothing.
        /// </summary>
        public override bool? RestoreConnections(Connection[] connections)
        {
            var list = connections.ToList();
            return this.SaveData(list);
        }

        /// <summary>
        /// On an IOException the user may choose to retry. After a pause there is exactly one more
        /// attempt, and a second IOException propagates. Answering No rethrows the first one.
        /// </summary>
        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            using (DebugStopwatchManager.Create("DOD.SaveConnection", true))
            {
                try
                {
                    return this.DoSave(connection);
                }
                catch (IOException)
                {
                    if (UIManager.ShowYesNoQuestionMessage(MsgResources.UnableToSaveLockedByAnotherProcess) == DialogResult.Yes)
                    {
                        UIManager.Sleep(1000);
                        return this.DoSave(connection);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Fills Name and FileName only when they are empty, so values the user already set are
        /// kept.
        /// </summary>
        public override void SetDefaultSettings()
        {
            base.SetDefaultSettings();

            if (string.IsNullOrEmpty(this.Name))
            {
                this.Name = StaticResources.DaldevelOnlineDrive;
            }

            if (string.IsNullOrEmpty(this.FileName))
            {
                this.FileName = "connections.dod";
            }
        }

        /// <summary>
        /// Left out of the serialized settings at the constructor default of 30.
        /// </summary>
        public override bool ShouldSerializeAutoRefreshInterval()
        {
            return this.AutoRefreshInterval != 30;
        }

        /// <summary>
        /// Left out when unset or when it equals the built-in default, so only a custom address is
        /// stored.
        /// </summary>
        public bool ShouldSerializeServer()
        {
            return (string.IsNullOrEmpty(this.server) == false && this.Server != "https://drive-service.example");
        }

        /// <summary>
        /// Empty input passes through. Otherwise the fixed upload key and an empty-GUID salt undo
        /// the layer added by SecondPassEncrypt.
        /// </summary>
        protected override string SecondPassDecrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return Managers.EncryptionManager.DecryptWithSalt(value, UploadKey(), GuidExtensions.EmptyGuidString);
        }

        /// <summary>
        /// Counterpart of SecondPassDecrypt, with the same key and salt. Empty input is returned
        /// unchanged.
        /// </summary>
        protected override string SecondPassEncrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return Managers.EncryptionManager.EncryptWithSalt(value, UploadKey(), GuidExtensions.EmptyGuidString);
        }

        private static string ReadFileName(string filename)
        {
            return FileUtils.ReadAllText(filename);
        }

        /// <summary>
        /// Success means nothing threw. Content that does not decode as base64 counts as success.
        /// Password-header content is decrypted with the password. If that yields nothing, the
        /// salted attempt runs only for its exception, and a throw gives false.
        /// </summary>
        private static bool TryDecrypt(string content, string password)
        {
            try
            {
                var data = Cryptography.Utils.DecodeFromBase64(content);
                if (data == null)
                {
                    return true;
                }

                string decrypted = null;
                if (Cryptography.Utils.ValidateHeader(data, DataType.EncryptedDataWithPassword))
                {
                    decrypted = Managed.DecryptWithPasswordAsUtf8String(content, password);
                }

                if (string.IsNullOrEmpty(decrypted))
                {
                    Managers.EncryptionManager.DecryptWithSalt(content, password, GuidExtensions.EmptyGuidString);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string UploadKey()
        {
            return "{UPLOAD-KEY-PLACEHOLDER}";
        }

        /// <summary>
        /// Removing before adding turns the save into replace-or-insert. The list comes from the
        /// batch snapshot or from a fresh GetConnections, which may download.
        /// </summary>
        private bool? DoSave(Connection connection)
        {
            LogManager.LogDebug("DOD.saving", DebugLevel.All);

            List<Connection> list;

            if (this.IsInBatch)
            {
                list = this.BatchConnections;
            }
            else
            {
                list = GetConnections().ToList();
            }

            DoRemove(list, connection);
            DoAdd(list, connection);

            return this.SaveData(list);
        }

        /// <summary>
        /// The shared cloud proxy is reused only when the password is not always asked for, the
        /// cloud session is logged in, and UserName is non-blank and equal to the cloud user. A
        /// null proxy falls back to a full Login. RDMSLoginException is logged and rethrown, and
        /// other exceptions propagate unlogged.
        /// </summary>
        private void EnsureLoggedIn()
        {
            try
            {
                if (this.IsLogged)
                {
                    return;
                }

                if (!this.AlwaysAskForPassword &&
                    CloudManager.IsLogged &&
                    this.UserName == CloudManager.LoggedUserName &&
                    !string.IsNullOrWhiteSpace(this.UserName))
                {
                    this.client = CloudManager.WebProxy;

                    if (this.client == null)
                    {
                        this.Login();
                    }
                    else
                    {
                        this.IsLogged = true;
                    }
                }
                else
                {
                    this.Login();
                }
            }
            catch (RDMSLoginException ex)
            {
                LogManager.LogDebug(ex);
                throw;
            }
        }

        private Connection[] LoadData(string filename)
        {
            var text = ReadFileName(filename);
            return ReadXml(text);
        }

        /// <summary>
        /// Modified date of the last downloaded remote file. It is compared with the remote date to
        /// skip unchanged downloads.
        /// </summary>
        private DateTime DevolutionOnlineDriveFileDateTime { get; set; }

        /// <summary>
        /// Goes offline without internet or login. A failed date lookup is logged unless it is the
        /// file-not-found FormatException, and it leaves the stored date, which skips the download.
        /// Example: stored 10:00 and remote 10:05 downloads, while remote 10:00 returns early.
        /// </summary>
        private void RefreshFromDaldevelOnlineDrive(string diskFilename, string remoteFilename)
        {
            if (SystemManager.AllowInternetAccess == false || IsLogged == false)
            {
                OfflineManager.GoOffline(Engine);
                return;
            }

            var newDateTime = this.DevolutionOnlineDriveFileDateTime;
            OnlineDriveEntity onlineDrive;

            try
            {
                try
                {
                    newDateTime = this.Client.GetOnlineDriveModifiedDate(remoteFilename);
                }
                catch (Exception ex)
                {
                    if (!(ex is FormatException && ex.Message.Contains("The file was not found in the online drive.")))
                    {
                        LogManager.LogDebug(ex);
                    }
                }

                if (this.DevolutionOnlineDriveFileDateTime >= newDateTime)
                {
                    return;
                }

                onlineDrive = this.Client.GetOnlineDrive(remoteFilename);
            }
            catch (Exception ex)
            {
                // A 404 while downloading returns without going offline. Any other failure
                // switches the engine offline and logs.
                if (ex is WebException wEx
                    && wEx.Response is HttpWebResponse httpResponse
                    && httpResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    return;
                }
                    
                OfflineManager.GoOffline(Engine);
                LogManager.LogDebug(ex);
                return;
            }

            // A null download does not advance the stored date, so the next refresh tries again.
            if (onlineDrive == null)
            {
                return;
            }

            this.DevolutionOnlineDriveFileDateTime = newDateTime;

            LogManager.LogDebug(
                $"DOD.WatchStorage({Task.CurrentId}) - file was updated : {newDateTime}",
                DebugLevel.All);

            // This instance may not be the one held in DataSourceManager.DataSources. The date is
            // copied to the registered instance with the same ID, and the options are saved so the
            // date persists.
            var datasource = DataSourceManager.DataSources.FirstOrDefault(ds => ds.ID == this.ID) as DaldevelOnlineDriveConnectionDataSource;
            if (datasource != null)
            {
                datasource.DevolutionOnlineDriveFileDateTime = newDateTime;

                OptionManager.SaveOptions(true);
            }

            lock (this.fileWriteLock)
            {
                if (!string.IsNullOrEmpty(diskFilename))
                {
                    File.WriteAllBytes(diskFilename, onlineDrive.Data);
                }
            }
        }


        /// <summary>
        /// Null when internet access is off or there is no login. Otherwise the URL is fetched once
        /// for FileName and cached. A WebException is logged and gives null.
        /// </summary>
        [XmlElement("DaldevelDriveFileUrl")]
        private string DaldevelDriveFileUrlLegacy
        {
            get
            {
                if (!SystemManager.AllowInternetAccess)
                {
                    return null;
                }

                if (!this.IsLogged)
                {
                    return null;
                }

                if (!string.IsNullOrEmpty(this.daldevelDriveFileUrlLegacy))
                {
                    return this.daldevelDriveFileUrlLegacy;
                }

                try
                {
                    this.daldevelDriveFileUrlLegacy = this.Client.GetDriveConnectionsFileUrl(this.FileName);
                    return this.daldevelDriveFileUrlLegacy;
                }
                catch (WebException wEx)
                {
                    LogManager.LogSilentError(wEx);
                }

                return null;
            }
        }

        /// <summary>
        /// Sends a conditional GET with the stored date. A null response clears the cached URL.
        /// Forbidden clears it and retries with a fresh URL. OK with a non-empty, acceptable body
        /// records LastModified and writes the bytes. Other statuses are only logged.
        /// </summary>
        private void RefreshFromDaldevelOnlineDriveLegacy(string filename)
        {
            if (string.IsNullOrEmpty(this.DaldevelDriveFileUrlLegacy))
            {
                OfflineManager.GoOffline(Engine);
                return;
            }

            var response = WebBrowserManager.ReadBytesFromWebIfModifiedSince(this.DaldevelDriveFileUrlLegacy, DevolutionOnlineDriveFileDateTime);
            if (response == null)
            {
                this.daldevelDriveFileUrlLegacy = null;
                return;
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.NotModified:
                    return;
                case HttpStatusCode.Forbidden:
                    this.daldevelDriveFileUrlLegacy = null;
                    this.RefreshFromDaldevelOnlineDriveLegacy(filename);
                    return;
                case HttpStatusCode.OK:
                    if (ArrayUtils.IsNullOrEmpty(response.ByteArray))
                    {
                        return;
                    }

                    if (IsBadResponse(response))
                    {
                        return;
                    }

                    DevolutionOnlineDriveFileDateTime = response.LastModified;

                    LogManager.LogDebug($"DOD.WatchStorage({Task.CurrentId}) - file was updated : {response.LastModified}", DebugLevel.All);

                    var datasource = DataSourceManager.DataSources.FirstOrDefault(ds => ds.ID == this.ID) as DaldevelOnlineDriveConnectionDataSource;
                    if (datasource != null)
                    {
                        datasource.DevolutionOnlineDriveFileDateTime = response.LastModified;

                        OptionManager.SaveOptions(true);
                    }

                    lock (this.fileWriteLock)
                    {
                        if (string.IsNullOrEmpty(filename) == false)
                        {
                            File.WriteAllBytes(filename, response.ByteArray);
                        }
                    }

                    return;
                default:
                    LogBadResponse(response);
                    return;
            }
        }

        /// <summary>
        /// The upload runs before the local file checks, and its outcome does not affect the return
        /// value. The result is false for empty XML, a missing file name or a missing directory,
        /// which also shows an error, and true after the local write.
        /// </summary>
        private bool SaveData(List<Connection> list)
        {
            if (this.IsInBatch)
            {
                return true;
            }

            var text = WriteXml(list.ToArray());
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // Save on Online Drive
            if (OptionManager.Options.LegacyOnlineDriveApi)
            {
                this.UploadToDaldevelOnlineDriveLegacy(text);
            }
            else
            {
                this.UploadToDaldevelOnlineDrive(text);    
            }

            var filename = FullFileName;

            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            var directory = Path.GetDirectoryName(filename);

            if (string.IsNullOrEmpty(directory) == false &&
                Directory.Exists(directory) == false)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveTheFileDirectoryDoesNotExistCrLfCrLf + directory);
                return false;
            }

            lock (this.fileWriteLock)
            {
                File.WriteAllText(filename, text);
            }
            
            return true;
        }

        /// <summary>
        /// The handler is removed before it is added, so repeated starts leave a single
        /// subscription. Events are enabled only when the watched directory exists; otherwise the
        /// watch stays off until a later call.
        /// </summary>
        private void StartLocalWatch(string file)
        {
            if (this.fileSystemWatcher.EnableRaisingEvents)
            {
                return;
            }
            LogManager.LogDebug($"DOD.Watch local - started", DebugLevel.All);

            this.fileSystemWatcher.Filter = Path.GetFileName(file);
            this.fileSystemWatcher.Path = StringUtils.NullToEmpty(Path.GetDirectoryName(file));
            this.fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            this.fileSystemWatcher.Changed -= this.FileSystemWatcherOnChanged;
            this.fileSystemWatcher.Changed += this.FileSystemWatcherOnChanged;
            if (this.fileSystemWatcher.Path == null)
            {
                return;
            }

            this.fileSystemWatcher.EnableRaisingEvents = Directory.Exists(this.fileSystemWatcher.Path);
        }

        /// <summary>
        /// Empty content, or being offline, returns true without uploading. A failure switches the
        /// engine offline and returns false.
        /// </summary>
        private bool UploadToDaldevelOnlineDrive(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return true;
            }

            if (OfflineManager.IsOffline)
            {
                return true;
            }

            try
            {
                this.Client.UploadToOnlineDrive(this.FileName, Encoding.UTF8.GetBytes(content));
                return true;
            }
            catch (Exception ex)
            {
                OfflineManager.GoOffline(Engine);
                LogManager.LogSilentError(ex);
                return false;
            }
        }

        /// <summary>
        /// AuthenticationFailure clears the cached URL and tries again. Other request failures and
        /// other exceptions go offline and return false.
        /// </summary>
        private bool UploadToDaldevelOnlineDriveLegacy(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return true;
            }

            if (OfflineManager.IsOffline)
            {
                return true;
            }

            try
            {
                this.UploadTextLegacy(content);
                return true;
            }
            catch (RequestFailedException rfEx)
            {
                LogManager.LogSilentError(rfEx);
                if (rfEx.ErrorCode == "AuthenticationFailure")
                {
                    this.daldevelDriveFileUrlLegacy = null;
                    return this.UploadToDaldevelOnlineDriveLegacy(content);
                }
                else
                {
                    OfflineManager.GoOffline(Engine);
                }

                return false;
            }
            catch (Exception e)
            {
                OfflineManager.GoOffline(Engine);
                LogManager.LogSilentError(e);
                return false;
            }
        }

        public override bool AllowCustomImageDefaultValue => false;

        public bool RequiresCloudAuthentication => true;

        [DefaultValue(RDMOConnectionMode.SqlOrDiskCached)]
        public RDMOConnectionMode ConnectionMode { get; set; }

        public override DataSourceType DataSourceType => DataSourceType.DaldevelOnline;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.DesktopFile;

        /// <summary>
        /// Changing the name clears the cached full path.
        /// </summary>
        public string FileName
        {
            get => this.fileName;
            set
            {
                this.fileName = value;
                this.fullFileName = null;
            }
        }

        /// <summary>
        /// The user part comes from UserName or, when that is empty and online, from the "usr"
        /// claim of the connected user's JWT. Example: user1, vault mode and connections.dod give
        /// "user1-private-connections.dod" in the data source folder. With no user at all, a search
        /// must match exactly one file, otherwise null is returned and nothing is cached.
        /// </summary>
        public string FullFileName
        {
            get
            {
                if (string.IsNullOrEmpty(this.fullFileName))
                {
                    var username = this.UserName;
                    var loggedUser = LucidAuthentication.LucidAuthentication.GetConnectedUserByUsername(username, OptionManager.Options.RDMOUrl.Contains(".xyz"));

                    if (loggedUser != null && string.IsNullOrEmpty(username) && !OfflineManager.IsOffline && !string.IsNullOrEmpty(loggedUser.BearerToken))
                    {
                        var bearerToken = loggedUser.BearerToken;
                        var tokenHandler = new JwtSecurityTokenHandler();
                        var tokenS = tokenHandler.ReadJwtToken(bearerToken);
                        // First throws when the token has no "usr" claim.
                        username = tokenS.Claims.First(claim => claim.Type == "usr").Value;
                    }

                    if (string.IsNullOrEmpty(username))
                    {
                        var path = FileManager.GetDataSourceDirectory(this);

                        var searchPattern = "*-" + (this.UserVaultMode ? "private-" : string.Empty) + this.FileName;
                        var files = Directory.GetFiles(path, searchPattern);
                        if (files.Length == 1)
                        {
                            this.fullFileName = files[0];
                        }
                    }
                    else
                    {
                        this.fullFileName = FileUtils.TrimIllegalFileChars(username + "-" + (this.UserVaultMode ? "private-" : string.Empty) + this.FileName);
                        this.fullFileName = FileUtils.Combine(FileManager.GetDataSourceDirectory(this), this.fullFileName);
                    }
                }

                return this.fullFileName;
            }
        }

        public override bool IsAutoRefreshSupported => false;

        public override bool IsCustomOffline => true;

        public override bool IsCustomOfflineModeAvailable => true;

        public override bool IsDeprecated => true;

        /// <summary>
        /// The stored form of the application password: either encrypted with the master key as
        /// base64, or plain base64 UTF-8, depending on the options.
        /// </summary>
        public string SafeApplicationPassword { get; set; }

        [XmlIgnore]
        public string ApplicationPassword
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafeApplicationPassword))
                {
                    return string.Empty;
                }
                
                var result = string.Empty;

                if (OptionManager.Options.ApplicationPasswordEncrypt && OptionManager.Options.EncryptionInfo != null)
                {
                    try
                    {
                        result = Managed.DecryptWithKeyAsUtf8String(this.SafeApplicationPassword, AdvancedEncryptionManager.Masterkey);
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e);
                    }
                }
                else
                {
                    result = Encoding.UTF8.GetString(StringUtils.DecodeBase64(this.SafeApplicationPassword));
                }

                return result;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeApplicationPassword = string.Empty;
                    return;
                }
                
                if (OptionManager.Options.ApplicationPasswordEncrypt && OptionManager.Options.EncryptionInfo != null)
                {
                    try
                    {
                        this.SafeApplicationPassword = Managed.EncryptWithKeyAsBase64String(value, AdvancedEncryptionManager.Masterkey);
                    }
                    catch (Exception e)
                    {
                        LogManager.LogDebug(e);
                    }
                }
                else
                {
                    this.SafeApplicationPassword = StringUtils.EncodeBase64(Encoding.UTF8.GetBytes(value));
                }
            }
        }

        
        public bool IsDefaultDaldevelOnlineCredentialsSupported => true;
        
        /// <summary>
        /// Built once for the UserName in effect at first use. Later changes to UserName do not
        /// rebuild it.
        /// </summary>
        public RDMOWebApiClient Client
        {
            get
            {
                return this.client ?? (this.client = CloudManager.CreateWebClient(this, this.UserName));
            }
        }

        /// <summary>
        /// When no server is set, the RDM_ONLINE_DRIVE_URL environment variable overrides the
        /// built-in address.
        /// </summary>
        public string Server
        {
            get
            {
                // The environment variable RDM_ONLINE_DRIVE_URL, where a run sets it, points the default elsewhere.
                if (string.IsNullOrEmpty(server))
                {
                    return Environment.GetEnvironmentVariable("RDM_ONLINE_DRIVE_URL") ?? "https://drive-service.example";
                }

                return this.server;
            }

            set => this.server = value;
        }

        public override bool SupportBackup => true;

        public override bool SupportDataSourceInfoHtml => true;

        public override bool SupportMasterKey => true;

        public override bool SupportOfflineMode => true;

        public override string SvgName => SvgNames.DOD;

        public override string TypeName => BusinessResources.DataSourceType_DOD;

        [DefaultValue(true)]
        public bool UseDefaultDaldevelOnlineCredentials { get; set; }

        /// <summary>
        /// Changing the user clears the cached full path, because the local file name starts with
        /// the user name.
        /// </summary>
        public string UserName
        {
            get => this.userName;
            set
            {
                this.userName = value;
                this.fullFileName = null;
            }
        }
    }
}
