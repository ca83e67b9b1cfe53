/*
 * Launches a sandboxed helper executable and waits for it to connect back over an NSConnection
 * service. RunSandboxedProxy vends the server under its proxy name on a separate thread. It then
 * starts the process with that name and this process id, and blocks up to five seconds for the
 * server's ClientLoaded event. FreeRdpProxyDeath closes the connection, the server and the
 * process, in that order. It runs whether it is called directly, after a failed start wait, on
 * process exit or from Dispose. IsProxyRunningChanged fires only when IsProxyRunning actually
 * changes.
 */
using System;
using System.IO;
using System.Threading;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client {
	internal abstract class SandboxedFreeRDPViewIpcClient : NSObject {
		private bool isProxyRunning;
		private bool isProxyStopping;
		private Daldevel.RemoteConnections.Task proxyTask;
		private NSConnection connection;
		private readonly TimeSpan timeout = TimeSpan.FromSeconds (5);
		/// <summary>
		/// Set by ClientConnected and awaited by RunSandboxedProxy once the process has started.
		/// </summary>
		private readonly AutoResetEvent connectionSuccessAutoResetEvent = new AutoResetEvent (false);

		protected abstract string Filename { get; }
		protected abstract SandboxedFreeRDPViewIpcServer Server { get; }

		internal delegate void IsProxyRunningChangedDelegate (object sender, EventArgs e);
		internal event IsProxyRunningChangedDelegate IsProxyRunningChanged;

		public bool IsProxyRunning {
			get => isProxyRunning;
			set {
				if (isProxyRunning != value) {
					isProxyRunning = value;
					IsProxyRunningChanged?.Invoke (this, EventArgs.Empty);
				}
			}
		}

		protected SandboxedFreeRDPViewIpcClient ()
		{
		}

		public bool RunSandboxedProxy () {
			if (!File.Exists (Filename)) {
				throw new ArgumentException ("Filename not found");
			}

			Server.ClientLoaded += ClientConnected;
			// ConnectionDidDie filters these notifications down to this instance's own connection.
			NSNotificationCenter.DefaultCenter.AddObserver (this, new Selector ("connectionDidDie:"), FoundationConstants.NSConnectionDidDieNotification, null);
			connection = NSConnection.CreateService (Server.ProxyName, Server);
			connection.RunInNewThread ();
			// Reply and request timeouts come from the server, separate from the fixed five-second
			// start wait.
			connection.ReplyTimeout = Server.Timeout.TotalSeconds;
			connection.RequestTimeout = Server.Timeout.TotalSeconds;
			LogManager.LogDebug (string.Format ("Server connection created (Name) = {0})", Server.ProxyName));

			proxyTask = new Daldevel.RemoteConnections.Task (Filename, new string[] { Server.ProxyName, NSProcessInfo.ProcessInfo.ProcessIdentifier.ToString () });
			proxyTask.Exited += ProxyTask_Exited;
			proxyTask.OutputDataReceived += ProxyTask_OutputDataReceived;
			try {
				proxyTask.Start (false);
			}
			catch (Exception ex) {
				LogManager.LogError (ex);
				connection.Invalidate ();
				// The client never connected, so this normally returns false after the service is
				// invalidated.
				return IsProxyRunning;
			}

			// The wait result is not used; IsProxyRunning decides, because ClientConnected sets it
			// before signalling.
			var success = connectionSuccessAutoResetEvent.WaitOne (timeout);
			if (!IsProxyRunning) {
				LogManager.LogError (string.Format ("No response from proxy process."));
				FreeRdpProxyDeath ();
				return IsProxyRunning;
			}

			IsProxyRunning = true;
			return IsProxyRunning;
		}

		public void FreeRdpProxyDeath () {
			// isProxyStopping is never cleared, so the teardown body runs at most once per
			// instance.
			if (isProxyStopping) {
				return;
			}
			isProxyStopping = true;

			if (connection != null) {
				connection.Invalidate ();
				connection.Dispose ();
			}
			Server.ClientLoaded -= ClientConnected;
			Server.Dispose ();

			if (proxyTask != null) {
				if (proxyTask.Running) {
					try {
						proxyTask.Stop ();
					}
					catch {
						// A failing Stop is treated as the process having already exited.
						LogManager.LogInfo (string.Format ("The sandboxed process {0} already stopped.", Filename));
					}
				}
				proxyTask.Exited -= ProxyTask_Exited;
				proxyTask.OutputDataReceived -= ProxyTask_OutputDataReceived;
				proxyTask.Dispose ();
			}
			IsProxyRunning = false;
		}

		protected override void Dispose (bool disposing) {
			if (disposing) {
				FreeRdpProxyDeath ();
				NSNotificationCenter.DefaultCenter.RemoveObserver (this, FoundationConstants.NSConnectionDidDieNotification, null);
			}
			base.Dispose (disposing);
		}

		[Export ("connectionDidDie:")]
		private void ConnectionDidDie (NSNotification notification) {
			if (notification.Object != connection) {
				return;
			}
			LogManager.LogDebug ("Sandboxed process connection died");
			IsProxyRunning = false;
		}

		private void ClientConnected (object sender, EventArgs e) {
			LogManager.LogDebug ("ClientLoaded");
			IsProxyRunning = true;
			connectionSuccessAutoResetEvent.Set ();
		}

		private void ProxyTask_Exited (object sender) {
			LogManager.LogDebug (string.Format ("Sandboxed process {0} terminated", Filename));
			// An exit during FreeRdpProxyDeath is ignored; any other exit starts the full
			// teardown.
			if (!isProxyStopping) {
				FreeRdpProxyDeath ();
			}
		}

		private void ProxyTask_OutputDataReceived (object sender, string data, bool isError) {
			LogManager.LogDebug (string.Format ("Sandboxed process: {0}", data));
		}
	}
}
