/*
 * Drives a 3270 session inside the xterm control. Connect writes encoding, network, proxy and
 * timeout settings into the shared upper object. It then builds an IBM3270Client from the
 * terminal, upper and the keymap, and starts it. The Action methods pass 3270 keys (attention,
 * clear, PA and PF keys) on to that client's mIbm3270, and do nothing when either is missing. Core
 * events arrive through OnCallback, which mostly queues handlers with PlatformBeginInvoke.
 * connectionState goes from Connecting in Connect to Connected in OnConnected, then to
 * Disconnected in OnDisconnected.
 */
using System;
using System.Text;
using Daldevel.Protocols.Core;
using static Daldevel.Protocols.Core.IBMCommun;

namespace Daldevel.Protocols
{
    public class XtermTN3270 : Xterm
    {
#region Properties

        /// <summary>
        /// Indexed by the integer value of an eToucheMac. It stays null until the first
        /// AddKeymapPaire call, so a Connect before any pair is added hands the client a null
        /// keymap.
        /// </summary>
        eTouche3270[] Keymap;

        ConnectionState connectionState;
        /// <summary>
        /// Set in OnDisconnected and never cleared by this class, so Disconnected fires at most
        /// once in the lifetime of an instance, even across later connections.
        /// </summary>
        bool isDisconnectedFired;
        /// <summary>
        /// Null before Connect and again after Disconnect or the DISCONNECTED callback. Every
        /// Action method checks it before use.
        /// </summary>
        IBM3270Client Ibm3270Client;
        public NativeIBM3270 nativeIbm3270;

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
        /// The new modifier hides the base events, so handlers attached through an Xterm-typed
        /// reference do not receive what this class raises.
        /// </summary>
        public new event EventHandler Connected;
        public new event EventHandler Disconnected;
        /// <summary>
        /// Starts as an empty delegate so it is never null. This class never raises it.
        /// </summary>
        public new event InteractiveHandler Interactive = delegate (Object a, Interactive b) { };
#endregion
#region Methods

        /// <summary>
        /// The 130-slot array is created on first use. An eToucheMac whose integer value is outside
        /// 0..129 throws IndexOutOfRangeException. If the array was still null at Connect, this
        /// call creates a new array that the running client never received.
        /// </summary>
        public void AddKeymapPaire(eToucheMac pMac, eTouche3270 p3270)
        {
            if (Keymap == null)
                Keymap = new eTouche3270[130];
            Keymap[(Int32)pMac] = p3270;
        }

