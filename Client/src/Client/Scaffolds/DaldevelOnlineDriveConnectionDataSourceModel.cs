/*
 * Exposes one DaldevelOnlineDriveConnectionDataSource to AppKit bindings and to .NET listeners
 * through Export-attributed properties. Each property reads or writes the wrapped source on every
 * access and keeps no copy of its own. Most getters map a missing source to false, 0 or null, and
 * string getters turn a stored null into an empty string. Most setters compare, call
 * WillChangeValue, assign, call DidChangeValue and then raise PropertyChanged, and
 * AutomaticallyNotifiesObserversForKey returns false for each of those keys so KVO adds no notices
 * of its own. The remaining setters keep automatic KVO. A cached list of connection modes, typed
 * accessors to the source and one declared key dependency complete the model.
 */
namespace Client.Scaffolds
{
	using System;
	using System.Reflection;
	using System.Linq;
	using System.Timers;
	using System.Resources;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.RemoteDesktopManager.Business.DataSources;
	using Daldevel.RemoteDesktopManager.Business.PAM;
	using Daldevel.RemoteDesktopManager.Business.Proxy;
	using Daldevel.RemoteDesktopManager.Business.Web;
	using Daldevel.RemoteDesktopManager.Common;
	using Daldevel.RemoteDesktopManager.Crypto;
	using Foundation;
	using AppKit;

	/// <summary>
	/// Bindable wrapper around one DaldevelOnlineDriveConnectionDataSource. Every exported key
	/// reads or writes that source directly; apart from the cached connection-mode list, the model
	/// stores no copy of any setting. Changes are reported two ways: KVO for AppKit bindings and
	/// PropertyChanged for .NET listeners.
	/// </summary>
	public class DaldevelOnlineDriveConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{
		/// <summary>
		/// Raised only by the setters with an equality guard. The setters for allowCustomImages,
		/// connectionMode, backupConnectionType and offlineMode notify KVO observers only.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises the .NET change event with the C# property name (for example
		/// AllowOfflineCaching), while KVO uses the Export key (allowOfflineCaching). Listeners on
		/// each side must use their own spelling.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate first means a handler removed on another thread between the
			// check and the call cannot turn the call into a null invocation.
			var handler = PropertyChanged;
			// The check matters when nobody has subscribed. A field-like event with no handlers is
			// null in C#, and invoking it would throw. With no .NET listeners a setter therefore
			// still completes, and only KVO observers hear of the change.
			if (handler != null)
			{
				// The sender passed is this model, not the wrapped data source, so a handler
				// attached to several models tells them apart by sender. The name string is passed
				// on exactly as the calling setter spelled it.
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}
		/// <summary>
		/// Called by the Xamarin.Mac runtime when it needs a managed peer for an existing native
		/// object. Such an instance wraps a newly created data source with that type's default
		/// settings.
		/// </summary>
		public DaldevelOnlineDriveConnectionDataSourceModel(IntPtr handle) : base(handle)
		{
			// Creating a source here means a peer made from a native handle never holds null, so
			// every setter and every unguarded getter works on this path. Nothing is read from the
			// native object into the new source, so it starts with whatever the source's own
			// constructor sets.
			this.daldevelOnlineDriveConnectionDataSource = new DaldevelOnlineDriveConnectionDataSource();
		}
		
		/// <summary>
		/// Wraps the caller's instance rather than copying it, so edits here are edits to that
		/// source. With null, only the null-checked getters work. Every setter, and the getters for
		/// id, allowCustomImages, backupConnectionType, isApplicationPasswordMode and offlineMode,
		/// dereference the source directly and throw NullReferenceException.
		/// </summary>
		public DaldevelOnlineDriveConnectionDataSourceModel(DaldevelOnlineDriveConnectionDataSource daldevelOnlineDriveConnectionDataSource)
		{
			// This overload calls NSObject's parameterless constructor implicitly, so a new native
			// object is allocated for the model. The handle overload instead binds to a native
			// object that already exists.
			this.daldevelOnlineDriveConnectionDataSource = daldevelOnlineDriveConnectionDataSource;
		}
	
		/// <summary>
		/// Assigned only in the constructors.
		/// </summary>
		private DaldevelOnlineDriveConnectionDataSource daldevelOnlineDriveConnectionDataSource;

		/// <summary>
		/// Read by AutomaticallyNotifiesObserversForKey; keys held here skip automatic KVO.
		/// </summary>
		private static readonly string[] manualNotificationKeys;
		
		#region Properties
	
