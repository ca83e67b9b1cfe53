/*
 * Runs an xterm terminal session over SSH, with optional forward, reverse and dynamic port tunnels
 * and an SFTP client that can share the connection. Tunnels added through the Add methods collect
 * in three lists. At Connect, SetupSsh serializes them together with the environment, credentials,
 * proxy and jump-host settings into the `upper` parameter object. Connect then builds the
 * SshClient and starts it with the shared sftpLink. Core callbacks arrive in OnCallback, which
 * updates connectionState, raises events and answers host-key and server-authentication questions
 * by setting Response. Fingerprints the user did not reject are cached until the session ends, and
 * disposal either disconnects a live session or releases it directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class XtermSsh : Xterm
    {
        /// <summary>
        /// Fingerprints accepted with any answer other than abort during the current session.
        /// Cleared on DISCONNECTED.
        /// </summary>
        private readonly List<string> fingerprintCache = new List<string>();

        private ConnectionState connectionState;

        /// <summary>
        /// The three tunnel lists persist across connections until ClearAllTunnels, and are read
        /// only when Connect builds the parameters.
        /// </summary>
        private List<TunnelProperties> dynamicTunnels;

        private List<TunnelProperties> forwardTunnels;

        /// <summary>
        /// Rebuilt on every Connect.
        /// </summary>
        private SshDestination destination;

        private List<TunnelProperties> reverseTunnels;

        /// <summary>
        /// One link object for the control's lifetime, handed to ssh.Connect and to each linked
        /// SFTP client through SetLink.
        /// </summary>
        private SftpLink sftpLink = new SftpLink();

        private SftpClient linkedSftp;

        /// <summary>
        /// Non-null from Connect until ReleaseAll, or until a failed start resets it.
        /// </summary>
        private SshClient ssh;

        /// <summary>
        /// Runs Dispose(false), which skips the disconnect and release branch but still marks the
        /// control disposed.
        /// </summary>
        ~XtermSsh()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dynamic tunnels leave RemoteHost and RemotePort unset.
        /// </summary>
        private class TunnelProperties
        {
            public string Host { get; set; }
            public int Port { get; set; }
            public string RemoteHost { get; set; }
            public int RemotePort { get; set; }
        }

        /// <summary>
        /// The attribute tells nullable analysis that the tunnel lists are assigned, because
        /// SshInit reaches SshCommonInit.
        /// </summary>
        [MemberNotNull(nameof(forwardTunnels), nameof(reverseTunnels), nameof(dynamicTunnels))]
        private void SshInit()
        {
            SshCommonInit();
            LogToTerminal = true;
        }

        public XtermSsh(IntPtr handle) : base(handle)
        {
            SshInit();
        }

        public XtermSsh(CoreGraphics.CGRect frameRect) : base(frameRect)
        {
            SshInit();
        }

        public XtermSsh()
        {
            SshInit();
        }

        public ConnectionState State => connectionState;

        void SetupPlatformSpecific(Upper upper)
        {
        }

        public event EventHandler Connected;

        public event EventHandler Disconnected;

        public event InteractiveHandler Interactive;

        public event SshIsServerKnownHandler SshIsServerKnown;

        public event SshMonitoringHandler SshMonitoring;

        public event SshServerAuthenticationHandler SshServerAuthentication;

        /// <summary>
        /// A null host or remoteHost throws, while an empty one becomes "localhost" when
        /// serialized. The tunnel takes effect only at the next Connect.
        /// </summary>
        public void AddForwardTunnel(int port, string host, int remotePort, string remoteHost)
        {
            ArgumentNullException.ThrowIfNull(host);
            ArgumentNullException.ThrowIfNull(remoteHost);

            TunnelProperties tunnel = new TunnelProperties
            {
                Port = port,
                Host = host,
                RemotePort = remotePort,
                RemoteHost = remoteHost
            };

            forwardTunnels.Add(tunnel);
        }

        /// <summary>
        /// Only the local endpoint is stored, and the remote side is written as a fixed
        /// placeholder.
        /// </summary>
        public void AddDynamicTunnel(int port, string host)
        {
            ArgumentNullException.ThrowIfNull(host);

            TunnelProperties tunnel = new TunnelProperties
            {
                Port = port,
                Host = host
            };

            dynamicTunnels.Add(tunnel);
        }

        public void AddReverseTunnel(int port, string host, int remotePort, string remoteHost)
        {
            ArgumentNullException.ThrowIfNull(host);
            ArgumentNullException.ThrowIfNull(remoteHost);

            TunnelProperties tunnel = new TunnelProperties
            {
                Port = port,
                Host = host,
                RemotePort = remotePort,
                RemoteHost = remoteHost
            };

            reverseTunnels.Add(tunnel);
        }

        /// <summary>
        /// Affects only the next Connect, not a running session.
        /// </summary>
        public void ClearAllTunnels()
        {
            forwardTunnels.Clear();
            reverseTunnels.Clear();
            dynamicTunnels.Clear();
        }

        /// <summary>
        /// Refused while a client exists or after disposal. The gateway destination is chosen only
        /// when both UserSpecifiedServerName and PreConnectionBlob are non-empty; otherwise plain
        /// user, host and port are used.
        /// </summary>
        public bool Connect()
        {
            if (ssh != null || disposed)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(UserSpecifiedServerName) && !string.IsNullOrEmpty(PreConnectionBlob))
            {
                destination = SshDestination.FromSshGatewayCreds(User, Host, Port, UserSpecifiedServerName);
            }
            else
            {
                destination = SshDestination.FromSshCreds(User, Host, Port);
            }

            // destination must be set first because SetupSsh reads host, port and user from it.
            SetupSsh(upper);
            ssh = new SshClient(terminal, upper);
            SetupKeyMap();
            Reconfig(true);
            try
            {
                ssh.Connect(sftpLink);
            }
            catch
            {
                // A throwing start leaves no client and the state unchanged, so Connect can be
                // retried.
                ssh = null;
                return false;
            }
            connectionState = ConnectionState.Connecting;
            return true;
        }

        internal override Upper CreateUpper()
        {
            return new Upper(OnCallback);
        }

        /// <summary>
        /// No-op without a client. Unlike the serial terminal, no Disconnected event is raised in
        /// that case.
        /// </summary>
        public void Disconnect()
        {
            if (ssh != null)
            {
                ssh.Disconnect();
            }
        }

        /// <summary>
        /// Falls back to the base implementation when interactive execution is requested or there
        /// is no live SSH client. Otherwise the command runs through the SSH client itself.
        /// </summary>
        public override Task<string> ExecuteAsync(string command, int timeout, CancellationToken cancel = default)
        {
            if (this.ExecuteInteractive || ssh == null)
            {
                return base.ExecuteAsync(command, timeout, cancel);
            }
            else
            {
                return ssh.ExecuteAsync(command, null, false);
            }
        }

        /// <summary>
        /// Any previously linked client is unlinked first, aborting its work if it is still
        /// connected, and then the new client receives the shared link.
        /// </summary>
        public void LinkSftpClient(SftpClient sftp)
        {
            if (sftp == null)
            {
                throw new ArgumentNullException("sftp can not be null");
            }

            if (linkedSftp != null)
            {
                UnlinkSftpClient();
            }

            linkedSftp = sftp;
            sftp.SetLink(sftpLink);
        }

        /// <summary>
        /// SendBreak and SendSignal do nothing when no session exists. The signal is passed on as
        /// its int value.
        /// </summary>
        public void SendBreak()
        {
            if (ssh != null)
            {
                ssh.SendBreak();
            }
        }

        public void SendSignal(Signal signal)
        {
            if (ssh != null)
            {
                ssh.SendSignal((int)signal);
            }
        }

        /// <summary>
        /// Aborts the linked client's pending work unless it is already Disconnected, then forgets
        /// it. The client is not given a different link.
        /// </summary>
        public void UnlinkSftpClient()
        {
            if (linkedSftp == null)
            {
                return;
            }

            if (linkedSftp.State != ConnectionState.Disconnected)
            {
                linkedSftp.AbortAll();
            }

            linkedSftp = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A live session is asked to disconnect, and releasing then follows from the
                // DISCONNECTED callback. An already disconnected one is released directly.
                if (connectionState != ConnectionState.Disconnected)
                {
                    Disconnect();
                }
                else
                {
                    ReleaseAll();
                }
            }
            
            // Set on both paths, so Connect is refused afterwards and late CONNECTED callbacks are
            // ignored.
            disposed = true;
            base.Dispose(disposing);
        }

        private void ClearCachedStrings()
        {
            fingerprintCache.Clear();
        }

        /// <summary>
        /// True when any of the three lists holds at least one tunnel.
        /// </summary>
        private bool IsTunnel()
        {
            return (forwardTunnels.Count > 0 || reverseTunnels.Count > 0 || dynamicTunnels.Count > 0);
        }

        /// <summary>
        /// Returns null for a null or empty Env. Otherwise each entry becomes key, TAB, value, LF,
        /// with empty keys skipped and a null value sent as "\r". For example {"LANG":"C"} gives
        /// "LANG\tC\n". If every key is empty the result is an empty string, not null.
        /// </summary>
        private string MakeEnvString()
        {
            if (Env == null || Env.Count == 0)
            {
                return null;
            }

            string envString = string.Empty;

            foreach (var pair in Env)
            {
                var key = pair.Key;

                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                var value = pair.Value;
                if (value == null)
                {
                    value = "\r";
                }

                envString += key + "\t" + value + "\n";
            }

            return envString;
        }

        /// <summary>
        /// Forward, then dynamic, then reverse entries, one per line: letter, local host:port, TAB,
        /// remote host:port. A forward tunnel with port 8080, an empty host and remote "db":5432
        /// gives "Flocalhost:8080\tdb:5432\n". With no tunnels the result is an empty string.
        /// </summary>
        private string MakeTunnelString()
        {
            string tunnelString = string.Empty;

            foreach (TunnelProperties tunnel in forwardTunnels)
            {
                tunnelString += "F"; // forward
                tunnelString += string.IsNullOrEmpty(tunnel.Host) ? "localhost" : tunnel.Host;
                tunnelString += ":" + tunnel.Port.ToString() + "\t";

                tunnelString += string.IsNullOrEmpty(tunnel.RemoteHost) ? "localhost" : tunnel.RemoteHost;
                tunnelString += ":" + tunnel.RemotePort.ToString() + "\n";
            }

            foreach (TunnelProperties tunnel in dynamicTunnels)
            {
                tunnelString += "D"; // dynamic
                tunnelString += string.IsNullOrEmpty(tunnel.Host) ? "localhost" : tunnel.Host;
                tunnelString += ":" + tunnel.Port.ToString() + "\t";
                tunnelString += "?:0\n"; // remote address ignored
            }

            foreach (TunnelProperties tunnel in reverseTunnels)
            {
                tunnelString += "R"; // reverse
                tunnelString += string.IsNullOrEmpty(tunnel.Host) ? "localhost" : tunnel.Host;
                tunnelString += ":" + tunnel.Port.ToString() + "\t";

                tunnelString += string.IsNullOrEmpty(tunnel.RemoteHost) ? "localhost" : tunnel.RemoteHost;
                tunnelString += ":" + tunnel.RemotePort.ToString() + "\n";
            }

            return tunnelString;
        }

        /// <summary>
        /// Same dispatch as the serial terminal, plus the SSH-specific questions and notices.
        /// Direct casts throw on a mismatched payload, while `as` casts skip it.
        /// </summary>
        private void OnCallback(Callback args)
        {
            switch (args.MethodId)
            {
                case Callback.Method.DISCONNECTED:
                    OnDisconnected();
                    break;

                case Callback.Method.LOG:
                    {
                        CallbackLog cbInfo = args as CallbackLog;
                        if (cbInfo != null)
                        {
                            OnLog(cbInfo.Type, cbInfo.Text);
                        }
                    }
                    break;

                case Callback.Method.NEW_DATA:
                    OnNewData();
                    break;

                case Callback.Method.SSH_SERVER_AUTHENTICATION:
                    {
                        CallbackSshServerAuthentication cbInfo = args as CallbackSshServerAuthentication;
                        if (cbInfo != null)
                        {
                            // The handler's verdict is written back onto the callback object.
                            cbInfo.Response = OnSshServerAuthentication(cbInfo.Code, cbInfo.FingerPrint);
                        }
                    }
                    break;

                case Callback.Method.CONNECTED:
                    OnConnected();
                    break;

                case Callback.Method.TRANSFER_COMPLETED:
                    OnTranferCompleted();
                    break;

                case Callback.Method.BELL:
                    OnBell();
                    break;

                case Callback.Method.NEW_RECORD_DATA:
                    OnNewRecordData();
                    break;

                case Callback.Method.SHOW_CURSOR:
                    // Honoured only before the session is Connected.
                    if (connectionState == ConnectionState.Connecting)
                    {
                        ShowCursor(((CallbackShowCursor)args).IsEnabled);
                    }
                    break;

                case Callback.Method.SSH_IS_SERVER_KNOWN:
                    {
                        CallbackIsSshServerKnown isSshServerKnownCb = args as CallbackIsSshServerKnown;
                        if (isSshServerKnownCb != null)
                        {
                            // The verdict from the SshIsServerKnown handler, or NOT_KNOWN, goes
                            // back through Response.
                            isSshServerKnownCb.Response = OnSshIsServerKnown(
                                isSshServerKnownCb.KeyBlob,
                                isSshServerKnownCb.Host,
                                isSshServerKnownCb.Port,
                                isSshServerKnownCb.IsCA);
                        }
                    }
                    break;

                case Callback.Method.SEQUENCE_COMPLETE:
                    OnSequenceComplete(((CallbackSequenceComplete)args).Result);
                    break;

                case Callback.Method.INTERACTIVE:
                    OnInteractive(((CallbackInteractive)args).Interactive);
                    break;

                case Callback.Method.ICON_NAME:
                    {
                        string str = ((CallbackIconName)args).Text;
                        OnIconNameChange(str);
                    }
                    break;

                case Callback.Method.WINDOW_TITLE:
                    {
                        string str = ((CallbackWindowTitle)args).Text;
                        OnWindowTitleChange(str);
                    }
                    break;

                case Callback.Method.SELECTION_DATA:
                    {
                        CallbackSelectionData selectionData = args as CallbackSelectionData;
                        if (selectionData != null)
                        {
                            string str = System.Text.Encoding.UTF8.GetString(selectionData.Data);
                            OnSelectionData(str);
                        }
                    }
                    break;

                case Callback.Method.TERMINAL_REMOTE_RESIZE:
                    {
                        CallbackTerminalRemoteResize remoteResize = args as CallbackTerminalRemoteResize;
                        if (remoteResize != null)
                        {
                            OnRemoteResize(new CellCount(remoteResize.Width, remoteResize.Height));
                        }
                    }
                    break;

                case Callback.Method.SSH_MONITORING:
                        // A direct cast, so a payload of another type throws.
                        OnSshMonitoring((CallbackSshMonitoring)args);
                    break;

                case Callback.Method.DISCONNECTING:
                    OnDisconnecting();
                    break;

                case Daldevel.Protocols.Core.Callback.Method.GET_CLIPBOARD:
                    CallbackGetClipboard cgc = args as CallbackGetClipboard;
                    if (cgc != null)
                    {
                        cgc.Response = PlatformGetClipboard(cgc.Index);
                    }
                    break;
            }
        }

        /// <summary>
        /// A callback arriving after disposal is ignored. Tunnel sessions keep the cursor hidden.
        /// </summary>
        private void OnConnected()
        {
            if (disposed) return;
            if (!IsTunnel())
            {
                ShowCursor(true);
            }
            connectionState = ConnectionState.Connected;
            Connected?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisconnected()
        {
            // Releases the client and the linked SFTP before the state changes. Clearing the cache
            // makes the next connection ask about fingerprints again. The event is raised last, so
            // handlers see Disconnected and can reconnect.
            ReleaseAll();
            connectionState = ConnectionState.Disconnected;
            ClearCachedStrings();

            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hides the cursor and asks any linked SFTP client to disconnect as the SSH session goes
        /// down.
        /// </summary>
        private void OnDisconnecting()
        {
            ShowCursor(false);

            if (linkedSftp != null)
            {
                linkedSftp.Disconnect();
            }
        }

        private void SetupSsh(Upper upper)
        {
            // Clearing drops values from an earlier Connect. If no algorithms were selected, a
            // default SshAlgorithms instance is sent.
            upper.Clear();

            upper.SetSshAlgorithms(SelectedAlgorithms ?? new SshAlgorithms());

            upper.SetString(ParameterId.AGENT_SOCKET, AgentSocket);
            upper.SetString(ParameterId.ENVIRONMENT_VARIABLE, MakeEnvString());
            upper.SetString(ParameterId.EXPECTED_PASSWORD_PROMPT, ExpectedPasswordPrompt);
            upper.SetString(ParameterId.GSSAPI_SERVER_NAME, GssapiServerName);
            upper.SetString(ParameterId.HOST_NAME, destination?.HostName);
            upper.SetString(ParameterId.HOST_ADDRESS, destination?.HostAddress);

            // Each jump host's fields are stored under ids derived from the base id and the hop
            // index through Helper.IndexedId. With no Jumps, nothing is written.
            if (Jumps != null)
            {
                for (int i = 0; i < Jumps.Length; i++)
                {
                    upper.SetString(Helper.IndexedId(ParameterId.JUMP_SERVER_HOST, i), Jumps[i].Host);
                    upper.SetString(Helper.IndexedId(ParameterId.JUMP_SERVER_PASSWORD, i), Jumps[i].Password);
                    upper.SetString(Helper.IndexedId(ParameterId.JUMP_SERVER_CERTIFICATE_DATA, i), Jumps[i].CertificateData);
                    upper.SetString(Helper.IndexedId(ParameterId.JUMP_SERVER_KEY_FILE_PASSWORD, i), Jumps[i].KeyFilePassword);
                    upper.SetString(Helper.IndexedId(ParameterId.JUMP_SERVER_KEY_FILE_PATH, i), Jumps[i].KeyFilePath);
                    upper.SetString(Helper.IndexedId(ParameterId.JUMP_SERVER_KEY_DATA, i), Jumps[i].KeyData);
                    upper.SetString(Helper.IndexedId(ParameterId.JUMP_SERVER_USER, i), Jumps[i].User);
                    upper.SetValue(Helper.IndexedId(ParameterId.JUMP_SERVER_PORT, i), Jumps[i].Port);
                }
            }

            // UseEmptyPassword sends SecretString.Empty in place of Password.
            upper.SetString(ParameterId.PASSWORD, UseEmptyPassword ? SecretString.Empty : Password);
            upper.SetString(ParameterId.PIN, Pin);
            upper.SetString(ParameterId.PRE_CONNECTION_BLOB, PreConnectionBlob);
            upper.SetString(ParameterId.PROXY_EXCLUSION, ProxyExclusion);
            upper.SetString(ParameterId.PROXY_HOST, ProxyHost);
            upper.SetString(ParameterId.PROXY_PASSWORD, ProxyPassword);
            upper.SetString(ParameterId.PROXY_USER, ProxyUser);
            upper.SetString(ParameterId.REMOTE_COMMAND, RemoteCommand);
            upper.SetString(ParameterId.SERVER_KEY_BLOB, SmartcardKey);
            // The smart-card certificate method is always sent as AUTO.
            upper.SetString(ParameterId.SET_SMARTCARD_CERTIFICATE_METHOD_STRING,
                    DaldevelProtocols.StringFromSmartCardMethod(SetSmartCardCertificateMethod.AUTO));
            upper.SetString(ParameterId.SSH_CERTIFICATE_DATA, CertificateData);
            upper.SetString(ParameterId.KEY_FILE_PASSWORD, KeyFilePassword);
            upper.SetString(ParameterId.KEY_FILE_PATH, KeyFilePath);
            upper.SetString(ParameterId.KEY_DATA, KeyData);
            upper.SetString(ParameterId.TUNNEL_INFO, MakeTunnelString());
            upper.SetString(ParameterId.PROXY_CONNECT_COMMAND, ProxyConnectCommand);
            upper.SetString(ParameterId.USER_NAME, destination?.User);
            upper.SetString(ParameterId.XAUTH_AUTHORITY_FILE, X11AuthorityFile);
            upper.SetString(ParameterId.XAUTH_DISPLAY, X11Display);

            upper.SetValue(ParameterId.ALLOW_COMPRESSION, Compression);
            upper.SetValue(Property.GSSAPI_DELEGATION, GssapiDelegation);
            upper.SetValue(ParameterId.INTERNET_PROTOCOL, (int)InternetProtocol);
            upper.IsAuthOnTerminal = InteractiveAuthOnTerminal;
            // Logging to the terminal is forced on whenever any tunnel exists.
            upper.IsLogToTerminal = LogToTerminal || IsTunnel();
            upper.SetValue(ParameterId.NO_DELAY, TcpDisableNagle);
            upper.SetValue(ParameterId.PORT, destination?.Port ?? 0);
            upper.SetValue(ParameterId.PROXY_EXCLUDE_LOCAL_ADDRESS, !ProxyIncludeLocal);
            upper.SetValue(ParameterId.PROXY_PORT, ProxyPort);
            upper.SetValue(ParameterId.PROXY_RESOLVE_HINT, (int)this.ProxyResolveHint);
            upper.SetValue(ParameterId.PROXY_TYPE, (int)this.ProxyType);
            upper.SetValue(ParameterId.REQUEST_AGENT_FORWARDING, AgentForwarding);
            upper.SetValue(ParameterId.MINIMUM_RSA_MODULUS_SIZE, MinimumDiffieHellmanSize);
            upper.SetValue(ParameterId.REMOTE_MONITORING, RemoteMonitoring);
            upper.SetValue(ParameterId.REMOTE_MONITORING_INTERVAL, RemoteMonitoringInterval);
            // A non-empty CodePage always skips environment setup. Otherwise
            // SkipEnvironmentVariableSetup decides.
            upper.SetValue(ParameterId.SKIP_ENVIRONMENT_VARIABLE_SETUP, string.IsNullOrEmpty(CodePage) ? SkipEnvironmentVariableSetup : true);
            // Server messages are suppressed only for tunnel sessions that run no remote command.
            upper.SetValue(ParameterId.SUPPRESS_SERVER_MESSAGES, IsTunnel() && string.IsNullOrEmpty(RemoteCommand));
            upper.SetValue(ParameterId.TCP_KEEP_ALIVE, TcpKeepAlive);
            upper.SetValue(ParameterId.PROTOCOL_TIMEOUT, Timeout);
            upper.SetValue(ParameterId.USE_AGENT, UseAgent);
            upper.SetValue(ParameterId.USE_GSSAPI, GssapiAuthentication);
            upper.SetValue(ParameterId.TRY_SMARTCARD_CERTIFICATE_AUTHENTICATION, TrySmartCardCertificateAuthentication);
            upper.VerboseLevel = VerboseLevel;
            upper.SetValue(ParameterId.XAUTH, X11Forwarding);

            // Common terminal settings come after the SSH ones, and the empty platform hook runs
            // last.
            SetupXterm(upper);
            SetupPlatformSpecific(upper);
        }

        private void OnInteractive(Interactive interactive)
        {
            this.Interactive?.Invoke(this, interactive);
        }

        private SshIsServerKnownResponse OnSshIsServerKnown(String keyBlob, String host, Int32 port, Boolean isCa)
        {
            if (SshIsServerKnown != null)
            {
                if (isCa)
                {
                    keyBlob = "@" + keyBlob;
                }
                return SshIsServerKnown(this, host, port, keyBlob);
            }
            else
            {
                return SshIsServerKnownResponse.NOT_KNOWN;
            }
        }

        private void OnSshMonitoring(CallbackSshMonitoring monitoringContext)
        {
            this.SshMonitoring?.Invoke(this, monitoringContext.Data);
        }

        private SshServerAuthenticationResponse OnSshServerAuthentication(
            SshServerAuthenticationCode code, string fingerPrint)
        {
            // A fingerprint already accepted in this session is answered ONE_TIME without asking,
            // whatever the earlier answer was. The comparison is ordinal.
            foreach (string cached in fingerprintCache)
            {
                if (String.CompareOrdinal(fingerPrint, cached) == 0)
                {
                    return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ONE_TIME;
                }
            }

            if (SshServerAuthentication != null)
            {
                SshServerAuthenticationResponse response = SshServerAuthentication(this, code, fingerPrint);
                if (response != SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT)
                {
                    // Any answer except ABORT is cached. Without a handler the server is refused
                    // with ABORT.
                    fingerprintCache.Add(fingerPrint);
                }
                return response;
            }
            else
            {
                return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT;
            }
        }

        /// <summary>
        /// Unlinks the SFTP client, aborting its work if it is connected, and drops the SSH client
        /// so Connect can run again.
        /// </summary>
        private void ReleaseAll()
        {
            UnlinkSftpClient();
            ssh = null;
        }

        [MemberNotNull(nameof(forwardTunnels), nameof(reverseTunnels), nameof(dynamicTunnels))]
        private void SshCommonInit()
        {
            // Lists and defaults are set at construction, before callers configure the control.
            forwardTunnels = new List<TunnelProperties>();
            reverseTunnels = new List<TunnelProperties>();
            dynamicTunnels = new List<TunnelProperties>();
            InternetProtocol = NetworkFamilyHint.IPV_ANY;
            ProxyResolveHint = ProxyResolveHint.PROXY_RESOLVE_FORCE_REMOTE;
            RemoteMonitoringInterval = 2;
        }
    }
}
