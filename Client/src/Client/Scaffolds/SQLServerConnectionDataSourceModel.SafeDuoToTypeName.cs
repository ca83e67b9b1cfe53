/*
 * Exposes fields of one backing object, c06ed4042f4c1392e64e2e84dcedc2639, to the Objective-C
 * runtime as exported properties that AppKit views can read and bind to. Every getter copes with a
 * missing backing object by returning null, false or 0. Getters also turn a null string held by
 * the backing object into an empty string. Writable properties compare first and, only on a real
 * change, call WillChangeValue, assign, call DidChangeValue and then OnPropertyChanged. Read-only
 * members, mostly capability flags, forward the backing value and raise no notification.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using AppKit;

namespace Client.Scaffolds
{
    public partial class SQLServerConnectionDataSourceModel : Foundation.NSObject, IConnectionDataSourceModel
    {
		/// <summary>
		/// The getter parses as backing == null ? null : (backing.SafeDuoIntegrationKey ??
		/// string.Empty), because ?? binds tighter than ?:. A missing backing object therefore
		/// gives null, while a stored null gives "". The setter dereferences the backing object
		/// without a check, so the object must be set before any write. WillChangeValue and
		/// DidChangeValue get the same lookup result so Cocoa can pair them, and OnPropertyChanged
		/// gets a different lookup.
		/// </summary>
		[Foundation.ExportAttribute("safeDuoIntegrationKey")]
        public string SafeDuoIntegrationKey { get => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SafeDuoIntegrationKey ?? string.Empty; set { if (c06ed4042f4c1392e64e2e84dcedc2639.SafeDuoIntegrationKey != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248142)); c06ed4042f4c1392e64e2e84dcedc2639.SafeDuoIntegrationKey = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248142)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248185)); } } }


		/// <summary>
		/// The getter maps a stored null to "", but the setter compares against the raw stored
		/// value. Writing "" over a stored null therefore counts as a change: null != "" is true,
		/// so all three notifications fire and "" is stored. Writing "" again afterwards compares
		/// equal and does nothing.
		/// </summary>
		[Foundation.ExportAttribute("safeDuoSecretKey")]
        public string SafeDuoSecretKey { get => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SafeDuoSecretKey ?? string.Empty; set { if (c06ed4042f4c1392e64e2e84dcedc2639.SafeDuoSecretKey != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248228)); c06ed4042f4c1392e64e2e84dcedc2639.SafeDuoSecretKey = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248228)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248261)); } } }


		/// <summary>
		/// String != compares contents ordinally, so "abc" replacing "ABC" counts as a change and
		/// raises the notifications, while an identical string raises none.
		/// </summary>
		[Foundation.ExportAttribute("safeForceConnectionString")]
        public string SafeForceConnectionString { get => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SafeForceConnectionString ?? string.Empty; set { if (c06ed4042f4c1392e64e2e84dcedc2639.SafeForceConnectionString != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(455947)); c06ed4042f4c1392e64e2e84dcedc2639.SafeForceConnectionString = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(455947)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(455998)); } } }


		/// <summary>
		/// WillChangeValue has to come before the assignment and DidChangeValue after it, because
		/// Cocoa takes the prior value at the first call and reports the change at the second.
		/// Reordering them or dropping one leaves the observer bookkeeping for this key unbalanced.
		/// </summary>
		[Foundation.ExportAttribute("safePassword")]
        public string SafePassword { get => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SafePassword ?? string.Empty; set { if (c06ed4042f4c1392e64e2e84dcedc2639.SafePassword != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242115)); c06ed4042f4c1392e64e2e84dcedc2639.SafePassword = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242115)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(242140)); } } }


		/// <summary>
		/// OnPropertyChanged runs only after DidChangeValue, so any handler it reaches already sees
		/// the new value through this getter.
		/// </summary>
		[Foundation.ExportAttribute("safePrivateVaultMasterKeyPassword")]
        public string SafePrivateVaultMasterKeyPassword { get => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SafePrivateVaultMasterKeyPassword ?? string.Empty; set { if (c06ed4042f4c1392e64e2e84dcedc2639.SafePrivateVaultMasterKeyPassword != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248294)); c06ed4042f4c1392e64e2e84dcedc2639.SafePrivateVaultMasterKeyPassword = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248294)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(248361)); } } }


		/// <summary>
		/// A write of the value already stored returns at once. A control that writes back the
		/// value it just read causes no notification at all.
		/// </summary>
		[Foundation.ExportAttribute("schemaInfo")]
        public string SchemaInfo { get => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SchemaInfo ?? string.Empty; set { if (c06ed4042f4c1392e64e2e84dcedc2639.SchemaInfo != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(456049)); c06ed4042f4c1392e64e2e84dcedc2639.SchemaInfo = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(456049)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(456070)); } } }


		/// <summary>
		/// Objective-C and bindings use the string given to ExportAttribute, "server", not the C#
		/// property name.
		/// </summary>
		[Foundation.ExportAttribute("server")]
        public string Server { get => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.Server ?? string.Empty; set { if (c06ed4042f4c1392e64e2e84dcedc2639.Server != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(26265)); c06ed4042f4c1392e64e2e84dcedc2639.Server = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(26265)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(348638)); } } }


		/// <summary>
		/// ?. makes the left side a bool? that is null when the backing object is missing, and ==
		/// true maps that null to false. The setter still reads the backing object directly, so it
		/// needs the object to be present.
		/// </summary>
		[Foundation.ExportAttribute("silentUpdate")]
        public bool SilentUpdate { get => c06ed4042f4c1392e64e2e84dcedc2639?.SilentUpdate == true; set { if (c06ed4042f4c1392e64e2e84dcedc2639.SilentUpdate != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(364503)); c06ed4042f4c1392e64e2e84dcedc2639.SilentUpdate = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(364503)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(364528)); } } }


		/// <summary>
		/// Same bool pattern: with a backing object, switching from false to true notifies once,
		/// and a second write of true notifies nothing.
		/// </summary>
		[Foundation.ExportAttribute("sqlAzure")]
        public bool SqlAzure { get => c06ed4042f4c1392e64e2e84dcedc2639?.SqlAzure == true; set { if (c06ed4042f4c1392e64e2e84dcedc2639.SqlAzure != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(26055)); c06ed4042f4c1392e64e2e84dcedc2639.SqlAzure = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(26055)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(456091)); } } }


		/// <summary>
		/// Read-only, with the same null and empty-string rules and no notification. A bound view
		/// refreshes this key only when a change of it is announced elsewhere.
		/// </summary>
		[Foundation.ExportAttribute("sqlServerConnectionString")]
        public string SqlServerConnectionString => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SqlServerConnectionString ?? string.Empty;

		/// <summary>
		/// The exported key is spelled "sQLTablePrefix", the C# name with only the first letter
		/// lowered, and bindings must use exactly that spelling.
		/// </summary>
		[Foundation.ExportAttribute("sQLTablePrefix")]
        public string SQLTablePrefix => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SQLTablePrefix ?? string.Empty;

		/// <summary>
		/// With no backing object, ?. yields a null int? and ?? 0 turns it into 0. Since 0 can also
		/// be a stored value, the getter cannot tell a missing backing object from a stored 0.
		/// </summary>
		[Foundation.ExportAttribute("stopAtStep")]
        public int StopAtStep { get => c06ed4042f4c1392e64e2e84dcedc2639?.StopAtStep ?? 0; set { if (c06ed4042f4c1392e64e2e84dcedc2639.StopAtStep != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(364553)); c06ed4042f4c1392e64e2e84dcedc2639.StopAtStep = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(364553)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(364574)); } } }


		[Foundation.ExportAttribute("subTypeValue")]
        public string SubTypeValue => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SubTypeValue ?? string.Empty;

		/// <summary>
		/// This and every following Support flag is read-only: false when the backing object is
		/// missing, otherwise the backing object's own flag, and never announced to observers.
		/// </summary>
		[Foundation.ExportAttribute("supportBackup")]
        public bool SupportBackup => c06ed4042f4c1392e64e2e84dcedc2639?.SupportBackup == true;

		[Foundation.ExportAttribute("supportDatabaseDiagnostic")]
        public bool SupportDatabaseDiagnostic => c06ed4042f4c1392e64e2e84dcedc2639?.SupportDatabaseDiagnostic == true;

		[Foundation.ExportAttribute("supportDataSourceInfoHtml")]
        public bool SupportDataSourceInfoHtml => c06ed4042f4c1392e64e2e84dcedc2639?.SupportDataSourceInfoHtml == true;

		[Foundation.ExportAttribute("supportDisablingDefaultTemplateEditing")]
        public bool SupportDisablingDefaultTemplateEditing => c06ed4042f4c1392e64e2e84dcedc2639?.SupportDisablingDefaultTemplateEditing == true;

		[Foundation.ExportAttribute("supportDocumentationTabVisibility")]
        public bool SupportDocumentationTabVisibility => c06ed4042f4c1392e64e2e84dcedc2639?.SupportDocumentationTabVisibility == true;

		[Foundation.ExportAttribute("supportDynamicRootCreation")]
        public bool SupportDynamicRootCreation => c06ed4042f4c1392e64e2e84dcedc2639?.SupportDynamicRootCreation == true;

		[Foundation.ExportAttribute("supportEntryExpiringNotification")]
        public bool SupportEntryExpiringNotification => c06ed4042f4c1392e64e2e84dcedc2639?.SupportEntryExpiringNotification == true;

		[Foundation.ExportAttribute("supportHandbookPageSummaries")]
        public bool SupportHandbookPageSummaries => c06ed4042f4c1392e64e2e84dcedc2639?.SupportHandbookPageSummaries == true;

		[Foundation.ExportAttribute("supportIntelligentCaching")]
        public bool SupportIntelligentCaching => c06ed4042f4c1392e64e2e84dcedc2639?.SupportIntelligentCaching == true;

		[Foundation.ExportAttribute("supportLastUsageLogs")]
        public bool SupportLastUsageLogs => c06ed4042f4c1392e64e2e84dcedc2639?.SupportLastUsageLogs == true;

		[Foundation.ExportAttribute("supportLogOff")]
        public bool SupportLogOff => c06ed4042f4c1392e64e2e84dcedc2639?.SupportLogOff == true;

		[Foundation.ExportAttribute("supportMasterKey")]
        public bool SupportMasterKey => c06ed4042f4c1392e64e2e84dcedc2639?.SupportMasterKey == true;

		[Foundation.ExportAttribute("supportMultiVaultSearch")]
        public bool SupportMultiVaultSearch => c06ed4042f4c1392e64e2e84dcedc2639?.SupportMultiVaultSearch == true;

		[Foundation.ExportAttribute("supportOfflineMode")]
        public bool SupportOfflineMode => c06ed4042f4c1392e64e2e84dcedc2639?.SupportOfflineMode == true;

		/// <summary>
		/// Like its neighbours, this flag is false both when the backing object is missing and when
		/// the backing object reports false.
		/// </summary>
		[Foundation.ExportAttribute("supportOverrideConnectionCredentialsWithPAM")]
        public bool SupportOverrideConnectionCredentialsWithPAM => c06ed4042f4c1392e64e2e84dcedc2639?.SupportOverrideConnectionCredentialsWithPAM == true;

		[Foundation.ExportAttribute("supportPackDataSource")]
        public bool SupportPackDataSource => c06ed4042f4c1392e64e2e84dcedc2639?.SupportPackDataSource == true;

		[Foundation.ExportAttribute("supportPAM")]
        public bool SupportPAM => c06ed4042f4c1392e64e2e84dcedc2639?.SupportPAM == true;

		[Foundation.ExportAttribute("supportPAMApproval")]
        public bool SupportPAMApproval => c06ed4042f4c1392e64e2e84dcedc2639?.SupportPAMApproval == true;

		[Foundation.ExportAttribute("supportPingOnline")]
        public bool SupportPingOnline => c06ed4042f4c1392e64e2e84dcedc2639?.SupportPingOnline == true;

		[Foundation.ExportAttribute("supportRecordingServer")]
        public bool SupportRecordingServer => c06ed4042f4c1392e64e2e84dcedc2639?.SupportRecordingServer == true;

		[Foundation.ExportAttribute("supportRemoteCommandsThroughDataSource")]
        public bool SupportRemoteCommandsThroughDataSource => c06ed4042f4c1392e64e2e84dcedc2639?.SupportRemoteCommandsThroughDataSource == true;

		[Foundation.ExportAttribute("supportRemoteTRPRecording")]
        public bool SupportRemoteTRPRecording => c06ed4042f4c1392e64e2e84dcedc2639?.SupportRemoteTRPRecording == true;

		[Foundation.ExportAttribute("supportReports")]
        public bool SupportReports => c06ed4042f4c1392e64e2e84dcedc2639?.SupportReports == true;

		[Foundation.ExportAttribute("supportResetConnectionHistorySQL")]
        public bool SupportResetConnectionHistorySQL => c06ed4042f4c1392e64e2e84dcedc2639?.SupportResetConnectionHistorySQL == true;

		/// <summary>
		/// Collapses the backing enum to a bool by treating a missing backing object as
		/// SupportRoamingSetting.None. The result is true for any value other than None, whichever
		/// member it is, and false for None.
		/// </summary>
		[Foundation.ExportAttribute("supportRoamingSettings")]
        public bool SupportRoamingSettings => (c06ed4042f4c1392e64e2e84dcedc2639?.SupportRoamingSettings ?? Daldevel.RemoteDesktopManager.SupportRoamingSetting.None) != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None;

		/// <summary>
		/// Its exported key begins "supports", with an s, unlike the neighbouring "support" keys,
		/// so bindings must match that spelling.
		/// </summary>
		[Foundation.ExportAttribute("supportsChildGroupRename")]
        public bool SupportsChildGroupRename => c06ed4042f4c1392e64e2e84dcedc2639?.SupportsChildGroupRename == true;

		[Foundation.ExportAttribute("supportServerCacheReset")]
        public bool SupportServerCacheReset => c06ed4042f4c1392e64e2e84dcedc2639?.SupportServerCacheReset == true;

		[Foundation.ExportAttribute("supportStoredDataSourceSettings")]
        public bool SupportStoredDataSourceSettings => c06ed4042f4c1392e64e2e84dcedc2639?.SupportStoredDataSourceSettings == true;

		[Foundation.ExportAttribute("supportTemplatePermissions")]
        public bool SupportTemplatePermissions => c06ed4042f4c1392e64e2e84dcedc2639?.SupportTemplatePermissions == true;

		[Foundation.ExportAttribute("supportTimeBasedAccess")]
        public bool SupportTimeBasedAccess => c06ed4042f4c1392e64e2e84dcedc2639?.SupportTimeBasedAccess == true;

		[Foundation.ExportAttribute("supportUserTimeBasedAccess")]
        public bool SupportUserTimeBasedAccess => c06ed4042f4c1392e64e2e84dcedc2639?.SupportUserTimeBasedAccess == true;

		[Foundation.ExportAttribute("supportValidateToken")]
        public bool SupportValidateToken => c06ed4042f4c1392e64e2e84dcedc2639?.SupportValidateToken == true;

		[Foundation.ExportAttribute("supportVirtualFolders")]
        public bool SupportVirtualFolders => c06ed4042f4c1392e64e2e84dcedc2639?.SupportVirtualFolders == true;

		/// <summary>
		/// Read-only string that is null only when the backing object is missing and "" when the
		/// backing object holds null.
		/// </summary>
		[Foundation.ExportAttribute("svgName")]
        public string SvgName => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.SvgName ?? string.Empty;

		/// <summary>
		/// The getter's default of 0 for a missing backing object plays no part in the setter.
		/// Writing 0 with no backing object still dereferences it instead of being treated as
		/// unchanged.
		/// </summary>
		[Foundation.ExportAttribute("timeout")]
        public int Timeout { get => c06ed4042f4c1392e64e2e84dcedc2639?.Timeout ?? 0; set { if (c06ed4042f4c1392e64e2e84dcedc2639.Timeout != value) { WillChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129710)); c06ed4042f4c1392e64e2e84dcedc2639.Timeout = value; DidChangeValue(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(129710)); OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(352286)); } } }


		/// <summary>
		/// Like the other read-only strings, TypeName yields null only when the backing object
		/// itself is missing, never because of the value it holds.
		/// </summary>
		[Foundation.ExportAttribute("typeName")]
        public string TypeName => c06ed4042f4c1392e64e2e84dcedc2639 == null ? null : c06ed4042f4c1392e64e2e84dcedc2639.TypeName ?? string.Empty;

	}
}
