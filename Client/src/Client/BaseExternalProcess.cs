/*
 * Launches a helper executable and waits for it to call back over a Cocoa distributed-objects
 * connection, then tracks whether that link is alive. Connect publishes the subclass's ServerProxy
 * as an NSConnection service named by the proxy, starts the executable with that name and this
 * process's id as arguments, and blocks up to five seconds for the proxy's ClientConnected event.
 * That event, a dying connection, or the process exiting each update Connected, which raises
 * ConnectionStatusChanged on real changes only. Disconnect tears down the connection, proxy and
 * process, and the disconnecting flag keeps it from running twice.
 */
using System;
using System.IO;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Client
{
	internal abstract class BaseExternalProcess : NSObject
	{
		internal delegate void OnConnectionStatusChanged(object sender, EventArgs e);

		#region Fields

		/// <summary>
		/// Upper bound on how long Connect blocks waiting for the helper to call back.
		/// </summary>
		private readonly TimeSpan connectionTimeout = TimeSpan.FromSeconds(5);
		/// <summary>
		/// Signalled by HandleClientConnected; being auto-reset, one Set releases one WaitOne and
		/// then clears itself.
		/// </summary>
		private readonly AutoResetEvent connectionWaitHandle = new AutoResetEvent(false);

		private bool connected = false;
		/// <summary>
		/// Set once Disconnect starts and not cleared here, so later Disconnect calls and
		/// HandleExited do nothing.
		/// </summary>
		private bool disconnecting = false;

		private Foundation.NSConnection externalProcessConnection;
		private Daldevel.RemoteConnections.Task externalProcess;

		#endregion

		#region Properties

		protected abstract string ExecutablePath { get; }
		protected abstract BaseProxy ServerProxy { get; }

		#endregion

		#region Events

		internal event OnConnectionStatusChanged ConnectionStatusChanged;

		#endregion
		
		public bool Connected
		{
			get => this.connected;
			set
			{
				// Raising the event only on an actual change means repeated sets of the same value
				// stay silent.
				if ( this.connected != value)
				{
					this.connected = value;
					this.ConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		#region Methods

		public bool Connect()
		{
			if (!File.Exists(ExecutablePath))
			{
			    throw new ArgumentException(string.Format("External process {0} not found", ExecutablePath));
			}

			// Subscribed before the process starts, so a callback that arrives early still reaches
			// the wait handle.
			this.ServerProxy.ClientConnected += this.HandleClientConnected;

            // The observer is registered for every connection (object null); ConnectionDidDie
            // filters out the ones this instance does not own.
            NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("connectionDidDie:"), FoundationConstants.NSConnectionDidDieNotification, null);

            this.externalProcessConnection = Foundation.NSConnection.CreateService(this.ServerProxy.ProxyName, this.ServerProxy);
            this.externalProcessConnection.RunInNewThread();
	        this.externalProcessConnection.ReplyTimeout = this.ServerProxy.RpcTimeout.TotalSeconds;
	        this.externalProcessConnection.RequestTimeout = this.ServerProxy.RpcTimeout.TotalSeconds;

            LogManager.LogDebug($"Launched IPC server at {this.ServerProxy.ProxyName}");

			// The helper receives the service name to look up and this process's id, in that
			// order.
			this.externalProcess = new Daldevel.RemoteConnections.Task(ExecutablePath, new[] { this.ServerProxy.ProxyName,
																	  NSProcessInfo.ProcessInfo.ProcessIdentifier.ToString() });
			this.externalProcess.Exited += this.HandleExited;
			this.externalProcess.OutputDataReceived += this.HandleOutputDataReceived;

			try
			{
				this.externalProcess.Start(false);
			}
			catch (Exception e)
			{
				LogManager.LogError(e);
				this.externalProcessConnection.Invalidate();
				// Start failed: the connection is invalidated and the current Connected value,
				// normally false, is returned without calling Disconnect.
				return this.Connected;
			}

            // The return value is ignored; the connected field, set by HandleClientConnected,
            // decides success.
            this.connectionWaitHandle.WaitOne(this.connectionTimeout);

            if (!this.connected)
			{
				LogManager.LogError("Timeout waiting for connection from external process");
			    this.Disconnect();
			    return this.Connected;
			}
			this.Connected = true;
		    return this.Connected;
		}

		public void Disconnect()
		{
            if (this.disconnecting)
            {
		        return;    
            }

            this.disconnecting = true;
            
			if (this.externalProcessConnection != null)
			{
				// Invalidating first stops the service from answering further calls before the
				// proxy behind it is disposed.
				this.externalProcessConnection.Invalidate();
				this.externalProcessConnection.Dispose();
			}

		    this.ServerProxy.ClientConnected -= this.HandleClientConnected;

			this.ServerProxy.Dispose();
			
			// Stop is tried only on a running process; a failure is logged and teardown continues.
			if (this.externalProcess != null && this.externalProcess.Running)
			{
				try
				{
					this.externalProcess.Stop();
				}
				catch
				{
					LogManager.LogInfo(string.Format("Failed to gracefully stop external process ({0})", this.ExecutablePath));
				}
			}

			if (this.externalProcess != null)
			{
	            // Handlers are removed before Dispose so a late Exited event cannot call back into
	            // this instance.
	            this.externalProcess.Exited -= this.HandleExited;
	            this.externalProcess.OutputDataReceived -= this.HandleOutputDataReceived;
				this.externalProcess.Dispose();
			}

			this.Connected = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Disconnect();
			    // Runs after Disconnect so a connection dying during teardown is still seen by
			    // ConnectionDidDie.
			    NSNotificationCenter.DefaultCenter.RemoveObserver(this, FoundationConstants.NSConnectionDidDieNotification, null);
			}

			base.Dispose(disposing);
		}

        #endregion
        
		#region Events

		[Export("connectionDidDie:")]
        private void ConnectionDidDie(NSNotification notification)
        {
            var connection = (NSConnection) notification.Object;
            
            // Notifications for other connections in the process are ignored.
            if ( connection != this.externalProcessConnection )
                return;
            
            LogManager.LogDebug("External process disconnected");

            this.Connected = false;
        }

		private void HandleClientConnected(object sender, EventArgs e)
		{
			LogManager.LogDebug("External process connected");

			this.Connected = true;
			this.connectionWaitHandle.Set();
		}

		private void HandleExited(object sender)
		{
			LogManager.LogDebug(string.Format("External process exited ({0})", this.ExecutablePath));

            // When Disconnect itself stopped the process, this exit is expected and must not start
            // a second teardown.
            if ( !this.disconnecting)
            {
			    this.Disconnect();    
            }
		}

		private void HandleOutputDataReceived(object sender, string data, bool isError)
		{
			LogManager.LogDebug(string.Format("External process: {0}", data));
		}

		#endregion
	}
}
