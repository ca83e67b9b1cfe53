/*
 * Root object that BaseExternalProcess publishes as a named NSConnection service for its helper
 * process. ProxyName combines the subclass's base name with a random identifier created once per
 * instance, so the same name serves both as the service registration and as the argument handed to
 * the helper. When the helper reports its own service name through one of the exported
 * clientConnected selectors, subclasses call CompleteConnection, which fetches the helper's root
 * proxy into RemoteObject and raises ClientConnected.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Client
{
	internal abstract class BaseProxy : NSObject
	{
		internal delegate void OnClientConnected(object sender, EventArgs e);

		#region Properties

		private string proxyID = null;
		private NSObject remoteObject;

		internal abstract TimeSpan RpcTimeout { get; }

		protected abstract string ProxyBaseName { get; }

		protected NSObject RemoteObject
		{
			get => this.remoteObject;
			set => this.remoteObject = value;
		}

		#endregion

		#region Events

		internal event OnClientConnected ClientConnected;

		#endregion

		#region Exports

		[Export("clientConnected")]
		protected abstract void ClientConnectedInternal();

		[Export("clientConnected:")]
		protected abstract void ClientConnectedInternal(string clientName);

		#endregion

		#region Exported Properties

		[Export("delegate")]
		internal NSObject Delegate
		{
			get;set;
		}

		[Export("proxyID")]
		internal string ProxyID
		{
			get
			{
				if (this.proxyID == null)
				{
					// A Guid's 16 bytes give 24 Base64 characters, the last two being "=" padding;
					// taking 22 drops the padding, and replacing "/" and "+" leaves only letters,
					// digits, "_" and "-".
					var guidString = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                    guidString = guidString.Replace("/", "_").Replace("+", "-");
					this.proxyID = guidString.Substring(0, 22);
				}

				return this.proxyID;
			}
		}

		[Export("proxyName")]
		internal string ProxyName
		{
			get
			{
				return string.Format("{0}.{1}", this.ProxyBaseName, this.ProxyID);
			}
		}

		#endregion

		#region Methods

		protected void CompleteConnection(string clientName)
		{
			this.CompleteConnection<NSObject>(clientName);
		}

		protected void CompleteConnection<T>(string clientName) where T : NSObject
		{
			// Null or blank names are ignored, so ClientConnected is not raised.
			if (string.IsNullOrWhiteSpace(clientName))
			{
				return;
			}

			try
			{
				// A null host looks the name up on the local machine; a failing lookup is logged
				// and the event is not raised.
				this.RemoteObject = NSConnection.GetRootProxy<T>(clientName, null) as NSObject;
				this.ClientConnected?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception e)
			{
				LogManager.LogError(e);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Delegate = null;
			}

			base.Dispose(disposing);
		}

		#endregion
	}
}
