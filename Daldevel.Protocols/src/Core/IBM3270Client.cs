/*
 * Runs a 3270 terminal session over a connection chain built from settings read through mUpper.
 * Connect initialises the terminal and starts PerformConnexion on the thread pool. That method
 * picks a plain TCP or proxy transport, wraps it in one ProxySsh per configured jump host,
 * connects the outermost layer to the target, and then creates the IBM3270 handler on that
 * connection's stream with a keymap. Connection failures are printed to the terminal as text
 * rather than thrown, Abort cancels the pending connect through mUpper's shared token, and
 * Disconnect stops the handler and tears down the transport.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Org.BouncyCastle.Crypto.Parameters;


namespace Daldevel.Protocols.Core
{
    internal class IBM3270Client
    {
        private readonly Terminal mTerminal;

        private readonly Upper mUpper;

        /// <summary>
        /// Disconnect sets this to true; nothing in this class reads it.
        /// </summary>
        private readonly AsyncEvent<bool> isQuit = new AsyncEvent<bool>();

        /// <summary>
        /// Stays null until PerformConnexion has connected, so Disconnect checks it before
        /// signalling the handler.
        /// </summary>
        public IBM3270 mIbm3270;

        /// <summary>
        /// Indexed by the integer value of an eToucheMac key; if null at connect time,
        /// DefaultKeymap fills it and the field keeps that map for later connections.
        /// </summary>
        private IBMCommun.eTouche3270[] mKeymap;

        public string HostAdresse = string.Empty;

        public ushort Port = 3270;

        /// <summary>
        /// Starts as an unconnected TcpConnection so Disconnect and the finalizer have an object
        /// before any connect; PerformConnexion replaces it with the outermost layer of the chain.
        /// </summary>
        public Connection mConnexion;

        /// <summary>
        /// Read again from the properties on each connection attempt; SetupProxy switches on it.
        /// </summary>
        private ProxyType ProxyType;

        /// <summary>
        /// Only stores its arguments; no network activity happens until Connect.
        /// </summary>
        public IBM3270Client(Terminal pTerminal, Upper pUpper, IBMCommun.eTouche3270[] pTouches)
        {
            mUpper = pUpper;
            mTerminal = pTerminal;
            mKeymap = pTouches;

            mConnexion = new TcpConnection();
            mIbm3270 = null;
        }

        /// <summary>
        /// An exception escaping a finalizer ends the process, so any failure during teardown is
        /// swallowed.
        /// </summary>
        ~IBM3270Client()
        {
            try
            {
                mConnexion.Close();
                mConnexion.Stream.Dispose();
            }
            catch
            { }
        }

        /// <summary>
        /// Exceptions from an async void method cannot be observed by its caller, so everything is
        /// wrapped and any failure ends as a text line on the terminal. The handler is created only
        /// after AsyncConnexion returns, so it reads the stream of the connected outermost layer.
        /// </summary>
        private async void PerformConnexion()
        {
            try
            {
                if (mUpper.VerboseLevel > 0)
                {
                    mUpper.LogVerbose("Initiate connection");
                }

                ProxyType = (ProxyType)mUpper.Value((int)DoSetProperty.PROPERTY_PROXY_TYPE);

                // PROXY_TYPE_IE builds a direct TcpConnection with the configured timeout and
                // keepalive; every other type goes through SetupProxy.
                if (ProxyType == ProxyType.PROXY_TYPE_IE)
                {
                    mConnexion = new TcpConnection
                    {
                        Timeout = (int)mUpper.Value((int)DoSetProperty.PROPERTY_CONNECTION_TIMEOUT),
                        KeepAlive = mUpper.Value((int)DoSetProperty.PROPERTY_KEEPALIVE) != 0
                    };
                }
                else
                {
                    if (mUpper.VerboseLevel > 0)
                    {
                        mUpper.LogVerbose($"Using proxy type: {ProxyType}");
                    }

                    mConnexion = SetupProxy();
                }

                {
                    // The first lookup uses the overload without an index, and each later one uses
                    // i + 1.
                    var jumpHost = mUpper.String((int)DoSetProperty.PROPERTY_JUMP_HOST);

                    // Each pass wraps the current chain, so with jump hosts at indexes 0 and 1 the
                    // result is ProxySsh(1) around ProxySsh(0) around the transport. The loop
                    // stops at the first null host.
                    for (int i = 0; jumpHost != null; i++)
                    {
                        if (mUpper.VerboseLevel > 0)
                        {
                            // The jump port is read here only for the log line; ProxySsh receives
                            // the index i instead.
                            var jumpPort = (int)mUpper.Value((int)DoSetProperty.PROPERTY_JUMP_PORT, i);
                            mUpper.LogVerbose($"Using jump host: {jumpHost}:{jumpPort}, {i}");
                        }

                        mConnexion = new ProxySsh(mConnexion, mUpper, i);
                        jumpHost = mUpper.String((int)DoSetProperty.PROPERTY_JUMP_HOST, i + 1);
                    }
                }

                {
                    await AsyncConnexion();
                }


                mIbm3270 = new IBM3270(mTerminal, mUpper, mConnexion.Stream);

                if (mKeymap == null)
                {
                    // The default map is stored in the field, so later connections reuse it.
                    mKeymap = DefaultKeymap();
                }

                mIbm3270.PerformKeyboardActionInitialisationUsingKeymap(mKeymap);
            }
            catch
            {
                // This also catches the ArgumentException for a missing host, so that case prints
                // both its own message and this one.
                Span<byte> msg = Encoding.Latin1.GetBytes("CONNEXION FAILED!\r\n");
                mTerminal?.ParseData(msg);
            }
        }

        /// <summary>
        /// The array has 130 slots indexed by eToucheMac value. For example, F1Option lands at its
        /// integer index with PA1, and F1Shift gets DUP. Keys not listed keep default(eTouche3270),
        /// and any enum value of 130 or more would throw IndexOutOfRangeException.
        /// </summary>
        private static IBMCommun.eTouche3270[] DefaultKeymap()
        {
            var vResultKeymap = new IBMCommun.eTouche3270[130];

            void AjtPaire(IBMCommun.eToucheMac pMac, IBMCommun.eTouche3270 p3270) => vResultKeymap[(int)pMac] = p3270;

            AjtPaire(IBMCommun.eToucheMac.Backspace, IBMCommun.eTouche3270.LEFTDELETE);
            AjtPaire(IBMCommun.eToucheMac.Begin, IBMCommun.eTouche3270.HOME);
            AjtPaire(IBMCommun.eToucheMac.Delete, IBMCommun.eTouche3270.DELETE);
            AjtPaire(IBMCommun.eToucheMac.DeleteControl, IBMCommun.eTouche3270.ERASEALLINPUTS);
            AjtPaire(IBMCommun.eToucheMac.DeleteOption, IBMCommun.eTouche3270.ERASETOEOF);
            AjtPaire(IBMCommun.eToucheMac.DeleteShift, IBMCommun.eTouche3270.ERASEINPUT);
            AjtPaire(IBMCommun.eToucheMac.End, IBMCommun.eTouche3270.ENDF);
            AjtPaire(IBMCommun.eToucheMac.Enter, IBMCommun.eTouche3270.ENTER);
            AjtPaire(IBMCommun.eToucheMac.EnterShift, IBMCommun.eTouche3270.NEWLINE);
            AjtPaire(IBMCommun.eToucheMac.Esc, IBMCommun.eTouche3270.CLEAR);
            // Some keys are mapped to None explicitly, which leaves them without a 3270 action.
            AjtPaire(IBMCommun.eToucheMac.Help, IBMCommun.eTouche3270.None);
            AjtPaire(IBMCommun.eToucheMac.Home, IBMCommun.eTouche3270.None);
            AjtPaire(IBMCommun.eToucheMac.Insert, IBMCommun.eTouche3270.INSERT);
            AjtPaire(IBMCommun.eToucheMac.PageDown, IBMCommun.eTouche3270.ROLLDOWN);
            AjtPaire(IBMCommun.eToucheMac.PageUp, IBMCommun.eTouche3270.ROLLUP);
            AjtPaire(IBMCommun.eToucheMac.Tab, IBMCommun.eTouche3270.TAB);
            AjtPaire(IBMCommun.eToucheMac.TabOption, IBMCommun.eTouche3270.None);
            AjtPaire(IBMCommun.eToucheMac.TabShift, IBMCommun.eTouche3270.BACKTAB);
            AjtPaire(IBMCommun.eToucheMac.ArrowUp, IBMCommun.eTouche3270.UP);
            AjtPaire(IBMCommun.eToucheMac.ArrowUpShift, IBMCommun.eTouche3270.None);
            AjtPaire(IBMCommun.eToucheMac.ArrowDown, IBMCommun.eTouche3270.DOWN);
            AjtPaire(IBMCommun.eToucheMac.ArrowDownShift, IBMCommun.eTouche3270.None);
            AjtPaire(IBMCommun.eToucheMac.ArrowLeft, IBMCommun.eTouche3270.LEFT);
            AjtPaire(IBMCommun.eToucheMac.ArrowLeftShift, IBMCommun.eTouche3270.None);
            AjtPaire(IBMCommun.eToucheMac.ArrowRigth, IBMCommun.eTouche3270.RIGTH);
            AjtPaire(IBMCommun.eToucheMac.ArrowRigthShift, IBMCommun.eTouche3270.None);
            AjtPaire(IBMCommun.eToucheMac.F1, IBMCommun.eTouche3270.PF1);
            AjtPaire(IBMCommun.eToucheMac.F2, IBMCommun.eTouche3270.PF2);
            AjtPaire(IBMCommun.eToucheMac.F3, IBMCommun.eTouche3270.PF3);
            AjtPaire(IBMCommun.eToucheMac.F4, IBMCommun.eTouche3270.PF4);
            AjtPaire(IBMCommun.eToucheMac.F5, IBMCommun.eTouche3270.PF5);
            AjtPaire(IBMCommun.eToucheMac.F6, IBMCommun.eTouche3270.PF6);
            AjtPaire(IBMCommun.eToucheMac.F7, IBMCommun.eTouche3270.PF7);
            AjtPaire(IBMCommun.eToucheMac.F8, IBMCommun.eTouche3270.PF8);
            AjtPaire(IBMCommun.eToucheMac.F9, IBMCommun.eTouche3270.PF9);
            AjtPaire(IBMCommun.eToucheMac.F10, IBMCommun.eTouche3270.PF10);
            AjtPaire(IBMCommun.eToucheMac.F11, IBMCommun.eTouche3270.PF11);
            AjtPaire(IBMCommun.eToucheMac.F12, IBMCommun.eTouche3270.PF12);
            AjtPaire(IBMCommun.eToucheMac.F13, IBMCommun.eTouche3270.PF13);
            AjtPaire(IBMCommun.eToucheMac.F14, IBMCommun.eTouche3270.PF14);
            AjtPaire(IBMCommun.eToucheMac.F15, IBMCommun.eTouche3270.PF15);
            AjtPaire(IBMCommun.eToucheMac.F16, IBMCommun.eTouche3270.PF16);
            AjtPaire(IBMCommun.eToucheMac.F17, IBMCommun.eTouche3270.PF17);
            AjtPaire(IBMCommun.eToucheMac.F18, IBMCommun.eTouche3270.PF18);
            AjtPaire(IBMCommun.eToucheMac.F19, IBMCommun.eTouche3270.PF19);
            AjtPaire(IBMCommun.eToucheMac.F20, IBMCommun.eTouche3270.PF20);
            AjtPaire(IBMCommun.eToucheMac.F21, IBMCommun.eTouche3270.PF21);
            AjtPaire(IBMCommun.eToucheMac.F22, IBMCommun.eTouche3270.PF22);
            AjtPaire(IBMCommun.eToucheMac.F23, IBMCommun.eTouche3270.PF23);
            AjtPaire(IBMCommun.eToucheMac.F24, IBMCommun.eTouche3270.PF24);
            AjtPaire(IBMCommun.eToucheMac.F1Shift, IBMCommun.eTouche3270.DUP);
            AjtPaire(IBMCommun.eToucheMac.F2Shift, IBMCommun.eTouche3270.ATTN);
            AjtPaire(IBMCommun.eToucheMac.F3Shift, IBMCommun.eTouche3270.SYSREQ);
            AjtPaire(IBMCommun.eToucheMac.F1Option, IBMCommun.eTouche3270.PA1);
            AjtPaire(IBMCommun.eToucheMac.F2Option, IBMCommun.eTouche3270.PA2);
            AjtPaire(IBMCommun.eToucheMac.F3Option, IBMCommun.eTouche3270.PA3);
            return vResultKeymap;
        }

        /// <summary>
        /// Each proxy wraps a fresh TcpConnection. SOCKS4 and SOCKS4A share ProxySocks4 and differ
        /// only by the boolean flag. An unknown type throws NotSupportedException, which
        /// PerformConnexion turns into the failure message.
        /// </summary>
        private Connection SetupProxy()
        {
            switch (ProxyType)
            {
                case ProxyType.PROXY_TYPE_SOCKS4:
                    return new ProxySocks4(new TcpConnection(), mUpper, false);
                case ProxyType.PROXY_TYPE_SOCKS4A:
                    return new ProxySocks4(new TcpConnection(), mUpper, true);
                case ProxyType.PROXY_TYPE_SOCKS5:
                    return new ProxySocks5(new TcpConnection(), mUpper);
                case ProxyType.PROXY_TYPE_HTTP:
                    return new ProxyHttp(new TcpConnection(), mUpper);
                default:
                    throw new NotSupportedException("Unkown proxy type");
            }
        }

        /// <summary>
        /// The target host, port and address-family hint all come from mUpper. A null host is
        /// logged, shown on the terminal, and then thrown so that PerformConnexion stops before
        /// creating the handler.
        /// </summary>
        private async Task AsyncConnexion()
        {
            string hostname = mUpper.String((int)DoSetProperty.PROPERTY_CONNECTION);

            if (hostname == null)
            {
                mUpper.LogMessage("No host provided");
                Span<byte> msg = Encoding.Latin1.GetBytes("NO HOST PROVIDED.\r\n");
                mTerminal?.ParseData(msg);

                throw new ArgumentException();
            }

            var port = (int)mUpper.Value((int)DoSetProperty.PROPERTY_CONNECTION_PORT);
            var hint = (NetworkFamilyHint)(int)mUpper.Value((int)DoSetProperty.PROPERTY_NETWORK_FAMILY_HINT);

            if (mUpper.VerboseLevel > 0)
            {
                mUpper.LogVerbose($"Connecting to port: {port} ({hint})");
            }

            // mUpper.Cancel.Token is the token that Abort cancels, which lets an in-progress
            // connect be interrupted.
            await mConnexion.ConnectAsync(hostname, port, hint, mUpper.Cancel.Token);
        }

        public void Abort()
        {
            // This cancels only the connect attempt through the shared token; an established
            // session is ended with Disconnect.
            mUpper.Cancel.Cancel();
        }

        /// <summary>
        /// Returns at once; the connect runs on the thread pool, and its outcome is visible only in
        /// terminal output and logs.
        /// </summary>
        public void Connect()
        {
            mTerminal.Init();
            Task.Run(PerformConnexion);
        }

        public void Disconnect()
        {
            // If the connection is still in progress the handler does not exist yet, so only the
            // transport is torn down.
            if (mIbm3270 != null)
            {
                mIbm3270.mQuit = 1;
            }

            isQuit.Set(true);
            // The stream is reached before Close, which forgets it.
            mConnexion.Stream.Dispose();
            mConnexion.Close();
        }
    }
}
