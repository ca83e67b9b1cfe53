/*
 * Adapts a MySQLConnectionDataSource settings object to Cocoa key-value coding, so that views can
 * bind to its settings through the camelCase keys in each Export attribute. Every property reads
 * from and writes to the single wrapped dataSource instance, and nothing is cached here, so two
 * models wrapping the same instance see each other's writes. Getters fall back to the type's
 * default when no data source is wrapped, and string getters also turn a null setting into an
 * empty string. Setters store only a changed value and bracket the store with WillChangeValue and
 * DidChangeValue for Cocoa observers, then raise PropertyChanged for .NET listeners.
 */
using System;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.DataSources;


namespace Client.Scaffolds
{
	public partial class MySQLConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{
		/// <summary>
		/// Holds the Objective-C keys of the exported properties in the order they are declared
		/// below. Each of the 26 entries matches one Export name in this file, so a property that
		/// is added, renamed or removed needs its key kept in step here.
		/// </summary>
		private static readonly string [] PropertyNames = new string [] {
			"advancedParameters",
			"allowBetaDatabaseUpgrade",
			"allowCustomImageDefaultValue",
			"allowDataSourceSettingsHistory",
			"allowNonUpgradedDataSource",
			"allowOfflineCaching",
			"allowOfflineEdit",
			"allowOfflineMode",
			"alwaysAskForPassword",
			"attachmentHistorySupported",
			"authAnvilHost",
			"authAnvilSiteId",
			"authenticationWithActiveDirectory",
			"authenticationWithAzureAD",
			"autoDetectServerReachability",
			"autoGoOffline",
			"autoRefreshInterval",
			"backupConfirmed",
			"backupDirectory",
			"backupEnabled",
			"backupFileName",
			"backupMasterkey",
			"beforeConnectSSHDomain",
			"beforeConnectSSHFileName",
			"beforeConnectSSHOverrideCredentials",
			"beforeConnectSSHPassword"
		};

		/// <summary>
		/// The settings object behind every property, assigned in this file only by the
		/// constructors. When it is null, all getters return defaults and all setters do nothing.
		/// </summary>
		private MySQLConnectionDataSource dataSource;

		private NSArray propertyKeysArray;

		private NSArray dependentKeysArray;

		private NSArray observedKeysArray;

		/// <summary>
		/// Raised after each setter that actually changes a value, with the Objective-C key as the
		/// name. For example, it carries "advancedParameters" rather than "AdvancedParameters", so
		/// handlers must compare against the Export keys.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local means a handler removed on another thread between
			// the null check and the call cannot make the invocation fail. The null-conditional
			// call skips raising when nobody is subscribed.
			var onPropertyChanged = PropertyChanged;

			onPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// This is the handle constructor that the Xamarin runtime calls when it surfaces an
		/// existing native object to managed code. It creates a fresh, empty
		/// MySQLConnectionDataSource so that bindings have a real object to read and write.
		/// </summary>
		public MySQLConnectionDataSourceModel(IntPtr handle):base(handle)
		{
			this.dataSource = new MySQLConnectionDataSource();
		}

 		/// <summary>
 		/// Wraps the caller's instance without copying it, so edits made through the model land
 		/// directly in that object. Passing null leaves a model whose getters return defaults and
 		/// whose setters are ignored.
 		/// </summary>
 		public MySQLConnectionDataSourceModel(MySQLConnectionDataSource mySQLConnectionDataSource)
		{
			this.dataSource = mySQLConnectionDataSource;
		}

