/*
 * Wraps a WebDAV client so callers can connect, list a folder, download one named file and upload
 * it back as blocking calls. Each operation starts an asynchronous client command and then waits
 * on its own AutoResetEvent, which the Connected or Completed handler sets when the client reports
 * back. Flags such as listSuccess and saveSuccess carry the outcome from the handler to the
 * caller. Connect must run first because it sets the folder path that GetConnections and
 * SaveConnection use, and FileName picks the file they look for and write.
 */
using Daldevel.Protocols;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Threading;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{
    public class WebDavSession
    {
        private readonly WebDavClient client = new WebDavClient();

        /// <summary>
        /// Each wait handle pairs one blocking method with the handler branch that releases it. An
        /// AutoResetEvent set with no waiter stays signalled until the next WaitOne, which then
        /// returns at once.
        /// </summary>
        private readonly AutoResetEvent connectionWaitHandle = new AutoResetEvent(false);
        private readonly AutoResetEvent createDirectoriesWaitHandle = new AutoResetEvent(false);
        private readonly AutoResetEvent getConnectionsWaitHandle = new AutoResetEvent(false);
        private readonly AutoResetEvent saveConnectionsWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Written by OnCompleted and read by the waiting method after its WaitOne returns.
        /// </summary>
        private bool listSuccess;
        private bool saveSuccess;
        public bool CommandReplyLogEnabled { get; set; }

        /// <summary>
        /// Reset to empty by Connect; GetConnections replaces it with a buffer sized from the
        /// listing, which the download then fills.
        /// </summary>
        public byte[] DownloadedItem { get; set; }

        private string filename;

        /// <summary>
        /// Keeps only the last path segment, so a value ending in \conns.xml becomes conns.xml;
        /// null or empty becomes an empty string.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.filename;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.filename = string.Empty;
                    return;
                }

                this.filename = Path.GetFileName(value);
            }
        }

        public string LogPath { get; set; }

        public int VerboseLevel { get; set; }

        /// <summary>
        /// The normalized folder, starting and ending with '/', is null until Connect sets it. It
        /// is joined with filename for listing, download and upload.
        /// </summary>
        private string CompletePath { get; set; }

        /// <summary>
        /// Reports Success without changing anything when the client is already open. Otherwise it
        /// applies the settings, starts the connect and waits up to 10 seconds for OnConnected,
        /// then reports NotConnected if the client is still not open. An unparsable host gives
        /// InvalidParameter before any connect attempt.
        /// </summary>
        public CompletionCode Connect(string host, int port, string username, SecureString password, string fileName, bool useSsl = false)
        {
            var result = CompletionCode.UnknownError;
            DownloadedItem = new byte[0];
            if (client.State != ConnectionState.Opened)
            {
                client.UseSsl = useSsl;
                client.Port = port;
                client.User = username;
                // Any host not starting with http gets the plain http scheme so Uri can parse it;
                // https hosts also start with http and are left unchanged.
                if (!host.StartsWith("http"))
                {
                    host = "http://" + host;
                }

                if (Uri.TryCreate(host, UriKind.Absolute, out Uri uri))
                {
                    client.Host = uri.Host;
                    string myPath = uri.LocalPath;
                    // With no folder in the host, the folder comes from fileName; for example,
                    // data\conns.xml gives data, which becomes /data/.
                    if (string.IsNullOrEmpty(myPath) || myPath == "/")
                    {
                        myPath = Path.GetDirectoryName(fileName);
                    }
                    // The checks force a leading and a trailing slash, so folder becomes /folder/,
                    // and they collapse a doubled root to /.
                    if (!myPath.StartsWith('/'))
                    {
                        myPath = "/" + myPath;
                    }
                    if (!myPath.EndsWith('/'))
                    {
                        myPath += "/";
                    }
                    if (myPath.Equals("//"))
                    {
                        myPath = "/";
                    }
                    client.ResourcePath = myPath;
                    CompletePath = myPath;
                }
                else
                {
                    return CompletionCode.InvalidParameter;
                }

                // The SecureString is read into a plain string and then converted to the client's
                // secret type.
                client.Password = SecretStringUtils.FromString(StringUtils.FromSecureString(password));
                // Handlers are removed before being added, so repeat connect attempts on this
                // instance keep a single subscription.
                client.Connected -= OnConnected;
                client.Completed -= OnCompleted;
                client.SslCertificateVerify -= OnSslCertificateVerify;
                client.Connected += OnConnected;
                client.Completed += OnCompleted;
                client.SslCertificateVerify += OnSslCertificateVerify;
                // Log handlers are attached only if CommandReplyLogEnabled is true at connect
                // time.
                if (CommandReplyLogEnabled)
                {
                    client.IsCommandReplyLogEnabled = CommandReplyLogEnabled;
                    client.VerboseLevel = (short)VerboseLevel;
                    client.Log -= OnLog;
                    client.Log += OnLog;
                }

                try
                {
                    // A thrown exception is only written to the console; the wait and the state
                    // check below still decide the result.
                    result = client.Connect();
                }
                catch(Exception e)
                {
                    System.Console.WriteLine("Can't connect. " + e);
                }
                
                // The timeout result is ignored; only the client state after the wait counts.
                connectionWaitHandle.WaitOne(10000);

                if (client.State != ConnectionState.Opened)
                {
                    result = CompletionCode.NotConnected;
                }
            }
            else if (client.State == ConnectionState.Opened)
            {
                result = CompletionCode.Success;
            }

            return result;
        }

        /// <summary>
        /// Lists the folder and, when filename is present, starts downloading it into
        /// DownloadedItem. It returns true when the listing succeeded, and false when the listing
        /// failed, the client is not open or nothing answered within 5 seconds.
        /// </summary>
        public bool GetConnections()
        {
            listSuccess = false;
            try
            {
                if (client.State == ConnectionState.Opened) { client.List(CompletePath); }
            }
            catch (Exception e)
            {
                LogManager.LogDebug("Exception: " + e, DebugLevel.Warning);
            }
            // Waits even when List was not started, so a closed client costs the full 5 seconds.
            getConnectionsWaitHandle.WaitOne(5000);
            if (!listSuccess) { return false; }

            return true;
        }

        /// <summary>
        /// Waits up to 5 seconds for the upload result and reports true only if it succeeded.
        /// </summary>
        public bool SaveConnection(byte[] byteArray)
        {
            saveSuccess = false;
            // The target is the Connect folder joined with filename.
            client.Upload(byteArray, FileUtils.Combine(CompletePath, filename));
            bool signalled = saveConnectionsWaitHandle.WaitOne(5000);

            return signalled && saveSuccess;
        }

        /// <summary>
        /// Handles only the first completed transfer the client reports and ignores it when its Id
        /// is zero.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            IDaldevelProtocolsResult completedTransfer = client.GetCompletedTransfers()[0];
            if (completedTransfer.Id != IntPtr.Zero)
            {
                if (completedTransfer.DaldevelProtocolsCommandType == ResultType.List)
                {
                    if (completedTransfer.Result != CompletionCode.Success)
                    {
                        getConnectionsWaitHandle.Set();
                        return;
                    }

                    // Set before the download starts, so GetConnections reports success for the
                    // listing even while the download is still running.
                    listSuccess = true;
                    IDaldevelProtocolsResultListItem[] list = completedTransfer.GetList();

                    // The check succeeds when some item has exactly the same name as filename.
                    if (list.Contains(list.FirstOrDefault(i => i.Name == filename)))
                    {
                        // The buffer is sized from the listed size, for example 2048 bytes, and
                        // handed to Download to fill. This branch does not set the wait handle, so
                        // GetConnections resumes when a Location result sets it or when its 5
                        // seconds run out.
                        long size = list.FirstOrDefault(i => i.Name == filename).Size;
                        DownloadedItem = new byte[size];

                        client.Download(FileUtils.Combine(CompletePath, filename), DownloadedItem);
                    }
                    else
                    {
                        // No matching file gives an empty buffer and releases GetConnections at
                        // once.
                        DownloadedItem = new byte[0];
                        getConnectionsWaitHandle.Set();
                    }
                }
                else if (completedTransfer.DaldevelProtocolsCommandType == ResultType.CreateDir)
                {
                    createDirectoriesWaitHandle.Set();
                }
                else if (completedTransfer.DaldevelProtocolsCommandType == ResultType.Upload)
                {
                    // Recorded before Set so that SaveConnection reads the outcome once it wakes.
                    saveSuccess = completedTransfer.Result == CompletionCode.Success;
                    saveConnectionsWaitHandle.Set();
                }
                else if (completedTransfer.DaldevelProtocolsCommandType == ResultType.Location)
                {
                    getConnectionsWaitHandle.Set();
                }
            }
        }

        private void OnConnected(object sender, EventArgs e)
        {
            connectionWaitHandle.Set();
        }

        private void OnLog(object sender, LogType type, string message)
        {
            // Messages are dropped unless logging is enabled and a log path is set.
            if (!CommandReplyLogEnabled || string.IsNullOrEmpty(LogPath))
            {
                return;
            }

            // Each line is prefixed with the local date and time in brackets.
            string formattedMessage = "[" + System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToLongTimeString() + "] " + message;
            LogManager.LogToFile(LogPath, formattedMessage);
        }

        private SslCertificateVerifyResponse OnSslCertificateVerify(object sender, SslCertificateVerifyCode code, X509Certificate certificate)
        {
            // The answer from the UI prompt goes back to the client unchanged as its certificate
            // verification response.
            return Kernel.UIService.ShowCertificateTrustPrompt(code, certificate);
        }
    }
}
