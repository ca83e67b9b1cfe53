/*
 * Exposes the settings and capability flags of a MySQL data source to Cocoa key-value coding and
 * bindings, with every property forwarding to the object held in
 * c6d9326312e8a5e9e7858000a041ed4e0. When that object is null, getters fall back to a default:
 * null for strings, false for flags and 0 for integers. When the object is present, a null string
 * is returned as an empty string. Setters write only when the new value differs, wrap the write in
 * WillChangeValue and DidChangeValue using the same key as their Export name, and then call
 * OnPropertyChanged with that key.
 */
using System.Xml.XPath;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
	public partial class MySQLConnectionDataSourceModel : Foundation.NSObject, IConnectionDataSourceModel
	{
		#region Computed Properties
		/// <summary>
		/// The Export name is also the key passed to the change notifications below, so renaming
		/// one without the other would leave bound observers watching a key that never fires.
		/// </summary>
		[Foundation.Export("safeDBLoginPassword")]
		public string SafeDBLoginPassword { 
			get {
				// A missing backing object yields null, which stays distinguishable from the empty
				// string returned when the object exists but holds no password.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				// Null is mapped to an empty string so bound text fields always receive a string
				// once the backing object is present; for example, a stored null reads back as "".
				return this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDBLoginPassword == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDBLoginPassword;
			}
			set {
				// The setter dereferences the backing object without the getter's null check, so
				// it expects that object to be assigned before any write. String != compares
				// contents, so assigning an equal string sends no notifications. Assigning "" over
				// a stored null does notify, even though the getter showed "" both times.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDBLoginPassword != value) {
					// WillChangeValue must come before the assignment so key-value observers can
					// capture the old value; DidChangeValue after it lets them read the new one.
					this.WillChangeValue ("safeDBLoginPassword");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDBLoginPassword = value;
					
					this.DidChangeValue ("safeDBLoginPassword");
					// OnPropertyChanged runs after the Cocoa notification pair and receives the
					// same lower-camel key rather than the C# property name.
					this.OnPropertyChanged ("safeDBLoginPassword");
				}
			} 
		}
		
		[Foundation.Export("safeDuoIntegrationKey")]
		public string SafeDuoIntegrationKey { 
			get {
				// Same fallback as the other string getters: null when there is no backing object.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDuoIntegrationKey == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDuoIntegrationKey;
			}
			set {
				// Only a changed key is written and announced, so re-entering the same text from a
				// bound field causes no notification traffic.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDuoIntegrationKey != value) {
					this.WillChangeValue ("safeDuoIntegrationKey");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDuoIntegrationKey = value;
					
					this.DidChangeValue ("safeDuoIntegrationKey");
					this.OnPropertyChanged ("safeDuoIntegrationKey");
				}
			} 
		}
		
		[Foundation.Export("safeDuoSecretKey")]
		public string SafeDuoSecretKey { 
			get {
				// The secret follows the same null-to-default rules as the other strings, so
				// callers cannot tell an unset secret from an empty one once the backing object
				// exists.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDuoSecretKey == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDuoSecretKey;
			}
			set {
				// Like the other setters, this one relies on the backing object being non-null.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDuoSecretKey != value) {
					this.WillChangeValue ("safeDuoSecretKey");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.SafeDuoSecretKey = value;
					
					this.DidChangeValue ("safeDuoSecretKey");
					this.OnPropertyChanged ("safeDuoSecretKey");
				}
			} 
		}
		
		[Foundation.Export("safePassword")]
		public string SafePassword { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				// Returns the stored password, or "" if it is null.
				return this.c6d9326312e8a5e9e7858000a041ed4e0.SafePassword == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.SafePassword;
			}
			set {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.SafePassword != value) {
					this.WillChangeValue ("safePassword");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.SafePassword = value;
					
					this.DidChangeValue ("safePassword");
					// The same key string appears three times in this setter and must match the
					// Export name exactly.
					this.OnPropertyChanged ("safePassword");
				}
			} 
		}
		
		[Foundation.Export("safePrivateVaultMasterKeyPassword")]
		public string SafePrivateVaultMasterKeyPassword { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SafePrivateVaultMasterKeyPassword == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.SafePrivateVaultMasterKeyPassword;
			}
			set {
				// A repeated assignment of the same master key password is ignored and raises no
				// change events.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.SafePrivateVaultMasterKeyPassword != value) {
					this.WillChangeValue ("safePrivateVaultMasterKeyPassword");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.SafePrivateVaultMasterKeyPassword = value;
					
					this.DidChangeValue ("safePrivateVaultMasterKeyPassword");
					this.OnPropertyChanged ("safePrivateVaultMasterKeyPassword");
				}
			} 
		}
		
		[Foundation.Export("silentUpdate")]
		public bool SilentUpdate { 
			get {
				// Flags read as false when no backing object exists, which is indistinguishable
				// from an explicit false.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SilentUpdate;
			}
			set {
				// Bool comparison is by value, so toggling to the current state does nothing.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.SilentUpdate != value) {
					this.WillChangeValue ("silentUpdate");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.SilentUpdate = value;
					
					this.DidChangeValue ("silentUpdate");
					this.OnPropertyChanged ("silentUpdate");
				}
			} 
		}
		
		/// <summary>
		/// Read-only here: no setter exists, so bindings can display the prefix but not edit it
		/// through this model.
		/// </summary>
		[Foundation.Export("sQLTablePrefix")]
		public string SQLTablePrefix { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				// A stored null prefix is returned as "".
				return this.c6d9326312e8a5e9e7858000a041ed4e0.SQLTablePrefix == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.SQLTablePrefix;
			}
		}
		
		[Foundation.Export("stopAtStep")]
		public int StopAtStep { 
			get {
				// Integers default to 0 when the backing object is null, the same value a stored 0
				// would give.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return 0;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.StopAtStep;
			}
			set {
				// Writing 0 over a stored 0 raises no notifications; writing 3 over 0 raises
				// Will/Did and OnPropertyChanged once.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.StopAtStep != value) {
					this.WillChangeValue ("stopAtStep");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.StopAtStep = value;
					
					this.DidChangeValue ("stopAtStep");
					this.OnPropertyChanged ("stopAtStep");
				}
			} 
		}
		
		[Foundation.Export("subTypeValue")]
		public string SubTypeValue { 
			// Read-only; a missing backing object gives null, while a stored null gives "".
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SubTypeValue == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.SubTypeValue;
			}
		}
		
		[Foundation.Export("supportBackup")]
		public bool SupportBackup { 
			// The capability flags from here on are read-only pass-throughs that return false when
			// there is no backing object.
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportBackup;
			}
		}
		
		[Foundation.Export("supportDatabaseDiagnostic")]
		public bool SupportDatabaseDiagnostic { 
			// Pass-through of the backing object's flag; false when absent.
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportDatabaseDiagnostic;
			}
		}
		
		[Foundation.Export("supportDataSourceInfoHtml")]
		public bool SupportDataSourceInfoHtml { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportDataSourceInfoHtml;
			}
		}
		
		[Foundation.Export("supportDisablingDefaultTemplateEditing")]
		public bool SupportDisablingDefaultTemplateEditing { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportDisablingDefaultTemplateEditing;
			}
		}
		
		[Foundation.Export("supportDocumentationTabVisibility")]
		public bool SupportDocumentationTabVisibility { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportDocumentationTabVisibility;
			}
		}
		
		[Foundation.Export("supportDynamicRootCreation")]
		public bool SupportDynamicRootCreation { 
			// Like the other capability flags, this has no setter, so it sends no change
			// notifications from this model.
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportDynamicRootCreation;
			}
		}
		
		[Foundation.Export("supportEntryExpiringNotification")]
		public bool SupportEntryExpiringNotification { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportEntryExpiringNotification;
			}
		}
		
		[Foundation.Export("supportHandbookPageSummaries")]
		public bool SupportHandbookPageSummaries { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportHandbookPageSummaries;
			}
		}
		
		[Foundation.Export("supportIntelligentCaching")]
		public bool SupportIntelligentCaching { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportIntelligentCaching;
			}
		}
		
		[Foundation.Export("supportLastUsageLogs")]
		public bool SupportLastUsageLogs { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportLastUsageLogs;
			}
		}
		
		[Foundation.Export("supportLogOff")]
		public bool SupportLogOff { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportLogOff;
			}
		}
		
		[Foundation.Export("supportMasterKey")]
		public bool SupportMasterKey { 
			// Reads the backing flag directly; there is no caching, so each call reflects the
			// backing object's current value.
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportMasterKey;
			}
		}
		
		[Foundation.Export("supportMultiVaultSearch")]
		public bool SupportMultiVaultSearch { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportMultiVaultSearch;
			}
		}
		
		[Foundation.Export("supportOfflineMode")]
		public bool SupportOfflineMode { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportOfflineMode;
			}
		}
		
		[Foundation.Export("supportOverrideConnectionCredentialsWithPAM")]
		public bool SupportOverrideConnectionCredentialsWithPAM { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportOverrideConnectionCredentialsWithPAM;
			}
		}
		
		[Foundation.Export("supportPackDataSource")]
		public bool SupportPackDataSource { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportPackDataSource;
			}
		}
		
		[Foundation.Export("supportPAM")]
		public bool SupportPAM { 
			// False both when the backing object is absent and when it reports no support.
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportPAM;
			}
		}
		
		[Foundation.Export("supportPAMApproval")]
		public bool SupportPAMApproval { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportPAMApproval;
			}
		}
		
		[Foundation.Export("supportPingOnline")]
		public bool SupportPingOnline { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportPingOnline;
			}
		}
		
		[Foundation.Export("supportRecordingServer")]
		public bool SupportRecordingServer { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportRecordingServer;
			}
		}
		
		[Foundation.Export("supportRemoteCommandsThroughDataSource")]
		public bool SupportRemoteCommandsThroughDataSource { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportRemoteCommandsThroughDataSource;
			}
		}
		
		[Foundation.Export("supportRemoteTRPRecording")]
		public bool SupportRemoteTRPRecording { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportRemoteTRPRecording;
			}
		}
		
		[Foundation.Export("supportReports")]
		public bool SupportReports { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportReports;
			}
		}
		
		[Foundation.Export("supportResetConnectionHistorySQL")]
		public bool SupportResetConnectionHistorySQL { 
			// Read-only flag, false without a backing object.
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportResetConnectionHistorySQL;
			}
		}
		
		[Foundation.Export("supportRoamingSettings")]
		public bool SupportRoamingSettings { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportRoamingSettings;
			}
		}
		
		[Foundation.Export("supportsChildGroupRename")]
		public bool SupportsChildGroupRename { 
			// The exported key keeps the "supports" spelling of the property, unlike the
			// neighbouring "support" keys, so bindings must use it as written.
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportsChildGroupRename;
			}
		}
		
		[Foundation.Export("supportServerCacheReset")]
		public bool SupportServerCacheReset { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportServerCacheReset;
			}
		}
		
		[Foundation.Export("supportStoredDataSourceSettings")]
		public bool SupportStoredDataSourceSettings { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportStoredDataSourceSettings;
			}
		}
		
		[Foundation.Export("supportTemplatePermissions")]
		public bool SupportTemplatePermissions { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportTemplatePermissions;
			}
		}
		
		[Foundation.Export("supportTimeBasedAccess")]
		public bool SupportTimeBasedAccess { 
			// Pass-through with a false fallback.
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportTimeBasedAccess;
			}
		}
		
		[Foundation.Export("supportUserTimeBasedAccess")]
		public bool SupportUserTimeBasedAccess { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportUserTimeBasedAccess;
			}
		}
		
		[Foundation.Export("supportValidateToken")]
		public bool SupportValidateToken { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportValidateToken;
			}
		}
		
		[Foundation.Export("supportVirtualFolders")]
		public bool SupportVirtualFolders { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				// Last of the read-only flags; same false fallback.
				return this.c6d9326312e8a5e9e7858000a041ed4e0.SupportVirtualFolders;
			}
		}
		
		[Foundation.Export("svgName")]
		public string SvgName { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				// Read-only; a stored null name is returned as "".
				return this.c6d9326312e8a5e9e7858000a041ed4e0.SvgName == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.SvgName;
			}
		}
		
		[Foundation.Export("timeout")]
		public int Timeout { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return 0;

				// Returns 0 without a backing object, so a caller reading 0 cannot tell an absent
				// object from a stored zero.
				return this.c6d9326312e8a5e9e7858000a041ed4e0.Timeout;
			}
			set {
				// Setting the same timeout again is skipped, so no change notifications are sent.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.Timeout != value) {
					this.WillChangeValue ("timeout");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.Timeout = value;
					
					this.DidChangeValue ("timeout");
					this.OnPropertyChanged ("timeout");
				}
			} 
		}
		
		[Foundation.Export("typeName")]
		public string TypeName { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				// Read-only type name; null only when the backing object is missing.
				return this.c6d9326312e8a5e9e7858000a041ed4e0.TypeName == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.TypeName;
			}
		}
		
		[Foundation.Export("useDBLogin")]
		public bool UseDBLogin { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				return this.c6d9326312e8a5e9e7858000a041ed4e0.UseDBLogin;
			}
			set {
				// Writes and notifies only on an actual change of the flag.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.UseDBLogin != value) {
					this.WillChangeValue ("useDBLogin");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.UseDBLogin = value;
					
					this.DidChangeValue ("useDBLogin");
					this.OnPropertyChanged ("useDBLogin");
				}
			} 
		}
		
		[Foundation.Export("user")]
		public string User { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return null;

				// The user name reads as "" when stored as null; setting "" over that null still
				// counts as a change under the != check below.
				return this.c6d9326312e8a5e9e7858000a041ed4e0.User == null ? string.Empty : this.c6d9326312e8a5e9e7858000a041ed4e0.User;
			}
			set {
				// Requires a backing object, as with every setter here.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.User != value) {
					this.WillChangeValue ("user");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.User = value;
					
					this.DidChangeValue ("user");
					this.OnPropertyChanged ("user");
				}
			} 
		}
		
		[Foundation.Export("userCancelled")]
		public bool UserCancelled { 
			get {
				if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null)
					return false;

				// False without a backing object, matching the default of an uncancelled state.
				return this.c6d9326312e8a5e9e7858000a041ed4e0.UserCancelled;
			}
			set {
				// Only a real change of the cancellation flag triggers the Will/Did pair and
				// OnPropertyChanged, in that order.
				if (this.c6d9326312e8a5e9e7858000a041ed4e0.UserCancelled != value) {
					this.WillChangeValue ("userCancelled");
					
					this.c6d9326312e8a5e9e7858000a041ed4e0.UserCancelled = value;
					
					this.DidChangeValue ("userCancelled");
					this.OnPropertyChanged ("userCancelled");
				}
			} 
		}
		#endregion
	}
}
