/*
 * Builds and starts a jetsocat process in jmux-proxy mode, which connects to the gateway's
 * jet/jmux websocket endpoint and opens local listeners that tunnel through it. The fluent methods
 * WithToken, WithListener, WithListeners and HideWindow store state on the instance. RunJmuxProxy
 * must come last, turning that state into command-line arguments and launching the process.
 * InitListeners copies the registered listeners and replaces port 0 with free loopback ports found
 * by FindFreeTcpPort, so the originals stay reusable. The result is a Jetsocat that wraps the
 * started process, the resolved listeners, and the session and gateway IDs taken from the token.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager.Managers;
using Services.Helpers;
using TerminalHelper = Services.Helpers.TerminalHelper;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class JetsocatRunner
    {
        private readonly Uri gatewayUrl;
        /// <summary>
        /// Listeners as registered, possibly on port 0; only the resolved copies made by
        /// InitListeners reach jetsocat.
        /// </summary>
        private readonly List<JetsocatListener> listeners = new();
        /// <summary>
        /// Set from the token and used as the forward target for listeners with no Target of their
        /// own; it stays null when WithToken is not called or the token has none.
        /// </summary>
        private string primaryDestination;
        private string token;
        /// <summary>
        /// Both IDs stay Guid.Empty unless WithToken is called, and they are passed unchanged to
        /// the Jetsocat result.
        /// </summary>
        private Guid gatewayId = Guid.Empty;
        /// <summary>
        /// Defaults to true, so the process runs with no console window and without the --log-term
        /// flag.
        /// </summary>
        private bool hideWindow = true;
        private Guid sessionId = Guid.Empty;

        public JetsocatRunner(Uri gatewayUrl)
        {
            this.gatewayUrl = gatewayUrl;
        }

        public JetsocatRunner HideWindow(bool createNoWindow)
        {
            this.hideWindow = createNoWindow;
            return this;
        }

        public Jetsocat RunJmuxProxy()
        {
            // The executable is looked up by bare name in the runtimes directory from
            // NativeHelper, with no extension appended.
            var jetsocatPath = Path.Combine(NativeHelper.GetRuntimesDirectory(), "jetsocat");

            // Works on resolved copies, so each run of this builder gets fresh free ports for
            // listeners registered on port 0.
            var actualListeners = InitListeners(this.listeners.ToArray());

            var jetsocatArgs = new List<string>
            {
                "jmux-proxy",
                "--watch-parent",
            };

            // build the websocket URL to the jmux proxy
            var protocol = gatewayUrl.Scheme switch
            {
                "http" => "ws",
                "https" => "wss",
                _ => "ws",
            };
            // Example: an https gateway with path /base becomes wss on the same host and port with
            // path /base/jet/jmux. The trailing-slash check keeps a root path from gaining a
            // double slash.
            var jmuxProxyUrl = new UriBuilder(protocol, gatewayUrl.Host, gatewayUrl.Port, gatewayUrl.AbsolutePath);
            if (!jmuxProxyUrl.Path.EndsWith('/')) { jmuxProxyUrl.Path += "/";}
            jmuxProxyUrl.Path += "jet/jmux";

            if (!string.IsNullOrEmpty(this.token))
            {
                // Only scheme, host, port and path are copied from the gateway URL, so the token
                // is the sole query parameter, and with no token there is no query at all.
                jmuxProxyUrl.Query = "token=" + this.token;
            }

            // Quoted because the arguments are later joined with spaces into a single command
            // line.
            jetsocatArgs.Add($"\"{jmuxProxyUrl}\"");

            foreach (var listener in actualListeners)
            {
                // Each listener adds one argument naming its mode and resolved bind address;
                // Forward also appends its target after a slash.
                switch (listener.Mode)
                {
                    case JetsocatListenerMode.Socks5:
                        jetsocatArgs.Add("socks5-listen://" + listener.BindAddr);
                        break;
                    case JetsocatListenerMode.Http:
                        jetsocatArgs.Add("http-listen://" + listener.BindAddr);
                        break;
                    case JetsocatListenerMode.Forward:

                        string target;
                        if (string.IsNullOrEmpty(listener.Target))
                        {
                            // We then use the primary destination to forward the TCP stream.

                            if (this.primaryDestination is null)
                            {
                                LogManager.LogDebug("Primary destination required, but not available, jetsocat will probably fail (this is likely a bug).", DebugLevel.Normal);
                                target = string.Empty;
                            }
                            else
                            {
                                Uri uri;
                                try
                                {
                                    // A value such as "host:3389" may parse as a URI with "host"
                                    // as its scheme and no host, so it is parsed again with a tcp
                                    // scheme; the catch covers strings that cannot be parsed at all.
                                    uri = new Uri(this.primaryDestination);
                                    if (string.IsNullOrEmpty(uri.Host))
                                    {
                                        uri = new Uri("tcp://" + this.primaryDestination);
                                    }
                                }
                                catch (UriFormatException)
                                {
                                    uri = new Uri("tcp://" + this.primaryDestination);
                                }

                                // Schemes such as tcp have no default port, so a destination
                                // without an explicit port arrives here with -1 and the target
                                // becomes the bare host.
                                if (uri.Port == -1)
                                {
                                    LogManager.LogDebug("Primary destination is missing the target port, jetsocat will probably fail (this is likely a bug).", DebugLevel.Normal);
                                    target = uri.Host;
                                }
                                else
                                {
                                    target = $"{uri.Host}:{uri.Port}";
                                }
                            }
                        }
                        else
                        {
                            target = listener.Target;
                        }

                        jetsocatArgs.Add("tcp-listen://" + listener.BindAddr + "/" + target);

                        break;
                    default:
                        // Other modes add no argument, yet the listener stays in the resolved
                        // array handed to Jetsocat.
                        continue;
                }
            }

            // Only a visible window gets jetsocat's terminal logging flag.
            if (!this.hideWindow)
            {
                jetsocatArgs.Add("--log-term");
            }

            var jetsocatStartInfo = new ProcessStartInfo(jetsocatPath)
            {
                Arguments = string.Join(" ", jetsocatArgs),
                UseShellExecute = false,
                RedirectStandardOutput = false,
                CreateNoWindow = this.hideWindow,
            };

            if (!this.hideWindow)
            {
                // Only when the window is visible is the start info passed through
                // TerminalHelper.ToExternalStartInfo before the process starts.
                TerminalHelper.ToExternalStartInfo(jetsocatStartInfo, null, false);
            }

            // The returned Jetsocat receives the resolved listeners, not the registered ones.
            return new Jetsocat(Process.Start(jetsocatStartInfo), actualListeners, this.sessionId, this.gatewayId);
        }

        public JetsocatRunner WithListener(JetsocatListener listener)
        {
            this.listeners.Add(listener);
            return this;
        }

        public JetsocatRunner WithListeners(IEnumerable<JetsocatListener> listenersToAdd)
        {
            this.listeners.AddRange(listenersToAdd);
            return this;
        }

        /// <summary>
        /// Copies four fields from the token and overwrites any earlier values; a null token throws
        /// NullReferenceException.
        /// </summary>
        public JetsocatRunner WithToken(DaldevelGatewayToken authToken)
        {
            this.token = authToken.Token;
            this.sessionId = authToken.SessionID;
            this.gatewayId = authToken.GatewayID;
            this.primaryDestination = authToken.PrimaryDestination;
            return this;
        }

        /// <summary>
        /// Copies of the listeners with their bind addresses resolved: a listener on port 0 gets a free
        /// loopback port. The given listeners keep port 0, letting a later run pick fresh ports.
        /// </summary>
        public static JetsocatListener[] InitListeners(JetsocatListener[] listeners)
        {
            // Null input is treated as empty, which opens no sockets and returns an empty array.
            listeners ??= Array.Empty<JetsocatListener>();

            // One free port is found for every listener, including those with a fixed port, whose
            // found port then goes unused.
            var freeTcpPorts = FindFreeTcpPort(listeners.Length);

            var actualListeners = new JetsocatListener[listeners.Length];
            for (var i = 0; i < listeners.Length; i++)
            {
                actualListeners[i] = listeners[i].Clone();

                // Example: host H on port 0 with free port 50123 gives H:50123, while host H on
                // port 3389 keeps H:3389.
                var bindAddrPort = listeners[i].BindAddrPort == 0 ? freeTcpPorts[i] : listeners[i].BindAddrPort;
                actualListeners[i].BindAddr = $"{listeners[i].BindAddrHost}:{bindAddrPort}";
            }

            return actualListeners;
        }

        /// <summary>
        /// Keeps all n sockets open until every port has been read, so the operating system cannot
        /// hand out the same port twice in one call. The sockets are then stopped before returning,
        /// which leaves the ports free for jetsocat to bind.
        /// </summary>
        private static int[] FindFreeTcpPort(int n)
        {
            var listeners = new TcpListener[n];
            var ports = new int[n];
            for (var i = 0; i < n; i++)
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                ports[i] = ((IPEndPoint)l.LocalEndpoint).Port;
                listeners[i] = l;
            }

            for (var i = 0; i < n; i++)
            {
                listeners[i].Stop();
            }

            return ports;
        }
    }
}