		/// <summary>
		/// The bool getters map a missing source to false, which is also what a source with the
		/// flag off returns. A false from any such key therefore does not show whether a source is
		/// wrapped; test DataSource for null when that difference matters.
		/// </summary>
		[Export("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue
		{
			get 
			{ 
				// Read-only keys like this one have no setter and emit no change notice from this
				// model. A bound control shows a new value only when it reads the key again. With
				// no wrapped source, bool getters return false and int getters return 0.
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AllowCustomImageDefaultValue; 
			}
		}

				
		/// <summary>
		/// Unlike the guarded keys, this one is absent from the switch in
		/// AutomaticallyNotifiesObserversForKey. It keeps automatic KVO, and its setter also calls
		/// WillChangeValue and DidChangeValue itself.
		/// </summary>
		[Export("allowCustomImages")]
		public bool AllowCustomImages
		{
			get 
			{ 
				// AllowCustomImage is tri-state. True reads as true; False, Default and any other
				// value all read as false, so the check box cannot tell False from Default.
				switch (this.daldevelOnlineDriveConnectionDataSource.AllowCustomImage)
				{
					// Example: a stored True reads true and shows a checked box. Setting the box
					// to true again writes True again and still notifies, since the setter
					// compares nothing before writing.
					case DefaultBoolean.True:
						return true;

					case DefaultBoolean.False:
						return false;
				}

				return false; 
			}
			set 
			{ 
				WillChangeValue("allowCustomImages"); 
				// Unchecking writes Default, never False. Example: with False stored, checking and
				// then unchecking the box leaves Default stored. The box shows false before and
				// after, but the stored value has changed. There is no equality guard, so every
				// set notifies.
				this.daldevelOnlineDriveConnectionDataSource.AllowCustomImage = value ? DefaultBoolean.True : DefaultBoolean.Default;
				DidChangeValue("allowCustomImages"); 
			}
		}

				
		[Export("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AllowDataSourceSettingsHistory; 
			}
		}

				
		/// <summary>
		/// Setting this key changes only the offline-caching setting on the source. The read-only
		/// cachingEnabled key is not declared as depending on it, so observers of cachingEnabled
		/// are not told by this setter and keep their old value until they read again.
		/// </summary>
		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AllowOfflineCaching; 
			}
			set 
			{ 
				// This guard means assigning the current value sends no notice to either KVO or
				// PropertyChanged listeners.
				if(this.daldevelOnlineDriveConnectionDataSource.AllowOfflineCaching != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it.
					// KVO captures the old value between the two, so they must stay paired around
					// the write, and the key string must equal the Export name.
					WillChangeValue("allowOfflineCaching"); 
					this.daldevelOnlineDriveConnectionDataSource.AllowOfflineCaching = value;
					DidChangeValue("allowOfflineCaching"); 
					// Raised after DidChangeValue, so .NET listeners run once KVO observers have
					// already seen the new value.
					OnPropertyChanged("AllowOfflineCaching");
				}
			}
		}

				
		/// <summary>
		/// allowOfflineEdit and allowOfflineMode are separate keys backed by separate members of
		/// the source. Setting one neither changes nor notifies the other, and neither setter reads
		/// supportOfflineMode before it stores true.
		/// </summary>
		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AllowOfflineEdit; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.AllowOfflineEdit != value)
				{
					WillChangeValue("allowOfflineEdit"); 
					this.daldevelOnlineDriveConnectionDataSource.AllowOfflineEdit = value;
					DidChangeValue("allowOfflineEdit"); 
					OnPropertyChanged("AllowOfflineEdit");
				}
			}
		}

				
		/// <summary>
		/// Example: with false stored, a binding sending true triggers one KVO notice for
		/// allowOfflineMode and one PropertyChanged named AllowOfflineMode. Sending true again
		/// finds the values equal and sends nothing.
		/// </summary>
		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AllowOfflineMode; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.AllowOfflineMode != value)
				{
					WillChangeValue("allowOfflineMode"); 
					this.daldevelOnlineDriveConnectionDataSource.AllowOfflineMode = value;
					DidChangeValue("allowOfflineMode"); 
					OnPropertyChanged("AllowOfflineMode");
				}
			}
		}

				
		/// <summary>
		/// Stores only the flag. This model itself never prompts, never clears applicationPassword
		/// and never touches any other key when this value changes.
		/// </summary>
		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AlwaysAskForPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.AlwaysAskForPassword != value)
				{
					WillChangeValue("alwaysAskForPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.AlwaysAskForPassword = value;
					DidChangeValue("alwaysAskForPassword"); 
					OnPropertyChanged("AlwaysAskForPassword");
				}
			}
		}

				
		/// <summary>
		/// Nothing here masks or clears this text. Any KVC caller asking for the key receives the
		/// stored string, and how it appears on screen depends only on the bound control.
		/// </summary>
		[Export("applicationPassword")]
		public string ApplicationPassword
		{
			get 
			{ 
				// String getters turn a null inner value into an empty string, so text fields
				// receive text. When there is no wrapped source at all, they return null instead.
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.ApplicationPassword == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.ApplicationPassword; 
			}
			set 
			{ 
				// Strings compare by value. Example: with the inner value null, the getter shows
				// an empty string; if a binding then sends an empty string, it differs from null,
				// so the source is set and notices go out although the screen did not change.
				// Sending null while the inner value is null does nothing.
				if(this.daldevelOnlineDriveConnectionDataSource.ApplicationPassword != value)
				{
					WillChangeValue("applicationPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.ApplicationPassword = value;
					DidChangeValue("applicationPassword"); 
					OnPropertyChanged("ApplicationPassword");
				}
			}
		}

		
		/// <summary>
		/// Only the setter is exported. The current mode is read through isApplicationPasswordMode
		/// or IsCurrentConnectionMode, not through this key.
		/// </summary>
		[Export("connectionMode")]
		public EnumValueModel ConnectionMode
		{
			set 
			{ 
				// There is no equality guard, so every set notifies KVO observers, even when the
				// mode is unchanged or was clamped to the default. PropertyChanged is not raised
				// here.
				WillChangeValue("connectionMode"); 
				// A null model, or an integer that names no RDMOConnectionMode member, falls back
				// to default(RDMOConnectionMode), the enum's zero value. Example: if no member
				// carries 99, a Value of 99 stores the zero value, not 99.
				if(value == null || !Enum.IsDefined(typeof(RDMOConnectionMode), value.Value))
					this.daldevelOnlineDriveConnectionDataSource.ConnectionMode = default(RDMOConnectionMode);
				else
					this.daldevelOnlineDriveConnectionDataSource.ConnectionMode = (RDMOConnectionMode)value.Value;
				DidChangeValue("connectionMode"); 
			}
		}
		
		/// <summary>
		/// Upper-casing follows the current culture's rules, since ToUpper() is called without a
		/// culture argument. Compare ids taken from this key only with other ids in the same
		/// upper-case form, because the source's own ID may format differently.
		/// </summary>
		[Export("id")]
		public string ID
		{
			get 
			{ 
				// Upper-cased string form of the source's ID, or null when no source is wrapped.
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.ID.ToString().ToUpper();
			}
		}

				
		/// <summary>
		/// Each exported key is the C# property name with its first letter lowered, and AppKit
		/// bindings must use that spelling. The exceptions in this class are id, description,
		/// backupConnectionType and offlineMode, whose keys do not follow the C# names.
		/// </summary>
		[Export("attachmentHistorySupported")]
		public bool AttachmentHistorySupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AttachmentHistorySupported; 
			}
		}

				
		/// <summary>
		/// Example: with null stored, the getter shows an empty string. A binding sending "a"
		/// differs, so it is stored with one notice of each kind; sending "a" again finds an equal
		/// string and sends nothing.
		/// </summary>
		[Export("authAnvilHost")]
		public string AuthAnvilHost
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.AuthAnvilHost == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.AuthAnvilHost; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.AuthAnvilHost != value)
				{
					WillChangeValue("authAnvilHost"); 
					this.daldevelOnlineDriveConnectionDataSource.AuthAnvilHost = value;
					DidChangeValue("authAnvilHost"); 
					OnPropertyChanged("AuthAnvilHost");
				}
			}
		}

				
		/// <summary>
		/// String != compares ordinally and case-sensitively. Changing only the letter case, say
		/// "abc" to "ABC", therefore counts as a change and notifies both kinds of listener.
		/// </summary>
		[Export("authAnvilSiteId")]
		public string AuthAnvilSiteId
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.AuthAnvilSiteId == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.AuthAnvilSiteId; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.AuthAnvilSiteId != value)
				{
					WillChangeValue("authAnvilSiteId"); 
					this.daldevelOnlineDriveConnectionDataSource.AuthAnvilSiteId = value;
					DidChangeValue("authAnvilSiteId"); 
					OnPropertyChanged("AuthAnvilSiteId");
				}
			}
		}

				
		/// <summary>
		/// This flag and authenticationWithAzureAD are read independently. The model neither
		/// combines them nor keeps them exclusive, so they read whatever pair of values the source
		/// reports.
		/// </summary>
		[Export("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AuthenticationWithActiveDirectory; 
			}
		}

				
		[Export("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AuthenticationWithAzureAD; 
			}
		}

				
		/// <summary>
		/// autoDetectServerReachability and autoGoOffline are separate settings. Setting one leaves
		/// the other unchanged and unnotified, and neither setter changes isOffline or offlineMode.
		/// </summary>
		[Export("autoDetectServerReachability")]
		public bool AutoDetectServerReachability
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AutoDetectServerReachability; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.AutoDetectServerReachability != value)
				{
					WillChangeValue("autoDetectServerReachability"); 
					this.daldevelOnlineDriveConnectionDataSource.AutoDetectServerReachability = value;
					DidChangeValue("autoDetectServerReachability"); 
					OnPropertyChanged("AutoDetectServerReachability");
				}
			}
		}

				
		[Export("autoGoOffline")]
		public bool AutoGoOffline
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.AutoGoOffline; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.AutoGoOffline != value)
				{
					WillChangeValue("autoGoOffline"); 
					this.daldevelOnlineDriveConnectionDataSource.AutoGoOffline = value;
					DidChangeValue("autoGoOffline"); 
					OnPropertyChanged("AutoGoOffline");
				}
			}
		}

				
		/// <summary>
		/// Example: with 30 stored, setting 30 sends nothing. Setting 60 sends one KVO notice and
		/// one PropertyChanged named AutoRefreshInterval, and the getter then reads 60. The setter
		/// does not consult isAutoRefreshSupported first.
		/// </summary>
		[Export("autoRefreshInterval")]
		public int AutoRefreshInterval
		{
			get 
			{ 
				// With no wrapped source this reads 0. The setter stores any int, zero and
				// negative included, since this model does no range check.
				return this.daldevelOnlineDriveConnectionDataSource == null ? 0 : this.daldevelOnlineDriveConnectionDataSource.AutoRefreshInterval; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.AutoRefreshInterval != value)
				{
					WillChangeValue("autoRefreshInterval"); 
					this.daldevelOnlineDriveConnectionDataSource.AutoRefreshInterval = value;
					DidChangeValue("autoRefreshInterval"); 
					OnPropertyChanged("AutoRefreshInterval");
				}
			}
		}

				
		/// <summary>
		/// Writable, while backupEnabled is read-only. None of backupConfirmed, backupDirectory or
		/// backupFileName is declared as affecting backupEnabled, so setting them sends no notice
		/// for that key.
		/// </summary>
		[Export("backupConfirmed")]
		public bool BackupConfirmed
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.BackupConfirmed; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BackupConfirmed != value)
				{
					WillChangeValue("backupConfirmed"); 
					this.daldevelOnlineDriveConnectionDataSource.BackupConfirmed = value;
					DidChangeValue("backupConfirmed"); 
					OnPropertyChanged("BackupConfirmed");
				}
			}
		}

				
		/// <summary>
		/// Private in C#, yet still reachable from Objective-C and bindings under the exported key
		/// backupConnectionType.
		/// </summary>
		[Export("backupConnectionType")]
		private int BackupConnectionTypeValue
		{
			// The enum comes out as its plain integer, so a control bound here works with raw
			// numbers rather than member names. The control's tags or indexes must line up with
			// the enum's integer values.
			get 
			{ 
				return (int)this.daldevelOnlineDriveConnectionDataSource.BackupConnectionType;
			}
			set 
			{ 
				WillChangeValue("backupConnectionType"); 
				// The int is cast to BackupConnectionType as is, with no range check, so any
				// integer a binding sends is stored. There is no equality guard, and
				// PropertyChanged is not raised.
				this.daldevelOnlineDriveConnectionDataSource.BackupConnectionType = (BackupConnectionType)value;
				DidChangeValue("backupConnectionType"); 
			}
		}
				
		/// <summary>
		/// Stored as given. The model neither trims nor validates the path, so an empty string, a
		/// relative path or trailing spaces all reach the source unchanged.
		/// </summary>
		[Export("backupDirectory")]
		public string BackupDirectory
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.BackupDirectory == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.BackupDirectory; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BackupDirectory != value)
				{
					WillChangeValue("backupDirectory"); 
					this.daldevelOnlineDriveConnectionDataSource.BackupDirectory = value;
					DidChangeValue("backupDirectory"); 
					OnPropertyChanged("BackupDirectory");
				}
			}
		}

				
		[Export("backupEnabled")]
		public bool BackupEnabled
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.BackupEnabled; 
			}
		}

				
		/// <summary>
		/// Setting null clears the stored value, and the getter then returns an empty string. A
		/// bound field therefore shows a blank for both null and empty, though the source can still
		/// tell them apart.
		/// </summary>
		[Export("backupFileName")]
		public string BackupFileName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.BackupFileName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.BackupFileName; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BackupFileName != value)
				{
					WillChangeValue("backupFileName"); 
					this.daldevelOnlineDriveConnectionDataSource.BackupFileName = value;
					DidChangeValue("backupFileName"); 
					OnPropertyChanged("BackupFileName");
				}
			}
		}

				
		[Export("backupMasterkey")]
		public string BackupMasterkey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.BackupMasterkey == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.BackupMasterkey; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BackupMasterkey != value)
				{
					WillChangeValue("backupMasterkey"); 
					this.daldevelOnlineDriveConnectionDataSource.BackupMasterkey = value;
					DidChangeValue("backupMasterkey"); 
					OnPropertyChanged("BackupMasterkey");
				}
			}
		}

				
		/// <summary>
		/// The five beforeConnectVPN keys are independent, and setting one notifies only that key.
		/// A view that enables the credential fields from beforeConnectVPNOverrideCredentials must
		/// therefore observe that key itself.
		/// </summary>
		[Export("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNDomain == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNDomain; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNDomain != value)
				{
					WillChangeValue("beforeConnectVPNDomain"); 
					this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNDomain = value;
					DidChangeValue("beforeConnectVPNDomain"); 
					OnPropertyChanged("BeforeConnectVPNDomain");
				}
			}
		}

				
		/// <summary>
		/// Equality is by content, so assigning a new string instance with the same characters
		/// sends nothing. Any differing character, a trailing space included, is stored and
		/// notified.
		/// </summary>
		[Export("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNFileName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNFileName; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNFileName != value)
				{
					WillChangeValue("beforeConnectVPNFileName"); 
					this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNFileName = value;
					DidChangeValue("beforeConnectVPNFileName"); 
					OnPropertyChanged("BeforeConnectVPNFileName");
				}
			}
		}

				
		/// <summary>
		/// Setting this to false leaves the stored VPN domain, user name and password in place. The
		/// setter touches only its own flag.
		/// </summary>
		[Export("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNOverrideCredentials; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
				{
					WillChangeValue("beforeConnectVPNOverrideCredentials"); 
					this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
					DidChangeValue("beforeConnectVPNOverrideCredentials"); 
					OnPropertyChanged("BeforeConnectVPNOverrideCredentials");
				}
			}
		}

				
		/// <summary>
		/// With no wrapped source, this getter returns null rather than an empty string, and a text
		/// field bound here then receives no value. That is the only case in which these string
		/// getters return null.
		/// </summary>
		[Export("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNPassword == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNPassword != value)
				{
					WillChangeValue("beforeConnectVPNPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNPassword = value;
					DidChangeValue("beforeConnectVPNPassword"); 
					OnPropertyChanged("BeforeConnectVPNPassword");
				}
			}
		}

				
		/// <summary>
		/// Independent of userName and duoUsername. Each user-name key has its own member on the
		/// source and sends its own notices.
		/// </summary>
		[Export("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNUsername == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNUsername; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNUsername != value)
				{
					WillChangeValue("beforeConnectVPNUsername"); 
					this.daldevelOnlineDriveConnectionDataSource.BeforeConnectVPNUsername = value;
					DidChangeValue("beforeConnectVPNUsername"); 
					OnPropertyChanged("BeforeConnectVPNUsername");
				}
			}
		}

				
		[Export("cachingEnabled")]
		public bool CachingEnabled
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.CachingEnabled; 
			}
		}

				
		[Export("compressContent")]
		public bool CompressContent
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.CompressContent; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.CompressContent != value)
				{
					WillChangeValue("compressContent"); 
					this.daldevelOnlineDriveConnectionDataSource.CompressContent = value;
					DidChangeValue("compressContent"); 
					OnPropertyChanged("CompressContent");
				}
			}
		}

				
		/// <summary>
		/// Unlike id, which is upper-cased on read, this value is returned as stored, apart from
		/// null becoming empty. The same identifier typed in a different case therefore counts as
		/// different text here.
		/// </summary>
		[Export("connectionCacheID")]
		public string ConnectionCacheID
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.ConnectionCacheID == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.ConnectionCacheID; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.ConnectionCacheID != value)
				{
					WillChangeValue("connectionCacheID"); 
					this.daldevelOnlineDriveConnectionDataSource.ConnectionCacheID = value;
					DidChangeValue("connectionCacheID"); 
					OnPropertyChanged("ConnectionCacheID");
				}
			}
		}

				
		/// <summary>
		/// A 0 from this getter may mean there is no wrapped source, or a source whose version is
		/// 0. The int keys here all return 0 for a missing source.
		/// </summary>
		[Export("databaseVersion")]
		public int DatabaseVersion
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? 0 : this.daldevelOnlineDriveConnectionDataSource.DatabaseVersion; 
			}
		}

				
		/// <summary>
		/// PropertyChanged for this key carries "DBID", while KVO uses "dBID". The Export name
		/// lowers only the first letter of the C# name, which is why the two spellings differ in
		/// case.
		/// </summary>
		[Export("dBID")]
		public string DBID
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.DBID == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.DBID; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.DBID != value)
				{
					WillChangeValue("dBID"); 
					this.daldevelOnlineDriveConnectionDataSource.DBID = value;
					DidChangeValue("dBID"); 
					OnPropertyChanged("DBID");
				}
			}
		}

				
		/// <summary>
		/// Returns null with no source and an empty string when the source holds null. A caller can
		/// tell those two cases apart by testing for null before testing for empty.
		/// </summary>
		[Export("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.DefaultPrivateVaultSecurityProvider == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.DefaultPrivateVaultSecurityProvider; 
			}
		}

				
		[Export("defaultSettingsRequired")]
		public bool DefaultSettingsRequired
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.DefaultSettingsRequired; 
			}
		}

				
		/// <summary>
		/// Exported under description, the selector NSObject uses for its textual description.
		/// Objective-C callers asking this object for its description therefore receive the data
		/// source's Description text, and null when there is no source. A C# property named
		/// Description would collide with NSObject.Description.
		/// </summary>
		[Export("description")]
		public string DaldevelOnlineDriveConnectionDataSourceDescription
		{
			get 
			{ 
				// NSObject's own description returns a text naming the class and address. This
				// export replaces it, so logging this object from Objective-C shows the data
				// source's Description instead, which may be an empty string.
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.Description == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.Description; 
			}
		}

				
		/// <summary>
		/// disableLock and disableRevealPassword are stored flags only. This model does not act on
		/// either of them, and neither setter notifies the other key.
		/// </summary>
		[Export("disableLock")]
		public bool DisableLock
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.DisableLock; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.DisableLock != value)
				{
					WillChangeValue("disableLock"); 
					this.daldevelOnlineDriveConnectionDataSource.DisableLock = value;
					DidChangeValue("disableLock"); 
					OnPropertyChanged("DisableLock");
				}
			}
		}

				
		[Export("disableRevealPassword")]
		public bool DisableRevealPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.DisableRevealPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.DisableRevealPassword != value)
				{
					WillChangeValue("disableRevealPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.DisableRevealPassword = value;
					DidChangeValue("disableRevealPassword"); 
					OnPropertyChanged("DisableRevealPassword");
				}
			}
		}

				
		[Export("displayName")]
		public string DisplayName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.DisplayName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.DisplayName; 
			}
		}

				
		[Export("displayText")]
		public string DisplayText
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.DisplayText == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.DisplayText; 
			}
		}

				
		/// <summary>
		/// The duo keys are independent of one another and of googleAuthenticator and yubikey.
		/// Setting any of them notifies only itself, and the read-only hasTwoFactorConfigured is
		/// not declared as depending on them.
		/// </summary>
		[Export("duo")]
		public string Duo
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.Duo == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.Duo; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.Duo != value)
				{
					WillChangeValue("duo"); 
					this.daldevelOnlineDriveConnectionDataSource.Duo = value;
					DidChangeValue("duo"); 
					OnPropertyChanged("Duo");
				}
			}
		}

				
		/// <summary>
		/// Stored as text with no host-name format check, so text with a port or a blank string is
		/// stored exactly as sent.
		/// </summary>
		[Export("duoApiHostname")]
		public string DuoApiHostname
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.DuoApiHostname == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.DuoApiHostname; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.DuoApiHostname != value)
				{
					WillChangeValue("duoApiHostname"); 
					this.daldevelOnlineDriveConnectionDataSource.DuoApiHostname = value;
					DidChangeValue("duoApiHostname"); 
					OnPropertyChanged("DuoApiHostname");
				}
			}
		}

				
		[Export("duoIntegrationKey")]
		public string DuoIntegrationKey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.DuoIntegrationKey == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.DuoIntegrationKey; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.DuoIntegrationKey != value)
				{
					WillChangeValue("duoIntegrationKey"); 
					this.daldevelOnlineDriveConnectionDataSource.DuoIntegrationKey = value;
					DidChangeValue("duoIntegrationKey"); 
					OnPropertyChanged("DuoIntegrationKey");
				}
			}
		}

				
		/// <summary>
		/// Pairs with safeDuoSecretKey. As with every plain and Safe pair, a form that binds both
		/// sees each update only on the key it wrote.
		/// </summary>
		[Export("duoSecretKey")]
		public string DuoSecretKey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.DuoSecretKey == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.DuoSecretKey; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.DuoSecretKey != value)
				{
					WillChangeValue("duoSecretKey"); 
					this.daldevelOnlineDriveConnectionDataSource.DuoSecretKey = value;
					DidChangeValue("duoSecretKey"); 
					OnPropertyChanged("DuoSecretKey");
				}
			}
		}

				
		[Export("duoUsername")]
		public string DuoUsername
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.DuoUsername == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.DuoUsername; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.DuoUsername != value)
				{
					WillChangeValue("duoUsername"); 
					this.daldevelOnlineDriveConnectionDataSource.DuoUsername = value;
					DidChangeValue("duoUsername"); 
					OnPropertyChanged("DuoUsername");
				}
			}
		}

				
		/// <summary>
		/// fullFileName is read-only and is not declared as depending on this key. After fileName
		/// is set, a control bound to fullFileName keeps its old text until it reads again.
		/// </summary>
		[Export("fileName")]
		public string FileName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.FileName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.FileName; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.FileName != value)
				{
					WillChangeValue("fileName"); 
					this.daldevelOnlineDriveConnectionDataSource.FileName = value;
					DidChangeValue("fileName"); 
					OnPropertyChanged("FileName");
				}
			}
		}

				
		[Export("forceSecureFieldsWhenAvailable")]
		public bool ForceSecureFieldsWhenAvailable
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.ForceSecureFieldsWhenAvailable; 
			}
		}

				
		[Export("fullFileName")]
		public string FullFileName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.FullFileName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.FullFileName; 
			}
		}

				
		[Export("googleAuthenticator")]
		public string GoogleAuthenticator
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.GoogleAuthenticator == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.GoogleAuthenticator; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.GoogleAuthenticator != value)
				{
					WillChangeValue("googleAuthenticator"); 
					this.daldevelOnlineDriveConnectionDataSource.GoogleAuthenticator = value;
					DidChangeValue("googleAuthenticator"); 
					OnPropertyChanged("GoogleAuthenticator");
				}
			}
		}

				
		/// <summary>
		/// A writable flag that the model only stores. Reading masterKeyPassword does not set it,
		/// and writing promptForMasterKeyPassword does not clear it.
		/// </summary>
		[Export("hasPromptedForMasterKey")]
		public bool HasPromptedForMasterKey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.HasPromptedForMasterKey; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.HasPromptedForMasterKey != value)
				{
					WillChangeValue("hasPromptedForMasterKey"); 
					this.daldevelOnlineDriveConnectionDataSource.HasPromptedForMasterKey = value;
					DidChangeValue("hasPromptedForMasterKey"); 
					OnPropertyChanged("HasPromptedForMasterKey");
				}
			}
		}

				
		[Export("hasTwoFactorConfigured")]
		public bool HasTwoFactorConfigured
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.HasTwoFactorConfigured; 
			}
		}

				
		/// <summary>
		/// Independent of promptForOfflineMode. Setting either one leaves the other unchanged and
		/// sends notices only for the key written.
		/// </summary>
		[Export("hasVerifiedPromptForOfflineMode")]
		public bool HasVerifiedPromptForOfflineMode
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.HasVerifiedPromptForOfflineMode; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
				{
					WillChangeValue("hasVerifiedPromptForOfflineMode"); 
					this.daldevelOnlineDriveConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
					DidChangeValue("hasVerifiedPromptForOfflineMode"); 
					OnPropertyChanged("HasVerifiedPromptForOfflineMode");
				}
			}
		}

				
		/// <summary>
		/// The support and capability flags in this class are read-only queries. None of them gates
		/// a setter here, so a capability reading false does not stop a related key from being
		/// written.
		/// </summary>
		[Export("isAccessRequestReady")]
		public bool IsAccessRequestReady
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsAccessRequestReady; 
			}
		}

				
		[Export("isAccessRequestSupported")]
		public bool IsAccessRequestSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsAccessRequestSupported; 
			}
		}

				
		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsAdvancedDataSource; 
			}
		}

				
		/// <summary>
		/// Example: with ConnectionMode stored as Application, this reads true. When the
		/// connectionMode setter stores any other member, the declared dependency makes observers
		/// re-read the key and get false.
		/// </summary>
		[Export("isApplicationPasswordMode")]
		public bool IsApplicationPasswordMode
		{
			get 
			{ 
				// Derived from the stored mode, so it has no setter. Its change notices come only
				// from the dependency declared in
				// KeyPathsForValuesAffectingIsApplicationPasswordMode. It reads the wrapped source
				// without a null check.
				return this.daldevelOnlineDriveConnectionDataSource.ConnectionMode == RDMOConnectionMode.Application;
			}
		}

				
		/// <summary>
		/// Changes only inside the source. With no setter and no declared dependency, observers of
		/// this key hear nothing from this model when the source's state moves.
		/// </summary>
		[Export("isAuthenticated")]
		public bool IsAuthenticated
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsAuthenticated; 
			}
		}

				
		[Export("isAuthenticateSupported")]
		public bool IsAuthenticateSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsAuthenticateSupported; 
			}
		}

				
		[Export("isAutoRefreshSupported")]
		public bool IsAutoRefreshSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsAutoRefreshSupported; 
			}
		}

				
		[Export("isConnectionDataSource")]
		public bool IsConnectionDataSource
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsConnectionDataSource; 
			}
		}

				
		/// <summary>
		/// isCustomOffline and isCustomOfflineModeAvailable are both read-only and unconnected
		/// here. One may read true while the other reads false, exactly as the source reports.
		/// </summary>
		[Export("isCustomOffline")]
		public bool IsCustomOffline
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsCustomOffline; 
			}
		}

				
		[Export("isCustomOfflineModeAvailable")]
		public bool IsCustomOfflineModeAvailable
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsCustomOfflineModeAvailable; 
			}
		}

				
		[Export("isDataSourceSettingsSupported")]
		public bool IsDataSourceSettingsSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsDataSourceSettingsSupported; 
			}
		}

				
		/// <summary>
		/// Changes the flag on this source only. The model holds no reference to other sources, so
		/// marking this one as default does not clear the flag anywhere else.
		/// </summary>
		[Export("isDefault")]
		public bool IsDefault
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsDefault; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.IsDefault != value)
				{
					WillChangeValue("isDefault"); 
					this.daldevelOnlineDriveConnectionDataSource.IsDefault = value;
					DidChangeValue("isDefault"); 
					OnPropertyChanged("IsDefault");
				}
			}
		}

				
		[Export("isDefaultDaldevelOnlineCredentialsSupported")]
		public bool IsDefaultDaldevelOnlineCredentialsSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsDefaultDaldevelOnlineCredentialsSupported; 
			}
		}

				
		[Export("isDeprecated")]
		public bool IsDeprecated
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsDeprecated; 
			}
		}

				
		[Export("isDisableSqlUserManagementSupported")]
		public bool IsDisableSqlUserManagementSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsDisableSqlUserManagementSupported; 
			}
		}

				
		[Export("isDisposed")]
		public bool IsDisposed
		{
			get 
			{ 
				// With no wrapped source this reads false, the same answer a live, undisposed
				// source would give.
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsDisposed; 
			}
		}

				
		[Export("isDuplicateFolderRemovalSupported")]
		public bool IsDuplicateFolderRemovalSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsDuplicateFolderRemovalSupported; 
			}
		}

				
		[Export("isEnterpriseDataSource")]
		public bool IsEnterpriseDataSource
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsEnterpriseDataSource; 
			}
		}

				
		[Export("isExpired")]
		public bool IsExpired
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsExpired; 
			}
		}

				
		/// <summary>
		/// A writable state flag that a binding or C# caller can set. Only observers of
		/// isGoingOnline are told; isOffline and offlineMode receive no notice from this setter.
		/// </summary>
		[Export("isGoingOnline")]
		public bool IsGoingOnline
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsGoingOnline; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.IsGoingOnline != value)
				{
					WillChangeValue("isGoingOnline"); 
					this.daldevelOnlineDriveConnectionDataSource.IsGoingOnline = value;
					DidChangeValue("isGoingOnline"); 
					OnPropertyChanged("IsGoingOnline");
				}
			}
		}

				
		[Export("isInBatch")]
		public bool IsInBatch
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsInBatch; 
			}
		}

				
		[Export("isIndexRebuildSupported")]
		public bool IsIndexRebuildSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsIndexRebuildSupported; 
			}
		}

				
		[Export("isInternal")]
		public bool IsInternal
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsInternal; 
			}
		}

				
		[Export("isLimitedMode")]
		public bool IsLimitedMode
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsLimitedMode; 
			}
		}

				
		[Export("isLive")]
		public bool IsLive
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsLive; 
			}
		}

				
		/// <summary>
		/// Like isReady and userCancelled, this is a state flag the model stores without acting on
		/// it. The guard keeps a repeated write of the same value from notifying.
		/// </summary>
		[Export("isLogged")]
		public bool IsLogged
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsLogged; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.IsLogged != value)
				{
					WillChangeValue("isLogged"); 
					this.daldevelOnlineDriveConnectionDataSource.IsLogged = value;
					DidChangeValue("isLogged"); 
					OnPropertyChanged("IsLogged");
				}
			}
		}

				
		[Export("isOffline")]
		public bool IsOffline
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsOffline; 
			}
			// Notices go out for isOffline only. Observers of offlineMode, which reads a different
			// member of the source, are not told.
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.IsOffline != value)
				{
					WillChangeValue("isOffline"); 
					this.daldevelOnlineDriveConnectionDataSource.IsOffline = value;
					DidChangeValue("isOffline"); 
					OnPropertyChanged("IsOffline");
				}
			}
		}

				
		/// <summary>
		/// isOfflineCacheDirty and isOfflineInitialized are independent flags. Setting one changes
		/// and notifies only that key, and neither setter reads isOffline or allowOfflineCaching
		/// first.
		/// </summary>
		[Export("isOfflineCacheDirty")]
		public bool IsOfflineCacheDirty
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsOfflineCacheDirty; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.IsOfflineCacheDirty != value)
				{
					WillChangeValue("isOfflineCacheDirty"); 
					this.daldevelOnlineDriveConnectionDataSource.IsOfflineCacheDirty = value;
					DidChangeValue("isOfflineCacheDirty"); 
					OnPropertyChanged("IsOfflineCacheDirty");
				}
			}
		}

				
		[Export("isOfflineInitialized")]
		public bool IsOfflineInitialized
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsOfflineInitialized; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.IsOfflineInitialized != value)
				{
					WillChangeValue("isOfflineInitialized"); 
					this.daldevelOnlineDriveConnectionDataSource.IsOfflineInitialized = value;
					DidChangeValue("isOfflineInitialized"); 
					OnPropertyChanged("IsOfflineInitialized");
				}
			}
		}

				
		[Export("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsPrivateVaultFavoritesSupported; 
			}
		}

				
		[Export("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsPrivateVaultMigrationSupported; 
			}
		}

				
		/// <summary>
		/// Setting this changes only the source's flag. None of the setters in this model reads it,
		/// so every writable key here stays writable whatever this flag holds.
		/// </summary>
		[Export("isReadOnly")]
		public bool IsReadOnly
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsReadOnly; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.IsReadOnly != value)
				{
					WillChangeValue("isReadOnly"); 
					this.daldevelOnlineDriveConnectionDataSource.IsReadOnly = value;
					DidChangeValue("isReadOnly"); 
					OnPropertyChanged("IsReadOnly");
				}
			}
		}

				
		[Export("isReady")]
		public bool IsReady
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsReady; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.IsReady != value)
				{
					WillChangeValue("isReady"); 
					this.daldevelOnlineDriveConnectionDataSource.IsReady = value;
					DidChangeValue("isReady"); 
					OnPropertyChanged("IsReady");
				}
			}
		}

				
		[Export("isSecuritySupported")]
		public bool IsSecuritySupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsSecuritySupported; 
			}
		}

				
		[Export("isServerBackupSupported")]
		public bool IsServerBackupSupported
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsServerBackupSupported; 
			}
		}

				
		[Export("isTwoFactorAvailable")]
		public bool IsTwoFactorAvailable
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsTwoFactorAvailable; 
			}
		}

				
		[Export("isTwoFactorLocked")]
		public bool IsTwoFactorLocked
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.IsTwoFactorLocked; 
			}
		}

				
		/// <summary>
		/// Cocoa finds this method by its name pattern, keyPathsForValuesAffecting followed by the
		/// key. It makes isApplicationPasswordMode notify whenever connectionMode does, because
		/// that key has no setter of its own. Renaming either key or this method breaks the link
		/// without any error.
		/// </summary>
		[Export("keyPathsForValuesAffectingIsApplicationPasswordMode")]
		public static NSSet KeyPathsForValuesAffectingIsApplicationPasswordMode()
		{
			// Returns a one-element set holding connectionMode, the Export name of the setter.
			// Spelling it as the C# name ConnectionMode would match no key, and the link would
			// stay silent.
			return new NSSet("connectionMode");
		}

				
		/// <summary>
		/// Each distinct message notifies once. Writing the same text twice in a row sends a single
		/// notice, so listeners cannot count repeats of one message through this key.
		/// </summary>
		[Export("lastSystemMessage")]
		public string LastSystemMessage
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.LastSystemMessage == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.LastSystemMessage; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.LastSystemMessage != value)
				{
					WillChangeValue("lastSystemMessage"); 
					this.daldevelOnlineDriveConnectionDataSource.LastSystemMessage = value;
					DidChangeValue("lastSystemMessage"); 
					OnPropertyChanged("LastSystemMessage");
				}
			}
		}

				
		/// <summary>
		/// Compared as text, so leading zeros and spaces count. Replacing "0123" with "123" is a
		/// change, and it notifies.
		/// </summary>
		[Export("lockUICode")]
		public string LockUICode
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.LockUICode == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.LockUICode; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.LockUICode != value)
				{
					WillChangeValue("lockUICode"); 
					this.daldevelOnlineDriveConnectionDataSource.LockUICode = value;
					DidChangeValue("lockUICode"); 
					OnPropertyChanged("LockUICode");
				}
			}
		}

				
		/// <summary>
		/// Plain counterpart of safeMasterKeyPassword. The read-only masterPasswordEnabled is not
		/// declared as depending on either key, so setting a password here sends no notice for that
		/// key.
		/// </summary>
		[Export("masterKeyPassword")]
		public string MasterKeyPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.MasterKeyPassword == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.MasterKeyPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.MasterKeyPassword != value)
				{
					WillChangeValue("masterKeyPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.MasterKeyPassword = value;
					DidChangeValue("masterKeyPassword"); 
					OnPropertyChanged("MasterKeyPassword");
				}
			}
		}

				
		[Export("masterPasswordEnabled")]
		public bool MasterPasswordEnabled
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.MasterPasswordEnabled; 
			}
		}

				
		[Export("mustFetchBadges")]
		public bool MustFetchBadges
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.MustFetchBadges; 
			}
		}

				
		[Export("mustResolveSensitiveProperties")]
		public bool MustResolveSensitiveProperties
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.MustResolveSensitiveProperties; 
			}
		}

				
		/// <summary>
		/// A rename notifies name only. displayName, displayText and nameID are read-only and
		/// declared as depending on nothing, so labels bound to them keep their text until they
		/// read again.
		/// </summary>
		[Export("name")]
		public string Name
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.Name == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.Name; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.Name != value)
				{
					WillChangeValue("name"); 
					this.daldevelOnlineDriveConnectionDataSource.Name = value;
					DidChangeValue("name"); 
					OnPropertyChanged("Name");
				}
			}
		}

				
		[Export("nameID")]
		public string NameID
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.NameID == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.NameID; 
			}
		}

				
		/// <summary>
		/// Example: setting true stores OfflineMode.Enabled and notifies offlineMode alone.
		/// isOffline reads the source's separate IsOffline member, and this setter sends no notice
		/// for it.
		/// </summary>
		[Export("offlineMode")]
		public bool OfflineModeValue
		{
			get 
			{ 
				// Collapses OfflineMode to a bool: only OfflineMode.Enabled reads as true, and
				// every other value reads as false.
				return this.daldevelOnlineDriveConnectionDataSource.OfflineMode == OfflineMode.Enabled;
			}
			set 
			{ 
				WillChangeValue("offlineMode"); 
				// False always writes OfflineMode.Online, so any other non-Enabled value is
				// replaced as soon as a binding sets false. There is no equality guard, and
				// PropertyChanged is not raised.
				this.daldevelOnlineDriveConnectionDataSource.OfflineMode = value ? OfflineMode.Enabled : OfflineMode.Online;
				DidChangeValue("offlineMode"); 
			}
		}

				
		/// <summary>
		/// Example: with 3 stored, setting 3 sends nothing and setting 4 sends one notice of each
		/// kind. A lower number such as 2 is stored just as readily, since only equality is
		/// checked.
		/// </summary>
		[Export("offlineVersion")]
		public int OfflineVersion
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? 0 : this.daldevelOnlineDriveConnectionDataSource.OfflineVersion; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.OfflineVersion != value)
				{
					WillChangeValue("offlineVersion"); 
					this.daldevelOnlineDriveConnectionDataSource.OfflineVersion = value;
					DidChangeValue("offlineVersion"); 
					OnPropertyChanged("OfflineVersion");
				}
			}
		}

				
		/// <summary>
		/// Held as a plain name. The model does not look up a data source by this name or check
		/// that one exists.
		/// </summary>
		[Export("onlineBackupDataSourceName")]
		public string OnlineBackupDataSourceName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.OnlineBackupDataSourceName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.OnlineBackupDataSourceName; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.OnlineBackupDataSourceName != value)
				{
					WillChangeValue("onlineBackupDataSourceName"); 
					this.daldevelOnlineDriveConnectionDataSource.OnlineBackupDataSourceName = value;
					DidChangeValue("onlineBackupDataSourceName"); 
					OnPropertyChanged("OnlineBackupDataSourceName");
				}
			}
		}

				
		/// <summary>
		/// Independent of fileName, so setting one neither changes nor notifies the other. The
		/// read-only privateVaultMode is not declared as depending on this key.
		/// </summary>
		[Export("privateVaultFileName")]
		public string PrivateVaultFileName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.PrivateVaultFileName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.PrivateVaultFileName; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.PrivateVaultFileName != value)
				{
					WillChangeValue("privateVaultFileName"); 
					this.daldevelOnlineDriveConnectionDataSource.PrivateVaultFileName = value;
					DidChangeValue("privateVaultFileName"); 
					OnPropertyChanged("PrivateVaultFileName");
				}
			}
		}

				
		/// <summary>
		/// Separate from masterKeyPassword and from its own Safe counterpart. Writing any one of
		/// the three notifies that key alone.
		/// </summary>
		[Export("privateVaultMasterKeyPassword")]
		public string PrivateVaultMasterKeyPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.PrivateVaultMasterKeyPassword == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.PrivateVaultMasterKeyPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.PrivateVaultMasterKeyPassword != value)
				{
					WillChangeValue("privateVaultMasterKeyPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.PrivateVaultMasterKeyPassword = value;
					DidChangeValue("privateVaultMasterKeyPassword"); 
					OnPropertyChanged("PrivateVaultMasterKeyPassword");
				}
			}
		}

				
		[Export("privateVaultMode")]
		public bool PrivateVaultMode
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.PrivateVaultMode; 
			}
		}

				
		/// <summary>
		/// Separate from promptForMasterKeyPassword. Each key has its own member and its own
		/// notices, so toggling one leaves the other as it was.
		/// </summary>
		[Export("privateVaultPromptForMasterKeyPassword")]
		public bool PrivateVaultPromptForMasterKeyPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.PrivateVaultPromptForMasterKeyPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
				{
					WillChangeValue("privateVaultPromptForMasterKeyPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
					DidChangeValue("privateVaultPromptForMasterKeyPassword"); 
					OnPropertyChanged("PrivateVaultPromptForMasterKeyPassword");
				}
			}
		}

				
		[Export("promptForMasterKeyPassword")]
		public bool PromptForMasterKeyPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.PromptForMasterKeyPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.PromptForMasterKeyPassword != value)
				{
					WillChangeValue("promptForMasterKeyPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.PromptForMasterKeyPassword = value;
					DidChangeValue("promptForMasterKeyPassword"); 
					OnPropertyChanged("PromptForMasterKeyPassword");
				}
			}
		}

				
		[Export("promptForOfflineMode")]
		public bool PromptForOfflineMode
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.PromptForOfflineMode; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.PromptForOfflineMode != value)
				{
					WillChangeValue("promptForOfflineMode"); 
					this.daldevelOnlineDriveConnectionDataSource.PromptForOfflineMode = value;
					DidChangeValue("promptForOfflineMode"); 
					OnPropertyChanged("PromptForOfflineMode");
				}
			}
		}

				
		/// <summary>
		/// Stores only the flag. This model never reads the flag back outside its getter, so
		/// whether it takes effect depends on the code that reads the source.
		/// </summary>
		[Export("protectWithFingerprint")]
		public bool ProtectWithFingerprint
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.ProtectWithFingerprint; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.ProtectWithFingerprint != value)
				{
					WillChangeValue("protectWithFingerprint"); 
					this.daldevelOnlineDriveConnectionDataSource.ProtectWithFingerprint = value;
					DidChangeValue("protectWithFingerprint"); 
					OnPropertyChanged("ProtectWithFingerprint");
				}
			}
		}

				
		/// <summary>
		/// Stored exactly as sent, with none of the upper-casing applied to the id key. "ab" and
		/// "AB" are therefore different values, and the change notifies.
		/// </summary>
		[Export("repositoryID")]
		public string RepositoryID
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.RepositoryID == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.RepositoryID; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.RepositoryID != value)
				{
					WillChangeValue("repositoryID"); 
					this.daldevelOnlineDriveConnectionDataSource.RepositoryID = value;
					DidChangeValue("repositoryID"); 
					OnPropertyChanged("RepositoryID");
				}
			}
		}

				
		[Export("requiresCloudAuthentication")]
		public bool RequiresCloudAuthentication
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.RequiresCloudAuthentication; 
			}
		}

				
		/// <summary>
		/// Each Safe key and its plain counterpart (here applicationPassword) are separate keys.
		/// Notices go out only for the key being set, and no dependency links the two, so observers
		/// of one are not told when the other is written.
		/// </summary>
		[Export("safeApplicationPassword")]
		public string SafeApplicationPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SafeApplicationPassword == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SafeApplicationPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.SafeApplicationPassword != value)
				{
					WillChangeValue("safeApplicationPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.SafeApplicationPassword = value;
					DidChangeValue("safeApplicationPassword"); 
					OnPropertyChanged("SafeApplicationPassword");
				}
			}
		}

				
		/// <summary>
		/// Like the other Safe keys, its getter and setter behave exactly as the plain string keys
		/// do: null becomes empty on read. The guard compares against the Safe member, never
		/// against the plain one.
		/// </summary>
		[Export("safeBackupMasterkey")]
		public string SafeBackupMasterkey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SafeBackupMasterkey == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SafeBackupMasterkey; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.SafeBackupMasterkey != value)
				{
					WillChangeValue("safeBackupMasterkey"); 
					this.daldevelOnlineDriveConnectionDataSource.SafeBackupMasterkey = value;
					DidChangeValue("safeBackupMasterkey"); 
					OnPropertyChanged("SafeBackupMasterkey");
				}
			}
		}

				
		[Export("safeBeforeConnectVPNPassword")]
		public string SafeBeforeConnectVPNPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SafeBeforeConnectVPNPassword == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SafeBeforeConnectVPNPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.SafeBeforeConnectVPNPassword != value)
				{
					WillChangeValue("safeBeforeConnectVPNPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.SafeBeforeConnectVPNPassword = value;
					DidChangeValue("safeBeforeConnectVPNPassword"); 
					OnPropertyChanged("SafeBeforeConnectVPNPassword");
				}
			}
		}

				
		[Export("safeDuoIntegrationKey")]
		public string SafeDuoIntegrationKey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SafeDuoIntegrationKey == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SafeDuoIntegrationKey; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.SafeDuoIntegrationKey != value)
				{
					WillChangeValue("safeDuoIntegrationKey"); 
					this.daldevelOnlineDriveConnectionDataSource.SafeDuoIntegrationKey = value;
					DidChangeValue("safeDuoIntegrationKey"); 
					OnPropertyChanged("SafeDuoIntegrationKey");
				}
			}
		}

				
		[Export("safeDuoSecretKey")]
		public string SafeDuoSecretKey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SafeDuoSecretKey == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SafeDuoSecretKey; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.SafeDuoSecretKey != value)
				{
					WillChangeValue("safeDuoSecretKey"); 
					this.daldevelOnlineDriveConnectionDataSource.SafeDuoSecretKey = value;
					DidChangeValue("safeDuoSecretKey"); 
					OnPropertyChanged("SafeDuoSecretKey");
				}
			}
		}

				
		/// <summary>
		/// Example: with "x" stored in masterKeyPassword and null in this member, this getter
		/// returns an empty string. Reading one key tells nothing about the other's value.
		/// </summary>
		[Export("safeMasterKeyPassword")]
		public string SafeMasterKeyPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SafeMasterKeyPassword == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SafeMasterKeyPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.SafeMasterKeyPassword != value)
				{
					WillChangeValue("safeMasterKeyPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.SafeMasterKeyPassword = value;
					DidChangeValue("safeMasterKeyPassword"); 
					OnPropertyChanged("SafeMasterKeyPassword");
				}
			}
		}

				
		[Export("safePrivateVaultMasterKeyPassword")]
		public string SafePrivateVaultMasterKeyPassword
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SafePrivateVaultMasterKeyPassword == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SafePrivateVaultMasterKeyPassword; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
				{
					WillChangeValue("safePrivateVaultMasterKeyPassword"); 
					this.daldevelOnlineDriveConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
					DidChangeValue("safePrivateVaultMasterKeyPassword"); 
					OnPropertyChanged("SafePrivateVaultMasterKeyPassword");
				}
			}
		}

				
		/// <summary>
		/// Only the stored text changes. The model does not reconnect, test reachability or touch
		/// autoDetectServerReachability when the server changes.
		/// </summary>
		[Export("server")]
		public string Server
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.Server == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.Server; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.Server != value)
				{
					WillChangeValue("server"); 
					this.daldevelOnlineDriveConnectionDataSource.Server = value;
					DidChangeValue("server"); 
					OnPropertyChanged("Server");
				}
			}
		}
				
		/// <summary>
		/// svgName, typeName and subTypeValue follow the same read-only string pattern: null with
		/// no source, empty for a null value, and no notices from this model.
		/// </summary>
		[Export("subTypeValue")]
		public string SubTypeValue
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SubTypeValue == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SubTypeValue; 
			}
		}

				
		[Export("supportBackup")]
		public bool SupportBackup
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportBackup; 
			}
		}

				
		[Export("supportDatabaseDiagnostic")]
		public bool SupportDatabaseDiagnostic
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportDatabaseDiagnostic; 
			}
		}

				
		[Export("supportDataSourceInfoHtml")]
		public bool SupportDataSourceInfoHtml
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportDataSourceInfoHtml; 
			}
		}

				
		[Export("supportDisablingDefaultTemplateEditing")]
		public bool SupportDisablingDefaultTemplateEditing
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportDisablingDefaultTemplateEditing; 
			}
		}

				
		[Export("supportDocumentationTabVisibility")]
		public bool SupportDocumentationTabVisibility
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportDocumentationTabVisibility; 
			}
		}

				
		[Export("supportDynamicRootCreation")]
		public bool SupportDynamicRootCreation
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportDynamicRootCreation; 
			}
		}

				
		[Export("supportEntryExpiringNotification")]
		public bool SupportEntryExpiringNotification
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportEntryExpiringNotification; 
			}
		}

				
		[Export("supportHandbookPageSummaries")]
		public bool SupportHandbookPageSummaries
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportHandbookPageSummaries; 
			}
		}

				
		[Export("supportIntelligentCaching")]
		public bool SupportIntelligentCaching
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportIntelligentCaching; 
			}
		}

				
		[Export("supportLastUsageLogs")]
		public bool SupportLastUsageLogs
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportLastUsageLogs; 
			}
		}

				
		[Export("supportLogOff")]
		public bool SupportLogOff
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportLogOff; 
			}
		}

				
		[Export("supportMasterKey")]
		public bool SupportMasterKey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportMasterKey; 
			}
		}

				
		[Export("supportMultiVaultSearch")]
		public bool SupportMultiVaultSearch
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportMultiVaultSearch; 
			}
		}

				
		/// <summary>
		/// A capability flag read from the source. The offline setters above store their values
		/// without consulting it, so a UI can bind its enabled or hidden state to this key to keep
		/// those settings out of reach.
		/// </summary>
		[Export("supportOfflineMode")]
		public bool SupportOfflineMode
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportOfflineMode; 
			}
		}

				
		[Export("supportOverrideConnectionCredentialsWithPAM")]
		public bool SupportOverrideConnectionCredentialsWithPAM
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM; 
			}
		}

				
		[Export("supportPackDataSource")]
		public bool SupportPackDataSource
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportPackDataSource; 
			}
		}

				
		[Export("supportPAM")]
		public bool SupportPAM
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportPAM; 
			}
		}

				
		[Export("supportPAMApproval")]
		public bool SupportPAMApproval
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportPAMApproval; 
			}
		}

				
		[Export("supportPingOnline")]
		public bool SupportPingOnline
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportPingOnline; 
			}
		}

				
		[Export("supportRecordingServer")]
		public bool SupportRecordingServer
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportRecordingServer; 
			}
		}

				
		[Export("supportRemoteCommandsThroughDataSource")]
		public bool SupportRemoteCommandsThroughDataSource
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportRemoteCommandsThroughDataSource; 
			}
		}

				
		[Export("supportRemoteTRPRecording")]
		public bool SupportRemoteTRPRecording
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportRemoteTRPRecording; 
			}
		}

				
		[Export("supportReports")]
		public bool SupportReports
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportReports; 
			}
		}

				
		/// <summary>
		/// Collapses the source's SupportRoamingSetting value to a bool. None reads false and any
		/// other member reads true, so which kind of roaming support is offered is not visible
		/// through this key.
		/// </summary>
		[Export("supportRoamingSettings")]
		public bool SupportRoamingSettings
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : (this.daldevelOnlineDriveConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None); 
			}
		}

				
		[Export("supportsChildGroupRename")]
		public bool SupportsChildGroupRename
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportsChildGroupRename; 
			}
		}

				
		[Export("supportServerCacheReset")]
		public bool SupportServerCacheReset
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportServerCacheReset; 
			}
		}

				
		[Export("supportTemplatePermissions")]
		public bool SupportTemplatePermissions
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportTemplatePermissions; 
			}
		}

				
		[Export("supportTimeBasedAccess")]
		public bool SupportTimeBasedAccess
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportTimeBasedAccess; 
			}
		}

				
		[Export("supportUserTimeBasedAccess")]
		public bool SupportUserTimeBasedAccess
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportUserTimeBasedAccess; 
			}
		}

				
		[Export("supportValidateToken")]
		public bool SupportValidateToken
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportValidateToken; 
			}
		}

				
		[Export("supportVirtualFolders")]
		public bool SupportVirtualFolders
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.SupportVirtualFolders; 
			}
		}

				
		[Export("svgName")]
		public string SvgName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.SvgName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.SvgName; 
			}
		}

				
		[Export("typeName")]
		public string TypeName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.TypeName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.TypeName; 
			}
		}

				
		/// <summary>
		/// Not gated by isDefaultDaldevelOnlineCredentialsSupported: the setter stores true even
		/// when that key reads false. Any gating has to be done by the bound control.
		/// </summary>
		[Export("useDefaultDaldevelOnlineCredentials")]
		public bool UseDefaultDaldevelOnlineCredentials
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.UseDefaultDaldevelOnlineCredentials; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.UseDefaultDaldevelOnlineCredentials != value)
				{
					WillChangeValue("useDefaultDaldevelOnlineCredentials"); 
					this.daldevelOnlineDriveConnectionDataSource.UseDefaultDaldevelOnlineCredentials = value;
					DidChangeValue("useDefaultDaldevelOnlineCredentials"); 
					OnPropertyChanged("UseDefaultDaldevelOnlineCredentials");
				}
			}
		}

				
		/// <summary>
		/// A caller can set this flag and clear it again. The guard makes each real transition,
		/// false to true or true to false, notify exactly once.
		/// </summary>
		[Export("userCancelled")]
		public bool UserCancelled
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? false : this.daldevelOnlineDriveConnectionDataSource.UserCancelled; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.UserCancelled != value)
				{
					WillChangeValue("userCancelled"); 
					this.daldevelOnlineDriveConnectionDataSource.UserCancelled = value;
					DidChangeValue("userCancelled"); 
					OnPropertyChanged("UserCancelled");
				}
			}
		}

				
		[Export("userName")]
		public string UserName
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.UserName == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.UserName; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.UserName != value)
				{
					WillChangeValue("userName"); 
					this.daldevelOnlineDriveConnectionDataSource.UserName = value;
					DidChangeValue("userName"); 
					OnPropertyChanged("UserName");
				}
			}
		}

				
		/// <summary>
		/// Treated as opaque text, compared for equality only and never parsed or ordered. An older
		/// stamp replacing a newer one notifies like any other change.
		/// </summary>
		[Export("versionStamp")]
		public string VersionStamp
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.VersionStamp == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.VersionStamp; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.VersionStamp != value)
				{
					WillChangeValue("versionStamp"); 
					this.daldevelOnlineDriveConnectionDataSource.VersionStamp = value;
					DidChangeValue("versionStamp"); 
					OnPropertyChanged("VersionStamp");
				}
			}
		}

				
		[Export("yubikey")]
		public string Yubikey
		{
			get 
			{ 
				return this.daldevelOnlineDriveConnectionDataSource == null ? null : this.daldevelOnlineDriveConnectionDataSource.Yubikey == null ? string.Empty : this.daldevelOnlineDriveConnectionDataSource.Yubikey; 
			}
			set 
			{ 
				if(this.daldevelOnlineDriveConnectionDataSource.Yubikey != value)
				{
					WillChangeValue("yubikey"); 
					this.daldevelOnlineDriveConnectionDataSource.Yubikey = value;
					DidChangeValue("yubikey"); 
					OnPropertyChanged("Yubikey");
				}
			}
		}
		#endregion

		#region Extended

		/// <summary>
		/// Cache for AvailableConnectionModes. It stays null until the getter's first call fills
		/// it.
		/// </summary>
		NSArray availableConnectionModes;
		[Export("availableConnectionModes")]
		public NSArray AvailableConnectionModes
		{
			get 
			{
				// The lookup runs once per model instance. A second model builds its own array, so
				// two models never share the same instance.
				if (availableConnectionModes == null)
				{
					// Built on first read and kept for the life of this model. Bindings get the
					// same array object on every read, and it is never rebuilt.
					availableConnectionModes = UIHelper.GetEnumValues<RDMOConnectionMode>(null);
				}

				// NSArray is immutable, so bindings can read or select from this list but cannot
				// add or remove modes through it.
				return availableConnectionModes;
			}
		}

		/// <summary>
		/// Not exported, so bindings reach only the individual keys and never the source object
		/// itself; C# callers use this accessor.
		/// </summary>
		public BaseConnectionDataSource DataSource 
		{
			// Returns the same instance every property reads and writes, typed as the base class.
			// Changes made directly on it bypass WillChangeValue/DidChangeValue and
			// PropertyChanged, so bound controls keep the old values until they read again.
			get { return this.daldevelOnlineDriveConnectionDataSource; }
		}

		/// <summary>
		/// Also not exported. When the model was built with the null-source constructor, both this
		/// accessor and DataSource return null.
		/// </summary>
		public DaldevelOnlineDriveConnectionDataSource DaldevelOnlineDriveConnectionDataSource
		{
			// Same instance as DataSource, with its concrete type. Direct edits through it raise
			// no notices either.
			get { return this.daldevelOnlineDriveConnectionDataSource; }
		}

		/// <summary>
		/// Cocoa calls this class-level method once per key to ask whether KVO should send change
		/// notices by itself. Returning false hands that job to the WillChangeValue/DidChangeValue
		/// pair in the key's setter. Each real change then reaches observers once, and assigning
		/// the current value reaches them not at all.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Any key held in manualNotificationKeys also opts out of automatic notification. A
			// null array skips this check, and the switch alone decides.
			if (manualNotificationKeys != null && manualNotificationKeys.Contains(key))
			{
				return false;
			}

			// Each label must match its Export name exactly, case included (note dBID). When a
			// setter with an equality guard is added, its key belongs in this list so notification
			// stays with the setter's own calls.
			switch (key)
			{
				// Example: for "allowOfflineCaching" the method returns false, so KVO adds nothing
				// and the setter's guarded calls give exactly one notice per real change. For
				// "allowCustomImages" it falls through and returns true, unless
				// manualNotificationKeys holds it.
				case "allowOfflineCaching":
				case "allowOfflineEdit":
				case "allowOfflineMode":
				case "alwaysAskForPassword":
				case "applicationPassword":
				case "authAnvilHost":
				case "authAnvilSiteId":
				case "autoDetectServerReachability":
				case "autoGoOffline":
				case "autoRefreshInterval":
				case "backupConfirmed":
				case "backupDirectory":
				case "backupFileName":
				case "backupMasterkey":
				case "beforeConnectVPNDomain":
				case "beforeConnectVPNFileName":
				case "beforeConnectVPNOverrideCredentials":
				case "beforeConnectVPNPassword":
				case "beforeConnectVPNUsername":
				case "compressContent":
				case "connectionCacheID":
				case "dBID":
				case "disableLock":
				case "disableRevealPassword":
				case "duo":
				case "duoApiHostname":
				case "duoIntegrationKey":
				case "duoSecretKey":
				case "duoUsername":
				case "fileName":
				case "googleAuthenticator":
				case "hasPromptedForMasterKey":
				case "hasVerifiedPromptForOfflineMode":
				case "isDefault":
				case "isGoingOnline":
				case "isLogged":
				case "isOffline":
				case "isOfflineCacheDirty":
				case "isOfflineInitialized":
				case "isReadOnly":
				case "isReady":
				case "lastSystemMessage":
				case "lockUICode":
				case "masterKeyPassword":
				case "name":
				case "offlineVersion":
				case "onlineBackupDataSourceName":
				case "privateVaultFileName":
				case "privateVaultMasterKeyPassword":
				case "privateVaultPromptForMasterKeyPassword":
				case "promptForMasterKeyPassword":
				case "promptForOfflineMode":
				case "protectWithFingerprint":
				case "repositoryID":
				case "safeApplicationPassword":
				case "safeBackupMasterkey":
				case "safeBeforeConnectVPNPassword":
				case "safeDuoIntegrationKey":
				case "safeDuoSecretKey":
				case "safeMasterKeyPassword":
				case "safePrivateVaultMasterKeyPassword":
				case "server":
				case "useDefaultDaldevelOnlineCredentials":
				case "userCancelled":
				case "userName":
				case "versionStamp":
				case "yubikey":
					// Every key listed here pairs with a guarded setter that calls WillChangeValue
					// and DidChangeValue itself. A listed key without such calls would never
					// notify anyone.
					return false;
			}

			// Keys not listed above keep automatic notification. That covers allowCustomImages,
			// connectionMode, backupConnectionType, offlineMode and every read-only key.
			return true;
		}

		/// <summary>
		/// Example: if the stored mode's integer is 2, an item whose Value is 2 gives true and an
		/// item with any other Value gives false.
		/// </summary>
		bool IsCurrentConnectionMode(EnumValueModel mode)
		{
			// True when the item's Value equals the integer of the stored mode. Both the item and
			// the wrapped source must be non-null.
			return mode.Value == (int)daldevelOnlineDriveConnectionDataSource.ConnectionMode;
		}

		#endregion
	}
}
