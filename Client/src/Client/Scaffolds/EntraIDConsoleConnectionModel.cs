/*
 * Exposes an EntraIDConsoleConnection, held in the base class's baseConnection field, as exported
 * client ID, tenant ID and tenant name properties for Cocoa bindings. Reads return null without a
 * connection and an empty string for an unset value. Writes reach the connection only on a real
 * change, with manual WillChangeValue and DidChangeValue calls. For that reason,
 * AutomaticallyNotifiesObserversForKey turns off automatic notification for those three keys after
 * checking NSObject's answer.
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

	public class EntraIDConsoleConnectionModel : BaseConnectionModel
	{

		private static readonly string[] KeysIgnoringAutoNotification = null;

		/// <summary>
		/// Casts the shared base field; if any other connection type is held there, this throws
		/// InvalidCastException.
		/// </summary>
		protected EntraIDConsoleConnection entraIDConsoleConnection { get => (EntraIDConsoleConnection)this.baseConnection; set => this.baseConnection = value; }

		[Export("clientID")]
		public string? ClientID
		{
			get
			{
				if (this.entraIDConsoleConnection == null)
				{
					return null;
				}
				if (this.entraIDConsoleConnection.ClientID == null)
				{
					return string.Empty;
				}
				return this.entraIDConsoleConnection.ClientID;
			}
			set
			{
				if (this.entraIDConsoleConnection.ClientID != value)
				{
					this.WillChangeValue("clientID");
					this.entraIDConsoleConnection.ClientID = value;
					this.DidChangeValue("clientID");
				
					this.OnPropertyChanged(nameof(this.ClientID));
				}
			}		
		}

		[Export("tenantID")]
		public string? TenantID
		{
			get
			{
				if (this.entraIDConsoleConnection == null)
				{
					return null;
				}
				if (this.entraIDConsoleConnection.TenantID == null)
				{
					return string.Empty;
				}
				return this.entraIDConsoleConnection.TenantID;
			}
			set
			{
				// Compares with the stored value, so replacing a stored null with an empty string
				// still notifies, even though both read back as empty.
				if (this.entraIDConsoleConnection.TenantID != value)
				{
					// Calling WillChangeValue before the write and DidChangeValue after it keeps
					// the pair balanced, so observers can see the old value and then the new one.
					this.WillChangeValue("tenantID");
					this.entraIDConsoleConnection.TenantID = value;
					this.DidChangeValue("tenantID");
				
					this.OnPropertyChanged(nameof(this.TenantID));
				}
			}		
		}

		[Export("tenantName")]
		public string? TenantName
		{
			get
			{
				if (this.entraIDConsoleConnection == null)
				{
					return null;
				}
				if (this.entraIDConsoleConnection.TenantName == null)
				{
					return string.Empty;
				}
				return this.entraIDConsoleConnection.TenantName;
			}
			set
			{
				if (this.entraIDConsoleConnection.TenantName != value)
				{
					this.WillChangeValue("tenantName");
					this.entraIDConsoleConnection.TenantName = value;
					this.DidChangeValue("tenantName");
				
					this.OnPropertyChanged(nameof(this.TenantName));
				}
			}		
		}

		public EntraIDConsoleConnectionModel(NativeHandle handle) : base(handle)
		{
			this.entraIDConsoleConnection = new EntraIDConsoleConnection();
		}
		
		public EntraIDConsoleConnectionModel(ConnectionEngine engine, EntraIDConsoleConnection entraIDConsoleConnection)
		{
			this.entraIDConsoleConnection = entraIDConsoleConnection;
			this.engine = engine;
		}
		
		/// <summary>
		/// Leaves the connection unset, so the getters return null until it is assigned.
		/// </summary>
		protected EntraIDConsoleConnectionModel()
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
			// Example: "tenantName" returns false, while any unlisted key returns true once
			// NSObject has allowed it.
			switch (key)
			{
				case "clientID":
				case "tenantID":
				case "tenantName":
					return false;
			}
			return true;
		}
		readonly ConnectionEngine engine;
	}
}
