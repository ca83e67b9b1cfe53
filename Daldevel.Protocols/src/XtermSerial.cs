/*
 * Runs an xterm terminal session over a serial line. Connect first writes the serial settings and
 * the shared terminal settings into the `upper` parameter object through SetupSerial. It then
 * builds a SerialClient over `terminal` and `upper`, starts it and moves the state to Connecting.
 * Everything the core reports afterwards comes back through OnCallback, which updates the state,
 * shows or hides the cursor and raises Connected or Disconnected. isDisconnectedFired keeps
 * Disconnected from being raised twice for one session, and the next Connect resets it.
 */
using System;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class XtermSerial : Xterm
    {
        /// <summary>
        /// Only the unmanaged path runs here, so the serial client is not asked to disconnect from
        /// the finalizer.
        /// </summary>
        ~XtermSerial()
        {
            Dispose(false);
        }

        public event EventHandler Connected;

        public event EventHandler Disconnected;

        private ConnectionState connectionState;

        /// <summary>
        /// Set once Disconnected has been raised for the current session. Reset by Connect so the
        /// next session can raise it again.
        /// </summary>
        private bool isDisconnectedFired;

        /// <summary>
        /// Non-null from a successful start until the DISCONNECTED callback or a failed start.
        /// Connect refuses to run while it is set.
        /// </summary>
        private SerialClient serial;

        private void SerialInit()
        {
            SerialCommonInit();
            // Default that SetupSerial copies into `upper.IsLogToTerminal` on every Connect.
            LogToTerminal = true;
        }

        /// <summary>
        /// Empty hook, called last in SetupSerial after the common terminal settings.
        /// </summary>
        void SetupPlatformSpecific(Upper upper)
        {
        }

        public XtermSerial(IntPtr handle) : base(handle)
        {
            SerialInit();
        }

        public XtermSerial(CoreGraphics.CGRect frameRect) : base(frameRect)
        {
            SerialInit();
        }

        public XtermSerial()
        {
            SerialInit();
        }

        public ConnectionState State => connectionState;

        /// <summary>
        /// Returns false without side effects when a client already exists. Returns false when the
        /// start throws; the exception is swallowed and the state is left as it was.
        /// </summary>
        public bool Connect()
        {
            if (serial != null)
            {
                return false;
            }

            isDisconnectedFired = false;

            // Settings go into `upper` before the client is constructed over it, and the key map
            // and reconfiguration run before the client is started.
            SetupSerial(upper);
            serial = new SerialClient(terminal, upper);
            SetupKeyMap();
            Reconfig(true);
            try
            {
                serial.Connect();
            }
            catch
            {
                // Dropping the failed client lets a later Connect try again.
                serial = null;
                return false;

            }
            
            // Set only after the start returned. SHOW_CURSOR callbacks are honoured only in this
            // state.
            connectionState = ConnectionState.Connecting;
            return true;
        }

        internal override Upper CreateUpper()
        {
            return new Upper(OnCallback);
        }

        /// <summary>
        /// With a live client this only asks it to end, and the event follows from the DISCONNECTED
        /// callback. With no client, Disconnected is still raised once, posted through
        /// PlatformBeginInvoke rather than run inline.
        /// </summary>
        public void Disconnect()
        {
            if (serial != null)
            {
                serial.Disconnect();
            }
            else if (!isDisconnectedFired)
            {
                PlatformBeginInvoke(() =>
                {
                    isDisconnectedFired = true;
                    Disconnected?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                serial?.Disconnect();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Routes core callbacks by MethodId, and ids not listed are ignored. Cases that use `as`
        /// skip a mismatched payload, while direct casts such as CallbackShowCursor throw
        /// InvalidCastException on one.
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
                    // Once Connected, the cursor is already shown by OnConnected, so later
                    // requests are ignored.
                    if (connectionState == ConnectionState.Connecting)
                    {
                        ShowCursor(((CallbackShowCursor)args).IsEnabled);
                    }
                    break;

                case Callback.Method.SEQUENCE_COMPLETE:
                    OnSequenceComplete(((CallbackSequenceComplete)args).Result);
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

                case Daldevel.Protocols.Core.Callback.Method.GET_CLIPBOARD:
                    CallbackGetClipboard cgc = args as CallbackGetClipboard;
                    if (cgc != null)
                    {
                        // The answer is written back onto the callback object for the caller of
                        // the callback to read.
                        cgc.Response = PlatformGetClipboard(cgc.Index);
                    }
                    break;
            }
        }

        /// <summary>
        /// The cursor is shown before the state changes, and the event is raised last so handlers
        /// see Connected.
        /// </summary>
        private void OnConnected()
        {
            ShowCursor(true);
            connectionState = ConnectionState.Connected;
            Connected?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisconnected()
        {
            // Cleared before the event so a handler may call Connect again without being refused.
            serial = null;
            connectionState = ConnectionState.Disconnected;
            ShowCursor(false);

            // With no subscriber the flag stays false, so a later Disconnect with no client still
            // posts the event once.
            if (Disconnected != null && !isDisconnectedFired)
            {
                isDisconnectedFired = true;
                Disconnected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Defaults applied at construction, before callers set their own values.
        /// </summary>
        private void SerialCommonInit()
        {
            BaudRate = 19200;
            DataBitCount = 8;
            StopBitCount = 0;
            Parity = SerialParity.None;
            FlowControl = SerialFlowControl.None;
        }

        private void SetupSerial(Upper upper)
        {
            // Clearing drops parameters left from an earlier Connect. Enums are passed as their
            // int values, then SetupXterm adds the common terminal settings.
            upper.Clear();

            upper.SetString(ParameterId.SERIAL_LINE, this.SerialLine);
            upper.IsLogToTerminal = LogToTerminal;
            upper.SetValue(ParameterId.SERIAL_DATA_BIT_COUNT, DataBitCount);
            upper.SetValue(ParameterId.SERIAL_FLOW_CONTROL, (int)FlowControl);
            upper.SetValue(ParameterId.SERIAL_PARITY, (int)Parity);
            upper.SetValue(ParameterId.SERIAL_BAUD_RATE, BaudRate);
            upper.SetValue(ParameterId.SERIAL_STOP_BIT_COUNT, StopBitCount);
            upper.VerboseLevel = VerboseLevel;

            SetupXterm(upper);
            SetupPlatformSpecific(upper);
        }
    }
}
