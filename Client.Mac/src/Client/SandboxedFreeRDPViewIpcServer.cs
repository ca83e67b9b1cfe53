/*
 * Base for the object vended over NSConnection to the sandboxed helper. Its exported properties
 * give the helper a delegate slot, a random 22-character id and a service name built from the
 * subclass Filename and that id. Subclasses implement the exported clientConnected callbacks and
 * call RegisterDelegateWithClientServerName. That method looks up the helper's root proxy by name,
 * keeps it as ClientObject and raises ClientLoaded.
 */
using System;
using System.Runtime.InteropServices;
using Foundation;

namespace Client {
	internal abstract class SandboxedFreeRDPViewIpcServer : NSObject {
		private string token;
		private NSObject delegateObject;
		private NSObject theDelegate;

		/// <summary>
		/// Two-argument binding of shm_open for subclasses; no mode argument is passed.
		/// </summary>
		[DllImport ("libc", EntryPoint = "shm_open")]
		protected static extern int shm_open (string name, int flags);

		internal delegate void ClientConnectedDelegate (object sender, EventArgs e);
		internal event ClientConnectedDelegate ClientLoaded;

		internal abstract TimeSpan Timeout { get; }

		[Export ("delegate")]
		internal NSObject Delegate {
			get => theDelegate;
			set => theDelegate = value;
		}

		[Export ("proxyID")]
		internal string ProxyID {
			get {
				if (token == null) {
					// remove / and + from a random base64 id and keep the first 22 chars
					var id = "";
					while (id.Length < 22)
						id += Convert.ToBase64String (Guid.NewGuid ().ToByteArray ()).TrimEnd ('=').Replace ("/", "").Replace ("+", "");
					// Base64 of 16 bytes is 24 characters with two padding marks; random ids are
					// appended until at least 22 characters remain, so the cut is always in range.
					// The value is made once and reused.
					token = id.Substring (0, 22);
				}
				return token;
			}
		}

		[Export ("proxyName")]
		internal string ProxyName => string.Format ("com.daldevel.remotedesktopmanager.{0}.{1}", Filename, ProxyID);

		protected abstract string Filename { get; }

		protected NSObject ClientObject {
			get => delegateObject;
			set => delegateObject = value;
		}

		protected SandboxedFreeRDPViewIpcServer ()
		{
		}

		[Export ("clientConnected")]
		protected abstract void ClientConnected ();

		[Export ("clientConnected:")]
		protected abstract void ClientConnected (string clientname);

		protected void RegisterDelegateWithClientServerName (string clientname) {
			RegisterDelegateWithClientServerName<NSObject> (clientname);
		}

		protected void RegisterDelegateWithClientServerName<T> (string clientname) where T : NSObject {
			// A blank name is ignored and a failed lookup is only logged; in both cases
			// ClientLoaded is not raised.
			if (!string.IsNullOrWhiteSpace (clientname)) {
				try {
					ClientObject = (NSObject) NSConnection.GetRootProxy<T> (clientname, null);
					ClientLoaded?.Invoke (this, EventArgs.Empty);
				}
				catch (Exception e) {
					Daldevel.RemoteDesktopManager.Managers.LogManager.LogError (e);
				}
			}
		}

		protected override void Dispose (bool disposing) {
			if (disposing) {
				// Only the delegate reference is cleared; ClientObject is left as it is.
				Delegate = null;
			}
			base.Dispose (disposing);
		}
	}
}
