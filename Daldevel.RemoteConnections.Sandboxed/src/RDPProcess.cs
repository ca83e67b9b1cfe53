/*
 * Starts the sandboxed FreeRDP helper app as a child process and sets up Distributed Objects
 * connections in both directions. Launch vends an RDMProxy under a name built from a random ID,
 * then starts the helper with that ID and this process's PID. It waits up to 20 seconds for the
 * client-connected callback before looking up the proxy vended under a second ID-based name. When
 * the child exits, the server connection is shut down and the owner's callback runs. Stop asks the
 * child to stop, then force-kills it three seconds later if it is still present.
 */
namespace Daldevel.RemoteConnections
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using Daldevel.FreeRDP.Wrapper;
    using Foundation;

    internal class RDPProcess : NSObject
    {
        private const string EXECUTABLE_NAME = "FreeRDPSandboxed";

        /// <summary>
        /// Set by OnClientConnected so that Launch can block until the callback arrives. Auto-reset
        /// means each Set releases one waiting call.
        /// </summary>
        private readonly AutoResetEvent connectionWaitHandle = new AutoResetEvent(false);
        private readonly ExternalProcess process;
        private bool clientConnected;
        private string id;
        private int processID = -1;
        private NSConnection server;

        /// <summary>
        /// A non-empty override directory replaces the app bundle's Contents/Frameworks folder as
        /// the base. Either way, the path inside the helper .app bundle is appended to that base.
        /// </summary>
        public RDPProcess(string overridePath)
        {
            string executablePath;

            if (!string.IsNullOrEmpty(overridePath))
            {
                executablePath = System.IO.Path.Combine(overridePath, this.ExecutablePath);
            }
            else
            {
                executablePath = System.IO.Path.Combine(NSBundle.MainBundle.BundlePath, "Contents", "Frameworks", this.ExecutablePath);
            }

            this.process = new ExternalProcess(executablePath);
            this.process.OnConnectionStatusChanged = OnConnectionStatusChanged;
        }

        public bool Connected
        {
            get
            {
                return this.process.Connected;
            }
        }

        /// <summary>
        /// Created on first use and then cached, so the server name, the launch argument and the
        /// proxy name in one instance all share it. A GUID's 16 bytes encode to 24 Base64
        /// characters ending in "==", so taking 22 drops exactly that padding.
        /// </summary>
        public string ID
        {
            get
            {
                if (this.id != null)
                {
                    return this.id;
                }

                string base64id = Convert.ToBase64String(Guid.NewGuid().ToByteArray());

                // Avoids invalid characters in connection names
                base64id = base64id.Replace("/", "_").Replace("+", "-");
                this.id = base64id.Substring(0, 22);

                return this.id;
            }
        }

        public ExternalProcess.ConnectionStatusChangeCallback OnConnectionStatusChangeCallback { get; set; }

        public RDMProxy RDMProxy { get; private set; }

        public RDPProxyImplementation RDPProxy { get; private set; }

        private string ExecutablePath
        {
            get
            {
                return "FreeRDPSandboxed.app/Contents/MacOS/FreeRDPSandboxed";
            }
        }

        public bool Launch()
        {
            // A new port with a null send port sets up this side as the server.
            this.server = NSConnection.Create(NSPort.Create(), (NSPort)null);

            this.RDMProxy = new RDMProxy();

            this.server.RootObject = this.RDMProxy;
            this.server.RegisterName(string.Format("net.daldevel.{0}", this.ID));
            // Replies and requests over this connection time out after 5 seconds.
            this.server.ReplyTimeout = 5;
            this.server.RequestTimeout = 5;

            this.server.RunInNewThread();

            string[] args = {this.ID, NSProcessInfo.ProcessInfo.ProcessIdentifier.ToString(CultureInfo.InvariantCulture)};

            // Hooked before the child is started, so a callback that arrives right after launch is
            // not missed.
            this.RDMProxy.ClientConnectedCallback += OnClientConnected;

            bool startError = !this.process.Start(args, out this.processID);

            if (startError)
            {
                return false;
            }

            // The wait's own result is not used; clientConnected decides the outcome. On a
            // timeout, RDPProxy stays null and Launch returns false even if the child is still
            // running.
            this.connectionWaitHandle.WaitOne(TimeSpan.FromSeconds(20));

            if (this.clientConnected)
            {
                this.RDPProxy = new RDPProxyImplementation(NSConnection.GetRootProxy<ModernFreeRDPProtocol>(
                String.Format("net.daldevel.rdp.{0}", this.ID), null));
            }

            return this.clientConnected;
        }

        public void Shutdown()
        {
            if (this.server != null)
            {
                this.server.Invalidate();
                this.server.Dispose();
            }
        }

        /// <summary>
        /// After 3 seconds, a background continuation scans running processes. It sends kill -9
        /// only to a process that matches both the recorded PID and the helper's executable name,
        /// so an unrelated process that reused the PID is left alone.
        /// </summary>
        public void Stop()
        {
            if (this.process != null)
            {
                this.process.Stop();
            }

            System.Threading.Tasks.Task.Delay(3000)
                .ContinueWith(task =>
                {
                    // -1 means Start never produced a PID, so there is nothing to kill.
                    if (this.processID == -1)
                    {
                        return;
                    }

                    foreach (Process proc in Process.GetProcesses())
                    {
                        if (proc.Id == this.processID && proc.ProcessName == EXECUTABLE_NAME)
                        {
                            Process.Start("kill", "-9 " + this.processID);
                        }
                    }
                });
        }

        private void OnClientConnected()
        {
            this.clientConnected = true;
            this.connectionWaitHandle.Set();
        }

        /// <summary>
        /// Runs when the child exits. The server connection is invalidated first, then the owner's
        /// callback receives the ExternalProcess as its sender.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, EventArgs e)
        {
            this.Shutdown();

            // Copied to a local so a change to the property between the null check and the call
            // cannot lead to invoking null.
            var callback = this.OnConnectionStatusChangeCallback;
            if (callback != null)
            {
                callback(sender, e);
            }
        }
    }
}
