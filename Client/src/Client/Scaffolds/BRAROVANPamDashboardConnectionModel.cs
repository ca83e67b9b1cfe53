/*
 * Makes a BRAROVANPamDashboardConnection readable and writable through Cocoa key-value coding. The
 * exported properties read and write the connection kept in the base class's baseConnection field.
 * Getters return null or false when no connection is wrapped, and an empty string for an unset
 * string. Setters write through only when the value differs. AutomaticallyNotifiesObserversForKey
 * first honours NSObject's answer and then returns false for the three exported keys, so the
 * setters' own WillChangeValue and DidChangeValue calls, followed by OnPropertyChanged, are how
 * these changes reach observers.
 */
namespace Client.Scaffolds
{
	using System;
	using System.CodeDom.Compiler;
	using System.Runtime.CompilerServices;
	using Daldevel.RemoteDesktopManager.Localizations;
	using Foundation;
	using ObjCRuntime;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Managers;
	using BRAROVANPamDashboardConnection = Daldevel.RemoteDesktopManager.Business.BrarovanPamDashboardConnection;

	/// <summary>
	/// Wraps a BRAROVANPamDashboardConnection. Host, username and the authentication flag notify by
	/// hand.
	/// </summary>
	public class BRAROVANPamDashboardConnectionModel : BaseConnectionModel
	{

		private static readonly string[] KeysIgnoringAutoNotification = null;

		/// <summary>
		/// Reads and writes the shared baseConnection field, so base-class code and this model see
		/// one object; if that field holds another connection type, the cast throws
		/// InvalidCastException.
		/// </summary>
		protected BRAROVANPamDashboardConnection braroVanPamDashboardConnection { get => (BRAROVANPamDashboardConnection)this.baseConnection; set => this.baseConnection = value; }

		[Export("host")]
		public string? Host
		{
			get
			{
				if (this.braroVanPamDashboardConnection == null)
				{
					return null;
				}
				if (this.braroVanPamDashboardConnection.Host == null)
				{
					return string.Empty;
				}
				return this.braroVanPamDashboardConnection.Host;
			}
			set
			{
				// Compares with the stored value, not the getter's mapped result, so assigning an
				// empty string over a stored null still counts as a change and notifies.
				if (this.braroVanPamDashboardConnection.Host != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it,
					// so observers asking for old and new values get both.
					this.WillChangeValue("host");
					this.braroVanPamDashboardConnection.Host = value;
					this.DidChangeValue("host");
				
					this.OnPropertyChanged(nameof(this.Host));
				}
			}		
		}

		[Export("username")]
		public string? Username
		{
			get
			{
				if (this.braroVanPamDashboardConnection == null)
				{
					return null;
				}
				if (this.braroVanPamDashboardConnection.Username == null)
				{
					return string.Empty;
				}
				return this.braroVanPamDashboardConnection.Username;
			}
			set
			{
				if (this.braroVanPamDashboardConnection.Username != value)
				{
					this.WillChangeValue("username");
					this.braroVanPamDashboardConnection.Username = value;
					this.DidChangeValue("username");
				
					this.OnPropertyChanged(nameof(this.Username));
				}
			}		
		}

		[Export("useWindowsAuthenticaiton")]
		public bool UseWindowsAuthenticaiton
		{
			get
			{
				if (this.braroVanPamDashboardConnection == null)
				{
					return false;
				}
				return this.braroVanPamDashboardConnection.UseWindowsAuthenticaiton;
			}
			set
			{
				if (this.braroVanPamDashboardConnection.UseWindowsAuthenticaiton != value)
				{
					this.WillChangeValue("useWindowsAuthenticaiton");
					this.braroVanPamDashboardConnection.UseWindowsAuthenticaiton = value;
					this.DidChangeValue("useWindowsAuthenticaiton");
				
					this.OnPropertyChanged(nameof(this.UseWindowsAuthenticaiton));
				}
			}		
		}

		public BRAROVANPamDashboardConnectionModel(NativeHandle handle) : base(handle)
		{
			// A peer created from a native handle gets a new, empty connection, so the getters
			// have an object to read instead of returning null.
			this.braroVanPamDashboardConnection = new BRAROVANPamDashboardConnection();
		}
		
		public BRAROVANPamDashboardConnectionModel(ConnectionEngine engine, BRAROVANPamDashboardConnection braroVanPamDashboardConnection)
		{
			this.braroVanPamDashboardConnection = braroVanPamDashboardConnection;
			this.engine = engine;
		}
		
		protected BRAROVANPamDashboardConnectionModel()
		{
		}
		
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (!NSObject.AutomaticallyNotifiesObserversForKey(key))
			{
			return false;
			}
			if ((KeysIgnoringAutoNotification != null) && (KeysIgnoringAutoNotification.Contains(key)))
			{
				return false;
			}
			// Example: "host" returns false here, while any key not listed returns true once
			// NSObject has allowed it.
			switch (key)
			{
				case "host":
				case "username":
				case "useWindowsAuthenticaiton":
					return false;
			}
			return true;
		}
		readonly ConnectionEngine engine;
	}
}
