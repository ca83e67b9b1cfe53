/*
 * Runs a telnet session inside the xterm control. Each constructor calls TelnetInit, which sets
 * the default network family and turns on logging to the terminal. Connect refuses while a session
 * exists or after disposal. It copies every connection property into the shared upper object
 * through SetupTelnet, then builds a Core.Telnet over the terminal and upper and connects it. Core
 * events reach OnCallback and are handled straight away on the calling thread, with no queueing.
 * The telnet field is non-null from a successful Connect until the DISCONNECTED callback, and
 * Connect uses it as its session-in-progress check.
 */
using System;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class XtermTelnet : Xterm
    {
#region Init

        void TelnetInit()
        {
            TelnetCommonInit();
            LogToTerminal = true;
        }

        public XtermTelnet(IntPtr handle)
            : base(handle)
        {
            TelnetInit();
        }

        public XtermTelnet(CoreGraphics.CGRect frameRect)
            : base(frameRect)
        {
            TelnetInit();
        }

        public XtermTelnet()
        {
            TelnetInit();
        }

        /// <summary>
        /// Calls base.Dispose(false) directly, skipping this class's override, so finalization
        /// neither disconnects telnet nor sets disposed here.
        /// </summary>
        ~XtermTelnet()
        {
            base.Dispose(false);
        }
#endregion

#region Properties

        ConnectionState connectionState;
        /// <summary>
        /// Non-null means a session exists. OnDisconnected and a failed Connect reset it to null,
        /// which lets Connect run again.
        /// </summary>
        Core.Telnet telnet;
        public ConnectionState State
        {
            get { return connectionState; }
        }
#endregion

#region Helpers

        void SetupPlatformSpecific(Upper upper)
        {
        }
#endregion

#region Events

        /// <summary>
        /// The new modifier hides the base events, so only subscribers that go through an
        /// XtermTelnet reference are notified.
        /// </summary>
        public new event EventHandler Connected;
        public new event EventHandler Disconnected;

        public new event InteractiveHandler Interactive;
#endregion

#region Methods

        /// <summary>
        /// The order matters: upper is filled by SetupTelnet before Core.Telnet is constructed with
        /// it, then the key map and Reconfig follow. Any exception from telnet.Connect is
        /// swallowed. telnet goes back to null and the method returns false, leaving
        /// connectionState unchanged. State becomes Connecting only after a successful call.
        /// </summary>
        public bool Connect()
        {
            if (telnet != null || disposed)
                return false;

            SetupTelnet(upper);
            telnet = new Core.Telnet(terminal, upper);
            SetupKeyMap();
            Reconfig(true);

            try
            {
                telnet.Connect();
            }
            catch
            {
                telnet = null;
                return false;
            }

            connectionState = ConnectionState.Connecting;

            return true;
        }

        internal override Core.Upper CreateUpper()
        {
            return new Core.Upper(OnCallback);
        }

        /// <summary>
        /// Only asks the session to close. telnet and connectionState are cleared later, in
        /// OnDisconnected.
        /// </summary>
        public void Disconnect()
        {
            if (telnet != null)
                telnet.Disconnect();
        }

        /// <summary>
        /// Disconnects only on explicit disposal (disposing true). disposed is set in either case
        /// before the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (telnet != null)
                    telnet.Disconnect();
            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handlers run directly, unlike the queued dispatch used by the 3270 control. This
        /// dispatch also handles SEQUENCE_COMPLETE, INTERACTIVE and GET_CLIPBOARD but has no
        /// DISCONNECTING case. SHOW_CURSOR is honoured only while Connecting.
        /// </summary>
        void OnCallback(Callback args)
        {
            switch (args.MethodId)
            {
                case Callback.Method.DISCONNECTED:
                    OnDisconnected();
                    break;

                case Callback.Method.LOG:
                    var pCallbackLog = args as CallbackLog;
                    if (pCallbackLog != null)
                        OnLog(pCallbackLog.Type, pCallbackLog.Text);
                    break;

                case Callback.Method.NEW_DATA:
                    OnNewData();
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
                    if (connectionState == ConnectionState.Connecting)
                        ShowCursor(((CallbackShowCursor)args).IsEnabled);
                    break;

                case Callback.Method.SEQUENCE_COMPLETE:
                    OnSequenceComplete(((CallbackSequenceComplete)args).Result);
                    break;

                case Callback.Method.INTERACTIVE:
                    OnInteractive(((CallbackInteractive)args).Interactive);
                    break;

                case Callback.Method.ICON_NAME:
                    var pIconName = ((CallbackIconName)args).Text;
                    OnIconNameChange(pIconName);
                    break;

                case Callback.Method.WINDOW_TITLE:
                    var pTitle = ((CallbackWindowTitle)args).Text;
                    OnWindowTitleChange(pTitle);
                    break;

                case Callback.Method.SELECTION_DATA:
                    var pData = args as CallbackSelectionData;
                    if (pData != null)
                    {
                        String strData = System.Text.Encoding.UTF8.GetString(pData.Data);
                        OnSelectionData(strData);
                    }
                    break;

                case Callback.Method.TERMINAL_REMOTE_RESIZE:
                    var trrargs = args as CallbackTerminalRemoteResize;
                    if (trrargs != null)
                        OnRemoteResize(new CellCount(trrargs.Width, trrargs.Height));
                    break;

                case Callback.Method.GET_CLIPBOARD:
                    var pGetClipBoard = args as CallbackGetClipboard;
                    // The clipboard request is answered by writing into the args object's
                    // Response, not by raising an event.
                    if (pGetClipBoard != null)
                        pGetClipBoard.Response = PlatformGetClipboard(pGetClipBoard.Index);
                    break;
            }
        }

        /// <summary>
        /// Enables the cursor and moves to Connected before raising the event, so handlers already
        /// see State as Connected.
        /// </summary>
        void OnConnected()
        {
            ShowCursor(true);
            connectionState = ConnectionState.Connected;
            if (Connected != null)
                Connected(this, EventArgs.Empty);
        }

        /// <summary>
        /// telnet is cleared first. A Disconnected handler can therefore call Connect again without
        /// hitting the telnet != null refusal.
        /// </summary>
        void OnDisconnected()
        {
            telnet = null;
            connectionState = ConnectionState.Disconnected;
            ShowCursor(false);

            if (Disconnected != null)
                Disconnected(this, EventArgs.Empty);
        }

        void OnInteractive(Interactive interactive)
        {
            if (Interactive != null)
                Interactive(this, interactive);
        }

        /// <summary>
        /// Starts with upper.Clear() and then writes every setting, SSH and GSSAPI ones included. A
        /// null SelectedAlgorithms is replaced by a new SshAlgorithms. Each jump host writes eight
        /// settings keyed by Helper.IndexedId with its index, so two Jumps entries fill indexes 0
        /// and 1. proxy_exclude_localintranet stores the inverse of ProxyIncludeLocal.
        /// Authentication on the terminal is always enabled.
        /// </summary>
        void SetupTelnet(Upper upper)
        {
            upper.Clear();
            upper.SetSshAlgorithms(SelectedAlgorithms != null ? SelectedAlgorithms : new SshAlgorithms());

            upper.SetString(UpperStringSetting.ssh_agent_socket, AgentSocket);
            upper.SetString(UpperStringSetting.ssh_expected_password_prompt, ExpectedPasswordPrompt);
            upper.SetString(UpperStringSetting.ssh_expected_user_prompt, ExpectedUserPrompt);
            upper.SetString(UpperStringSetting.gssapi_server_name, GssapiServerName);
            upper.SetString(UpperStringSetting.host, Host);
            if (Jumps != null)
            {
                for (Int32 i = 0; i < Jumps.Length; i++)
                {
                    upper.SetString(Helper.IndexedId(UpperStringSetting.multi_host, i), Jumps[i].Host);
                    upper.SetString(Helper.IndexedId(UpperStringSetting.multi_password, i), Jumps[i].Password);
                    upper.SetString(Helper.IndexedId(UpperStringSetting.multi_certificate_file, i), Jumps[i].CertificateData);
                    upper.SetString(Helper.IndexedId(UpperStringSetting.multi_key_file_password, i), Jumps[i].KeyFilePassword);
                    upper.SetString(Helper.IndexedId(UpperStringSetting.multi_key_file_path, i), Jumps[i].KeyFilePath);
                    upper.SetString(Helper.IndexedId(UpperStringSetting.multi_key_file, i), Jumps[i].KeyData);
                    upper.SetString(Helper.IndexedId(UpperStringSetting.multi_user, i), Jumps[i].User);
                    upper.SetValue(Helper.IndexedId(UpperLongSetting.multi_port, i), (Int64)Jumps[i].Port);
                }
            }
            upper.SetString(UpperStringSetting.password, Password);
            upper.SetString(UpperStringSetting.pin, Pin);
            upper.SetString(UpperStringSetting.proxy_no, ProxyExclusion);
            upper.SetString(UpperStringSetting.proxy_host, ProxyHost);
            upper.SetString(UpperStringSetting.proxy_password, ProxyPassword);
            upper.SetString(UpperStringSetting.proxy_user, ProxyUser);
            upper.SetString(UpperStringSetting.certificate_file, CertificateData);
            upper.SetString(UpperStringSetting.key_file_password, KeyFilePassword);
            upper.SetString(UpperStringSetting.key_file_path, KeyFilePath);
            upper.SetString(UpperStringSetting.key_file, KeyData);
            upper.SetString(UpperStringSetting.proxy_connect_command, ProxyConnectCommand);
            upper.SetString(UpperStringSetting.user, User);
            upper.SetValue(UpperBoolSetting.ssh_compression, Compression);
            upper.SetValue(UpperBoolSetting.telnet_auto_add_new_line, SendTelnetNewLine);
            upper.SetValue(UpperBoolSetting.gssapi_delegation, GssapiDelegation);
            upper.SetValue(UpperLongSetting.net_family, (Int64)InternetProtocol);
            upper.IsAuthOnTerminal = true;
            upper.IsLogToTerminal = LogToTerminal;
            upper.SetValue(UpperBoolSetting.tcp_no_delay, TcpDisableNagle);
            upper.SetValue(UpperLongSetting.port, Port);
            upper.SetValue(UpperBoolSetting.proxy_exclude_localintranet, !ProxyIncludeLocal);
            upper.SetValue(UpperLongSetting.proxy_port, ProxyPort);
            upper.SetValue(UpperLongSetting.proxy_resolve, (Int64)ProxyResolveHint);
            upper.SetValue(UpperLongSetting.proxy_type, (Int64)ProxyType);
            upper.SetValue(UpperLongSetting.minimum_dhgroup_size, MinimumDiffieHellmanSize);
            upper.SetValue(UpperBoolSetting.tcp_keepalive, TcpKeepAlive);
            upper.SetValue(UpperLongSetting.timeout, Timeout);
            upper.SetValue(UpperBoolSetting.use_agent, UseAgent);
            upper.SetValue(UpperBoolSetting.gssapi_authentication, GssapiAuthentication);
            upper.SetValue(UpperBoolSetting.try_smart_card_certificate_authentication, TrySmartCardCertificateAuthentication);
            upper.VerboseLevel = VerboseLevel;

            // nix (xterm) part
            SetupXterm(upper);

            // platform specific
            SetupPlatformSpecific(upper);
        }

        /// <summary>
        /// Runs from every constructor, so IPV_ANY is only a default. A caller who assigns
        /// InternetProtocol before Connect overrides it, because SetupTelnet reads the property at
        /// connect time.
        /// </summary>
        void TelnetCommonInit()
        {
            InternetProtocol = NetworkFamilyHint.IPV_ANY;
        }
#endregion
    }
}