        /// <summary>
        /// This and every Action method below follow one pattern. The key is dropped silently
        /// unless a client exists and its mIbm3270 is set, for example before Connect or after
        /// Disconnect.
        /// </summary>
        public void ActionAttn()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionAttn();
        }
        public void ActionClear()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionClear();
        }
        public void ActionInsert()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionInsert();
        }
        public void ActionErase()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionErase();
        }
        public void ActionEraseEOF()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionEraseEOF();
        }
        public void ActionSysReq()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionSysReq();
        }
        public void ActionPA1()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPA1();
        }
        public void ActionPA2()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPA2();
        }
        public void ActionPA3()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPA3();
        }
        public void ActionPF1()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF1();
        }
        public void ActionPF2()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF2();
        }
        public void ActionPF3()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF3();
        }
        public void ActionPF4()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF4();
        }
        public void ActionPF5()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF5();
        }
        public void ActionPF6()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF6();
        }
        public void ActionPF7()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF7();
        }
        public void ActionPF8()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF8();
        }
        public void ActionPF9()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF9();
        }
        public void ActionPF10()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF10();
        }
        public void ActionPF11()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF11();
        }
        public void ActionPF12()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF12();
        }
        public void ActionPF13()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF13();
        }
        public void ActionPF14()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF14();
        }
        public void ActionPF15()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF15();
        }
        public void ActionPF16()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF16();
        }
        public void ActionPF17()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF17();
        }
        public void ActionPF18()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF18();
        }
        public void ActionPF19()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF19();
        }
        public void ActionPF20()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF20();
        }
        public void ActionPF21()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF21();
        }
        public void ActionPF22()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF22();
        }
        public void ActionPF23()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF23();
        }
        public void ActionPF24()
        {
            if (Ibm3270Client != null && Ibm3270Client.mIbm3270 != null)
                Ibm3270Client.mIbm3270.ActionPF24();
        }

        /// <summary>
        /// Sets Connecting first, so SHOW_CURSOR callbacks are honoured from the start of setup
        /// until OnConnected. The size is fixed at 80 columns by 25 rows. Every upper setting is
        /// written before the client is built at the end, because the client receives upper. The
        /// method returns true whatever happens in the client's Connect.
        /// </summary>
        public bool Connect()
        {
            connectionState = ConnectionState.Connecting;
            FixedSize = new CellCount(80, 25);
            SetupXterm(upper);
            Setup(upper);

            upper.SetString(UpperStringSetting.encoding, "ISO-8859-1");
            Reconfig(true);
            upper.SetValue(UpperLongSetting.net_family, (Int64)NetworkFamilyHint.IPV4_ONLY);
            upper.SetValue(UpperBoolSetting.tcp_keepalive, TcpKeepAlive);
            upper.SetString(UpperStringSetting.host, Host);
            upper.SetValue(UpperLongSetting.port, (Int64)Port);
            upper.SetString(UpperStringSetting.password, Password);
            upper.SetString(UpperStringSetting.pin, Pin);

            upper.SetString(UpperStringSetting.proxy_host, ProxyHost);
            upper.SetString(UpperStringSetting.proxy_password, ProxyPassword);
            upper.SetString(UpperStringSetting.proxy_user, ProxyUser);
            upper.SetValue(UpperLongSetting.proxy_port, (Int64)ProxyPort);
            upper.SetValue(UpperLongSetting.proxy_resolve, (Int64)ProxyResolveHint);
            upper.SetValue(UpperLongSetting.proxy_type, (Int64)ProxyType);

            upper.SetValue(UpperLongSetting.timeout, (Int64)Timeout);

            ShowCursor(true);


            // The current Keymap reference is handed over here. Pairs added later reach the client
            // only if the array already existed at this point.
            Ibm3270Client = new IBM3270Client(terminal, upper, this.Keymap);
            Ibm3270Client.Connect();

            return true;
        }
        
        /// <summary>
        /// Routes every core callback for this instance into OnCallback.
        /// </summary>
        internal override Core.Upper CreateUpper()
        {
            return new Core.Upper(OnCallback);
        }
        
        /// <summary>
        /// Only drops the client reference. connectionState and the Disconnected event are left to
        /// OnDisconnected.
        /// </summary>
        public void Disconnect()
        {
            Ibm3270Client = null;
        }

       
        /// <summary>
        /// A live or connecting session only drops its client here. An already disconnected one
        /// goes to ReleaseAll. disposed is set before base.Dispose, so handlers queued earlier that
        /// run afterwards see it: OnConnected returns early and OnDisconnected takes the ReleaseAll
        /// branch.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (connectionState != ConnectionState.Disconnected)
            {
                Disconnect();
            }
            else
            {
                ReleaseAll();
            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Most cases queue the handler with PlatformBeginInvoke. Icon name, title and selection
        /// text are read into locals first, so the queued lambda captures plain values rather than
        /// the callback object. Remote resize and disconnecting go through PlatformInvoke instead.
        /// SHOW_CURSOR is handled at once on the calling thread. Method ids without a case, such as
        /// INTERACTIVE or GET_CLIPBOARD, are ignored.
        /// </summary>
        void OnCallback(Core.Callback args)
        {

            switch (args.MethodId)
            {
                case Callback.Method.DISCONNECTED:
                    PlatformBeginInvoke(OnDisconnected);
                    break;

                case Callback.Method.LOG:
                    var pCallbackLog = args as CallbackLog;
                    if (pCallbackLog != null)
                        PlatformBeginInvoke(() => this.OnLog(pCallbackLog.Type, pCallbackLog.Text));
                    break;

                case Callback.Method.NEW_DATA:
                    PlatformBeginInvoke(OnNewData);
                    break;

                case Callback.Method.CONNECTED:
                    PlatformBeginInvoke(OnConnected);
                    break;

                case Callback.Method.TRANSFER_COMPLETED:
                    PlatformBeginInvoke(OnTranferCompleted);
                    break;

                case Callback.Method.BELL:
                    PlatformBeginInvoke(OnBell);
                    break;

                case Callback.Method.NEW_RECORD_DATA:
                    PlatformBeginInvoke(OnNewRecordData);
                    break;

                case Callback.Method.SHOW_CURSOR:
                    // Cursor requests count only while Connecting. After OnConnected sets
                    // Connected, they are ignored.
                    if (connectionState == ConnectionState.Connecting)
                        ShowCursor(((CallbackShowCursor)args).IsEnabled);
                    break;

                case Callback.Method.ICON_NAME:
                    var iconName = ((CallbackIconName)args).Text;
                    PlatformBeginInvoke(() => this.OnIconNameChange(iconName));
                    break;

                case Callback.Method.WINDOW_TITLE:
                    var title = ((CallbackWindowTitle)args).Text;
                    PlatformBeginInvoke(() => this.OnWindowTitleChange(title));
                    break;

                case Callback.Method.SELECTION_DATA:
                    var pCallbackSelectionData = args as CallbackSelectionData;
                    if (pCallbackSelectionData != null)
                    {
                        // The selection bytes are decoded as UTF-8 here, whatever encoding setting
                        // upper holds.
                        String strData = System.Text.Encoding.UTF8.GetString(pCallbackSelectionData.Data);
                        PlatformBeginInvoke(() => this.OnSelectionData(strData));
                    }
                    break;

                case Callback.Method.TERMINAL_REMOTE_RESIZE:
                    var trrargs = args as CallbackTerminalRemoteResize;
                    if (trrargs != null)
                        PlatformInvoke(() => this.OnRemoteResize(new CellCount(trrargs.Width, trrargs.Height)));
                    break;

                case Callback.Method.DISCONNECTING:
                    PlatformInvoke(OnDisconnecting);
                    break;
            }
        }

        /// <summary>
        /// The disposed check matters because this runs from the queue and may execute after
        /// Dispose.
        /// </summary>
        void OnConnected()
        {
            if (disposed)
                return;

            connectionState = ConnectionState.Connected;
            EventHandler handler = Connected;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the client only when not disposed. The state always ends as Disconnected, and the
        /// event is guarded by isDisconnectedFired so it is raised once.
        /// </summary>
        void OnDisconnected()
        {
            if (disposed)
            {
                ReleaseAll();
            }
            else
            {
                Ibm3270Client = null;
            }

            connectionState = ConnectionState.Disconnected;

            if (Disconnected != null && isDisconnectedFired == false)
            {
                isDisconnectedFired = true;
                Disconnected(this, EventArgs.Empty);
            }
        }

        void OnDisconnecting()
        {
            ShowCursor(false);
        }

        void Setup(Upper pUpper)
        {
            // nix (xterm) part
            SetupXterm(pUpper);

            // platform specific
            SetupPlatformSpecific(pUpper);
        }

        void ReleaseAll()
        {
        }
#endregion
    }
}
