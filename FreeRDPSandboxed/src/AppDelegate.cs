/*
 * Launches a sandboxed RDP helper that reads an IPC id and a process id from its command-line
 * arguments and connects to a remote root proxy named after the id. It then publishes an RDPProxy
 * over its own named NSConnection on a separate thread and notifies the remote side. When a
 * terminated application's process id matches the stored one, it disconnects the session and
 * quits.
 */
using AppKit;
using Foundation;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.RemoteConnections;

namespace FreeRDPSandboxed
{
	[Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		/// <summary>
		/// Shared by the published proxy and the termination handler.
		/// </summary>
		private readonly RDPSession session = new RDPSession();
		private int processID;
		private RDPProxy rdpProxy;
		private NSConnection server;

		[Export("appTerminated:")]
		void AppTerminated (NSNotification note)
		{
			// Every application termination arrives here, so others are ignored.
			if (int.Parse (note.UserInfo.ObjectForKey (new NSString ("NSApplicationProcessIdentifier")).ToString ()) != processID) {
				return;
			}

			if (session != null) {
				session.Disconnect ();
			}

			NSApplication.SharedApplication.Terminate (null);
		}

		public override void DidFinishLaunching (NSNotification notification)
		{
			string[] args = NSProcessInfo.ProcessInfo.Arguments;

			string ipcID = string.Empty;

			// Registered before the arguments are parsed; processID is read only when a
			// notification fires.
			NSWorkspace.SharedWorkspace.NotificationCenter.AddObserver (this, new ObjCRuntime.Selector ("appTerminated:"), new NSString ("NSWorkspaceDidTerminateApplicationNotification"), null);

			// Expects the IPC id in argument 1 and the parent process id in argument 2; with
			// exactly two arguments the process id keeps its default, and with none both keep their
			// defaults.
			if (args.Length > 1) {
				ipcID = args [1];
				if (args.Length > 2) {
					processID = int.Parse (args [2]);
				}
			}

			session.IPCContainer = true;
			session.IPCContainderID = ipcID;

			RDMProxyImplementation proxy;
			proxy = new RDMProxyImplementation (NSConnection.GetRootProxy<ModernRDMProtocol> (string.Format ("net.daldevel.{0}", ipcID), null));

			server = NSConnection.Create (NSPort.Create (), null);
			rdpProxy = new RDPProxy (session, proxy);
			server.RootObject = rdpProxy;
			server.RegisterName (string.Format ("net.daldevel.rdp.{0}", ipcID));

			server.ReplyTimeout = 5;
			server.RequestTimeout = 5;
			server.RunInNewThread ();

			// Called only after the server name is registered and running, so the remote side can
			// reach it.
			proxy.OnClientConnected ();

		}
	}
}
