/*
 * Runs the sandboxed RDP executable and links it back to this process through a loopback RPC
 * server. Launch creates a server on a system-chosen port and registers an RDPServerProxy as the
 * object the child calls. It passes the port and a session ID on the command line, then waits up
 * to 20 seconds for the child to register. Server disconnections, server errors and process exit
 * all raise the same connection status callback. ClientProxy is built lazily from the server, so
 * it needs Launch to have run first.
 */
using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Daldevel.Rpc;
using Daldevel.Rpc.Rpc;
using Daldevel.Rpc.Serialization;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.NativeSessions;

using Server = Daldevel.Rpc.Rpc.Server;

internal class RDPProcess
{
    private const string DefaultExecutableName = "FreeRDPSandboxed";

    private readonly AutoResetEvent connectionWaitHandle = new(false);

    private readonly ExternalProcess process;

    private readonly object proxyCreationLock = new();

    private bool clientConnected;

    private IRDPClientProxy clientProxy;

    private string id;

    private Server server;

    public RDPProcess()
    {
        process = new ExternalProcess(DefaultExecutableName);
    }

    public IRDPClientProxy ClientProxy
    {
        get
        {
            lock (proxyCreationLock)
            {
                // The lock keeps two threads from building two proxies; before Launch, server is
                // null and this throws.
                clientProxy ??= server.InstanciateProxy<RDPClientProxyImplementation>();
            }

            return clientProxy;
        }
    }

    public bool Connected => process.Connected;

    public string ID
    {
        get
        {
            if (id != null)
            {
                return id;
            }

            // A Guid's 16 bytes encode to 24 Base64 characters ending in "==", so Substring(0, 22)
            // keeps all the data and drops the padding.
            string encoded = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            // Replacing "/" and "+" leaves only letters, digits, "_" and "-"; the same ID later
            // names the shared frame buffer.
            encoded = encoded.Replace("/", "_").Replace("+", "-");
            id = encoded.Substring(0, 22);
            return id;
        }
    }

    public ExternalProcess.ConnectionStatusChangeCallback OnConnectionStatusChangeCallback
    {
        set => process.OnConnectionStatusChanged = value;
    }

    public RDPServerProxy ServerProxy { get; private set; }

    public bool Launch()
    {
        ReleaseServer();
        // Port 0 lets the operating system pick a free port, which is read back from server.Port
        // below.
        server = new Server(new TcpServerSettings(IPAddress.Loopback, 0, null), false, null);

        ServerProxy = new RDPServerProxy();
        server.RegisterCallee(ServerProxy);

        // Produces an argument such as "53012 " followed by the 22-character ID.
        var argument = server.Port.ToString(CultureInfo.InvariantCulture) + " " + ID;

        // The AutoResetEvent stays set if the child registers before WaitOne starts, so an early
        // registration is not lost.
        server.OnRegister += (serverobj, data) =>
                             {
                                 clientConnected = true;
                                 connectionWaitHandle.Set();
                             };

        server.OnDisconnection += server1 => { process.OnConnectionStatusChanged?.Invoke(this, EventArgs.Empty); };

        server.OnError += (client, message) =>
                          {
                              LogManager.LogDebug("RDP IPC: " + message, DebugLevel.Error);
                              process.OnConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
                          };

        var launched = process.Start(argument);

        if (!launched)
        {
            ReleaseServer();
            return false;
        }

        // The wait's own return value is ignored; clientConnected alone decides success.
        connectionWaitHandle.WaitOne(TimeSpan.FromSeconds(20));
        Thread.Sleep(50);

        // On timeout the child is killed and the server released, so a failed Launch leaves
        // nothing running.
        if (!clientConnected)
        {
            process.Stop();
            ReleaseServer();
        }

        return clientConnected;
    }

    private void ReleaseServer()
    {
        ((object)server as IDisposable)?.Dispose();
    }

    public void Stop()
    {
        process?.Stop();
    }
}
