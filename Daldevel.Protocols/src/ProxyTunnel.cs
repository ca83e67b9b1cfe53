using System;
using System.Threading.Tasks;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    public class ProxyTunnel : IDisposable
    {
        public enum State
        {
            Idle,
            Connecting,
            Connected
        }

        /// <summary>
        /// Completed fires once per Connect: SUCCESS when the tunnel is up, or FAIL when it ends
        /// while still connecting.
        /// </summary>
        public event CompletedHandler? Completed;
        public event EventHandler? Disconnected;
        public event InteractiveHandler? Interactive;
        public event LogEventHandler? Log;
        public event SshServerAuthenticationHandler? SshServerAuthentication;

        public ProxyTunnel()
        {
            upper = new Upper(OnCallback);
            TransferBufferSize = 50000;
            state = State.Idle;
        }

        public State ConnectionState => state;

        /// <summary>
        /// Gets the cause of the disconnection when an error is encountered or the connection is lost.
        /// </summary>
        public Exception? DisconnectionCause => upper.LastException;

        /// <summary>
        /// Gets or sets the SSH host to connect to.
        /// </summary>
        public string? Host { get; set; }

        /// <summary>
        /// Gets or sets the local host to bind to the forwarding.
        /// </summary>
        public string LocalHost { get; set; }

        /// <summary>
        /// Gets or sets the local port to bind to the forwarding.
        /// </summary>
        public int LocalPort
        {
            get => localPort;
            set
            {
                // Changes are ignored unless the tunnel is idle; once connected, localPort is
                // replaced by the port the core actually bound.
                if (state == State.Idle)
                {
                    localPort = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the password to use in SSH password authentication scenarios.
        /// </summary>
        public SecretString? Password { get; set; }

        /// <summary>
        /// Gets or sets the port of the SSH connection.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the proxy host when proxying SSH connection.
        /// </summary>
        public string? ProxyHost { get; set; }

        /// <summary>
        /// Gets or sets the proxy password when proxying SSH connection.
        /// </summary>
        public SecretString? ProxyPassword { get; set; }

        /// <summary>
        /// Gets or sets the proxy port when proxying SSH connection.
        /// </summary>
        public int ProxyPort { get; set; }

        /// <summary>
        /// Gets or sets the resolve location when using proxy.
        /// </summary>
        public ProxyResolveHint ProxyResolveHint { get; set; }

        /// <summary>
        /// Gets or sets the proxy type when proxying SSH connection.
        /// </summary>
        public ProxyType ProxyType { get; set; }

        /// <summary>
        /// Gets or sets the proxy user when proxying SSH connection.
        /// </summary>
        public string? ProxyUser { get; set; }

        /// <summary>
        /// Gets or sets the SSH certificate data when performing SSH certificate management.
        /// </summary>
        public string? SshCertificateData { get; set; }

        /// <summary>
        /// Gets or sets the SSH key data when performing SSH public key management.
        /// </summary>
        public string? SshKeyData { get; set; }

        /// <summary>
        /// Gets or sets the SSH key password to use when performing public key authentication.
        /// </summary>
        public SecretString? SshKeyPassword { get; set; }

        /// <summary>
        /// Gets or sets the SSH key path when performing public key authentication.
        /// </summary>
        public string? SshKeyPath { get; set; }

        /// <summary>
        /// Gets or sets the transfer buffer size. The recommanded size is 50000 bytes.
        /// </summary>
        public int TransferBufferSize { get; set; }

        /// <summary>
        /// Gets or sets the SSH user name.
        /// </summary>
        public string? User { get; set; }

        /// <summary>
        /// Enables debug output.
        /// </summary>
        public bool Verbose { get; set; }

        public CompletionCode Connect()
        {
            // Only one session at a time; a tunnel that is connecting or connected must reach Idle
            // through the disconnect callback before Connect works again.
            if (state != State.Idle)
            {
                return CompletionCode.FAIL_ALREADY_CONNECTED;
            }

            core = new ProxyTunnelCore(upper);
            // Setup must run after the core is created and before the session task starts, because
            // the session reads its configuration from upper.
            Setup(upper);

            state = State.Connecting;
            // The session runs in the background; Connect returns before any connection attempt
            // has been made.
            Task.Run(core.DoSessionAsync); 

            return CompletionCode.SUCCESS;
        }

        public void Disconnect()
        {
            if (state == State.Idle)
            {
                return;
            }

            // A graceful cancel is requested first, and a hard cancel follows 500 ms later if the
            // session has not ended by then.
            upper.Graceful.Cancel();
            upper.Cancel.CancelAfter(500);
        }

        public void Dispose()
        {
        }

        private void OnCallback(Callback args)
        {
            switch (args.MethodId)
            {
                case Callback.Method.CONNECTED:
                    OnConnected();
                    break;
                case Callback.Method.DISCONNECTED:
                    OnDisconnected();
                    break;
                case Callback.Method.LOG:
                    if (args is CallbackLog logArgs)
                    {
                        OnLog(logArgs.Type, logArgs.Text);
                    }
                    break;
                case Callback.Method.SSH_SERVER_AUTHENTICATION:
                    if (args is CallbackSshServerAuthentication ssaArgs)
                    {
                        // The handler's response is written back into the callback arguments so
                        // the session can act on it.
                        ssaArgs.Response = OnSshServerAuthentication(ssaArgs.Code, ssaArgs.FingerPrint);
                    }
                    break;
                case Callback.Method.INTERACTIVE:
                    OnInteractive(((CallbackInteractive)args).Interactive);
                    break;
            }
        }

        private void OnConnected()
        {
            state = State.Connected;
            // Reads the port the core actually bound, which can differ from the one requested, for
            // example when 0 was requested.
            localPort = core!.LocalPort;
            Completed?.Invoke(this, CompletionCode.SUCCESS);
        }

        private void OnDisconnected()
        {
            if (state == State.Connecting)
            {
                // Wait for the first call before destroying the core
                Completed?.Invoke(this, CompletionCode.FAIL);
            }

            // Dropping the core here lets a new Connect create a fresh one; Disconnected is raised
            // on every session end, after a failed connect too.
            state = State.Idle;
            core = null;

            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        private void OnInteractive(Interactive interactive)
        {
            Interactive?.Invoke(this, interactive);
        }

        private void OnLog(LogType logType, string text)
        {
            Log?.Invoke(this, logType, text);
        }

        private SshServerAuthenticationResponse OnSshServerAuthentication(SshServerAuthenticationCode code, string fingerPrint)
        {
            if (SshServerAuthentication is not null)
            {
                return SshServerAuthentication(this, code, fingerPrint);
            }
            else
            {
                // By default, abort is the more secured setting
                return SshServerAuthenticationResponse.SSH_SERVER_AUTHENTICATION_ABORT;
            }
        }

        private void Setup(Upper upper)
        {
            upper.Clear();
            // The SSH proxy negotiates from the default algorithm lists, as the other clients do.
            upper.SetSshAlgorithms(new SshAlgorithms());
            upper.SetString(2, Host);
            upper.SetString(11, LocalHost);
            upper.SetString(5, ProxyHost);
            upper.SetString(7, ProxyPassword);
            upper.SetString(59, SshCertificateData);
            upper.SetString(22, SshKeyData);
            upper.SetString(6, ProxyUser);
            upper.SetString(24, SshKeyPassword);
            upper.SetString(23, SshKeyPath);
            upper.SetString(1, User);
            upper.SetValue(15, LocalPort);
            upper.SetValue(1, Port);
            upper.SetValue(2, ProxyPort);
            // The enum values are passed as numbers, so the slot order in Setup has to match what
            // ProxyTunnelCore reads back.
            upper.SetValue(4, (long)ProxyResolveHint);
            upper.SetValue(3, (long)ProxyType);
            upper.VerboseLevel = Verbose ? 1 : 0;
        }

        private readonly Upper upper;
        private ProxyTunnelCore? core;
        private int localPort;
        private State state;
    }
}