		[Export("advancedParameters")]
		public string AdvancedParameters
		{
			get { 
				// Two empty cases are kept apart here. With no data source the key reads as null,
				// while a data source whose value is null reads as "". A caller therefore gets
				// null only when no data source is wrapped.
				return this.dataSource == null ? default(string) : (this.dataSource.AdvancedParameters == null ? string.Empty : this.dataSource.AdvancedParameters);
			}
			
			set {
				// The comparison is string value equality against the stored value, not against
				// the coalesced getter value. If the stored value is null, assigning "" still
				// counts as a change: it stores "" and notifies, even though the getter returned
				// "" before and after. Assigning null to a null value does nothing.
				if (this.dataSource != null && this.dataSource.AdvancedParameters != value) {
					// WillChangeValue must come before the store and DidChangeValue after it, with
					// the same key, so that key-value observers can capture the old and new
					// values. Dropping or reordering either call leaves observers without the
					// update or with mismatched change notifications.
					this.WillChangeValue("advancedParameters");
					this.dataSource.AdvancedParameters = value;
					this.DidChangeValue("advancedParameters");
					// Raised last, after the Cocoa notification pair has completed, so .NET
					// listeners read the already updated value.
					this.OnPropertyChanged("advancedParameters");
				}
			}
		}

		[Export("allowBetaDatabaseUpgrade")]
		public bool AllowBetaDatabaseUpgrade
		{
			get { 
				// Value-type getters return false, or 0 for integers, when no data source is
				// wrapped. This looks the same as a stored false, so the getter alone cannot tell
				// the two cases apart.
				return this.dataSource == null ? default(bool) : (this.dataSource.AllowBetaDatabaseUpgrade);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.AllowBetaDatabaseUpgrade != value) {
					this.WillChangeValue("allowBetaDatabaseUpgrade");
					this.dataSource.AllowBetaDatabaseUpgrade = value;
					this.DidChangeValue("allowBetaDatabaseUpgrade");
					this.OnPropertyChanged("allowBetaDatabaseUpgrade");
				}
			}
		}

		/// <summary>
		/// Has no setter, so this model raises no change notifications for this key. A change made
		/// directly on the data source is not announced to bound views.
		/// </summary>
		[Export("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AllowCustomImageDefaultValue);
			}
		}

		/// <summary>
		/// Like the other getter-only keys (allowNonUpgradedDataSource, attachmentHistorySupported,
		/// authenticationWithActiveDirectory, authenticationWithAzureAD and backupEnabled), this
		/// one can be read through bindings but not changed through the model.
		/// </summary>
		[Export("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AllowDataSourceSettingsHistory);
			}
		}

