/*
 * Opens the network connection for a 5250 session and then builds the IBM5250 protocol handler on
 * top of the resulting stream. Connect initialises the terminal and runs PerformConnexion on the
 * thread pool. PerformConnexion picks a direct TCP connection or a proxy from settings read
 * through Upper, and wraps it in one ProxySsh layer for each jump host entry it finds. It awaits
 * AsyncConnexion, and only then creates Ibm5250 and hands it the keymap. Any exception along that
 * path becomes a failure message written into the terminal. Abort and the connect share the
 * Upper.Cancel token.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using System.Net.Mime;
using System.Threading.Tasks;
using Version = System.Version;

namespace Daldevel.Protocols.Core
{
    internal class IBM5250Client
    {
        /// <summary>
        /// Receives the Latin-1 failure message when a connect fails.
        /// </summary>
        private readonly Terminal Terminal;
        /// <summary>
        /// Supplies numbered settings through Value and String, logging, the verbosity level and
        /// the cancellation source.
        /// </summary>
        private readonly Upper Upper;

        /// <summary>
        /// Stays null until a connect succeeds, which is why Disconnect tests it.
        /// </summary>
        public IBM5250 Ibm5250;
        
        /// <summary>
        /// Indexed by eToucheMac value. It is null until the first successful connect and is then
        /// kept for later connects, because ??= only assigns when it is null.
        /// </summary>
        private IBMCommun.eTouche5250[] Keymap;

        /// <summary>
        /// The instance made in the constructor is replaced at the start of every PerformConnexion,
        /// before anything connects.
        /// </summary>
        public Connection Connexion;
        /// <summary>
        /// SetupProxy switches on this field, so PerformConnexion must assign it before calling
        /// SetupProxy.
        /// </summary>
        private ProxyType ProxyType;
        private readonly AsyncEvent<bool> isQuit = new();
        public string HostAdresse = string.Empty;
        public UInt16 Port = 22;

        public IBM5250Client(Terminal pTerminal, Upper pUpper)
        {
            this.Upper = pUpper;
            this.Terminal = pTerminal;
            Connexion = new TcpConnection();

            Ibm5250 = null;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or observe its exceptions; the catch
        /// block below is where every failure ends up.
        /// </summary>
        public async void PerformConnexion()
        {
            try
            {
                if (Upper.VerboseLevel > 0)
                    Upper.LogVerbose("Initiate connection");

                ProxyType = (ProxyType)Upper.Value(3);
                if (ProxyType == Daldevel.Protocols.ProxyType.PROXY_TYPE_NONE)
                {
                    // Timeout and KeepAlive are applied only on this direct path; SetupProxy
                    // builds its inner TcpConnection with neither set.
                    Connexion = new TcpConnection()
                    {
                        Timeout = (int)Upper.Value(14),
                        KeepAlive = Upper.Value(25) != 0
                    };
                }
                else
                {
                    if (Upper.VerboseLevel > 0)
                        Upper.LogVerbose($"Using proxy type: {ProxyType}");

                    Connexion = SetupProxy();
                }

                // Each entry found wraps the current connection. For example, if the first two
                // lookups return a host and the third returns null, two ProxySsh layers are built
                // with indexes 0 and 1, and the index 1 layer is outermost.
                var vJumpHost = Upper.String(28);
                int vJumpHostIndex = 0;
                while (vJumpHost != null)
                {
                    if (Upper.VerboseLevel > 0)
                    {
                        // The port is read here only so it can be logged.
                        var vJumpHostPort = (int)Upper.Value(24, vJumpHostIndex);
                        Upper.LogVerbose($"Using jump host: {vJumpHost}:{vJumpHostPort}, {vJumpHostIndex}");
                    }

                    Connexion = new ProxySsh(Connexion, Upper, vJumpHostIndex);
                    vJumpHostIndex++;
                    vJumpHost = Upper.String(28, vJumpHostIndex);
                }

                // The stream is used only after this await, so the handler is never built over an
                // unconnected stream.
                await AsyncConnexion();

                Ibm5250 = new IBM5250(Terminal, Upper, Connexion.Stream);

                Keymap ??= DefaultKeymap();
                Ibm5250.PerformKeymapInitialisation(Keymap);
            }
            catch
            {
                var ErreurConnexion = Encoding.Latin1.GetBytes("CONNEXION FAILED!\r\n");
                // The null-conditional call drops the message if no terminal was supplied.
                Terminal?.ParseData(ErreurConnexion);
            }
        }
        /// <summary>
        /// The array has MaxEnum slots, so every eToucheMac value has one. Slots that are never
        /// assigned keep the default value 0, which is None. Begin and Home both give HOME.
        /// </summary>
        private static IBMCommun.eTouche5250[] DefaultKeymap()
        {
            var vResultKeymap = new IBMCommun.eTouche5250[(int)IBMCommun.eToucheMac.MaxEnum];

            void AjtPaire(IBMCommun.eToucheMac pMac, IBMCommun.eTouche5250 p5250)
            {
                vResultKeymap[(int)pMac] = p5250;
            }
            AjtPaire(IBMCommun.eToucheMac.Backspace, IBMCommun.eTouche5250.LEFTDELETE);
            AjtPaire(IBMCommun.eToucheMac.Begin, IBMCommun.eTouche5250.HOME);
            AjtPaire(IBMCommun.eToucheMac.Delete, IBMCommun.eTouche5250.DELETE);
            AjtPaire(IBMCommun.eToucheMac.DeleteShift, IBMCommun.eTouche5250.ERASEINPUT);
            AjtPaire(IBMCommun.eToucheMac.DeleteOption, IBMCommun.eTouche5250.ERASEEOF);
            AjtPaire(IBMCommun.eToucheMac.DeleteControl, IBMCommun.eTouche5250.ERASEALLINPUTS);
            AjtPaire(IBMCommun.eToucheMac.End, IBMCommun.eTouche5250.END);
            AjtPaire(IBMCommun.eToucheMac.Enter, IBMCommun.eTouche5250.ENTER);
            AjtPaire(IBMCommun.eToucheMac.EnterShift, IBMCommun.eTouche5250.NEWLINE);
            AjtPaire(IBMCommun.eToucheMac.Esc, IBMCommun.eTouche5250.CLEAR);
            AjtPaire(IBMCommun.eToucheMac.Help, IBMCommun.eTouche5250.HELP);
            AjtPaire(IBMCommun.eToucheMac.Home, IBMCommun.eTouche5250.HOME);
            AjtPaire(IBMCommun.eToucheMac.Insert, IBMCommun.eTouche5250.INSERT);
            AjtPaire(IBMCommun.eToucheMac.PageDown, IBMCommun.eTouche5250.ROLLDOWN);
            AjtPaire(IBMCommun.eToucheMac.PageUp, IBMCommun.eTouche5250.ROLLUP);
            AjtPaire(IBMCommun.eToucheMac.Tab, IBMCommun.eTouche5250.TAB);
            AjtPaire(IBMCommun.eToucheMac.TabShift, IBMCommun.eTouche5250.BACKTAB);
            // Explicit None entries behave the same as slots that are never assigned.
            AjtPaire(IBMCommun.eToucheMac.TabOption, IBMCommun.eTouche5250.None);
            AjtPaire(IBMCommun.eToucheMac.ArrowUp, IBMCommun.eTouche5250.UP);
            AjtPaire(IBMCommun.eToucheMac.ArrowUpShift, IBMCommun.eTouche5250.None);
            AjtPaire(IBMCommun.eToucheMac.ArrowDown, IBMCommun.eTouche5250.DOWN);
            AjtPaire(IBMCommun.eToucheMac.ArrowDownShift, IBMCommun.eTouche5250.None);
            AjtPaire(IBMCommun.eToucheMac.ArrowLeft, IBMCommun.eTouche5250.LEFT);
            AjtPaire(IBMCommun.eToucheMac.ArrowLeftShift, IBMCommun.eTouche5250.None);
            AjtPaire(IBMCommun.eToucheMac.ArrowRigth, IBMCommun.eTouche5250.RIGTH);
            AjtPaire(IBMCommun.eToucheMac.ArrowRigthShift, IBMCommun.eTouche5250.None);
            AjtPaire(IBMCommun.eToucheMac.F1, IBMCommun.eTouche5250.PF1);
            AjtPaire(IBMCommun.eToucheMac.F2, IBMCommun.eTouche5250.PF2);
            AjtPaire(IBMCommun.eToucheMac.F3, IBMCommun.eTouche5250.PF3);
            AjtPaire(IBMCommun.eToucheMac.F4, IBMCommun.eTouche5250.PF4);
            AjtPaire(IBMCommun.eToucheMac.F5, IBMCommun.eTouche5250.PF5);
            AjtPaire(IBMCommun.eToucheMac.F6, IBMCommun.eTouche5250.PF6);
            AjtPaire(IBMCommun.eToucheMac.F7, IBMCommun.eTouche5250.PF7);
            AjtPaire(IBMCommun.eToucheMac.F8, IBMCommun.eTouche5250.PF8);
            AjtPaire(IBMCommun.eToucheMac.F9, IBMCommun.eTouche5250.PF9);
            AjtPaire(IBMCommun.eToucheMac.F10, IBMCommun.eTouche5250.PF10);
            AjtPaire(IBMCommun.eToucheMac.F11, IBMCommun.eTouche5250.PF11);
            AjtPaire(IBMCommun.eToucheMac.F12, IBMCommun.eTouche5250.PF12);
            AjtPaire(IBMCommun.eToucheMac.F13, IBMCommun.eTouche5250.PF13);
            AjtPaire(IBMCommun.eToucheMac.F14, IBMCommun.eTouche5250.PF14);
            AjtPaire(IBMCommun.eToucheMac.F15, IBMCommun.eTouche5250.PF15);
            AjtPaire(IBMCommun.eToucheMac.F16, IBMCommun.eTouche5250.PF16);
            AjtPaire(IBMCommun.eToucheMac.F17, IBMCommun.eTouche5250.PF17);
            AjtPaire(IBMCommun.eToucheMac.F18, IBMCommun.eTouche5250.PF18);
            AjtPaire(IBMCommun.eToucheMac.F19, IBMCommun.eTouche5250.PF19);
            AjtPaire(IBMCommun.eToucheMac.F20, IBMCommun.eTouche5250.PF20);
            AjtPaire(IBMCommun.eToucheMac.F21, IBMCommun.eTouche5250.PF21);
            AjtPaire(IBMCommun.eToucheMac.F22, IBMCommun.eTouche5250.PF22);
            AjtPaire(IBMCommun.eToucheMac.F23, IBMCommun.eTouche5250.PF23);
            AjtPaire(IBMCommun.eToucheMac.F24, IBMCommun.eTouche5250.PF24);
            // Only Shift+F1 to F3 and Option+F1 to F3 get functions: DUP, ATTN and SYSREQ, then
            // PA1 to PA3. The other Shift, Option and Control keys stay None.
            AjtPaire(IBMCommun.eToucheMac.F1Shift, IBMCommun.eTouche5250.DUP);
            AjtPaire(IBMCommun.eToucheMac.F2Shift, IBMCommun.eTouche5250.ATTN);
            AjtPaire(IBMCommun.eToucheMac.F3Shift, IBMCommun.eTouche5250.SYSREQ);
            AjtPaire(IBMCommun.eToucheMac.F1Option, IBMCommun.eTouche5250.PA1);
            AjtPaire(IBMCommun.eToucheMac.F2Option, IBMCommun.eTouche5250.PA2);
            AjtPaire(IBMCommun.eToucheMac.F3Option, IBMCommun.eTouche5250.PA3);
            return vResultKeymap;
        }
        /// <summary>
        /// Each proxy wraps a new TcpConnection. SOCKS4 and SOCKS4A use the same class and differ
        /// only in the boolean flag. PROXY_TYPE_NONE and unknown values throw, which
        /// PerformConnexion turns into the failure message.
        /// </summary>
        private Connection SetupProxy()
        {
            switch (ProxyType)
            {
                case ProxyType.PROXY_TYPE_SOCKS4:
                    return new ProxySocks4(new TcpConnection(), Upper, false);
                case ProxyType.PROXY_TYPE_SOCKS4A:
                    return new ProxySocks4(new TcpConnection(), Upper, true);
                case ProxyType.PROXY_TYPE_SOCKS5:
                    return new ProxySocks5(new TcpConnection(), Upper);
                case ProxyType.PROXY_TYPE_HTTP:
                    return new ProxyHttp(new TcpConnection(), Upper);
                case ProxyType.PROXY_TYPE_NONE:
                default:
                    throw new NotSupportedException("Unsupported proxy type");
            }   
        }
        /// <summary>
        /// A missing host is logged and then thrown as an ArgumentException. Port and network
        /// family hint come from numbered settings. The Upper.Cancel token lets Abort interrupt a
        /// pending connect.
        /// </summary>
        private async Task AsyncConnexion()
        {
            var vHost = Upper.String(2);
            if (vHost is null)
            {
                Upper.LogMessage("No host provided");
                throw new ArgumentException();
            }

            var vPort = (int)Upper.Value(1);
            var vNetworkFamilyHint = (NetworkFamilyHint)(int)Upper.Value(23);

            if (Upper.VerboseLevel > 0)
                Upper.LogVerbose($"Connecting to port: {vPort} ({vNetworkFamilyHint})");

            await Connexion.ConnectAsync(vHost, vPort, vNetworkFamilyHint, Upper.Cancel.Token);
        }

        public void Abort() => Upper.Cancel.Cancel();

        /// <summary>
        /// Terminal.Init runs synchronously before the background work starts, so the terminal is
        /// ready for a failure message. Since PerformConnexion is async void, the discarded task
        /// completes at its first await, not when the connection finishes.
        /// </summary>
        public void Connect()
        {
            Terminal.Init();

            _ = Task.Run(PerformConnexion);
        }

        /// <summary>
        /// Before a connect succeeds there is no handler, so only isQuit is set.
        /// </summary>
        public void Disconnect()
        {
            if(Ibm5250 != null)
                Ibm5250.mQuit = 1;
            
            isQuit.Set(true);
        }
    }
}
