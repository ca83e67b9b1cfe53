using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols
{
    /// <summary>
    /// Class used to open ports on a remote host.
    /// </summary>
    public sealed class PortKnockClient : IDisposable
    {
        /// <summary>
        /// Event raised when the port knocking is completed or a communication failure occurs.
        /// </summary>
        public event EventHandler? Completed;

        /// <summary>
        /// Log output events.
        /// </summary>
        public event LogEventHandler? Log;

        public PortKnockClient()
        {
            upper = new Upper(OnCallback);
            InternetProtocol = NetworkFamilyHint.IPV_ANY;
            Interval = 1000;
        }

        ~PortKnockClient ()
        {
            Dispose();
        }

        /// <summary>
        /// Gets the cause of the disconnection when an error is encountered or the connection is lost.
        /// </summary>
        public Exception? DisconnectionCause => upper.LastException;

        /// <summary>
        /// Gets or sets a network type.
        /// </summary>
        public NetworkFamilyHint InternetProtocol { get; set; }

        /// <summary>
        /// Gets or sets a knock interval TCP connections (in ms).
        /// </summary>
        public int Interval { get; set; }

        /// <summary>
        /// Gets or sets a host name.
        /// </summary>
        public string? Host { get; set; }

        /// <summary>
        /// Gets or sets the sequence of knock and the associated configuration.
        /// </summary>
        public Knock[] KnockSequence { get; set; }

        /// <summary>
        /// Gets or sets high verbosity for logs. The range goes from 0 to 9 (9 withbe the most verbose).
        /// </summary>
        public int VerboseLevel { get; set; }

        /// <summary>
        ///  Port type.
        /// </summary>
        public enum PortType
        {
            TCP = 0,
            UDP = 1
        }

        /// <summary>
        /// Knock configuration.
        /// </summary>
        public class Knock
        {
            /// <summary>
            /// Knock configuration.
            /// </summary>
            /// <param name="type">Knock type.</param>
            /// <param name="port">Port number.</param>
            public Knock(PortType type, int port)
            {
                Type = type;
                Port = port;
            }

            /// <summary>
            /// Gets or sets the knock port.
            /// </summary>
            public int Port { get; set; }

            /// <summary>
            /// Gets or sets the type of the knock.
            /// </summary>
            public PortType Type { get; set; }
        }

        /// <summary>
        /// Nothing to release, so the finalizer calling Dispose does no work.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Reads host, interval and address family back from the Upper slots written by Setup, not
        /// from the properties, so later property changes do not affect a run in progress.
        /// </summary>
        private async Task DoKnockAsync(Knock[] sequence)
        {
            try
            {
                if (upper.VerboseLevel > 0)
                {
                    upper.LogVerbose($"Starting Port Knocking, verbose level: {upper.VerboseLevel}");
                }

                string host = upper.String(2, 0) ?? string.Empty;

                if (string.IsNullOrEmpty(host))
                {
                    throw new ArgumentException("No host provided");
                }

                var ipVersion = (NetworkFamilyHint)(int)upper.Value(23, 0);
                IPAddress? ipAddress = await StringExtensions.GetIPAddressAsync(host, ipVersion);
                if (ipAddress is null)
                {
                    throw new SocketException((int)SocketError.HostNotFound);
                }

                if (upper.VerboseLevel > 0)
                {
                    string address = ipAddress.ToString();

                    if (host == address)
                    {
                        upper.LogVerbose($"Knock address: {host}");
                    } else
                    {
                        upper.LogVerbose($"Knock address: {host} ({address})");
                    }
                }

                // The wait after every knock, including the last, so Completed is raised at least
                // one interval after the final knock.
                int interval = (int)upper.Value(26, 0);

                foreach (var knock in sequence)
                {
                    Socket socket;

                    switch (knock.Type)
                    {
                        case PortType.TCP:
                            {
                                if (upper.VerboseLevel > 0)
                                {
                                    upper.LogVerbose($"Knock TCP: {knock.Port}");
                                }

                                socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                                // The connect is not awaited; only the SYN needs to reach the
                                // host, and the socket is disposed soon after whether or not it
                                // connected.
                                socket.ConnectAsync(ipAddress, knock.Port);

                                // Give it a chance to make a connection
                                await Task.Delay(1);
                                socket.Dispose();
                                break;
                            }
                        default:
                            {
                                if (upper.VerboseLevel > 0)
                                {
                                    upper.LogVerbose($"Knock UDP: {knock.Port}");
                                }

                                socket = new Socket(SocketType.Dgram, ProtocolType.Udp);
                                // An empty datagram is enough, since only its arrival at the port
                                // counts as the knock.
                                socket.SendToAsync(new ArraySegment<byte>(Array.Empty<byte>()), new IPEndPoint(ipAddress, knock.Port));

                                // Give it a chance to make a connection
                                await Task.Delay(1);
                                socket.Dispose();
                                break;
                            }
                    }

                    // Any knock type other than TCP falls to the UDP case above.
                    await Task.Delay(interval);
                }
            }
            catch (Exception e)
            {
                // Errors end the sequence early and are stored for DisconnectionCause; execution
                // still goes on to Connected below.
                upper.LogMessage(e.Message);
                upper.SendResult(e);
            }

            // Raised on success and failure alike, so Completed fires once per run either way;
            // check DisconnectionCause to tell them apart.
            upper.Connected();
        }

        public CompletionCode BeginKnock()
        {
            // An empty sequence returns SUCCESS without starting a run, so Completed is not raised
            // in that case.
            if ((KnockSequence is null) || (KnockSequence.Length == 0))
            {
                upper.LogMessage("Knock skipped: empty knock sequence");
                return CompletionCode.SUCCESS;
            }

            Setup(upper);
            // Runs in the background; the return value only means the run was started, and the
            // outcome comes through Completed.
            Task.Run(() => DoKnockAsync(KnockSequence));
            return CompletionCode.SUCCESS;
        }

        private void OnCallback(Callback args)
        {
            switch (args.MethodId)
            {
                case Callback.Method.LOG:
                    OnLog((CallbackLog)args);
                    break;
                case Callback.Method.CONNECTED:
                    // Connection completed for whatever reason
                    Completed?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        private void OnLog(CallbackLog logArgs)
        {
            Log?.Invoke(this, logArgs.Type, logArgs.Text);
        }

        private void Setup(Upper upper)
        {
            // Clear resets the slots and the stored exception from any earlier run before the new
            // values are written.
            upper.Clear();
            upper.SetString(2, Host);
            upper.SetValue(26, Interval);
            upper.SetValue(23, (int)InternetProtocol);
            upper.VerboseLevel = VerboseLevel;
        }

        private readonly Upper upper;
    }
}