		[Export("allowNonUpgradedDataSource")]
		public bool AllowNonUpgradedDataSource
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AllowNonUpgradedDataSource);
			}
		}

		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AllowOfflineCaching);
			}
			
			set {
				// Writing the value that is already stored skips the whole block, so a two-way
				// binding that pushes back an unchanged value causes no extra notifications.
				if (this.dataSource != null && this.dataSource.AllowOfflineCaching != value) {
					this.WillChangeValue("allowOfflineCaching");
					this.dataSource.AllowOfflineCaching = value;
					this.DidChangeValue("allowOfflineCaching");
					this.OnPropertyChanged("allowOfflineCaching");
				}
			}
		}

		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AllowOfflineEdit);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.AllowOfflineEdit != value) {
					this.WillChangeValue("allowOfflineEdit");
					this.dataSource.AllowOfflineEdit = value;
					this.DidChangeValue("allowOfflineEdit");
					this.OnPropertyChanged("allowOfflineEdit");
				}
			}
		}

		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AllowOfflineMode);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.AllowOfflineMode != value) {
					this.WillChangeValue("allowOfflineMode");
					this.dataSource.AllowOfflineMode = value;
					this.DidChangeValue("allowOfflineMode");
					this.OnPropertyChanged("allowOfflineMode");
				}
			}
		}

		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AlwaysAskForPassword);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.AlwaysAskForPassword != value) {
					this.WillChangeValue("alwaysAskForPassword");
					this.dataSource.AlwaysAskForPassword = value;
					this.DidChangeValue("alwaysAskForPassword");
					this.OnPropertyChanged("alwaysAskForPassword");
				}
			}
		}

		[Export("attachmentHistorySupported")]
		public bool AttachmentHistorySupported
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AttachmentHistorySupported);
			}
		}

		[Export("authAnvilHost")]
		public string AuthAnvilHost
		{
			get { 
				// The string getters all follow the same rule as advancedParameters: null only
				// when no data source is wrapped, otherwise the stored text or "" in place of
				// null.
				return this.dataSource == null ? default(string) : (this.dataSource.AuthAnvilHost == null ? string.Empty : this.dataSource.AuthAnvilHost);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.AuthAnvilHost != value) {
					this.WillChangeValue("authAnvilHost");
					this.dataSource.AuthAnvilHost = value;
					this.DidChangeValue("authAnvilHost");
					this.OnPropertyChanged("authAnvilHost");
				}
			}
		}

		[Export("authAnvilSiteId")]
		public string AuthAnvilSiteId
		{
			get { 
				return this.dataSource == null ? default(string) : (this.dataSource.AuthAnvilSiteId == null ? string.Empty : this.dataSource.AuthAnvilSiteId);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.AuthAnvilSiteId != value) {
					this.WillChangeValue("authAnvilSiteId");
					this.dataSource.AuthAnvilSiteId = value;
					this.DidChangeValue("authAnvilSiteId");
					this.OnPropertyChanged("authAnvilSiteId");
				}
			}
		}

		[Export("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AuthenticationWithActiveDirectory);
			}
		}

		[Export("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AuthenticationWithAzureAD);
			}
		}

		[Export("autoDetectServerReachability")]
		public bool AutoDetectServerReachability
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AutoDetectServerReachability);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.AutoDetectServerReachability != value) {
					this.WillChangeValue("autoDetectServerReachability");
					this.dataSource.AutoDetectServerReachability = value;
					this.DidChangeValue("autoDetectServerReachability");
					this.OnPropertyChanged("autoDetectServerReachability");
				}
			}
		}

		[Export("autoGoOffline")]
		public bool AutoGoOffline
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.AutoGoOffline);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.AutoGoOffline != value) {
					this.WillChangeValue("autoGoOffline");
					this.dataSource.AutoGoOffline = value;
					this.DidChangeValue("autoGoOffline");
					this.OnPropertyChanged("autoGoOffline");
				}
			}
		}

		[Export("autoRefreshInterval")]
		public int AutoRefreshInterval
		{
			get { 
				return this.dataSource == null ? default(int) : (this.dataSource.AutoRefreshInterval);
			}
			
			set {
				// Any int is accepted, including zero and negative numbers, because no range is
				// enforced here. For example, setting -5 when 30 is stored stores -5 and sends all
				// three notifications.
				if (this.dataSource != null && this.dataSource.AutoRefreshInterval != value) {
					this.WillChangeValue("autoRefreshInterval");
					this.dataSource.AutoRefreshInterval = value;
					this.DidChangeValue("autoRefreshInterval");
					this.OnPropertyChanged("autoRefreshInterval");
				}
			}
		}

		[Export("backupConfirmed")]
		public bool BackupConfirmed
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.BackupConfirmed);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.BackupConfirmed != value) {
					this.WillChangeValue("backupConfirmed");
					this.dataSource.BackupConfirmed = value;
					this.DidChangeValue("backupConfirmed");
					this.OnPropertyChanged("backupConfirmed");
				}
			}
		}

		[Export("backupDirectory")]
		public string BackupDirectory
		{
			get { 
				// The directory and file name are stored independently, and neither setter checks
				// or combines the path, so an empty string is stored exactly as given.
				return this.dataSource == null ? default(string) : (this.dataSource.BackupDirectory == null ? string.Empty : this.dataSource.BackupDirectory);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.BackupDirectory != value) {
					this.WillChangeValue("backupDirectory");
					this.dataSource.BackupDirectory = value;
					this.DidChangeValue("backupDirectory");
					this.OnPropertyChanged("backupDirectory");
				}
			}
		}

		[Export("backupEnabled")]
		public bool BackupEnabled
		{
			get { 
				return this.dataSource == null ? default(bool) : (this.dataSource.BackupEnabled);
			}
		}

		[Export("backupFileName")]
		public string BackupFileName
		{
			get { 
				return this.dataSource == null ? default(string) : (this.dataSource.BackupFileName == null ? string.Empty : this.dataSource.BackupFileName);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.BackupFileName != value) {
					this.WillChangeValue("backupFileName");
					this.dataSource.BackupFileName = value;
					this.DidChangeValue("backupFileName");
					this.OnPropertyChanged("backupFileName");
				}
			}
		}

		[Export("backupMasterkey")]
		public string BackupMasterkey
		{
			get { 
				// The value passes to and from the data source as the given string, with no change
				// other than the getter's null-to-empty substitution.
				return this.dataSource == null ? default(string) : (this.dataSource.BackupMasterkey == null ? string.Empty : this.dataSource.BackupMasterkey);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.BackupMasterkey != value) {
					this.WillChangeValue("backupMasterkey");
					this.dataSource.BackupMasterkey = value;
					this.DidChangeValue("backupMasterkey");
					this.OnPropertyChanged("backupMasterkey");
				}
			}
		}

		[Export("beforeConnectSSHDomain")]
		public string BeforeConnectSSHDomain
		{
			get { 
				return this.dataSource == null ? default(string) : (this.dataSource.BeforeConnectSSHDomain == null ? string.Empty : this.dataSource.BeforeConnectSSHDomain);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.BeforeConnectSSHDomain != value) {
					this.WillChangeValue("beforeConnectSSHDomain");
					this.dataSource.BeforeConnectSSHDomain = value;
					this.DidChangeValue("beforeConnectSSHDomain");
					this.OnPropertyChanged("beforeConnectSSHDomain");
				}
			}
		}

		[Export("beforeConnectSSHFileName")]
		public string BeforeConnectSSHFileName
		{
			get { 
				return this.dataSource == null ? default(string) : (this.dataSource.BeforeConnectSSHFileName == null ? string.Empty : this.dataSource.BeforeConnectSSHFileName);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.BeforeConnectSSHFileName != value) {
					this.WillChangeValue("beforeConnectSSHFileName");
					this.dataSource.BeforeConnectSSHFileName = value;
					this.DidChangeValue("beforeConnectSSHFileName");
					this.OnPropertyChanged("beforeConnectSSHFileName");
				}
			}
		}

		[Export("beforeConnectSSHOverrideCredentials")]
		public bool BeforeConnectSSHOverrideCredentials
		{
			get { 
				// Bool setters compare directly with the stored flag, so toggling true to false
				// and back notifies twice, once per real change.
				return this.dataSource == null ? default(bool) : (this.dataSource.BeforeConnectSSHOverrideCredentials);
			}
			
			set {
				if (this.dataSource != null && this.dataSource.BeforeConnectSSHOverrideCredentials != value) {
					this.WillChangeValue("beforeConnectSSHOverrideCredentials");
					this.dataSource.BeforeConnectSSHOverrideCredentials = value;
					this.DidChangeValue("beforeConnectSSHOverrideCredentials");
					this.OnPropertyChanged("beforeConnectSSHOverrideCredentials");
				}
			}
		}

		[Export("beforeConnectSSHPassword")]
		public string BeforeConnectSSHPassword
		{
			get { 
				return this.dataSource == null ? default(string) : (this.dataSource.BeforeConnectSSHPassword == null ? string.Empty : this.dataSource.BeforeConnectSSHPassword);
			}
			
			set {
				// Assigning null when a password is stored counts as a change. The stored value
				// becomes null, observers are notified, and the getter afterwards reports an empty
				// string.
				if (this.dataSource != null && this.dataSource.BeforeConnectSSHPassword != value) {
					this.WillChangeValue("beforeConnectSSHPassword");
					this.dataSource.BeforeConnectSSHPassword = value;
					this.DidChangeValue("beforeConnectSSHPassword");
					this.OnPropertyChanged("beforeConnectSSHPassword");
				}
			}
		}
	}
}
