/*
 * Wraps a BaseOption settings object so that Cocoa bindings and managed code can read and write
 * each setting by key. Each exported getter reads through baseOption and falls back to a default
 * while it is null. Each setter compares the new value with the stored one and, only on a
 * difference, wraps the write in WillChangeValue and DidChangeValue, then raises PropertyChanged.
 * AutomaticallyNotifiesObserversForKey returns false for the exported keys, so those manual calls
 * are the only native notifications. A subclass has to assign baseOption before any setter runs,
 * although getters are safe to call before that.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System.ComponentModel;
using System;
using System.Runtime;


namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes BaseOption values to Cocoa bindings through key-value coding. Each property is
	/// exported under a key equal to its C# name with the first letter lower-cased. For example,
	/// SELROVIAMaxItem becomes "selroViaMaxItem" and RDPCustomWidth becomes "rDPCustomWidth". The same key
	/// string appears in the Export attribute, the WillChangeValue and DidChangeValue calls, and
	/// the switch in AutomaticallyNotifiesObserversForKey, so renaming one means renaming all of
	/// them.
	/// </summary>
	public abstract class BaseOptionModel : NSObject
	{
		/// <summary>
		/// When non-null, keys in this array are excluded from automatic notification before the
		/// switch is consulted. While it stays null, the switch alone decides.
		/// </summary>
		static readonly string[] KeysIgnoringAutoNotification = null;
#pragma warning disable CA1070 // Missing event raiser method.
		/// <summary>
		/// Raised after the native key-value notification, so managed listeners see the value
		/// already stored in baseOption.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore CA1070 // Missing event raiser method.

		/// <summary>
		/// Raises PropertyChanged with the C# property name, such as "CurrentLanguage", not the
		/// exported key "currentLanguage". Managed listeners must match on the C# name.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// The handler is copied to a local first, so a subscriber removed on another thread
			// between the null test and the call cannot leave a null delegate to invoke.
			PropertyChangedEventHandler handler = PropertyChanged;
			// PropertyChanged stays null until someone subscribes, so with no listener the method
			// ends here without building event arguments. Native key-value observers were already
			// told by the setter, so a missing managed listener does not affect them.
			if (handler != null)
			{
				// Listeners run synchronously on the setter's thread, before the setter returns,
				// and receive this model as sender rather than the BaseOption behind it. If a
				// listener throws, the exception leaves the property setter after the value is
				// already stored and the native notification already sent.
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Used when the runtime creates a managed wrapper for an existing native instance. No
		/// state is set here, so baseOption stays null until a subclass assigns it, and every
		/// getter returns its default until then.
		/// </summary>
		public BaseOptionModel(ObjCRuntime.NativeHandle handle) : base(handle)
		{
		}

		/// <summary>
		/// Backing store for every exported property. Getters tolerate null and return a default.
		/// Setters read this object directly, so it must be assigned before any value is written
		/// through this model.
		/// </summary>
		protected BaseOption baseOption
		{
			// Reading this accessor has no side effects. Every exported getter tests it for null
			// first and returns a default instead of throwing.
			get;
			// Replacing the backing object raises no WillChangeValue, DidChangeValue or
			// PropertyChanged. Controls bound to this model keep showing values from the old
			// object until they read each key again.
			set;
		}

		/// <summary>
		/// Subclasses call this to create a new native instance. baseOption is still null
		/// afterwards.
		/// </summary>
		protected BaseOptionModel() : base() { }

		/// <summary>
		/// The Export name is the key that bindings and KVC use. It must stay identical to the
		/// strings passed to WillChangeValue and DidChangeValue and to the case in
		/// AutomaticallyNotifiesObserversForKey.
		/// </summary>
		[Export("currentLanguage")]
		public string CurrentLanguage
		{
			get
			{

				// A null baseOption yields null for string properties, while an unset string
				// yields an empty string. Callers can tell "no model" apart from "empty setting"
				// this way.
				if (baseOption == null)
					return null;

				// An unset value reads as an empty string, so a bound text field shows blank text
				// instead of its null placeholder.
				if (baseOption.CurrentLanguage == null)
					return string.Empty;

				// The stored string is returned unchanged, with no trimming or case folding, so a
				// binding reads back exactly what the setter last wrote.
				return baseOption.CurrentLanguage;
			}
			// The comparison is ordinal and case-sensitive. Storing "EN" over "en" counts as a
			// change and sends the full sequence: will-change, write, did-change, then
			// PropertyChanged.
			set
			{
				// Writing an equal value is ignored, so no notification fires. C# string !=
				// compares contents, so assigning the same text again does not notify. Assigning
				// null over an empty-string setting does notify, because the getter maps null to
				// empty only on read.
				if (baseOption.CurrentLanguage != value)
				{
					// WillChangeValue must come before the write so observers asking for the old
					// value receive the value still in baseOption. DidChangeValue must come after,
					// with the new value in place. Swapping them, or skipping one, leaves
					// observers with wrong old/new values or an unbalanced change.
					WillChangeValue("currentLanguage");
					// With baseOption null, the comparison above has already thrown
					// NullReferenceException. So neither this write nor either notification runs,
					// and no WillChangeValue is left without its matching DidChangeValue.
					baseOption.CurrentLanguage = value;
					// DidChangeValue is where Cocoa bindings refresh. A bound control that reads
					// the key at this point sees the value just written, passed through the
					// getter's null mapping.
					DidChangeValue("currentLanguage");
					// Managed notification is sent last, after the native observers have been
					// told.
					OnPropertyChanged("CurrentLanguage");
				}
			}
		}

		/// <summary>
		/// The key keeps the capital O of TimeOut. A binding spelled "agentConnectionTimeout" with
		/// a lower-case o does not reach this property, because key lookup is exact.
		/// </summary>
		[Export("agentConnectionTimeOut")]
		public int AgentConnectionTimeOut
		{
			get
			{

				// With no baseOption, integer settings read as 0. Bound numeric fields then show 0
				// rather than failing.
				if (baseOption == null)
					return 0;

				// No unit conversion or range check happens here. Zero and negative numbers stored
				// in baseOption come back exactly as stored.
				return baseOption.AgentConnectionTimeOut;
			}
			// Trace: stored 30, value 60 gives WillChangeValue, the write of 60, DidChangeValue
			// and PropertyChanged("AgentConnectionTimeOut"), in that order. A second write of 60
			// finds the values equal and sends nothing.
			set
			{
				// Integers compare by value, so re-entering the same number sends no notification.
				if (baseOption.AgentConnectionTimeOut != value)
				{
					WillChangeValue("agentConnectionTimeOut");
					baseOption.AgentConnectionTimeOut = value;
					DidChangeValue("agentConnectionTimeOut");
					OnPropertyChanged("AgentConnectionTimeOut");
				}
			}
		}

		/// <summary>
		/// Boolean keys share one shape. The getter answers false until baseOption is set, and the
		/// setter notifies only when the stored flag actually flips.
		/// </summary>
		[Export("allowMultiInstance")]
		public bool AllowMultiInstance
		{
			get
			{

				// With no baseOption, boolean settings read as false. A bound checkbox shows
				// unchecked until a model is assigned.
				if (baseOption == null)
					return false;

				return baseOption.AllowMultiInstance;
			}
			// With baseOption null the comparison throws before WillChangeValue. A checkbox bound
			// before the model is ready therefore fails on click and does not leave observers in
			// the middle of a change.
			set
			{
				// Only a real toggle notifies. Setting true over true leaves observers untouched.
				if (baseOption.AllowMultiInstance != value)
				{
					WillChangeValue("allowMultiInstance");
					baseOption.AllowMultiInstance = value;
					DidChangeValue("allowMultiInstance");
					OnPropertyChanged("AllowMultiInstance");
				}
			}
		}

		/// <summary>
		/// Reads and writes go straight to the property of the same name on baseOption, and no
		/// other key is touched. Observers of the include-in-filter keys get nothing when this flag
		/// changes.
		/// </summary>
		[Export("repositoryIncludeDescriptionInFilterResult")]
		public bool RepositoryIncludeDescriptionInFilterResult
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.RepositoryIncludeDescriptionInFilterResult;
			}
			set
			{
				if (baseOption.RepositoryIncludeDescriptionInFilterResult != value)
				{
					WillChangeValue("repositoryIncludeDescriptionInFilterResult");
					baseOption.RepositoryIncludeDescriptionInFilterResult = value;
					DidChangeValue("repositoryIncludeDescriptionInFilterResult");
					OnPropertyChanged("RepositoryIncludeDescriptionInFilterResult");
				}
			}
		}

		/// <summary>
		/// Trace: stored false, set true. Observers see old false and new true, then managed
		/// listeners get "AllowMultipleConnectionPerSession". Setting true again does nothing.
		/// </summary>
		[Export("allowMultipleConnectionPerSession")]
		public bool AllowMultipleConnectionPerSession
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AllowMultipleConnectionPerSession;
			}
			set
			{
				if (baseOption.AllowMultipleConnectionPerSession != value)
				{
					WillChangeValue("allowMultipleConnectionPerSession");
					baseOption.AllowMultipleConnectionPerSession = value;
					DidChangeValue("allowMultipleConnectionPerSession");
					OnPropertyChanged("AllowMultipleConnectionPerSession");
				}
			}
		}

		/// <summary>
		/// To a binding, the getter's false for a missing model looks the same as a stored false.
		/// Only a check on baseOption itself tells the two apart.
		/// </summary>
		[Export("allowNonUpgradedDataSource")]
		public bool AllowNonUpgradedDataSource
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AllowNonUpgradedDataSource;
			}
			set
			{
				if (baseOption.AllowNonUpgradedDataSource != value)
				{
					WillChangeValue("allowNonUpgradedDataSource");
					baseOption.AllowNonUpgradedDataSource = value;
					DidChangeValue("allowNonUpgradedDataSource");
					OnPropertyChanged("AllowNonUpgradedDataSource");
				}
			}
		}

		/// <summary>
		/// Writing baseOption's property directly from elsewhere skips this setter, so neither the
		/// native nor the managed notification for this key is sent. Bound controls then show stale
		/// values.
		/// </summary>
		[Export("allowOpenPromptForCredentials")]
		public bool AllowOpenPromptForCredentials
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AllowOpenPromptForCredentials;
			}
			set
			{
				if (baseOption.AllowOpenPromptForCredentials != value)
				{
					WillChangeValue("allowOpenPromptForCredentials");
					baseOption.AllowOpenPromptForCredentials = value;
					DidChangeValue("allowOpenPromptForCredentials");
					OnPropertyChanged("AllowOpenPromptForCredentials");
				}
			}
		}

		/// <summary>
		/// The same string is used in Export, WillChangeValue and DidChangeValue. If only the
		/// Export string were renamed, observers of the new key would never hear of changes.
		/// </summary>
		[Export("allowSpecialOpenInDashboard")]
		public bool AllowSpecialOpenInDashboard
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AllowSpecialOpenInDashboard;
			}
			set
			{
				if (baseOption.AllowSpecialOpenInDashboard != value)
				{
					WillChangeValue("allowSpecialOpenInDashboard");
					baseOption.AllowSpecialOpenInDashboard = value;
					DidChangeValue("allowSpecialOpenInDashboard");
					OnPropertyChanged("AllowSpecialOpenInDashboard");
				}
			}
		}

		/// <summary>
		/// This key is independent of allowSpecialOpenInDashboard. Each stores to its own
		/// BaseOption property and notifies only its own key.
		/// </summary>
		[Export("allowSwitchDisplayOpenInDashboard")]
		public bool AllowSwitchDisplayOpenInDashboard
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AllowSwitchDisplayOpenInDashboard;
			}
			set
			{
				if (baseOption.AllowSwitchDisplayOpenInDashboard != value)
				{
					WillChangeValue("allowSwitchDisplayOpenInDashboard");
					baseOption.AllowSwitchDisplayOpenInDashboard = value;
					DidChangeValue("allowSwitchDisplayOpenInDashboard");
					OnPropertyChanged("AllowSwitchDisplayOpenInDashboard");
				}
			}
		}

		/// <summary>
		/// A plain flag. This model only stores it and notifies, and performs no encryption or
		/// password handling itself.
		/// </summary>
		[Export("applicationPasswordEncrypt")]
		public bool ApplicationPasswordEncrypt
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ApplicationPasswordEncrypt;
			}
			set
			{
				if (baseOption.ApplicationPasswordEncrypt != value)
				{
					WillChangeValue("applicationPasswordEncrypt");
					baseOption.ApplicationPasswordEncrypt = value;
					DidChangeValue("applicationPasswordEncrypt");
					OnPropertyChanged("ApplicationPasswordEncrypt");
				}
			}
		}

		/// <summary>
		/// Writing false over a stored false is ignored. A view that resets every checkbox to its
		/// current state causes no notification traffic.
		/// </summary>
		[Export("autoFocusTabOnItemSelect")]
		public bool AutoFocusTabOnItemSelect
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AutoFocusTabOnItemSelect;
			}
			set
			{
				if (baseOption.AutoFocusTabOnItemSelect != value)
				{
					WillChangeValue("autoFocusTabOnItemSelect");
					baseOption.AutoFocusTabOnItemSelect = value;
					DidChangeValue("autoFocusTabOnItemSelect");
					OnPropertyChanged("AutoFocusTabOnItemSelect");
				}
			}
		}

		/// <summary>
		/// The long key must be copied character for character into the switch below. A single typo
		/// there would make Foundation add automatic notification on top of the manual one.
		/// </summary>
		[Export("automaticallyOpenFileLocationAfterSessionRecording")]
		public bool AutomaticallyOpenFileLocationAfterSessionRecording
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AutomaticallyOpenFileLocationAfterSessionRecording;
			}
			set
			{
				if (baseOption.AutomaticallyOpenFileLocationAfterSessionRecording != value)
				{
					WillChangeValue("automaticallyOpenFileLocationAfterSessionRecording");
					baseOption.AutomaticallyOpenFileLocationAfterSessionRecording = value;
					DidChangeValue("automaticallyOpenFileLocationAfterSessionRecording");
					OnPropertyChanged("AutomaticallyOpenFileLocationAfterSessionRecording");
				}
			}
		}

		/// <summary>
		/// The key has a run of capitals after "autoRefresh". It is matched ordinally, so only the
		/// exact spelling in the Export attribute works.
		/// </summary>
		[Export("autoRefreshHyperVVirtualMachines")]
		public bool AutoRefreshHyperVVirtualMachines
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AutoRefreshHyperVVirtualMachines;
			}
			set
			{
				if (baseOption.AutoRefreshHyperVVirtualMachines != value)
				{
					WillChangeValue("autoRefreshHyperVVirtualMachines");
					baseOption.AutoRefreshHyperVVirtualMachines = value;
					DidChangeValue("autoRefreshHyperVVirtualMachines");
					OnPropertyChanged("AutoRefreshHyperVVirtualMachines");
				}
			}
		}

		/// <summary>
		/// This key is separate from the other autoRefresh key. Changing one leaves the other's
		/// observers silent.
		/// </summary>
		[Export("autoRefreshTodo")]
		public bool AutoRefreshTodo
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.AutoRefreshTodo;
			}
			set
			{
				if (baseOption.AutoRefreshTodo != value)
				{
					WillChangeValue("autoRefreshTodo");
					baseOption.AutoRefreshTodo = value;
					DidChangeValue("autoRefreshTodo");
					OnPropertyChanged("AutoRefreshTodo");
				}
			}
		}

		/// <summary>
		/// An integer interval. The getter returns whatever baseOption holds, and no range is
		/// applied here.
		/// </summary>
		[Export("batchOpenWaitInterval")]
		public int BatchOpenWaitInterval
		{
			// Returns 0 both with no model and when 0 is stored. A caller that must tell these
			// apart has to check baseOption itself.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.BatchOpenWaitInterval;
			}
			// Trace: stored 5, value -1 stores -1 and notifies. Nothing here rejects a negative
			// interval.
			set
			{
				if (baseOption.BatchOpenWaitInterval != value)
				{
					WillChangeValue("batchOpenWaitInterval");
					baseOption.BatchOpenWaitInterval = value;
					DidChangeValue("batchOpenWaitInterval");
					OnPropertyChanged("BatchOpenWaitInterval");
				}
			}
		}

		/// <summary>
		/// Example: stored false and a bound checkbox is ticked. The setter sees true != false and
		/// notifies "caseSensitiveFilter" natively and "CaseSensitiveFilter" to managed listeners.
		/// </summary>
		[Export("caseSensitiveFilter")]
		public bool CaseSensitiveFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.CaseSensitiveFilter;
			}
			set
			{
				if (baseOption.CaseSensitiveFilter != value)
				{
					WillChangeValue("caseSensitiveFilter");
					baseOption.CaseSensitiveFilter = value;
					DidChangeValue("caseSensitiveFilter");
					OnPropertyChanged("CaseSensitiveFilter");
				}
			}
		}

		/// <summary>
		/// The default is false without a model, so code that reads this key before baseOption is
		/// assigned sees the flag as off.
		/// </summary>
		[Export("checkForUpdateAtStartup")]
		public bool CheckForUpdateAtStartup
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.CheckForUpdateAtStartup;
			}
			set
			{
				if (baseOption.CheckForUpdateAtStartup != value)
				{
					WillChangeValue("checkForUpdateAtStartup");
					baseOption.CheckForUpdateAtStartup = value;
					DidChangeValue("checkForUpdateAtStartup");
					OnPropertyChanged("CheckForUpdateAtStartup");
				}
			}
		}

		/// <summary>
		/// Example: stored null, value "". Since null != "" is true, observers are notified even
		/// though the getter returned "" both before and after the write.
		/// </summary>
		[Export("checkForUpdateVersionToSkip")]
		public string CheckForUpdateVersionToSkip
		{
			get
			{

				// Same null rules as CurrentLanguage: null without a model, empty when the stored
				// value is null.
				if (baseOption == null)
					return null;

				if (baseOption.CheckForUpdateVersionToSkip == null)
					return string.Empty;

				return baseOption.CheckForUpdateVersionToSkip;
			}
			// An observer that asks for the old value gets whatever the getter returns at
			// WillChangeValue time. So a stored null is reported as an empty string, not as nil.
			set
			{
				if (baseOption.CheckForUpdateVersionToSkip != value)
				{
					WillChangeValue("checkForUpdateVersionToSkip");
					baseOption.CheckForUpdateVersionToSkip = value;
					DidChangeValue("checkForUpdateVersionToSkip");
					OnPropertyChanged("CheckForUpdateVersionToSkip");
				}
			}
		}

		/// <summary>
		/// Uses the common boolean rules. It is independent of collapseOnClearFilter and of the
		/// other filter keys.
		/// </summary>
		[Export("clearFilterOnOpenConnection")]
		public bool ClearFilterOnOpenConnection
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ClearFilterOnOpenConnection;
			}
			set
			{
				if (baseOption.ClearFilterOnOpenConnection != value)
				{
					WillChangeValue("clearFilterOnOpenConnection");
					baseOption.ClearFilterOnOpenConnection = value;
					DidChangeValue("clearFilterOnOpenConnection");
					OnPropertyChanged("ClearFilterOnOpenConnection");
				}
			}
		}

		/// <summary>
		/// An integer passed straight through. Zero and negative values are stored as given.
		/// </summary>
		[Export("clearPasswordGeneratorAfter")]
		public int ClearPasswordGeneratorAfter
		{
			// The number is returned as stored. No unit is applied, and 0 is not treated specially
			// here.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.ClearPasswordGeneratorAfter;
			}
			// Trace: stored 30, value 0 notifies and stores 0. A later read returns 0, the same
			// value it would return with no model.
			set
			{
				if (baseOption.ClearPasswordGeneratorAfter != value)
				{
					WillChangeValue("clearPasswordGeneratorAfter");
					baseOption.ClearPasswordGeneratorAfter = value;
					DidChangeValue("clearPasswordGeneratorAfter");
					OnPropertyChanged("ClearPasswordGeneratorAfter");
				}
			}
		}

		/// <summary>
		/// The default is false with no model. The setter's manual will/did pair is the only native
		/// notification, because the switch excludes this key from automatic notification.
		/// </summary>
		[Export("collapseOnClearFilter")]
		public bool CollapseOnClearFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.CollapseOnClearFilter;
			}
			set
			{
				if (baseOption.CollapseOnClearFilter != value)
				{
					WillChangeValue("collapseOnClearFilter");
					baseOption.CollapseOnClearFilter = value;
					DidChangeValue("collapseOnClearFilter");
					OnPropertyChanged("CollapseOnClearFilter");
				}
			}
		}

		/// <summary>
		/// Stores to its own BaseOption property. It does not affect collapseOnClearFilter or any
		/// include-in-filter key.
		/// </summary>
		[Export("collapseSubConnectionsOnFilter")]
		public bool CollapseSubConnectionsOnFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.CollapseSubConnectionsOnFilter;
			}
			set
			{
				if (baseOption.CollapseSubConnectionsOnFilter != value)
				{
					WillChangeValue("collapseSubConnectionsOnFilter");
					baseOption.CollapseSubConnectionsOnFilter = value;
					DidChangeValue("collapseSubConnectionsOnFilter");
					OnPropertyChanged("CollapseSubConnectionsOnFilter");
				}
			}
		}

		/// <summary>
		/// The contextMenuInclude keys sit together in the switch but are fully independent.
		/// Setting one notifies only that key.
		/// </summary>
		[Export("contextMenuIncludeMacrosScriptsTools")]
		public bool ContextMenuIncludeMacrosScriptsTools
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ContextMenuIncludeMacrosScriptsTools;
			}
			set
			{
				if (baseOption.ContextMenuIncludeMacrosScriptsTools != value)
				{
					WillChangeValue("contextMenuIncludeMacrosScriptsTools");
					baseOption.ContextMenuIncludeMacrosScriptsTools = value;
					DidChangeValue("contextMenuIncludeMacrosScriptsTools");
					OnPropertyChanged("ContextMenuIncludeMacrosScriptsTools");
				}
			}
		}

		/// <summary>
		/// Trace: stored true, value false gives
		/// WillChangeValue("contextMenuIncludeParametersAdvanced"), the write of false,
		/// DidChangeValue, then PropertyChanged("ContextMenuIncludeParametersAdvanced").
		/// </summary>
		[Export("contextMenuIncludeParametersAdvanced")]
		public bool ContextMenuIncludeParametersAdvanced
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ContextMenuIncludeParametersAdvanced;
			}
			set
			{
				if (baseOption.ContextMenuIncludeParametersAdvanced != value)
				{
					WillChangeValue("contextMenuIncludeParametersAdvanced");
					baseOption.ContextMenuIncludeParametersAdvanced = value;
					DidChangeValue("contextMenuIncludeParametersAdvanced");
					OnPropertyChanged("ContextMenuIncludeParametersAdvanced");
				}
			}
		}

		/// <summary>
		/// Reads false until baseOption is assigned, so code that builds from this key before then
		/// treats it as off.
		/// </summary>
		[Export("contextMenuIncludeParametersDisplay")]
		public bool ContextMenuIncludeParametersDisplay
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ContextMenuIncludeParametersDisplay;
			}
			set
			{
				if (baseOption.ContextMenuIncludeParametersDisplay != value)
				{
					WillChangeValue("contextMenuIncludeParametersDisplay");
					baseOption.ContextMenuIncludeParametersDisplay = value;
					DidChangeValue("contextMenuIncludeParametersDisplay");
					OnPropertyChanged("ContextMenuIncludeParametersDisplay");
				}
			}
		}

		/// <summary>
		/// Renaming the C# property does not change the literal passed to OnPropertyChanged.
		/// Managed listeners would keep receiving the old name unless that string is edited too.
		/// </summary>
		[Export("contextMenuIncludeParametersTemplate")]
		public bool ContextMenuIncludeParametersTemplate
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ContextMenuIncludeParametersTemplate;
			}
			set
			{
				if (baseOption.ContextMenuIncludeParametersTemplate != value)
				{
					WillChangeValue("contextMenuIncludeParametersTemplate");
					baseOption.ContextMenuIncludeParametersTemplate = value;
					DidChangeValue("contextMenuIncludeParametersTemplate");
					OnPropertyChanged("ContextMenuIncludeParametersTemplate");
				}
			}
		}

		/// <summary>
		/// The default is false. It has no link to includeSessionsInFilter despite the similar
		/// wording, since each has its own storage.
		/// </summary>
		[Export("contextMenuIncludeSessions")]
		public bool ContextMenuIncludeSessions
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ContextMenuIncludeSessions;
			}
			set
			{
				if (baseOption.ContextMenuIncludeSessions != value)
				{
					WillChangeValue("contextMenuIncludeSessions");
					baseOption.ContextMenuIncludeSessions = value;
					DidChangeValue("contextMenuIncludeSessions");
					OnPropertyChanged("ContextMenuIncludeSessions");
				}
			}
		}

		/// <summary>
		/// Behaves as a plain stored flag. This class does nothing with it beyond storing and
		/// notifying.
		/// </summary>
		[Export("customInstallerUseNewConfiguration")]
		public bool CustomInstallerUseNewConfiguration
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.CustomInstallerUseNewConfiguration;
			}
			set
			{
				if (baseOption.CustomInstallerUseNewConfiguration != value)
				{
					WillChangeValue("customInstallerUseNewConfiguration");
					baseOption.CustomInstallerUseNewConfiguration = value;
					DidChangeValue("customInstallerUseNewConfiguration");
					OnPropertyChanged("CustomInstallerUseNewConfiguration");
				}
			}
		}

		/// <summary>
		/// The pattern is stored as text only. Nothing here compiles or validates it, so an invalid
		/// pattern is stored and notified like any other string.
		/// </summary>
		[Export("customRegex")]
		public string CustomRegex
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.CustomRegex == null)
					return string.Empty;

				return baseOption.CustomRegex;
			}
			// Example: stored "a+", value "a+" has equal contents, so nothing is sent. Value "A+"
			// differs by case and notifies.
			set
			{
				if (baseOption.CustomRegex != value)
				{
					WillChangeValue("customRegex");
					baseOption.CustomRegex = value;
					DidChangeValue("customRegex");
					OnPropertyChanged("CustomRegex");
				}
			}
		}

		/// <summary>
		/// A boolean key with default false. The flag is only stored and notified, and no session
		/// handling takes place in this class.
		/// </summary>
		[Export("cyberArkKeepAuthenticatedSessionsAlive")]
		public bool CyberArkKeepAuthenticatedSessionsAlive
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.CyberArkKeepAuthenticatedSessionsAlive;
			}
			set
			{
				if (baseOption.CyberArkKeepAuthenticatedSessionsAlive != value)
				{
					WillChangeValue("cyberArkKeepAuthenticatedSessionsAlive");
					baseOption.CyberArkKeepAuthenticatedSessionsAlive = value;
					DidChangeValue("cyberArkKeepAuthenticatedSessionsAlive");
					OnPropertyChanged("CyberArkKeepAuthenticatedSessionsAlive");
				}
			}
		}

		/// <summary>
		/// Stored as given. 0 is also what reads back when no model is attached, so 0 cannot tell
		/// "no model" apart from a stored 0.
		/// </summary>
		[Export("debugLevel")]
		public int DebugLevel
		{
			// No clamping is applied. A level outside whatever range callers expect is returned
			// exactly as stored.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.DebugLevel;
			}
			// Trace: stored 0, value 3 notifies "debugLevel" and "DebugLevel". A second value of 3
			// sends nothing.
			set
			{
				if (baseOption.DebugLevel != value)
				{
					WillChangeValue("debugLevel");
					baseOption.DebugLevel = value;
					DidChangeValue("debugLevel");
					OnPropertyChanged("DebugLevel");
				}
			}
		}

		/// <summary>
		/// Separate from debugLevel. Toggling this flag does not notify observers of the level.
		/// </summary>
		[Export("debugRegistration")]
		public bool DebugRegistration
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DebugRegistration;
			}
			set
			{
				if (baseOption.DebugRegistration != value)
				{
					WillChangeValue("debugRegistration");
					baseOption.DebugRegistration = value;
					DidChangeValue("debugRegistration");
					OnPropertyChanged("DebugRegistration");
				}
			}
		}

		/// <summary>
		/// Follows the string rules: null with no model, "" when unset, and otherwise the stored
		/// text untouched.
		/// </summary>
		[Export("defaultCertificateCommonName")]
		public string DefaultCertificateCommonName
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DefaultCertificateCommonName == null)
					return string.Empty;

				return baseOption.DefaultCertificateCommonName;
			}
			// Setting null while "" is stored notifies, yet the getter still reads "" afterwards.
			// A bound field therefore shows no visible change despite the notification.
			set
			{
				if (baseOption.DefaultCertificateCommonName != value)
				{
					WillChangeValue("defaultCertificateCommonName");
					baseOption.DefaultCertificateCommonName = value;
					DidChangeValue("defaultCertificateCommonName");
					OnPropertyChanged("DefaultCertificateCommonName");
				}
			}
		}

		/// <summary>
		/// Multi-line text is stored as given. Line breaks are neither normalised nor compared
		/// loosely, so a change in line endings alone notifies.
		/// </summary>
		[Export("defaultMailToBody")]
		public string DefaultMailToBody
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DefaultMailToBody == null)
					return string.Empty;

				return baseOption.DefaultMailToBody;
			}
			set
			{
				if (baseOption.DefaultMailToBody != value)
				{
					WillChangeValue("defaultMailToBody");
					baseOption.DefaultMailToBody = value;
					DidChangeValue("defaultMailToBody");
					OnPropertyChanged("DefaultMailToBody");
				}
			}
		}

		/// <summary>
		/// Independent of defaultMailToBody. Each string key compares and notifies only itself.
		/// </summary>
		[Export("defaultMailToSubject")]
		public string DefaultMailToSubject
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DefaultMailToSubject == null)
					return string.Empty;

				return baseOption.DefaultMailToSubject;
			}
			set
			{
				if (baseOption.DefaultMailToSubject != value)
				{
					WillChangeValue("defaultMailToSubject");
					baseOption.DefaultMailToSubject = value;
					DidChangeValue("defaultMailToSubject");
					OnPropertyChanged("DefaultMailToSubject");
				}
			}
		}

		/// <summary>
		/// Stored as an ordinary string. Nothing here computes or checks an MD5 value, and a
		/// difference in hex letter case alone counts as a change.
		/// </summary>
		[Export("defaultMD5Hash")]
		public string DefaultMD5Hash
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DefaultMD5Hash == null)
					return string.Empty;

				return baseOption.DefaultMD5Hash;
			}
			set
			{
				if (baseOption.DefaultMD5Hash != value)
				{
					WillChangeValue("defaultMD5Hash");
					baseOption.DefaultMD5Hash = value;
					DidChangeValue("defaultMD5Hash");
					OnPropertyChanged("DefaultMD5Hash");
				}
			}
		}

		/// <summary>
		/// A boolean with the shared rules. It returns false while baseOption is null.
		/// </summary>
		[Export("defaultOpenEmbedded")]
		public bool DefaultOpenEmbedded
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DefaultOpenEmbedded;
			}
			set
			{
				if (baseOption.DefaultOpenEmbedded != value)
				{
					WillChangeValue("defaultOpenEmbedded");
					baseOption.DefaultOpenEmbedded = value;
					DidChangeValue("defaultOpenEmbedded");
					OnPropertyChanged("DefaultOpenEmbedded");
				}
			}
		}

		/// <summary>
		/// The empty-string fallback in this getter lets a bound control show blank text instead of
		/// a null placeholder when nothing is stored.
		/// </summary>
		[Export("defaultPlayList")]
		public string DefaultPlayList
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DefaultPlayList == null)
					return string.Empty;

				return baseOption.DefaultPlayList;
			}
			// Trace: stored "Morning", value null. The values differ, so observers are told and
			// baseOption now holds null. The next read returns "".
			set
			{
				if (baseOption.DefaultPlayList != value)
				{
					WillChangeValue("defaultPlayList");
					baseOption.DefaultPlayList = value;
					DidChangeValue("defaultPlayList");
					OnPropertyChanged("DefaultPlayList");
				}
			}
		}

		/// <summary>
		/// The path is stored as text only, with no existence check or normalisation. "/tmp" and
		/// "/tmp/" are different values, so switching between them notifies.
		/// </summary>
		[Export("defaultSaveAsDocumentPath")]
		public string DefaultSaveAsDocumentPath
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DefaultSaveAsDocumentPath == null)
					return string.Empty;

				return baseOption.DefaultSaveAsDocumentPath;
			}
			set
			{
				if (baseOption.DefaultSaveAsDocumentPath != value)
				{
					WillChangeValue("defaultSaveAsDocumentPath");
					baseOption.DefaultSaveAsDocumentPath = value;
					DidChangeValue("defaultSaveAsDocumentPath");
					OnPropertyChanged("DefaultSaveAsDocumentPath");
				}
			}
		}

		/// <summary>
		/// Uses the same rules as the save-as path key: raw strings compared case-sensitively, with
		/// no path processing.
		/// </summary>
		[Export("defaultScreenShotFolder")]
		public string DefaultScreenShotFolder
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DefaultScreenShotFolder == null)
					return string.Empty;

				return baseOption.DefaultScreenShotFolder;
			}
			set
			{
				if (baseOption.DefaultScreenShotFolder != value)
				{
					WillChangeValue("defaultScreenShotFolder");
					baseOption.DefaultScreenShotFolder = value;
					DidChangeValue("defaultScreenShotFolder");
					OnPropertyChanged("DefaultScreenShotFolder");
				}
			}
		}

		/// <summary>
		/// An integer key with default 0. Reading or writing it does not touch the username key
		/// next to it.
		/// </summary>
		[Export("daldevelAccountConnectionTimeout")]
		public int DaldevelAccountConnectionTimeout
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.DaldevelAccountConnectionTimeout;
			}
			set
			{
				if (baseOption.DaldevelAccountConnectionTimeout != value)
				{
					WillChangeValue("daldevelAccountConnectionTimeout");
					baseOption.DaldevelAccountConnectionTimeout = value;
					DidChangeValue("daldevelAccountConnectionTimeout");
					OnPropertyChanged("DaldevelAccountConnectionTimeout");
				}
			}
		}

		/// <summary>
		/// A string key that follows the null/empty rules. The comparison is ordinal, so changing
		/// only the letter case notifies.
		/// </summary>
		[Export("daldevelAccountUsername")]
		public string DaldevelAccountUsername
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DaldevelAccountUsername == null)
					return string.Empty;

				return baseOption.DaldevelAccountUsername;
			}
			set
			{
				if (baseOption.DaldevelAccountUsername != value)
				{
					WillChangeValue("daldevelAccountUsername");
					baseOption.DaldevelAccountUsername = value;
					DidChangeValue("daldevelAccountUsername");
					OnPropertyChanged("DaldevelAccountUsername");
				}
			}
		}

		/// <summary>
		/// A boolean flag. It and the similarly named user-level key further down are stored and
		/// notified separately.
		/// </summary>
		[Export("disableAllGravatar")]
		public bool DisableAllGravatar
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableAllGravatar;
			}
			set
			{
				if (baseOption.DisableAllGravatar != value)
				{
					WillChangeValue("disableAllGravatar");
					baseOption.DisableAllGravatar = value;
					DidChangeValue("disableAllGravatar");
					OnPropertyChanged("DisableAllGravatar");
				}
			}
		}

		/// <summary>
		/// The default is false. The model only holds the flag, so turning it on takes effect only
		/// through code that reads baseOption.
		/// </summary>
		[Export("disableAIAssistant")]
		public bool DisableAIAssistant
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableAIAssistant;
			}
			set
			{
				if (baseOption.DisableAIAssistant != value)
				{
					WillChangeValue("disableAIAssistant");
					baseOption.DisableAIAssistant = value;
					DidChangeValue("disableAIAssistant");
					OnPropertyChanged("DisableAIAssistant");
				}
			}
		}

		/// <summary>
		/// Stored separately from disableSendingAnalytics. Neither key ever notifies for the other.
		/// </summary>
		[Export("disableAnalytics")]
		public bool DisableAnalytics
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableAnalytics;
			}
			set
			{
				if (baseOption.DisableAnalytics != value)
				{
					WillChangeValue("disableAnalytics");
					baseOption.DisableAnalytics = value;
					DidChangeValue("disableAnalytics");
					OnPropertyChanged("DisableAnalytics");
				}
			}
		}

		/// <summary>
		/// The key keeps the capitals after "disableAutoFocus" exactly as written. The switch entry
		/// uses the same spelling.
		/// </summary>
		[Export("disableAutoFocusRDMAfterLogin")]
		public bool DisableAutoFocusRDMAfterLogin
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableAutoFocusRDMAfterLogin;
			}
			set
			{
				if (baseOption.DisableAutoFocusRDMAfterLogin != value)
				{
					WillChangeValue("disableAutoFocusRDMAfterLogin");
					baseOption.DisableAutoFocusRDMAfterLogin = value;
					DidChangeValue("disableAutoFocusRDMAfterLogin");
					OnPropertyChanged("DisableAutoFocusRDMAfterLogin");
				}
			}
		}

		/// <summary>
		/// Reads false with no model. The setter skips notification when the flag already holds the
		/// requested value.
		/// </summary>
		[Export("disableAutoUpdate")]
		public bool DisableAutoUpdate
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableAutoUpdate;
			}
			set
			{
				if (baseOption.DisableAutoUpdate != value)
				{
					WillChangeValue("disableAutoUpdate");
					baseOption.DisableAutoUpdate = value;
					DidChangeValue("disableAutoUpdate");
					OnPropertyChanged("DisableAutoUpdate");
				}
			}
		}

		/// <summary>
		/// Trace: stored false, set true gives WillChangeValue, the write, DidChangeValue, then
		/// PropertyChanged("DisableDragAndDrop").
		/// </summary>
		[Export("disableDragAndDrop")]
		public bool DisableDragAndDrop
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableDragAndDrop;
			}
			set
			{
				if (baseOption.DisableDragAndDrop != value)
				{
					WillChangeValue("disableDragAndDrop");
					baseOption.DisableDragAndDrop = value;
					DidChangeValue("disableDragAndDrop");
					OnPropertyChanged("DisableDragAndDrop");
				}
			}
		}

		/// <summary>
		/// Separate from disableHttpLinkerPrivateVault. Each flag is stored and notified on its
		/// own.
		/// </summary>
		[Export("disableHttpLinker")]
		public bool DisableHttpLinker
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableHttpLinker;
			}
			set
			{
				if (baseOption.DisableHttpLinker != value)
				{
					WillChangeValue("disableHttpLinker");
					baseOption.DisableHttpLinker = value;
					DidChangeValue("disableHttpLinker");
					OnPropertyChanged("DisableHttpLinker");
				}
			}
		}

		/// <summary>
		/// To Foundation the longer key is a distinct string. Observers of disableHttpLinker are
		/// not told when this one changes.
		/// </summary>
		[Export("disableHttpLinkerPrivateVault")]
		public bool DisableHttpLinkerPrivateVault
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableHttpLinkerPrivateVault;
			}
			set
			{
				if (baseOption.DisableHttpLinkerPrivateVault != value)
				{
					WillChangeValue("disableHttpLinkerPrivateVault");
					baseOption.DisableHttpLinkerPrivateVault = value;
					DidChangeValue("disableHttpLinkerPrivateVault");
					OnPropertyChanged("DisableHttpLinkerPrivateVault");
				}
			}
		}

		/// <summary>
		/// A boolean with default false. A stored false and an absent model read the same.
		/// </summary>
		[Export("disableLicensesWarnings")]
		public bool DisableLicensesWarnings
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableLicensesWarnings;
			}
			set
			{
				if (baseOption.DisableLicensesWarnings != value)
				{
					WillChangeValue("disableLicensesWarnings");
					baseOption.DisableLicensesWarnings = value;
					DidChangeValue("disableLicensesWarnings");
					OnPropertyChanged("DisableLicensesWarnings");
				}
			}
		}

		/// <summary>
		/// Independent of disableOfflineMultiThread below, since each has its own BaseOption
		/// property.
		/// </summary>
		[Export("disableMultiThreadLoading")]
		public bool DisableMultiThreadLoading
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableMultiThreadLoading;
			}
			set
			{
				if (baseOption.DisableMultiThreadLoading != value)
				{
					WillChangeValue("disableMultiThreadLoading");
					baseOption.DisableMultiThreadLoading = value;
					DidChangeValue("disableMultiThreadLoading");
					OnPropertyChanged("DisableMultiThreadLoading");
				}
			}
		}

		/// <summary>
		/// A boolean key. Writes go through the same compare-then-notify path as the other flags.
		/// </summary>
		[Export("disableOAuthContextSharing")]
		public bool DisableOAuthContextSharing
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableOAuthContextSharing;
			}
			set
			{
				if (baseOption.DisableOAuthContextSharing != value)
				{
					WillChangeValue("disableOAuthContextSharing");
					baseOption.DisableOAuthContextSharing = value;
					DidChangeValue("disableOAuthContextSharing");
					OnPropertyChanged("DisableOAuthContextSharing");
				}
			}
		}

		/// <summary>
		/// Stored separately from disableMultiThreadLoading. Changing one sends no notification for
		/// the other.
		/// </summary>
		[Export("disableOfflineMultiThread")]
		public bool DisableOfflineMultiThread
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableOfflineMultiThread;
			}
			set
			{
				if (baseOption.DisableOfflineMultiThread != value)
				{
					WillChangeValue("disableOfflineMultiThread");
					baseOption.DisableOfflineMultiThread = value;
					DidChangeValue("disableOfflineMultiThread");
					OnPropertyChanged("DisableOfflineMultiThread");
				}
			}
		}

		/// <summary>
		/// The default is false with no model. The setter is the only place this model writes the
		/// flag.
		/// </summary>
		[Export("disablePwnedCheck")]
		public bool DisablePwnedCheck
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisablePwnedCheck;
			}
			set
			{
				if (baseOption.DisablePwnedCheck != value)
				{
					WillChangeValue("disablePwnedCheck");
					baseOption.DisablePwnedCheck = value;
					DidChangeValue("disablePwnedCheck");
					OnPropertyChanged("DisablePwnedCheck");
				}
			}
		}

		/// <summary>
		/// The long key is copied verbatim into the switch. A mismatch there would leave the key on
		/// automatic notification in addition to the manual pair.
		/// </summary>
		[Export("disableResilientDatabaseConnectionHandling")]
		public bool DisableResilientDatabaseConnectionHandling
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableResilientDatabaseConnectionHandling;
			}
			set
			{
				if (baseOption.DisableResilientDatabaseConnectionHandling != value)
				{
					WillChangeValue("disableResilientDatabaseConnectionHandling");
					baseOption.DisableResilientDatabaseConnectionHandling = value;
					DidChangeValue("disableResilientDatabaseConnectionHandling");
					OnPropertyChanged("DisableResilientDatabaseConnectionHandling");
				}
			}
		}

		/// <summary>
		/// Wording similar to disableAnalytics, but with separate storage and separate
		/// notifications.
		/// </summary>
		[Export("disableSendingAnalytics")]
		public bool DisableSendingAnalytics
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableSendingAnalytics;
			}
			set
			{
				if (baseOption.DisableSendingAnalytics != value)
				{
					WillChangeValue("disableSendingAnalytics");
					baseOption.DisableSendingAnalytics = value;
					DidChangeValue("disableSendingAnalytics");
					OnPropertyChanged("DisableSendingAnalytics");
				}
			}
		}

		/// <summary>
		/// Trace: stored true, set false gives observers old true and new false. Setting false
		/// again sends nothing.
		/// </summary>
		[Export("disableStackTrace")]
		public bool DisableStackTrace
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableStackTrace;
			}
			set
			{
				if (baseOption.DisableStackTrace != value)
				{
					WillChangeValue("disableStackTrace");
					baseOption.DisableStackTrace = value;
					DidChangeValue("disableStackTrace");
					OnPropertyChanged("DisableStackTrace");
				}
			}
		}

		/// <summary>
		/// A plain stored flag. This model does not clear or create any cache when it changes.
		/// </summary>
		[Export("disableTimedCaches")]
		public bool DisableTimedCaches
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableTimedCaches;
			}
			set
			{
				if (baseOption.DisableTimedCaches != value)
				{
					WillChangeValue("disableTimedCaches");
					baseOption.DisableTimedCaches = value;
					DidChangeValue("disableTimedCaches");
					OnPropertyChanged("DisableTimedCaches");
				}
			}
		}

		/// <summary>
		/// Separate from the all-users key above. The two are compared and notified independently.
		/// </summary>
		[Export("disableUserGravatar")]
		public bool DisableUserGravatar
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableUserGravatar;
			}
			set
			{
				if (baseOption.DisableUserGravatar != value)
				{
					WillChangeValue("disableUserGravatar");
					baseOption.DisableUserGravatar = value;
					DidChangeValue("disableUserGravatar");
					OnPropertyChanged("DisableUserGravatar");
				}
			}
		}

		/// <summary>
		/// Uses the shared boolean rules. The "dont" prefix is part of the key and must keep its
		/// lower-case d in bindings.
		/// </summary>
		[Export("dontExpandFoldersInPromptForCredentials")]
		public bool DontExpandFoldersInPromptForCredentials
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DontExpandFoldersInPromptForCredentials;
			}
			set
			{
				if (baseOption.DontExpandFoldersInPromptForCredentials != value)
				{
					WillChangeValue("dontExpandFoldersInPromptForCredentials");
					baseOption.DontExpandFoldersInPromptForCredentials = value;
					DidChangeValue("dontExpandFoldersInPromptForCredentials");
					OnPropertyChanged("DontExpandFoldersInPromptForCredentials");
				}
			}
		}

		/// <summary>
		/// The default is false. With baseOption null the getter answers false, and the setter
		/// throws before notifying.
		/// </summary>
		[Export("dontShowSubscriptionExpired")]
		public bool DontShowSubscriptionExpired
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DontShowSubscriptionExpired;
			}
			set
			{
				if (baseOption.DontShowSubscriptionExpired != value)
				{
					WillChangeValue("dontShowSubscriptionExpired");
					baseOption.DontShowSubscriptionExpired = value;
					DidChangeValue("dontShowSubscriptionExpired");
					OnPropertyChanged("DontShowSubscriptionExpired");
				}
			}
		}

		/// <summary>
		/// An independent flag. No other key is notified when it changes.
		/// </summary>
		[Export("dontShowVaultContentTypeSelection")]
		public bool DontShowVaultContentTypeSelection
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DontShowVaultContentTypeSelection;
			}
			set
			{
				if (baseOption.DontShowVaultContentTypeSelection != value)
				{
					WillChangeValue("dontShowVaultContentTypeSelection");
					baseOption.DontShowVaultContentTypeSelection = value;
					DidChangeValue("dontShowVaultContentTypeSelection");
					OnPropertyChanged("DontShowVaultContentTypeSelection");
				}
			}
		}

		/// <summary>
		/// Format text is stored as given. Nothing here parses or checks it, so malformed text is
		/// accepted and notified.
		/// </summary>
		[Export("duplicateEntryStartAtFormat")]
		public string DuplicateEntryStartAtFormat
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DuplicateEntryStartAtFormat == null)
					return string.Empty;

				return baseOption.DuplicateEntryStartAtFormat;
			}
			set
			{
				if (baseOption.DuplicateEntryStartAtFormat != value)
				{
					WillChangeValue("duplicateEntryStartAtFormat");
					baseOption.DuplicateEntryStartAtFormat = value;
					DidChangeValue("duplicateEntryStartAtFormat");
					OnPropertyChanged("DuplicateEntryStartAtFormat");
				}
			}
		}

		/// <summary>
		/// Example: stored " (copy)", value "(copy)". The leading space makes them differ, so the
		/// write notifies.
		/// </summary>
		[Export("duplicateEntrySuffix")]
		public string DuplicateEntrySuffix
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DuplicateEntrySuffix == null)
					return string.Empty;

				return baseOption.DuplicateEntrySuffix;
			}
			set
			{
				if (baseOption.DuplicateEntrySuffix != value)
				{
					WillChangeValue("duplicateEntrySuffix");
					baseOption.DuplicateEntrySuffix = value;
					DidChangeValue("duplicateEntrySuffix");
					OnPropertyChanged("DuplicateEntrySuffix");
				}
			}
		}

		/// <summary>
		/// A boolean with default false, only stored and notified here.
		/// </summary>
		[Export("embedDatasourceWebInterface")]
		public bool EmbedDatasourceWebInterface
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.EmbedDatasourceWebInterface;
			}
			set
			{
				if (baseOption.EmbedDatasourceWebInterface != value)
				{
					WillChangeValue("embedDatasourceWebInterface");
					baseOption.EmbedDatasourceWebInterface = value;
					DidChangeValue("embedDatasourceWebInterface");
					OnPropertyChanged("EmbedDatasourceWebInterface");
				}
			}
		}

		/// <summary>
		/// Separate from embedDatasourceWebInterface, since each key has its own storage.
		/// </summary>
		[Export("embedSecureNoteInDashboard")]
		public bool EmbedSecureNoteInDashboard
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.EmbedSecureNoteInDashboard;
			}
			set
			{
				if (baseOption.EmbedSecureNoteInDashboard != value)
				{
					WillChangeValue("embedSecureNoteInDashboard");
					baseOption.EmbedSecureNoteInDashboard = value;
					DidChangeValue("embedSecureNoteInDashboard");
					OnPropertyChanged("EmbedSecureNoteInDashboard");
				}
			}
		}

		/// <summary>
		/// Trace: stored false, set true gives the native will/did pair for
		/// "enableApplicationTools", then PropertyChanged("EnableApplicationTools").
		/// </summary>
		[Export("enableApplicationTools")]
		public bool EnableApplicationTools
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.EnableApplicationTools;
			}
			set
			{
				if (baseOption.EnableApplicationTools != value)
				{
					WillChangeValue("enableApplicationTools");
					baseOption.EnableApplicationTools = value;
					DidChangeValue("enableApplicationTools");
					OnPropertyChanged("EnableApplicationTools");
				}
			}
		}

		/// <summary>
		/// Independent of enableChatNotifications. Neither key ever notifies for the other.
		/// </summary>
		[Export("enableBalloonNotifications")]
		public bool EnableBalloonNotifications
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.EnableBalloonNotifications;
			}
			set
			{
				if (baseOption.EnableBalloonNotifications != value)
				{
					WillChangeValue("enableBalloonNotifications");
					baseOption.EnableBalloonNotifications = value;
					DidChangeValue("enableBalloonNotifications");
					OnPropertyChanged("EnableBalloonNotifications");
				}
			}
		}

		/// <summary>
		/// Returns false while baseOption is null and otherwise the stored flag.
		/// </summary>
		[Export("enableChatNotifications")]
		public bool EnableChatNotifications
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.EnableChatNotifications;
			}
			set
			{
				if (baseOption.EnableChatNotifications != value)
				{
					WillChangeValue("enableChatNotifications");
					baseOption.EnableChatNotifications = value;
					DidChangeValue("enableChatNotifications");
					OnPropertyChanged("EnableChatNotifications");
				}
			}
		}

		/// <summary>
		/// Renaming this property also means changing the key in Export, in the setter's two calls
		/// and in the switch, all at once.
		/// </summary>
		[Export("enableDaldevelTerminalLogging")]
		public bool EnableDaldevelTerminalLogging
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.EnableDaldevelTerminalLogging;
			}
			set
			{
				if (baseOption.EnableDaldevelTerminalLogging != value)
				{
					WillChangeValue("enableDaldevelTerminalLogging");
					baseOption.EnableDaldevelTerminalLogging = value;
					DidChangeValue("enableDaldevelTerminalLogging");
					OnPropertyChanged("EnableDaldevelTerminalLogging");
				}
			}
		}

		/// <summary>
		/// A plain flag. This model takes and releases no lock when it changes.
		/// </summary>
		[Export("enableOfflineReadWriteLocks")]
		public bool EnableOfflineReadWriteLocks
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.EnableOfflineReadWriteLocks;
			}
			set
			{
				if (baseOption.EnableOfflineReadWriteLocks != value)
				{
					WillChangeValue("enableOfflineReadWriteLocks");
					baseOption.EnableOfflineReadWriteLocks = value;
					DidChangeValue("enableOfflineReadWriteLocks");
					OnPropertyChanged("EnableOfflineReadWriteLocks");
				}
			}
		}

		/// <summary>
		/// A string key with the null/empty rules. The error string keys are each stored
		/// separately.
		/// </summary>
		[Export("errorCompany")]
		public string ErrorCompany
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.ErrorCompany == null)
					return string.Empty;

				return baseOption.ErrorCompany;
			}
			set
			{
				if (baseOption.ErrorCompany != value)
				{
					WillChangeValue("errorCompany");
					baseOption.ErrorCompany = value;
					DidChangeValue("errorCompany");
					OnPropertyChanged("ErrorCompany");
				}
			}
		}

		/// <summary>
		/// Stored as plain text with no format check. Any string is accepted and notified,
		/// including one that is not a valid address.
		/// </summary>
		[Export("errorEmail")]
		public string ErrorEmail
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.ErrorEmail == null)
					return string.Empty;

				return baseOption.ErrorEmail;
			}
			set
			{
				if (baseOption.ErrorEmail != value)
				{
					WillChangeValue("errorEmail");
					baseOption.ErrorEmail = value;
					DidChangeValue("errorEmail");
					OnPropertyChanged("ErrorEmail");
				}
			}
		}

		/// <summary>
		/// The three errorInclude flags are independent. Toggling one notifies only that key.
		/// </summary>
		[Export("errorIncludeApplicationLogs")]
		public bool ErrorIncludeApplicationLogs
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ErrorIncludeApplicationLogs;
			}
			set
			{
				if (baseOption.ErrorIncludeApplicationLogs != value)
				{
					WillChangeValue("errorIncludeApplicationLogs");
					baseOption.ErrorIncludeApplicationLogs = value;
					DidChangeValue("errorIncludeApplicationLogs");
					OnPropertyChanged("ErrorIncludeApplicationLogs");
				}
			}
		}

		/// <summary>
		/// The default is false, with the same compare-then-notify setter.
		/// </summary>
		[Export("errorIncludeDiagnostic")]
		public bool ErrorIncludeDiagnostic
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ErrorIncludeDiagnostic;
			}
			set
			{
				if (baseOption.ErrorIncludeDiagnostic != value)
				{
					WillChangeValue("errorIncludeDiagnostic");
					baseOption.ErrorIncludeDiagnostic = value;
					DidChangeValue("errorIncludeDiagnostic");
					OnPropertyChanged("ErrorIncludeDiagnostic");
				}
			}
		}

		/// <summary>
		/// Trace: stored false, value true notifies "errorIncludeProfilerLogs", then managed
		/// "ErrorIncludeProfilerLogs".
		/// </summary>
		[Export("errorIncludeProfilerLogs")]
		public bool ErrorIncludeProfilerLogs
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ErrorIncludeProfilerLogs;
			}
			set
			{
				if (baseOption.ErrorIncludeProfilerLogs != value)
				{
					WillChangeValue("errorIncludeProfilerLogs");
					baseOption.ErrorIncludeProfilerLogs = value;
					DidChangeValue("errorIncludeProfilerLogs");
					OnPropertyChanged("ErrorIncludeProfilerLogs");
				}
			}
		}

		/// <summary>
		/// A string with the shared null rules. Comparing "abc" with "ABC" counts as a change.
		/// </summary>
		[Export("errorName")]
		public string ErrorName
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.ErrorName == null)
					return string.Empty;

				return baseOption.ErrorName;
			}
			set
			{
				if (baseOption.ErrorName != value)
				{
					WillChangeValue("errorName");
					baseOption.ErrorName = value;
					DidChangeValue("errorName");
					OnPropertyChanged("ErrorName");
				}
			}
		}

		/// <summary>
		/// The exclude flags are independent of one another and of the treeViewHide keys further
		/// down.
		/// </summary>
		[Export("excludeArchived")]
		public bool ExcludeArchived
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ExcludeArchived;
			}
			set
			{
				if (baseOption.ExcludeArchived != value)
				{
					WillChangeValue("excludeArchived");
					baseOption.ExcludeArchived = value;
					DidChangeValue("excludeArchived");
					OnPropertyChanged("ExcludeArchived");
				}
			}
		}

		/// <summary>
		/// Returns false with no model and otherwise the stored flag.
		/// </summary>
		[Export("excludeDisabled")]
		public bool ExcludeDisabled
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ExcludeDisabled;
			}
			set
			{
				if (baseOption.ExcludeDisabled != value)
				{
					WillChangeValue("excludeDisabled");
					baseOption.ExcludeDisabled = value;
					DidChangeValue("excludeDisabled");
					OnPropertyChanged("ExcludeDisabled");
				}
			}
		}

		/// <summary>
		/// Trace: stored true, value true gives no notification at all.
		/// </summary>
		[Export("excludeExpired")]
		public bool ExcludeExpired
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ExcludeExpired;
			}
			set
			{
				if (baseOption.ExcludeExpired != value)
				{
					WillChangeValue("excludeExpired");
					baseOption.ExcludeExpired = value;
					DidChangeValue("excludeExpired");
					OnPropertyChanged("ExcludeExpired");
				}
			}
		}

		/// <summary>
		/// A boolean flag. No text processing happens in this model.
		/// </summary>
		[Export("filterIgnoreDiacriticalMarks")]
		public bool FilterIgnoreDiacriticalMarks
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.FilterIgnoreDiacriticalMarks;
			}
			set
			{
				if (baseOption.FilterIgnoreDiacriticalMarks != value)
				{
					WillChangeValue("filterIgnoreDiacriticalMarks");
					baseOption.FilterIgnoreDiacriticalMarks = value;
					DidChangeValue("filterIgnoreDiacriticalMarks");
					OnPropertyChanged("FilterIgnoreDiacriticalMarks");
				}
			}
		}

		/// <summary>
		/// A maximum count passed through unchanged. The model reads 0 both without a model and
		/// when 0 is stored.
		/// </summary>
		[Export("filterMaxItem")]
		public int FilterMaxItem
		{
			// The count is returned as stored. Negative numbers are not rejected here.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.FilterMaxItem;
			}
			// Trace: stored 100, value 50 notifies. A second value of 50 is silent.
			set
			{
				if (baseOption.FilterMaxItem != value)
				{
					WillChangeValue("filterMaxItem");
					baseOption.FilterMaxItem = value;
					DidChangeValue("filterMaxItem");
					OnPropertyChanged("FilterMaxItem");
				}
			}
		}

		/// <summary>
		/// A boolean with default false and the shared setter pattern.
		/// </summary>
		[Export("filterResolveVariables")]
		public bool FilterResolveVariables
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.FilterResolveVariables;
			}
			set
			{
				if (baseOption.FilterResolveVariables != value)
				{
					WillChangeValue("filterResolveVariables");
					baseOption.FilterResolveVariables = value;
					DidChangeValue("filterResolveVariables");
					OnPropertyChanged("FilterResolveVariables");
				}
			}
		}

		/// <summary>
		/// An independent flag. Changing it does not notify the other filter keys.
		/// </summary>
		[Export("filterShowOnlyOpenedSessions")]
		public bool FilterShowOnlyOpenedSessions
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.FilterShowOnlyOpenedSessions;
			}
			set
			{
				if (baseOption.FilterShowOnlyOpenedSessions != value)
				{
					WillChangeValue("filterShowOnlyOpenedSessions");
					baseOption.FilterShowOnlyOpenedSessions = value;
					DidChangeValue("filterShowOnlyOpenedSessions");
					OnPropertyChanged("FilterShowOnlyOpenedSessions");
				}
			}
		}

		/// <summary>
		/// The default is false without a model. It is stored and notified like the other flags.
		/// </summary>
		[Export("fuzzySearchEnabled")]
		public bool FuzzySearchEnabled
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.FuzzySearchEnabled;
			}
			set
			{
				if (baseOption.FuzzySearchEnabled != value)
				{
					WillChangeValue("fuzzySearchEnabled");
					baseOption.FuzzySearchEnabled = value;
					DidChangeValue("fuzzySearchEnabled");
					OnPropertyChanged("FuzzySearchEnabled");
				}
			}
		}

		/// <summary>
		/// A single string that the model neither splits nor sorts. Any change of text, including a
		/// change of order, notifies.
		/// </summary>
		[Export("favoriteConnectionTypes")]
		public string FavoriteConnectionTypes
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.FavoriteConnectionTypes == null)
					return string.Empty;

				return baseOption.FavoriteConnectionTypes;
			}
			set
			{
				if (baseOption.FavoriteConnectionTypes != value)
				{
					WillChangeValue("favoriteConnectionTypes");
					baseOption.FavoriteConnectionTypes = value;
					DidChangeValue("favoriteConnectionTypes");
					OnPropertyChanged("FavoriteConnectionTypes");
				}
			}
		}

		/// <summary>
		/// A plain flag. The model starts no update itself.
		/// </summary>
		[Export("forceUpdate")]
		public bool ForceUpdate
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ForceUpdate;
			}
			set
			{
				if (baseOption.ForceUpdate != value)
				{
					WillChangeValue("forceUpdate");
					baseOption.ForceUpdate = value;
					DidChangeValue("forceUpdate");
					OnPropertyChanged("ForceUpdate");
				}
			}
		}

		/// <summary>
		/// The override text is stored verbatim. "" and null are different stored values, so
		/// writing one over the other notifies.
		/// </summary>
		[Export("googleAuthenticatorAccountNameOverride")]
		public string GoogleAuthenticatorAccountNameOverride
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.GoogleAuthenticatorAccountNameOverride == null)
					return string.Empty;

				return baseOption.GoogleAuthenticatorAccountNameOverride;
			}
			set
			{
				if (baseOption.GoogleAuthenticatorAccountNameOverride != value)
				{
					WillChangeValue("googleAuthenticatorAccountNameOverride");
					baseOption.GoogleAuthenticatorAccountNameOverride = value;
					DidChangeValue("googleAuthenticatorAccountNameOverride");
					OnPropertyChanged("GoogleAuthenticatorAccountNameOverride");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("hideLastOpenedPlayListInPlayListManagement")]
		public bool HideLastOpenedPlayListInPlayListManagement
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.HideLastOpenedPlayListInPlayListManagement;
			}
			set
			{
				if (baseOption.HideLastOpenedPlayListInPlayListManagement != value)
				{
					WillChangeValue("hideLastOpenedPlayListInPlayListManagement");
					baseOption.HideLastOpenedPlayListInPlayListManagement = value;
					DidChangeValue("hideLastOpenedPlayListInPlayListManagement");
					OnPropertyChanged("HideLastOpenedPlayListInPlayListManagement");
				}
			}
		}

		/// <summary>
		/// The key keeps the property's capital letters after the first: AIApiKeyFingerprint
		/// becomes "aIApiKeyFingerprint", not "aiApiKeyFingerprint". Bindings must use the exact
		/// exported spelling.
		/// </summary>
		[Export("aIApiKeyFingerprint")]
		public string AIApiKeyFingerprint
		{
			// The stored text is returned as is. This model neither computes nor checks it.
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.AIApiKeyFingerprint == null)
					return string.Empty;

				return baseOption.AIApiKeyFingerprint;
			}
			// Example: stored null, value null are equal, so nothing happens. Stored null, value
			// "" differ and notify.
			set
			{
				if (baseOption.AIApiKeyFingerprint != value)
				{
					WillChangeValue("aIApiKeyFingerprint");
					baseOption.AIApiKeyFingerprint = value;
					DidChangeValue("aIApiKeyFingerprint");
					OnPropertyChanged("AIApiKeyFingerprint");
				}
			}
		}

		/// <summary>
		/// Exported as "aITranslationLanguages" by the same first-letter rule.
		/// </summary>
		[Export("aITranslationLanguages")]
		public string AITranslationLanguages
		{
			// The string is returned verbatim. The model does not split it into a list.
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.AITranslationLanguages == null)
					return string.Empty;

				return baseOption.AITranslationLanguages;
			}
			set
			{
				if (baseOption.AITranslationLanguages != value)
				{
					WillChangeValue("aITranslationLanguages");
					baseOption.AITranslationLanguages = value;
					DidChangeValue("aITranslationLanguages");
					OnPropertyChanged("AITranslationLanguages");
				}
			}
		}

		/// <summary>
		/// A boolean with default false and the shared compare-then-notify setter.
		/// </summary>
		[Export("hideLoadingDataSourcesProgressBar")]
		public bool HideLoadingDataSourcesProgressBar
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.HideLoadingDataSourcesProgressBar;
			}
			set
			{
				if (baseOption.HideLoadingDataSourcesProgressBar != value)
				{
					WillChangeValue("hideLoadingDataSourcesProgressBar");
					baseOption.HideLoadingDataSourcesProgressBar = value;
					DidChangeValue("hideLoadingDataSourcesProgressBar");
					OnPropertyChanged("HideLoadingDataSourcesProgressBar");
				}
			}
		}

		/// <summary>
		/// An independent flag. No other key is notified when it changes.
		/// </summary>
		[Export("hideMacroScriptToolNode")]
		public bool HideMacroScriptToolNode
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.HideMacroScriptToolNode;
			}
			set
			{
				if (baseOption.HideMacroScriptToolNode != value)
				{
					WillChangeValue("hideMacroScriptToolNode");
					baseOption.HideMacroScriptToolNode = value;
					DidChangeValue("hideMacroScriptToolNode");
					OnPropertyChanged("HideMacroScriptToolNode");
				}
			}
		}

		/// <summary>
		/// Only a stored flag. This class does no certificate handling, so turning it on takes
		/// effect only where other code reads baseOption.
		/// </summary>
		[Export("ignoreApplicationCertificateErrors")]
		public bool IgnoreApplicationCertificateErrors
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IgnoreApplicationCertificateErrors;
			}
			set
			{
				if (baseOption.IgnoreApplicationCertificateErrors != value)
				{
					WillChangeValue("ignoreApplicationCertificateErrors");
					baseOption.IgnoreApplicationCertificateErrors = value;
					DidChangeValue("ignoreApplicationCertificateErrors");
					OnPropertyChanged("IgnoreApplicationCertificateErrors");
				}
			}
		}

		/// <summary>
		/// The default is false, with a compare-then-notify setter.
		/// </summary>
		[Export("ignoreFilterInFavoriteTab")]
		public bool IgnoreFilterInFavoriteTab
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IgnoreFilterInFavoriteTab;
			}
			set
			{
				if (baseOption.IgnoreFilterInFavoriteTab != value)
				{
					WillChangeValue("ignoreFilterInFavoriteTab");
					baseOption.IgnoreFilterInFavoriteTab = value;
					DidChangeValue("ignoreFilterInFavoriteTab");
					OnPropertyChanged("IgnoreFilterInFavoriteTab");
				}
			}
		}

		/// <summary>
		/// The long key has to match its switch entry exactly, or it falls back to automatic
		/// notification.
		/// </summary>
		[Export("ignorePowerShellScriptErrorsInSessionEvents")]
		public bool IgnorePowerShellScriptErrorsInSessionEvents
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IgnorePowerShellScriptErrorsInSessionEvents;
			}
			set
			{
				if (baseOption.IgnorePowerShellScriptErrorsInSessionEvents != value)
				{
					WillChangeValue("ignorePowerShellScriptErrorsInSessionEvents");
					baseOption.IgnorePowerShellScriptErrorsInSessionEvents = value;
					DidChangeValue("ignorePowerShellScriptErrorsInSessionEvents");
					OnPropertyChanged("IgnorePowerShellScriptErrorsInSessionEvents");
				}
			}
		}

		/// <summary>
		/// Each include-in-filter key is a separate setting. It stores to its own BaseOption
		/// property and notifies only its own key.
		/// </summary>
		[Export("includeAddressInFilter")]
		public bool IncludeAddressInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeAddressInFilter;
			}
			set
			{
				if (baseOption.IncludeAddressInFilter != value)
				{
					WillChangeValue("includeAddressInFilter");
					baseOption.IncludeAddressInFilter = value;
					DidChangeValue("includeAddressInFilter");
					OnPropertyChanged("IncludeAddressInFilter");
				}
			}
		}

		/// <summary>
		/// Separate from the quick-search and AllVaults keys. No key in this model derives from
		/// another.
		/// </summary>
		[Export("includeAllVaultsInFilter")]
		public bool IncludeAllVaultsInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeAllVaultsInFilter;
			}
			set
			{
				if (baseOption.IncludeAllVaultsInFilter != value)
				{
					WillChangeValue("includeAllVaultsInFilter");
					baseOption.IncludeAllVaultsInFilter = value;
					DidChangeValue("includeAllVaultsInFilter");
					OnPropertyChanged("IncludeAllVaultsInFilter");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("includeAlternateHostInFilter")]
		public bool IncludeAlternateHostInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeAlternateHostInFilter;
			}
			set
			{
				if (baseOption.IncludeAlternateHostInFilter != value)
				{
					WillChangeValue("includeAlternateHostInFilter");
					baseOption.IncludeAlternateHostInFilter = value;
					DidChangeValue("includeAlternateHostInFilter");
					OnPropertyChanged("IncludeAlternateHostInFilter");
				}
			}
		}

		/// <summary>
		/// Trace: stored false, set true gives will-change, write, did-change, then
		/// PropertyChanged("IncludeCellInFilter").
		/// </summary>
		[Export("includeCellInFilter")]
		public bool IncludeCellInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeCellInFilter;
			}
			set
			{
				if (baseOption.IncludeCellInFilter != value)
				{
					WillChangeValue("includeCellInFilter");
					baseOption.IncludeCellInFilter = value;
					DidChangeValue("includeCellInFilter");
					OnPropertyChanged("IncludeCellInFilter");
				}
			}
		}

		/// <summary>
		/// Same pattern as its neighbours, with independent storage.
		/// </summary>
		[Export("includeCityInFilter")]
		public bool IncludeCityInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeCityInFilter;
			}
			set
			{
				if (baseOption.IncludeCityInFilter != value)
				{
					WillChangeValue("includeCityInFilter");
					baseOption.IncludeCityInFilter = value;
					DidChangeValue("includeCityInFilter");
					OnPropertyChanged("IncludeCityInFilter");
				}
			}
		}

		/// <summary>
		/// Returns false while baseOption is null.
		/// </summary>
		[Export("includeCompanyInFilter")]
		public bool IncludeCompanyInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeCompanyInFilter;
			}
			set
			{
				if (baseOption.IncludeCompanyInFilter != value)
				{
					WillChangeValue("includeCompanyInFilter");
					baseOption.IncludeCompanyInFilter = value;
					DidChangeValue("includeCompanyInFilter");
					OnPropertyChanged("IncludeCompanyInFilter");
				}
			}
		}

		/// <summary>
		/// Separate from includeContactReferenceInFilter and includeContactsInFilter. Each key
		/// notifies only itself.
		/// </summary>
		[Export("includeContactNameInFilter")]
		public bool IncludeContactNameInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeContactNameInFilter;
			}
			set
			{
				if (baseOption.IncludeContactNameInFilter != value)
				{
					WillChangeValue("includeContactNameInFilter");
					baseOption.IncludeContactNameInFilter = value;
					DidChangeValue("includeContactNameInFilter");
					OnPropertyChanged("IncludeContactNameInFilter");
				}
			}
		}

		[Export("includeContactReferenceInFilter")]
		public bool IncludeContactReferenceInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeContactReferenceInFilter;
			}
			set
			{
				if (baseOption.IncludeContactReferenceInFilter != value)
				{
					WillChangeValue("includeContactReferenceInFilter");
					baseOption.IncludeContactReferenceInFilter = value;
					DidChangeValue("includeContactReferenceInFilter");
					OnPropertyChanged("IncludeContactReferenceInFilter");
				}
			}
		}

		/// <summary>
		/// The plural "Contacts" key is distinct from the two "Contact" keys above it.
		/// </summary>
		[Export("includeContactsInFilter")]
		public bool IncludeContactsInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeContactsInFilter;
			}
			set
			{
				if (baseOption.IncludeContactsInFilter != value)
				{
					WillChangeValue("includeContactsInFilter");
					baseOption.IncludeContactsInFilter = value;
					DidChangeValue("includeContactsInFilter");
					OnPropertyChanged("IncludeContactsInFilter");
				}
			}
		}

		[Export("includeCountryInFilter")]
		public bool IncludeCountryInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeCountryInFilter;
			}
			set
			{
				if (baseOption.IncludeCountryInFilter != value)
				{
					WillChangeValue("includeCountryInFilter");
					baseOption.IncludeCountryInFilter = value;
					DidChangeValue("includeCountryInFilter");
					OnPropertyChanged("IncludeCountryInFilter");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules. The model does not read or filter credentials itself.
		/// </summary>
		[Export("includeCredentialsInFilter")]
		public bool IncludeCredentialsInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeCredentialsInFilter;
			}
			set
			{
				if (baseOption.IncludeCredentialsInFilter != value)
				{
					WillChangeValue("includeCredentialsInFilter");
					baseOption.IncludeCredentialsInFilter = value;
					DidChangeValue("includeCredentialsInFilter");
					OnPropertyChanged("IncludeCredentialsInFilter");
				}
			}
		}

		[Export("includeCustomerNumberInFilter")]
		public bool IncludeCustomerNumberInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeCustomerNumberInFilter;
			}
			set
			{
				if (baseOption.IncludeCustomerNumberInFilter != value)
				{
					WillChangeValue("includeCustomerNumberInFilter");
					baseOption.IncludeCustomerNumberInFilter = value;
					DidChangeValue("includeCustomerNumberInFilter");
					OnPropertyChanged("IncludeCustomerNumberInFilter");
				}
			}
		}

		/// <summary>
		/// Note "Custom" here and "CustomerNumber" above are different keys with separate storage.
		/// </summary>
		[Export("includeCustomInFilter")]
		public bool IncludeCustomInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeCustomInFilter;
			}
			set
			{
				if (baseOption.IncludeCustomInFilter != value)
				{
					WillChangeValue("includeCustomInFilter");
					baseOption.IncludeCustomInFilter = value;
					DidChangeValue("includeCustomInFilter");
					OnPropertyChanged("IncludeCustomInFilter");
				}
			}
		}

		[Export("includeDataEntryInFilter")]
		public bool IncludeDataEntryInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeDataEntryInFilter;
			}
			set
			{
				if (baseOption.IncludeDataEntryInFilter != value)
				{
					WillChangeValue("includeDataEntryInFilter");
					baseOption.IncludeDataEntryInFilter = value;
					DidChangeValue("includeDataEntryInFilter");
					OnPropertyChanged("IncludeDataEntryInFilter");
				}
			}
		}

		/// <summary>
		/// Separate from includeDescriptionInFilterAllVaults below. Setting one does not change or
		/// notify the other.
		/// </summary>
		[Export("includeDescriptionInFilter")]
		public bool IncludeDescriptionInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeDescriptionInFilter;
			}
			set
			{
				if (baseOption.IncludeDescriptionInFilter != value)
				{
					WillChangeValue("includeDescriptionInFilter");
					baseOption.IncludeDescriptionInFilter = value;
					DidChangeValue("includeDescriptionInFilter");
					OnPropertyChanged("IncludeDescriptionInFilter");
				}
			}
		}

		/// <summary>
		/// The AllVaults suffix makes this a different key from includeDescriptionInFilter, with
		/// its own storage.
		/// </summary>
		[Export("includeDescriptionInFilterAllVaults")]
		public bool IncludeDescriptionInFilterAllVaults
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeDescriptionInFilterAllVaults;
			}
			set
			{
				if (baseOption.IncludeDescriptionInFilterAllVaults != value)
				{
					WillChangeValue("includeDescriptionInFilterAllVaults");
					baseOption.IncludeDescriptionInFilterAllVaults = value;
					DidChangeValue("includeDescriptionInFilterAllVaults");
					OnPropertyChanged("IncludeDescriptionInFilterAllVaults");
				}
			}
		}

		[Export("includeDocumentsInFilter")]
		public bool IncludeDocumentsInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeDocumentsInFilter;
			}
			set
			{
				if (baseOption.IncludeDocumentsInFilter != value)
				{
					WillChangeValue("includeDocumentsInFilter");
					baseOption.IncludeDocumentsInFilter = value;
					DidChangeValue("includeDocumentsInFilter");
					OnPropertyChanged("IncludeDocumentsInFilter");
				}
			}
		}

		[Export("includeDomainInFilter")]
		public bool IncludeDomainInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeDomainInFilter;
			}
			set
			{
				if (baseOption.IncludeDomainInFilter != value)
				{
					WillChangeValue("includeDomainInFilter");
					baseOption.IncludeDomainInFilter = value;
					DidChangeValue("includeDomainInFilter");
					OnPropertyChanged("IncludeDomainInFilter");
				}
			}
		}

		[Export("includeEmailInFilter")]
		public bool IncludeEmailInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeEmailInFilter;
			}
			set
			{
				if (baseOption.IncludeEmailInFilter != value)
				{
					WillChangeValue("includeEmailInFilter");
					baseOption.IncludeEmailInFilter = value;
					DidChangeValue("includeEmailInFilter");
					OnPropertyChanged("IncludeEmailInFilter");
				}
			}
		}

		/// <summary>
		/// This key has no "InFilter" suffix. Bindings must use it exactly as exported.
		/// </summary>
		[Export("includeEmptyFolders")]
		public bool IncludeEmptyFolders
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeEmptyFolders;
			}
			set
			{
				if (baseOption.IncludeEmptyFolders != value)
				{
					WillChangeValue("includeEmptyFolders");
					baseOption.IncludeEmptyFolders = value;
					DidChangeValue("includeEmptyFolders");
					OnPropertyChanged("IncludeEmptyFolders");
				}
			}
		}

		/// <summary>
		/// The report keys (expired and expiring, for each kind) are separate flags. Each notifies
		/// only itself.
		/// </summary>
		[Export("includeExpiredEntryInReport")]
		public bool IncludeExpiredEntryInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeExpiredEntryInReport;
			}
			set
			{
				if (baseOption.IncludeExpiredEntryInReport != value)
				{
					WillChangeValue("includeExpiredEntryInReport");
					baseOption.IncludeExpiredEntryInReport = value;
					DidChangeValue("includeExpiredEntryInReport");
					OnPropertyChanged("IncludeExpiredEntryInReport");
				}
			}
		}

		[Export("includeExpiredPassportInReport")]
		public bool IncludeExpiredPassportInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeExpiredPassportInReport;
			}
			set
			{
				if (baseOption.IncludeExpiredPassportInReport != value)
				{
					WillChangeValue("includeExpiredPassportInReport");
					baseOption.IncludeExpiredPassportInReport = value;
					DidChangeValue("includeExpiredPassportInReport");
					OnPropertyChanged("IncludeExpiredPassportInReport");
				}
			}
		}

		[Export("includeExpiredSoftwareRenewalInReport")]
		public bool IncludeExpiredSoftwareRenewalInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeExpiredSoftwareRenewalInReport;
			}
			set
			{
				if (baseOption.IncludeExpiredSoftwareRenewalInReport != value)
				{
					WillChangeValue("includeExpiredSoftwareRenewalInReport");
					baseOption.IncludeExpiredSoftwareRenewalInReport = value;
					DidChangeValue("includeExpiredSoftwareRenewalInReport");
					OnPropertyChanged("IncludeExpiredSoftwareRenewalInReport");
				}
			}
		}

		[Export("includeExpiredWarrantyInReport")]
		public bool IncludeExpiredWarrantyInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeExpiredWarrantyInReport;
			}
			set
			{
				if (baseOption.IncludeExpiredWarrantyInReport != value)
				{
					WillChangeValue("includeExpiredWarrantyInReport");
					baseOption.IncludeExpiredWarrantyInReport = value;
					DidChangeValue("includeExpiredWarrantyInReport");
					OnPropertyChanged("IncludeExpiredWarrantyInReport");
				}
			}
		}

		/// <summary>
		/// The expiring-report keys are distinct from the expired-report keys above, even for the
		/// same kind.
		/// </summary>
		[Export("includeExpiringEntryInReport")]
		public bool IncludeExpiringEntryInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeExpiringEntryInReport;
			}
			set
			{
				if (baseOption.IncludeExpiringEntryInReport != value)
				{
					WillChangeValue("includeExpiringEntryInReport");
					baseOption.IncludeExpiringEntryInReport = value;
					DidChangeValue("includeExpiringEntryInReport");
					OnPropertyChanged("IncludeExpiringEntryInReport");
				}
			}
		}

		[Export("includeExpiringPassportInReport")]
		public bool IncludeExpiringPassportInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeExpiringPassportInReport;
			}
			set
			{
				if (baseOption.IncludeExpiringPassportInReport != value)
				{
					WillChangeValue("includeExpiringPassportInReport");
					baseOption.IncludeExpiringPassportInReport = value;
					DidChangeValue("includeExpiringPassportInReport");
					OnPropertyChanged("IncludeExpiringPassportInReport");
				}
			}
		}

		[Export("includeExpiringSoftwareRenewalInReport")]
		public bool IncludeExpiringSoftwareRenewalInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeExpiringSoftwareRenewalInReport;
			}
			set
			{
				if (baseOption.IncludeExpiringSoftwareRenewalInReport != value)
				{
					WillChangeValue("includeExpiringSoftwareRenewalInReport");
					baseOption.IncludeExpiringSoftwareRenewalInReport = value;
					DidChangeValue("includeExpiringSoftwareRenewalInReport");
					OnPropertyChanged("IncludeExpiringSoftwareRenewalInReport");
				}
			}
		}

		[Export("includeExpiringWarrantyInReport")]
		public bool IncludeExpiringWarrantyInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeExpiringWarrantyInReport;
			}
			set
			{
				if (baseOption.IncludeExpiringWarrantyInReport != value)
				{
					WillChangeValue("includeExpiringWarrantyInReport");
					baseOption.IncludeExpiringWarrantyInReport = value;
					DidChangeValue("includeExpiringWarrantyInReport");
					OnPropertyChanged("IncludeExpiringWarrantyInReport");
				}
			}
		}

		[Export("includeFaxInFilter")]
		public bool IncludeFaxInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeFaxInFilter;
			}
			set
			{
				if (baseOption.IncludeFaxInFilter != value)
				{
					WillChangeValue("includeFaxInFilter");
					baseOption.IncludeFaxInFilter = value;
					DidChangeValue("includeFaxInFilter");
					OnPropertyChanged("IncludeFaxInFilter");
				}
			}
		}

		[Export("includeGroupContentInFilter")]
		public bool IncludeGroupContentInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeGroupContentInFilter;
			}
			set
			{
				if (baseOption.IncludeGroupContentInFilter != value)
				{
					WillChangeValue("includeGroupContentInFilter");
					baseOption.IncludeGroupContentInFilter = value;
					DidChangeValue("includeGroupContentInFilter");
					OnPropertyChanged("IncludeGroupContentInFilter");
				}
			}
		}

		[Export("includeGroupInFilter")]
		public bool IncludeGroupInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeGroupInFilter;
			}
			set
			{
				if (baseOption.IncludeGroupInFilter != value)
				{
					WillChangeValue("includeGroupInFilter");
					baseOption.IncludeGroupInFilter = value;
					DidChangeValue("includeGroupInFilter");
					OnPropertyChanged("IncludeGroupInFilter");
				}
			}
		}

		/// <summary>
		/// This key ends in "PasswordList", not "InFilter". Its switch case uses the same spelling.
		/// </summary>
		[Export("includeHostFromPasswordList")]
		public bool IncludeHostFromPasswordList
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeHostFromPasswordList;
			}
			set
			{
				if (baseOption.IncludeHostFromPasswordList != value)
				{
					WillChangeValue("includeHostFromPasswordList");
					baseOption.IncludeHostFromPasswordList = value;
					DidChangeValue("includeHostFromPasswordList");
					OnPropertyChanged("IncludeHostFromPasswordList");
				}
			}
		}

		[Export("includeHostInFilter")]
		public bool IncludeHostInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeHostInFilter;
			}
			set
			{
				if (baseOption.IncludeHostInFilter != value)
				{
					WillChangeValue("includeHostInFilter");
					baseOption.IncludeHostInFilter = value;
					DidChangeValue("includeHostInFilter");
					OnPropertyChanged("IncludeHostInFilter");
				}
			}
		}

		[Export("includeInformationDomainInFilter")]
		public bool IncludeInformationDomainInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeInformationDomainInFilter;
			}
			set
			{
				if (baseOption.IncludeInformationDomainInFilter != value)
				{
					WillChangeValue("includeInformationDomainInFilter");
					baseOption.IncludeInformationDomainInFilter = value;
					DidChangeValue("includeInformationDomainInFilter");
					OnPropertyChanged("IncludeInformationDomainInFilter");
				}
			}
		}

		/// <summary>
		/// The key keeps "IP" in capitals. A binding using "Ip" would not match.
		/// </summary>
		[Export("includeInformationIPInFilter")]
		public bool IncludeInformationIPInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeInformationIPInFilter;
			}
			set
			{
				if (baseOption.IncludeInformationIPInFilter != value)
				{
					WillChangeValue("includeInformationIPInFilter");
					baseOption.IncludeInformationIPInFilter = value;
					DidChangeValue("includeInformationIPInFilter");
					OnPropertyChanged("IncludeInformationIPInFilter");
				}
			}
		}

		[Export("includeInformationNotesInFilter")]
		public bool IncludeInformationNotesInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeInformationNotesInFilter;
			}
			set
			{
				if (baseOption.IncludeInformationNotesInFilter != value)
				{
					WillChangeValue("includeInformationNotesInFilter");
					baseOption.IncludeInformationNotesInFilter = value;
					DidChangeValue("includeInformationNotesInFilter");
					OnPropertyChanged("IncludeInformationNotesInFilter");
				}
			}
		}

		[Export("includeInformationSiteInFilter")]
		public bool IncludeInformationSiteInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeInformationSiteInFilter;
			}
			set
			{
				if (baseOption.IncludeInformationSiteInFilter != value)
				{
					WillChangeValue("includeInformationSiteInFilter");
					baseOption.IncludeInformationSiteInFilter = value;
					DidChangeValue("includeInformationSiteInFilter");
					OnPropertyChanged("IncludeInformationSiteInFilter");
				}
			}
		}

		[Export("includeInformationSoftwareInFilter")]
		public bool IncludeInformationSoftwareInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeInformationSoftwareInFilter;
			}
			set
			{
				if (baseOption.IncludeInformationSoftwareInFilter != value)
				{
					WillChangeValue("includeInformationSoftwareInFilter");
					baseOption.IncludeInformationSoftwareInFilter = value;
					DidChangeValue("includeInformationSoftwareInFilter");
					OnPropertyChanged("IncludeInformationSoftwareInFilter");
				}
			}
		}

		[Export("includeInformationVersionInFilter")]
		public bool IncludeInformationVersionInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeInformationVersionInFilter;
			}
			set
			{
				if (baseOption.IncludeInformationVersionInFilter != value)
				{
					WillChangeValue("includeInformationVersionInFilter");
					baseOption.IncludeInformationVersionInFilter = value;
					DidChangeValue("includeInformationVersionInFilter");
					OnPropertyChanged("IncludeInformationVersionInFilter");
				}
			}
		}

		[Export("includeKeywordInFilter")]
		public bool IncludeKeywordInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeKeywordInFilter;
			}
			set
			{
				if (baseOption.IncludeKeywordInFilter != value)
				{
					WillChangeValue("includeKeywordInFilter");
					baseOption.IncludeKeywordInFilter = value;
					DidChangeValue("includeKeywordInFilter");
					OnPropertyChanged("IncludeKeywordInFilter");
				}
			}
		}

		/// <summary>
		/// The key keeps "MAC" in capitals, and its switch case matches that spelling.
		/// </summary>
		[Export("includeMACAddressInFilter")]
		public bool IncludeMACAddressInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeMACAddressInFilter;
			}
			set
			{
				if (baseOption.IncludeMACAddressInFilter != value)
				{
					WillChangeValue("includeMACAddressInFilter");
					baseOption.IncludeMACAddressInFilter = value;
					DidChangeValue("includeMACAddressInFilter");
					OnPropertyChanged("IncludeMACAddressInFilter");
				}
			}
		}

		[Export("includeManufacturerInFilter")]
		public bool IncludeManufacturerInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeManufacturerInFilter;
			}
			set
			{
				if (baseOption.IncludeManufacturerInFilter != value)
				{
					WillChangeValue("includeManufacturerInFilter");
					baseOption.IncludeManufacturerInFilter = value;
					DidChangeValue("includeManufacturerInFilter");
					OnPropertyChanged("IncludeManufacturerInFilter");
				}
			}
		}

		[Export("includeModelInformationInFilter")]
		public bool IncludeModelInformationInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeModelInformationInFilter;
			}
			set
			{
				if (baseOption.IncludeModelInformationInFilter != value)
				{
					WillChangeValue("includeModelInformationInFilter");
					baseOption.IncludeModelInformationInFilter = value;
					DidChangeValue("includeModelInformationInFilter");
					OnPropertyChanged("IncludeModelInformationInFilter");
				}
			}
		}

		/// <summary>
		/// An independent flag that ends in "InSelectComputer" rather than "InFilter".
		/// </summary>
		[Export("includeNetworkNeighborhoodInSelectComputer")]
		public bool IncludeNetworkNeighborhoodInSelectComputer
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeNetworkNeighborhoodInSelectComputer;
			}
			set
			{
				if (baseOption.IncludeNetworkNeighborhoodInSelectComputer != value)
				{
					WillChangeValue("includeNetworkNeighborhoodInSelectComputer");
					baseOption.IncludeNetworkNeighborhoodInSelectComputer = value;
					DidChangeValue("includeNetworkNeighborhoodInSelectComputer");
					OnPropertyChanged("IncludeNetworkNeighborhoodInSelectComputer");
				}
			}
		}

		/// <summary>
		/// The key repeats "Only" twice, and the switch case copies it exactly.
		/// </summary>
		[Export("includeOnlyFavoriteOnlyInFilter")]
		public bool IncludeOnlyFavoriteOnlyInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeOnlyFavoriteOnlyInFilter;
			}
			set
			{
				if (baseOption.IncludeOnlyFavoriteOnlyInFilter != value)
				{
					WillChangeValue("includeOnlyFavoriteOnlyInFilter");
					baseOption.IncludeOnlyFavoriteOnlyInFilter = value;
					DidChangeValue("includeOnlyFavoriteOnlyInFilter");
					OnPropertyChanged("IncludeOnlyFavoriteOnlyInFilter");
				}
			}
		}

		[Export("includePhoneInFilter")]
		public bool IncludePhoneInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludePhoneInFilter;
			}
			set
			{
				if (baseOption.IncludePhoneInFilter != value)
				{
					WillChangeValue("includePhoneInFilter");
					baseOption.IncludePhoneInFilter = value;
					DidChangeValue("includePhoneInFilter");
					OnPropertyChanged("IncludePhoneInFilter");
				}
			}
		}

		[Export("includePortInFilter")]
		public bool IncludePortInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludePortInFilter;
			}
			set
			{
				if (baseOption.IncludePortInFilter != value)
				{
					WillChangeValue("includePortInFilter");
					baseOption.IncludePortInFilter = value;
					DidChangeValue("includePortInFilter");
					OnPropertyChanged("IncludePortInFilter");
				}
			}
		}

		/// <summary>
		/// This key reads "ReferencingItemsFilter", without "In". Bindings must not insert it.
		/// </summary>
		[Export("includeReferencingItemsFilter")]
		public bool IncludeReferencingItemsFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeReferencingItemsFilter;
			}
			set
			{
				if (baseOption.IncludeReferencingItemsFilter != value)
				{
					WillChangeValue("includeReferencingItemsFilter");
					baseOption.IncludeReferencingItemsFilter = value;
					DidChangeValue("includeReferencingItemsFilter");
					OnPropertyChanged("IncludeReferencingItemsFilter");
				}
			}
		}

		[Export("includeSerialInFilter")]
		public bool IncludeSerialInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeSerialInFilter;
			}
			set
			{
				if (baseOption.IncludeSerialInFilter != value)
				{
					WillChangeValue("includeSerialInFilter");
					baseOption.IncludeSerialInFilter = value;
					DidChangeValue("includeSerialInFilter");
					OnPropertyChanged("IncludeSerialInFilter");
				}
			}
		}

		[Export("includeServiceTagInFilter")]
		public bool IncludeServiceTagInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeServiceTagInFilter;
			}
			set
			{
				if (baseOption.IncludeServiceTagInFilter != value)
				{
					WillChangeValue("includeServiceTagInFilter");
					baseOption.IncludeServiceTagInFilter = value;
					DidChangeValue("includeServiceTagInFilter");
					OnPropertyChanged("IncludeServiceTagInFilter");
				}
			}
		}

		[Export("includeSessionsInFilter")]
		public bool IncludeSessionsInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeSessionsInFilter;
			}
			set
			{
				if (baseOption.IncludeSessionsInFilter != value)
				{
					WillChangeValue("includeSessionsInFilter");
					baseOption.IncludeSessionsInFilter = value;
					DidChangeValue("includeSessionsInFilter");
					OnPropertyChanged("IncludeSessionsInFilter");
				}
			}
		}

		[Export("includeSessionToolsInFilter")]
		public bool IncludeSessionToolsInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeSessionToolsInFilter;
			}
			set
			{
				if (baseOption.IncludeSessionToolsInFilter != value)
				{
					WillChangeValue("includeSessionToolsInFilter");
					baseOption.IncludeSessionToolsInFilter = value;
					DidChangeValue("includeSessionToolsInFilter");
					OnPropertyChanged("IncludeSessionToolsInFilter");
				}
			}
		}

		[Export("includeShortcutsInFilter")]
		public bool IncludeShortcutsInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeShortcutsInFilter;
			}
			set
			{
				if (baseOption.IncludeShortcutsInFilter != value)
				{
					WillChangeValue("includeShortcutsInFilter");
					baseOption.IncludeShortcutsInFilter = value;
					DidChangeValue("includeShortcutsInFilter");
					OnPropertyChanged("IncludeShortcutsInFilter");
				}
			}
		}

		[Export("includeStateInFilter")]
		public bool IncludeStateInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeStateInFilter;
			}
			set
			{
				if (baseOption.IncludeStateInFilter != value)
				{
					WillChangeValue("includeStateInFilter");
					baseOption.IncludeStateInFilter = value;
					DidChangeValue("includeStateInFilter");
					OnPropertyChanged("IncludeStateInFilter");
				}
			}
		}

		[Export("includeStatusMessageInFilter")]
		public bool IncludeStatusMessageInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeStatusMessageInFilter;
			}
			set
			{
				if (baseOption.IncludeStatusMessageInFilter != value)
				{
					WillChangeValue("includeStatusMessageInFilter");
					baseOption.IncludeStatusMessageInFilter = value;
					DidChangeValue("includeStatusMessageInFilter");
					OnPropertyChanged("IncludeStatusMessageInFilter");
				}
			}
		}

		/// <summary>
		/// The InReport key is separate from includeStatusMessageInFilter just above it.
		/// </summary>
		[Export("includeStatusMessageInReport")]
		public bool IncludeStatusMessageInReport
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeStatusMessageInReport;
			}
			set
			{
				if (baseOption.IncludeStatusMessageInReport != value)
				{
					WillChangeValue("includeStatusMessageInReport");
					baseOption.IncludeStatusMessageInReport = value;
					DidChangeValue("includeStatusMessageInReport");
					OnPropertyChanged("IncludeStatusMessageInReport");
				}
			}
		}

		/// <summary>
		/// Separate from includeSubConnectionsOnlyInFilter. Each flag has its own storage and
		/// notification.
		/// </summary>
		[Export("includeSubConnectionsInFilter")]
		public bool IncludeSubConnectionsInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeSubConnectionsInFilter;
			}
			set
			{
				if (baseOption.IncludeSubConnectionsInFilter != value)
				{
					WillChangeValue("includeSubConnectionsInFilter");
					baseOption.IncludeSubConnectionsInFilter = value;
					DidChangeValue("includeSubConnectionsInFilter");
					OnPropertyChanged("IncludeSubConnectionsInFilter");
				}
			}
		}

		[Export("includeSubConnectionsOnlyInFilter")]
		public bool IncludeSubConnectionsOnlyInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeSubConnectionsOnlyInFilter;
			}
			set
			{
				if (baseOption.IncludeSubConnectionsOnlyInFilter != value)
				{
					WillChangeValue("includeSubConnectionsOnlyInFilter");
					baseOption.IncludeSubConnectionsOnlyInFilter = value;
					DidChangeValue("includeSubConnectionsOnlyInFilter");
					OnPropertyChanged("IncludeSubConnectionsOnlyInFilter");
				}
			}
		}

		[Export("includeSyncInFilter")]
		public bool IncludeSyncInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeSyncInFilter;
			}
			set
			{
				if (baseOption.IncludeSyncInFilter != value)
				{
					WillChangeValue("includeSyncInFilter");
					baseOption.IncludeSyncInFilter = value;
					DidChangeValue("includeSyncInFilter");
					OnPropertyChanged("IncludeSyncInFilter");
				}
			}
		}

		[Export("includeTabGroupInFilter")]
		public bool IncludeTabGroupInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeTabGroupInFilter;
			}
			set
			{
				if (baseOption.IncludeTabGroupInFilter != value)
				{
					WillChangeValue("includeTabGroupInFilter");
					baseOption.IncludeTabGroupInFilter = value;
					DidChangeValue("includeTabGroupInFilter");
					OnPropertyChanged("IncludeTabGroupInFilter");
				}
			}
		}

		[Export("includeTypeInFilter")]
		public bool IncludeTypeInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeTypeInFilter;
			}
			set
			{
				if (baseOption.IncludeTypeInFilter != value)
				{
					WillChangeValue("includeTypeInFilter");
					baseOption.IncludeTypeInFilter = value;
					DidChangeValue("includeTypeInFilter");
					OnPropertyChanged("IncludeTypeInFilter");
				}
			}
		}

		/// <summary>
		/// Separate from includeUrlInFilterAllVaults. Changing one leaves the other's observers
		/// silent.
		/// </summary>
		[Export("includeUrlInFilter")]
		public bool IncludeUrlInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeUrlInFilter;
			}
			set
			{
				if (baseOption.IncludeUrlInFilter != value)
				{
					WillChangeValue("includeUrlInFilter");
					baseOption.IncludeUrlInFilter = value;
					DidChangeValue("includeUrlInFilter");
					OnPropertyChanged("IncludeUrlInFilter");
				}
			}
		}

		[Export("includeUrlInFilterAllVaults")]
		public bool IncludeUrlInFilterAllVaults
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeUrlInFilterAllVaults;
			}
			set
			{
				if (baseOption.IncludeUrlInFilterAllVaults != value)
				{
					WillChangeValue("includeUrlInFilterAllVaults");
					baseOption.IncludeUrlInFilterAllVaults = value;
					DidChangeValue("includeUrlInFilterAllVaults");
					OnPropertyChanged("IncludeUrlInFilterAllVaults");
				}
			}
		}

		/// <summary>
		/// Uses "UserName" with a capital N, while the AllVaults key below uses "Username". Each
		/// binding must use its own spelling.
		/// </summary>
		[Export("includeUserNameInFilter")]
		public bool IncludeUserNameInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeUserNameInFilter;
			}
			set
			{
				if (baseOption.IncludeUserNameInFilter != value)
				{
					WillChangeValue("includeUserNameInFilter");
					baseOption.IncludeUserNameInFilter = value;
					DidChangeValue("includeUserNameInFilter");
					OnPropertyChanged("IncludeUserNameInFilter");
				}
			}
		}

		/// <summary>
		/// A lower-case n in "Username" here. The switch case matches this exact casing.
		/// </summary>
		[Export("includeUsernameInFilterAllVaults")]
		public bool IncludeUsernameInFilterAllVaults
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeUsernameInFilterAllVaults;
			}
			set
			{
				if (baseOption.IncludeUsernameInFilterAllVaults != value)
				{
					WillChangeValue("includeUsernameInFilterAllVaults");
					baseOption.IncludeUsernameInFilterAllVaults = value;
					DidChangeValue("includeUsernameInFilterAllVaults");
					OnPropertyChanged("IncludeUsernameInFilterAllVaults");
				}
			}
		}

		/// <summary>
		/// The key keeps "VPN" in capitals.
		/// </summary>
		[Export("includeVPNInFilter")]
		public bool IncludeVPNInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeVPNInFilter;
			}
			set
			{
				if (baseOption.IncludeVPNInFilter != value)
				{
					WillChangeValue("includeVPNInFilter");
					baseOption.IncludeVPNInFilter = value;
					DidChangeValue("includeVPNInFilter");
					OnPropertyChanged("IncludeVPNInFilter");
				}
			}
		}

		[Export("includeWorkPhoneInFilter")]
		public bool IncludeWorkPhoneInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeWorkPhoneInFilter;
			}
			set
			{
				if (baseOption.IncludeWorkPhoneInFilter != value)
				{
					WillChangeValue("includeWorkPhoneInFilter");
					baseOption.IncludeWorkPhoneInFilter = value;
					DidChangeValue("includeWorkPhoneInFilter");
					OnPropertyChanged("IncludeWorkPhoneInFilter");
				}
			}
		}

		/// <summary>
		/// Returns false without a model. A stored false reads the same.
		/// </summary>
		[Export("includeZipCodeInFilter")]
		public bool IncludeZipCodeInFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.IncludeZipCodeInFilter;
			}
			set
			{
				if (baseOption.IncludeZipCodeInFilter != value)
				{
					WillChangeValue("includeZipCodeInFilter");
					baseOption.IncludeZipCodeInFilter = value;
					DidChangeValue("includeZipCodeInFilter");
					OnPropertyChanged("IncludeZipCodeInFilter");
				}
			}
		}

		/// <summary>
		/// A boolean with default false, stored and notified only.
		/// </summary>
		[Export("keePassUseCustomCredentials")]
		public bool KeePassUseCustomCredentials
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.KeePassUseCustomCredentials;
			}
			set
			{
				if (baseOption.KeePassUseCustomCredentials != value)
				{
					WillChangeValue("keePassUseCustomCredentials");
					baseOption.KeePassUseCustomCredentials = value;
					DidChangeValue("keePassUseCustomCredentials");
					OnPropertyChanged("KeePassUseCustomCredentials");
				}
			}
		}

		/// <summary>
		/// An independent flag. It does not affect the account string keys.
		/// </summary>
		[Export("keepDaldevelAccountLoggedIn")]
		public bool KeepDaldevelAccountLoggedIn
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.KeepDaldevelAccountLoggedIn;
			}
			set
			{
				if (baseOption.KeepDaldevelAccountLoggedIn != value)
				{
					WillChangeValue("keepDaldevelAccountLoggedIn");
					baseOption.KeepDaldevelAccountLoggedIn = value;
					DidChangeValue("keepDaldevelAccountLoggedIn");
					OnPropertyChanged("KeepDaldevelAccountLoggedIn");
				}
			}
		}

		/// <summary>
		/// An integer count returned as stored, 0 without a model.
		/// </summary>
		[Export("lastCommentsCount")]
		public int LastCommentsCount
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.LastCommentsCount;
			}
			// Trace: stored 10, value 20 notifies. A second value of 20 sends nothing.
			set
			{
				if (baseOption.LastCommentsCount != value)
				{
					WillChangeValue("lastCommentsCount");
					baseOption.LastCommentsCount = value;
					DidChangeValue("lastCommentsCount");
					OnPropertyChanged("LastCommentsCount");
				}
			}
		}

		/// <summary>
		/// A string with the null/empty rules, stored separately from defaultPlayList.
		/// </summary>
		[Export("lastOpenedPlayList")]
		public string LastOpenedPlayList
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.LastOpenedPlayList == null)
					return string.Empty;

				return baseOption.LastOpenedPlayList;
			}
			set
			{
				if (baseOption.LastOpenedPlayList != value)
				{
					WillChangeValue("lastOpenedPlayList");
					baseOption.LastOpenedPlayList = value;
					DidChangeValue("lastOpenedPlayList");
					OnPropertyChanged("LastOpenedPlayList");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules, independent of loadSubConnectionInTreeView.
		/// </summary>
		[Export("loadSessionToolInSessions")]
		public bool LoadSessionToolInSessions
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.LoadSessionToolInSessions;
			}
			set
			{
				if (baseOption.LoadSessionToolInSessions != value)
				{
					WillChangeValue("loadSessionToolInSessions");
					baseOption.LoadSessionToolInSessions = value;
					DidChangeValue("loadSessionToolInSessions");
					OnPropertyChanged("LoadSessionToolInSessions");
				}
			}
		}

		/// <summary>
		/// Returns false without a model, otherwise the stored flag.
		/// </summary>
		[Export("loadSubConnectionInTreeView")]
		public bool LoadSubConnectionInTreeView
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.LoadSubConnectionInTreeView;
			}
			set
			{
				if (baseOption.LoadSubConnectionInTreeView != value)
				{
					WillChangeValue("loadSubConnectionInTreeView");
					baseOption.LoadSubConnectionInTreeView = value;
					DidChangeValue("loadSubConnectionInTreeView");
					OnPropertyChanged("LoadSubConnectionInTreeView");
				}
			}
		}

		/// <summary>
		/// A plain flag. The model does not resize or lock any window itself.
		/// </summary>
		[Export("lockApplicationWindowSize")]
		public bool LockApplicationWindowSize
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.LockApplicationWindowSize;
			}
			set
			{
				if (baseOption.LockApplicationWindowSize != value)
				{
					WillChangeValue("lockApplicationWindowSize");
					baseOption.LockApplicationWindowSize = value;
					DidChangeValue("lockApplicationWindowSize");
					OnPropertyChanged("LockApplicationWindowSize");
				}
			}
		}

		/// <summary>
		/// The three mcpServer keys are independent flags. Each notifies only its own key.
		/// </summary>
		[Export("mcpServerAutoStart")]
		public bool McpServerAutoStart
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.McpServerAutoStart;
			}
			set
			{
				if (baseOption.McpServerAutoStart != value)
				{
					WillChangeValue("mcpServerAutoStart");
					baseOption.McpServerAutoStart = value;
					DidChangeValue("mcpServerAutoStart");
					OnPropertyChanged("McpServerAutoStart");
				}
			}
		}

		/// <summary>
		/// Returns false with no model, and the setter notifies only on a real toggle.
		/// </summary>
		[Export("mcpServerAutoApproveClientOnNewConnection")]
		public bool McpServerAutoApproveClientOnNewConnection
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.McpServerAutoApproveClientOnNewConnection;
			}
			set
			{
				if (baseOption.McpServerAutoApproveClientOnNewConnection != value)
				{
					WillChangeValue("mcpServerAutoApproveClientOnNewConnection");
					baseOption.McpServerAutoApproveClientOnNewConnection = value;
					DidChangeValue("mcpServerAutoApproveClientOnNewConnection");
					OnPropertyChanged("McpServerAutoApproveClientOnNewConnection");
				}
			}
		}

		/// <summary>
		/// A stored flag only. This class filters no data itself.
		/// </summary>
		[Export("mcpServerExcludeSensitiveData")]
		public bool McpServerExcludeSensitiveData
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.McpServerExcludeSensitiveData;
			}
			set
			{
				if (baseOption.McpServerExcludeSensitiveData != value)
				{
					WillChangeValue("mcpServerExcludeSensitiveData");
					baseOption.McpServerExcludeSensitiveData = value;
					DidChangeValue("mcpServerExcludeSensitiveData");
					OnPropertyChanged("McpServerExcludeSensitiveData");
				}
			}
		}

		/// <summary>
		/// The exported key is "selroViaMaxItem". Only the leading M is lower-cased.
		/// </summary>
		[Export("selroViaMaxItem")]
		public int SELROVIAMaxItem
		{
			// The C# name is all capitals before "MaxItem", but the exported key is spelled
			// "selroViaMaxItem". Bindings must use that exact string, which also appears in the
			// setter and the switch.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.SELROVIAMaxItem;
			}
			// Trace: stored 50, value 25 notifies "selroViaMaxItem" natively and "SELROVIAMaxItem"
			// to managed listeners. The two names differ in case.
			set
			{
				if (baseOption.SELROVIAMaxItem != value)
				{
					WillChangeValue("selroViaMaxItem");
					baseOption.SELROVIAMaxItem = value;
					DidChangeValue("selroViaMaxItem");
					OnPropertyChanged("SELROVIAMaxItem");
				}
			}
		}

		/// <summary>
		/// Exported as "selroViaPasswordPatternMaxItem". Binding to "selroviaPasswordPatternMaxItem" would
		/// not match.
		/// </summary>
		[Export("selroViaPasswordPatternMaxItem")]
		public int SELROVIAPasswordPatternMaxItem
		{
			// Returns 0 without a model. No range is applied to the stored count.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.SELROVIAPasswordPatternMaxItem;
			}
			// Managed listeners receive "SELROVIAPasswordPatternMaxItem", while native observers
			// receive "selroViaPasswordPatternMaxItem".
			set
			{
				if (baseOption.SELROVIAPasswordPatternMaxItem != value)
				{
					WillChangeValue("selroViaPasswordPatternMaxItem");
					baseOption.SELROVIAPasswordPatternMaxItem = value;
					DidChangeValue("selroViaPasswordPatternMaxItem");
					OnPropertyChanged("SELROVIAPasswordPatternMaxItem");
				}
			}
		}

		/// <summary>
		/// Separate from multiOpenConnectionWarningCount. Turning the flag off leaves the count
		/// untouched.
		/// </summary>
		[Export("multiOpenConnectionWarning")]
		public bool MultiOpenConnectionWarning
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.MultiOpenConnectionWarning;
			}
			set
			{
				if (baseOption.MultiOpenConnectionWarning != value)
				{
					WillChangeValue("multiOpenConnectionWarning");
					baseOption.MultiOpenConnectionWarning = value;
					DidChangeValue("multiOpenConnectionWarning");
					OnPropertyChanged("MultiOpenConnectionWarning");
				}
			}
		}

		/// <summary>
		/// A count paired with the MultiOpenConnectionWarning flag. Each is stored and notified
		/// independently, and setting one does not touch the other.
		/// </summary>
		[Export("multiOpenConnectionWarningCount")]
		public int MultiOpenConnectionWarningCount
		{
			// The count is read as stored, 0 with no model. It is not cleared when the paired flag
			// changes.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.MultiOpenConnectionWarningCount;
			}
			// Trace: stored 5, value 10 notifies only "multiOpenConnectionWarningCount".
			set
			{
				if (baseOption.MultiOpenConnectionWarningCount != value)
				{
					WillChangeValue("multiOpenConnectionWarningCount");
					baseOption.MultiOpenConnectionWarningCount = value;
					DidChangeValue("multiOpenConnectionWarningCount");
					OnPropertyChanged("MultiOpenConnectionWarningCount");
				}
			}
		}

		/// <summary>
		/// A plain stored flag. The model performs no connectivity check.
		/// </summary>
		[Export("noInternetConnection")]
		public bool NoInternetConnection
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.NoInternetConnection;
			}
			set
			{
				if (baseOption.NoInternetConnection != value)
				{
					WillChangeValue("noInternetConnection");
					baseOption.NoInternetConnection = value;
					DidChangeValue("noInternetConnection");
					OnPropertyChanged("NoInternetConnection");
				}
			}
		}

		/// <summary>
		/// The flag and its Count key change independently. Writing one sends nothing for the
		/// other.
		/// </summary>
		[Export("notificationDontShowExpiredAfter")]
		public bool NotificationDontShowExpiredAfter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.NotificationDontShowExpiredAfter;
			}
			set
			{
				if (baseOption.NotificationDontShowExpiredAfter != value)
				{
					WillChangeValue("notificationDontShowExpiredAfter");
					baseOption.NotificationDontShowExpiredAfter = value;
					DidChangeValue("notificationDontShowExpiredAfter");
					OnPropertyChanged("NotificationDontShowExpiredAfter");
				}
			}
		}

		/// <summary>
		/// A count paired with NotificationDontShowExpiredAfter. The two keys notify separately.
		/// </summary>
		[Export("notificationDontShowExpiredAfterCount")]
		public int NotificationDontShowExpiredAfterCount
		{
			// Returns 0 without a model and the stored count otherwise.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.NotificationDontShowExpiredAfterCount;
			}
			set
			{
				if (baseOption.NotificationDontShowExpiredAfterCount != value)
				{
					WillChangeValue("notificationDontShowExpiredAfterCount");
					baseOption.NotificationDontShowExpiredAfterCount = value;
					DidChangeValue("notificationDontShowExpiredAfterCount");
					OnPropertyChanged("NotificationDontShowExpiredAfterCount");
				}
			}
		}

		/// <summary>
		/// A day count passed through unchanged, 0 with no model.
		/// </summary>
		[Export("notificationExpiringDays")]
		public int NotificationExpiringDays
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.NotificationExpiringDays;
			}
			set
			{
				if (baseOption.NotificationExpiringDays != value)
				{
					WillChangeValue("notificationExpiringDays");
					baseOption.NotificationExpiringDays = value;
					DidChangeValue("notificationExpiringDays");
					OnPropertyChanged("NotificationExpiringDays");
				}
			}
		}

		/// <summary>
		/// The integer is stored as given, separately from the other expiring-days keys.
		/// </summary>
		[Export("notificationExpiringPassportDays")]
		public int NotificationExpiringPassportDays
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.NotificationExpiringPassportDays;
			}
			set
			{
				if (baseOption.NotificationExpiringPassportDays != value)
				{
					WillChangeValue("notificationExpiringPassportDays");
					baseOption.NotificationExpiringPassportDays = value;
					DidChangeValue("notificationExpiringPassportDays");
					OnPropertyChanged("NotificationExpiringPassportDays");
				}
			}
		}

		/// <summary>
		/// Returns 0 without a model. Negative counts are not rejected.
		/// </summary>
		[Export("notificationExpiringSoftwareRenewalDays")]
		public int NotificationExpiringSoftwareRenewalDays
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.NotificationExpiringSoftwareRenewalDays;
			}
			set
			{
				if (baseOption.NotificationExpiringSoftwareRenewalDays != value)
				{
					WillChangeValue("notificationExpiringSoftwareRenewalDays");
					baseOption.NotificationExpiringSoftwareRenewalDays = value;
					DidChangeValue("notificationExpiringSoftwareRenewalDays");
					OnPropertyChanged("NotificationExpiringSoftwareRenewalDays");
				}
			}
		}

		/// <summary>
		/// Same integer pattern, with independent storage.
		/// </summary>
		[Export("notificationExpiringWarrantyDays")]
		public int NotificationExpiringWarrantyDays
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.NotificationExpiringWarrantyDays;
			}
			set
			{
				if (baseOption.NotificationExpiringWarrantyDays != value)
				{
					WillChangeValue("notificationExpiringWarrantyDays");
					baseOption.NotificationExpiringWarrantyDays = value;
					DidChangeValue("notificationExpiringWarrantyDays");
					OnPropertyChanged("NotificationExpiringWarrantyDays");
				}
			}
		}

		/// <summary>
		/// A day count returned as stored. Writing an equal value sends nothing.
		/// </summary>
		[Export("notificationTodoDueDays")]
		public int NotificationTodoDueDays
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.NotificationTodoDueDays;
			}
			set
			{
				if (baseOption.NotificationTodoDueDays != value)
				{
					WillChangeValue("notificationTodoDueDays");
					baseOption.NotificationTodoDueDays = value;
					DidChangeValue("notificationTodoDueDays");
					OnPropertyChanged("NotificationTodoDueDays");
				}
			}
		}

		/// <summary>
		/// The timeout is returned as stored, with no unit conversion.
		/// </summary>
		[Export("pingTimeout")]
		public int PingTimeout
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.PingTimeout;
			}
			// Trace: stored 1000, value 500 notifies "pingTimeout". A second value of 500 is
			// silent.
			set
			{
				if (baseOption.PingTimeout != value)
				{
					WillChangeValue("pingTimeout");
					baseOption.PingTimeout = value;
					DidChangeValue("pingTimeout");
					OnPropertyChanged("PingTimeout");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("playListConfirmationAtStartup")]
		public bool PlayListConfirmationAtStartup
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.PlayListConfirmationAtStartup;
			}
			set
			{
				if (baseOption.PlayListConfirmationAtStartup != value)
				{
					WillChangeValue("playListConfirmationAtStartup");
					baseOption.PlayListConfirmationAtStartup = value;
					DidChangeValue("playListConfirmationAtStartup");
					OnPropertyChanged("PlayListConfirmationAtStartup");
				}
			}
		}

		/// <summary>
		/// An independent flag with the compare-then-notify setter.
		/// </summary>
		[Export("playListDisableCountWarningOnOpen")]
		public bool PlayListDisableCountWarningOnOpen
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.PlayListDisableCountWarningOnOpen;
			}
			set
			{
				if (baseOption.PlayListDisableCountWarningOnOpen != value)
				{
					WillChangeValue("playListDisableCountWarningOnOpen");
					baseOption.PlayListDisableCountWarningOnOpen = value;
					DidChangeValue("playListDisableCountWarningOnOpen");
					OnPropertyChanged("PlayListDisableCountWarningOnOpen");
				}
			}
		}

		/// <summary>
		/// A level returned as stored, 0 with no model. It is separate from debugLevel.
		/// </summary>
		[Export("profilerLevel")]
		public int ProfilerLevel
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.ProfilerLevel;
			}
			set
			{
				if (baseOption.ProfilerLevel != value)
				{
					WillChangeValue("profilerLevel");
					baseOption.ProfilerLevel = value;
					DidChangeValue("profilerLevel");
					OnPropertyChanged("ProfilerLevel");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("promptForOfflineAccess")]
		public bool PromptForOfflineAccess
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.PromptForOfflineAccess;
			}
			set
			{
				if (baseOption.PromptForOfflineAccess != value)
				{
					WillChangeValue("promptForOfflineAccess");
					baseOption.PromptForOfflineAccess = value;
					DidChangeValue("promptForOfflineAccess");
					OnPropertyChanged("PromptForOfflineAccess");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules.
		/// </summary>
		[Export("promptOnboardingOnStartUp")]
		public bool PromptOnboardingOnStartUp
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.PromptOnboardingOnStartUp;
			}
			set
			{
				if (baseOption.PromptOnboardingOnStartUp != value)
				{
					WillChangeValue("promptOnboardingOnStartUp");
					baseOption.PromptOnboardingOnStartUp = value;
					DidChangeValue("promptOnboardingOnStartUp");
					OnPropertyChanged("PromptOnboardingOnStartUp");
				}
			}
		}

		/// <summary>
		/// Exported as "rDMOAutomaticSignIn". The RDMO prefix keeps its remaining capitals.
		/// </summary>
		[Export("rDMOAutomaticSignIn")]
		public bool RDMOAutomaticSignIn
		{
			// Returns false while baseOption is null.
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.RDMOAutomaticSignIn;
			}
			set
			{
				if (baseOption.RDMOAutomaticSignIn != value)
				{
					WillChangeValue("rDMOAutomaticSignIn");
					baseOption.RDMOAutomaticSignIn = value;
					DidChangeValue("rDMOAutomaticSignIn");
					OnPropertyChanged("RDMOAutomaticSignIn");
				}
			}
		}

		/// <summary>
		/// Exported as "rDMOUserName". Null reads follow the string rule: null without a model,
		/// empty when unset.
		/// </summary>
		[Export("rDMOUserName")]
		public string RDMOUserName
		{
			// The string is returned verbatim once a model is attached.
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.RDMOUserName == null)
					return string.Empty;

				return baseOption.RDMOUserName;
			}
			set
			{
				if (baseOption.RDMOUserName != value)
				{
					WillChangeValue("rDMOUserName");
					baseOption.RDMOUserName = value;
					DidChangeValue("rDMOUserName");
					OnPropertyChanged("RDMOUserName");
				}
			}
		}

		/// <summary>
		/// Exported as "rDPCustomHeight". The value is passed through with no bounds applied here.
		/// </summary>
		[Export("rDPCustomHeight")]
		public int RDPCustomHeight
		{
			// Returns 0 when baseOption is null, the same as a stored height of 0.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.RDPCustomHeight;
			}
			set
			{
				if (baseOption.RDPCustomHeight != value)
				{
					WillChangeValue("rDPCustomHeight");
					baseOption.RDPCustomHeight = value;
					DidChangeValue("rDPCustomHeight");
					OnPropertyChanged("RDPCustomHeight");
				}
			}
		}

		/// <summary>
		/// Exported as "rDPCustomWidth". It is stored independently of the height, so a width
		/// change alone notifies only this key.
		/// </summary>
		[Export("rDPCustomWidth")]
		public int RDPCustomWidth
		{
			// Returns 0 without a model.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.RDPCustomWidth;
			}
			set
			{
				if (baseOption.RDPCustomWidth != value)
				{
					WillChangeValue("rDPCustomWidth");
					baseOption.RDPCustomWidth = value;
					DidChangeValue("rDPCustomWidth");
					OnPropertyChanged("RDPCustomWidth");
				}
			}
		}

		/// <summary>
		/// A boolean with default false, stored and notified only.
		/// </summary>
		[Export("rDPLogOffWhenDisconnecting")]
		public bool RDPLogOffWhenDisconnecting
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.RDPLogOffWhenDisconnecting;
			}
			set
			{
				if (baseOption.RDPLogOffWhenDisconnecting != value)
				{
					WillChangeValue("rDPLogOffWhenDisconnecting");
					baseOption.RDPLogOffWhenDisconnecting = value;
					DidChangeValue("rDPLogOffWhenDisconnecting");
					OnPropertyChanged("RDPLogOffWhenDisconnecting");
				}
			}
		}

		/// <summary>
		/// An independent flag. Its key keeps the "rDP" prefix spelling.
		/// </summary>
		[Export("rDPOpenPromptCredentialHandleByHost")]
		public bool RDPOpenPromptCredentialHandleByHost
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.RDPOpenPromptCredentialHandleByHost;
			}
			set
			{
				if (baseOption.RDPOpenPromptCredentialHandleByHost != value)
				{
					WillChangeValue("rDPOpenPromptCredentialHandleByHost");
					baseOption.RDPOpenPromptCredentialHandleByHost = value;
					DidChangeValue("rDPOpenPromptCredentialHandleByHost");
					OnPropertyChanged("RDPOpenPromptCredentialHandleByHost");
				}
			}
		}

		/// <summary>
		/// Exported as "rDPTcpAcknowledgementTimeout". The integer is stored as given.
		/// </summary>
		[Export("rDPTcpAcknowledgementTimeout")]
		public int RDPTcpAcknowledgementTimeout
		{
			// Returns 0 without a model and otherwise the stored value.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.RDPTcpAcknowledgementTimeout;
			}
			set
			{
				if (baseOption.RDPTcpAcknowledgementTimeout != value)
				{
					WillChangeValue("rDPTcpAcknowledgementTimeout");
					baseOption.RDPTcpAcknowledgementTimeout = value;
					DidChangeValue("rDPTcpAcknowledgementTimeout");
					OnPropertyChanged("RDPTcpAcknowledgementTimeout");
				}
			}
		}

		/// <summary>
		/// A string key with null/empty rules. The text is not checked as a path or address.
		/// </summary>
		[Export("viewBrowserSourceRoot")]
		public string ViewBrowserSourceRoot
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.ViewBrowserSourceRoot == null)
					return string.Empty;

				return baseOption.ViewBrowserSourceRoot;
			}
			set
			{
				if (baseOption.ViewBrowserSourceRoot != value)
				{
					WillChangeValue("viewBrowserSourceRoot");
					baseOption.ViewBrowserSourceRoot = value;
					DidChangeValue("viewBrowserSourceRoot");
					OnPropertyChanged("ViewBrowserSourceRoot");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("refreshBeforeEdit")]
		public bool RefreshBeforeEdit
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.RefreshBeforeEdit;
			}
			set
			{
				if (baseOption.RefreshBeforeEdit != value)
				{
					WillChangeValue("refreshBeforeEdit");
					baseOption.RefreshBeforeEdit = value;
					DidChangeValue("refreshBeforeEdit");
					OnPropertyChanged("RefreshBeforeEdit");
				}
			}
		}

		/// <summary>
		/// The key spells "reOpen" with a capital O after "re".
		/// </summary>
		[Export("reOpenLastDatasource")]
		public bool ReOpenLastDatasource
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ReOpenLastDatasource;
			}
			set
			{
				if (baseOption.ReOpenLastDatasource != value)
				{
					WillChangeValue("reOpenLastDatasource");
					baseOption.ReOpenLastDatasource = value;
					DidChangeValue("reOpenLastDatasource");
					OnPropertyChanged("ReOpenLastDatasource");
				}
			}
		}

		/// <summary>
		/// A plain flag. This model checks no server.
		/// </summary>
		[Export("checkForServerAvailability")]
		public bool CheckForServerAvailability
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.CheckForServerAvailability;
			}
			set
			{
				if (baseOption.CheckForServerAvailability != value)
				{
					WillChangeValue("checkForServerAvailability");
					baseOption.CheckForServerAvailability = value;
					DidChangeValue("checkForServerAvailability");
					OnPropertyChanged("CheckForServerAvailability");
				}
			}
		}

		/// <summary>
		/// An independent flag with the shared setter pattern.
		/// </summary>
		[Export("reloadAgentOnDataSourceVaultChange")]
		public bool ReloadAgentOnDataSourceVaultChange
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ReloadAgentOnDataSourceVaultChange;
			}
			set
			{
				if (baseOption.ReloadAgentOnDataSourceVaultChange != value)
				{
					WillChangeValue("reloadAgentOnDataSourceVaultChange");
					baseOption.ReloadAgentOnDataSourceVaultChange = value;
					DidChangeValue("reloadAgentOnDataSourceVaultChange");
					OnPropertyChanged("ReloadAgentOnDataSourceVaultChange");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("ribbonExpanded")]
		public bool RibbonExpanded
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.RibbonExpanded;
			}
			set
			{
				if (baseOption.RibbonExpanded != value)
				{
					WillChangeValue("ribbonExpanded");
					baseOption.RibbonExpanded = value;
					DidChangeValue("ribbonExpanded");
					OnPropertyChanged("RibbonExpanded");
				}
			}
		}

		/// <summary>
		/// Follows the string rules. The key's spelling is kept exactly as exported and in the
		/// switch.
		/// </summary>
		[Export("roboFormDevideId")]
		public string RoboFormDevideId
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.RoboFormDevideId == null)
					return string.Empty;

				return baseOption.RoboFormDevideId;
			}
			set
			{
				if (baseOption.RoboFormDevideId != value)
				{
					WillChangeValue("roboFormDevideId");
					baseOption.RoboFormDevideId = value;
					DidChangeValue("roboFormDevideId");
					OnPropertyChanged("RoboFormDevideId");
				}
			}
		}

		/// <summary>
		/// A string stored verbatim. The model does not check it against any list of items.
		/// </summary>
		[Export("selectedNewEntryItem")]
		public string SelectedNewEntryItem
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.SelectedNewEntryItem == null)
					return string.Empty;

				return baseOption.SelectedNewEntryItem;
			}
			set
			{
				if (baseOption.SelectedNewEntryItem != value)
				{
					WillChangeValue("selectedNewEntryItem");
					baseOption.SelectedNewEntryItem = value;
					DidChangeValue("selectedNewEntryItem");
					OnPropertyChanged("SelectedNewEntryItem");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("saveViewPasswordMaskPasswordState")]
		public bool SaveViewPasswordMaskPasswordState
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.SaveViewPasswordMaskPasswordState;
			}
			set
			{
				if (baseOption.SaveViewPasswordMaskPasswordState != value)
				{
					WillChangeValue("saveViewPasswordMaskPasswordState");
					baseOption.SaveViewPasswordMaskPasswordState = value;
					DidChangeValue("saveViewPasswordMaskPasswordState");
					OnPropertyChanged("SaveViewPasswordMaskPasswordState");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("searchBasedOnSelectionFilter")]
		public bool SearchBasedOnSelectionFilter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.SearchBasedOnSelectionFilter;
			}
			set
			{
				if (baseOption.SearchBasedOnSelectionFilter != value)
				{
					WillChangeValue("searchBasedOnSelectionFilter");
					baseOption.SearchBasedOnSelectionFilter = value;
					DidChangeValue("searchBasedOnSelectionFilter");
					OnPropertyChanged("SearchBasedOnSelectionFilter");
				}
			}
		}

		/// <summary>
		/// The long key must match its switch case exactly.
		/// </summary>
		[Export("searchForSimilarCredentialsOnEmptyPrivateVaultSearchResult")]
		public bool SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult;
			}
			set
			{
				if (baseOption.SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult != value)
				{
					WillChangeValue("searchForSimilarCredentialsOnEmptyPrivateVaultSearchResult");
					baseOption.SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult = value;
					DidChangeValue("searchForSimilarCredentialsOnEmptyPrivateVaultSearchResult");
					OnPropertyChanged("SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("quickConnectCloseDontAskAgain")]
		public bool QuickConnectCloseDontAskAgain
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickConnectCloseDontAskAgain;
			}
			set
			{
				if (baseOption.QuickConnectCloseDontAskAgain != value)
				{
					WillChangeValue("quickConnectCloseDontAskAgain");
					baseOption.QuickConnectCloseDontAskAgain = value;
					DidChangeValue("quickConnectCloseDontAskAgain");
					OnPropertyChanged("QuickConnectCloseDontAskAgain");
				}
			}
		}

		/// <summary>
		/// The quickSearch keys are independent flags. Each notifies only itself.
		/// </summary>
		[Export("quickSearchCloseAfterEdit")]
		public bool QuickSearchCloseAfterEdit
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchCloseAfterEdit;
			}
			set
			{
				if (baseOption.QuickSearchCloseAfterEdit != value)
				{
					WillChangeValue("quickSearchCloseAfterEdit");
					baseOption.QuickSearchCloseAfterEdit = value;
					DidChangeValue("quickSearchCloseAfterEdit");
					OnPropertyChanged("QuickSearchCloseAfterEdit");
				}
			}
		}

		/// <summary>
		/// Separate from quickSearchCloseAfterEdit and quickSearchCloseAfterSelect.
		/// </summary>
		[Export("quickSearchCloseAfterOpen")]
		public bool QuickSearchCloseAfterOpen
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchCloseAfterOpen;
			}
			set
			{
				if (baseOption.QuickSearchCloseAfterOpen != value)
				{
					WillChangeValue("quickSearchCloseAfterOpen");
					baseOption.QuickSearchCloseAfterOpen = value;
					DidChangeValue("quickSearchCloseAfterOpen");
					OnPropertyChanged("QuickSearchCloseAfterOpen");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules.
		/// </summary>
		[Export("quickSearchCloseAfterSelect")]
		public bool QuickSearchCloseAfterSelect
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchCloseAfterSelect;
			}
			set
			{
				if (baseOption.QuickSearchCloseAfterSelect != value)
				{
					WillChangeValue("quickSearchCloseAfterSelect");
					baseOption.QuickSearchCloseAfterSelect = value;
					DidChangeValue("quickSearchCloseAfterSelect");
					OnPropertyChanged("QuickSearchCloseAfterSelect");
				}
			}
		}

		/// <summary>
		/// Returns false with no model.
		/// </summary>
		[Export("quickSearchLaunchOnEnter")]
		public bool QuickSearchLaunchOnEnter
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchLaunchOnEnter;
			}
			set
			{
				if (baseOption.QuickSearchLaunchOnEnter != value)
				{
					WillChangeValue("quickSearchLaunchOnEnter");
					baseOption.QuickSearchLaunchOnEnter = value;
					DidChangeValue("quickSearchLaunchOnEnter");
					OnPropertyChanged("QuickSearchLaunchOnEnter");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("quickSearchSearchDataSourceList")]
		public bool QuickSearchSearchDataSourceList
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchSearchDataSourceList;
			}
			set
			{
				if (baseOption.QuickSearchSearchDataSourceList != value)
				{
					WillChangeValue("quickSearchSearchDataSourceList");
					baseOption.QuickSearchSearchDataSourceList = value;
					DidChangeValue("quickSearchSearchDataSourceList");
					OnPropertyChanged("QuickSearchSearchDataSourceList");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("quickSearchSearchEmbeddedTabs")]
		public bool QuickSearchSearchEmbeddedTabs
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchSearchEmbeddedTabs;
			}
			set
			{
				if (baseOption.QuickSearchSearchEmbeddedTabs != value)
				{
					WillChangeValue("quickSearchSearchEmbeddedTabs");
					baseOption.QuickSearchSearchEmbeddedTabs = value;
					DidChangeValue("quickSearchSearchEmbeddedTabs");
					OnPropertyChanged("QuickSearchSearchEmbeddedTabs");
				}
			}
		}

		/// <summary>
		/// Separate from quickSearchSearchInGlobalVault and quickSearchSearchInUserVault. Each has
		/// its own storage.
		/// </summary>
		[Export("quickSearchSearchAllVaults")]
		public bool QuickSearchSearchAllVaults
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchSearchAllVaults;
			}
			set
			{
				if (baseOption.QuickSearchSearchAllVaults != value)
				{
					WillChangeValue("quickSearchSearchAllVaults");
					baseOption.QuickSearchSearchAllVaults = value;
					DidChangeValue("quickSearchSearchAllVaults");
					OnPropertyChanged("QuickSearchSearchAllVaults");
				}
			}
		}

		/// <summary>
		/// An independent flag with its own notification.
		/// </summary>
		[Export("quickSearchSearchInGlobalVault")]
		public bool QuickSearchSearchInGlobalVault
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchSearchInGlobalVault;
			}
			set
			{
				if (baseOption.QuickSearchSearchInGlobalVault != value)
				{
					WillChangeValue("quickSearchSearchInGlobalVault");
					baseOption.QuickSearchSearchInGlobalVault = value;
					DidChangeValue("quickSearchSearchInGlobalVault");
					OnPropertyChanged("QuickSearchSearchInGlobalVault");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("quickSearchSearchInUserVault")]
		public bool QuickSearchSearchInUserVault
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchSearchInUserVault;
			}
			set
			{
				if (baseOption.QuickSearchSearchInUserVault != value)
				{
					WillChangeValue("quickSearchSearchInUserVault");
					baseOption.QuickSearchSearchInUserVault = value;
					DidChangeValue("quickSearchSearchInUserVault");
					OnPropertyChanged("QuickSearchSearchInUserVault");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules.
		/// </summary>
		[Export("quickSearchSearchTools")]
		public bool QuickSearchSearchTools
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchSearchTools;
			}
			set
			{
				if (baseOption.QuickSearchSearchTools != value)
				{
					WillChangeValue("quickSearchSearchTools");
					baseOption.QuickSearchSearchTools = value;
					DidChangeValue("quickSearchSearchTools");
					OnPropertyChanged("QuickSearchSearchTools");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("quickSearchSearchVaultNames")]
		public bool QuickSearchSearchVaultNames
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchSearchVaultNames;
			}
			set
			{
				if (baseOption.QuickSearchSearchVaultNames != value)
				{
					WillChangeValue("quickSearchSearchVaultNames");
					baseOption.QuickSearchSearchVaultNames = value;
					DidChangeValue("quickSearchSearchVaultNames");
					OnPropertyChanged("QuickSearchSearchVaultNames");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("quickSearchShowDetails")]
		public bool QuickSearchShowDetails
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchShowDetails;
			}
			set
			{
				if (baseOption.QuickSearchShowDetails != value)
				{
					WillChangeValue("quickSearchShowDetails");
					baseOption.QuickSearchShowDetails = value;
					DidChangeValue("quickSearchShowDetails");
					OnPropertyChanged("QuickSearchShowDetails");
				}
			}
		}

		/// <summary>
		/// The compare-then-notify setter means an unchanged value sends nothing.
		/// </summary>
		[Export("quickSearchUseSearchOperators")]
		public bool QuickSearchUseSearchOperators
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchUseSearchOperators;
			}
			set
			{
				if (baseOption.QuickSearchUseSearchOperators != value)
				{
					WillChangeValue("quickSearchUseSearchOperators");
					baseOption.QuickSearchUseSearchOperators = value;
					DidChangeValue("quickSearchUseSearchOperators");
					OnPropertyChanged("QuickSearchUseSearchOperators");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("quickSearchMatchAnyTag")]
		public bool QuickSearchMatchAnyTag
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.QuickSearchMatchAnyTag;
			}
			set
			{
				if (baseOption.QuickSearchMatchAnyTag != value)
				{
					WillChangeValue("quickSearchMatchAnyTag");
					baseOption.QuickSearchMatchAnyTag = value;
					DidChangeValue("quickSearchMatchAnyTag");
					OnPropertyChanged("QuickSearchMatchAnyTag");
				}
			}
		}

		/// <summary>
		/// The long key is copied verbatim into the switch.
		/// </summary>
		[Export("secretServerKeepOAuthContextWhenAlwaysAskPassword")]
		public bool SecretServerKeepOAuthContextWhenAlwaysAskPassword
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.SecretServerKeepOAuthContextWhenAlwaysAskPassword;
			}
			set
			{
				if (baseOption.SecretServerKeepOAuthContextWhenAlwaysAskPassword != value)
				{
					WillChangeValue("secretServerKeepOAuthContextWhenAlwaysAskPassword");
					baseOption.SecretServerKeepOAuthContextWhenAlwaysAskPassword = value;
					DidChangeValue("secretServerKeepOAuthContextWhenAlwaysAskPassword");
					OnPropertyChanged("SecretServerKeepOAuthContextWhenAlwaysAskPassword");
				}
			}
		}

		/// <summary>
		/// A stored flag only. No HTML is processed in this model.
		/// </summary>
		[Export("secureNoteRenderHtmlInPlaintext")]
		public bool SecureNoteRenderHtmlInPlaintext
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.SecureNoteRenderHtmlInPlaintext;
			}
			set
			{
				if (baseOption.SecureNoteRenderHtmlInPlaintext != value)
				{
					WillChangeValue("secureNoteRenderHtmlInPlaintext");
					baseOption.SecureNoteRenderHtmlInPlaintext = value;
					DidChangeValue("secureNoteRenderHtmlInPlaintext");
					OnPropertyChanged("SecureNoteRenderHtmlInPlaintext");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("selectInNavigationPaneOnDoubleClickInAdvancedSearch")]
		public bool SelectInNavigationPaneOnDoubleClickInAdvancedSearch
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.SelectInNavigationPaneOnDoubleClickInAdvancedSearch;
			}
			set
			{
				if (baseOption.SelectInNavigationPaneOnDoubleClickInAdvancedSearch != value)
				{
					WillChangeValue("selectInNavigationPaneOnDoubleClickInAdvancedSearch");
					baseOption.SelectInNavigationPaneOnDoubleClickInAdvancedSearch = value;
					DidChangeValue("selectInNavigationPaneOnDoubleClickInAdvancedSearch");
					OnPropertyChanged("SelectInNavigationPaneOnDoubleClickInAdvancedSearch");
				}
			}
		}

		/// <summary>
		/// Returns false without a model, separately from the analytics keys.
		/// </summary>
		[Export("shareUsageData")]
		public bool ShareUsageData
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShareUsageData;
			}
			set
			{
				if (baseOption.ShareUsageData != value)
				{
					WillChangeValue("shareUsageData");
					baseOption.ShareUsageData = value;
					DidChangeValue("shareUsageData");
					OnPropertyChanged("ShareUsageData");
				}
			}
		}

		/// <summary>
		/// A flag kept separate from the treeViewCloakedFolders string key.
		/// </summary>
		[Export("showCloakedFolders")]
		public bool ShowCloakedFolders
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowCloakedFolders;
			}
			set
			{
				if (baseOption.ShowCloakedFolders != value)
				{
					WillChangeValue("showCloakedFolders");
					baseOption.ShowCloakedFolders = value;
					DidChangeValue("showCloakedFolders");
					OnPropertyChanged("ShowCloakedFolders");
				}
			}
		}

		/// <summary>
		/// The show*SectionPane keys are independent flags.
		/// </summary>
		[Export("showDashboardSectionPane")]
		public bool ShowDashboardSectionPane
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowDashboardSectionPane;
			}
			set
			{
				if (baseOption.ShowDashboardSectionPane != value)
				{
					WillChangeValue("showDashboardSectionPane");
					baseOption.ShowDashboardSectionPane = value;
					DidChangeValue("showDashboardSectionPane");
					OnPropertyChanged("ShowDashboardSectionPane");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules.
		/// </summary>
		[Export("showDataSourceNameInTreeView")]
		public bool ShowDataSourceNameInTreeView
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowDataSourceNameInTreeView;
			}
			set
			{
				if (baseOption.ShowDataSourceNameInTreeView != value)
				{
					WillChangeValue("showDataSourceNameInTreeView");
					baseOption.ShowDataSourceNameInTreeView = value;
					DidChangeValue("showDataSourceNameInTreeView");
					OnPropertyChanged("ShowDataSourceNameInTreeView");
				}
			}
		}

		/// <summary>
		/// Separate from showDeprecatedEntry.
		/// </summary>
		[Export("showDeprecatedDataSource")]
		public bool ShowDeprecatedDataSource
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowDeprecatedDataSource;
			}
			set
			{
				if (baseOption.ShowDeprecatedDataSource != value)
				{
					WillChangeValue("showDeprecatedDataSource");
					baseOption.ShowDeprecatedDataSource = value;
					DidChangeValue("showDeprecatedDataSource");
					OnPropertyChanged("ShowDeprecatedDataSource");
				}
			}
		}

		/// <summary>
		/// Returns false with no model.
		/// </summary>
		[Export("showDeprecatedEntry")]
		public bool ShowDeprecatedEntry
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowDeprecatedEntry;
			}
			set
			{
				if (baseOption.ShowDeprecatedEntry != value)
				{
					WillChangeValue("showDeprecatedEntry");
					baseOption.ShowDeprecatedEntry = value;
					DidChangeValue("showDeprecatedEntry");
					OnPropertyChanged("ShowDeprecatedEntry");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("showRepositoryImageInTreeView")]
		public bool ShowRepositoryImageInTreeView
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowRepositoryImageInTreeView;
			}
			set
			{
				if (baseOption.ShowRepositoryImageInTreeView != value)
				{
					WillChangeValue("showRepositoryImageInTreeView");
					baseOption.ShowRepositoryImageInTreeView = value;
					DidChangeValue("showRepositoryImageInTreeView");
					OnPropertyChanged("ShowRepositoryImageInTreeView");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("showSessionSectionPane")]
		public bool ShowSessionSectionPane
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowSessionSectionPane;
			}
			set
			{
				if (baseOption.ShowSessionSectionPane != value)
				{
					WillChangeValue("showSessionSectionPane");
					baseOption.ShowSessionSectionPane = value;
					DidChangeValue("showSessionSectionPane");
					OnPropertyChanged("ShowSessionSectionPane");
				}
			}
		}

		/// <summary>
		/// Separate from the disableAIAssistant key, which has its own storage.
		/// </summary>
		[Export("showAIAssistantSectionPane")]
		public bool ShowAIAssistantSectionPane
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowAIAssistantSectionPane;
			}
			set
			{
				if (baseOption.ShowAIAssistantSectionPane != value)
				{
					WillChangeValue("showAIAssistantSectionPane");
					baseOption.ShowAIAssistantSectionPane = value;
					DidChangeValue("showAIAssistantSectionPane");
					OnPropertyChanged("ShowAIAssistantSectionPane");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("showStatusBar")]
		public bool ShowStatusBar
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowStatusBar;
			}
			set
			{
				if (baseOption.ShowStatusBar != value)
				{
					WillChangeValue("showStatusBar");
					baseOption.ShowStatusBar = value;
					DidChangeValue("showStatusBar");
					OnPropertyChanged("ShowStatusBar");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("showTopSectionPane")]
		public bool ShowTopSectionPane
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowTopSectionPane;
			}
			set
			{
				if (baseOption.ShowTopSectionPane != value)
				{
					WillChangeValue("showTopSectionPane");
					baseOption.ShowTopSectionPane = value;
					DidChangeValue("showTopSectionPane");
					OnPropertyChanged("ShowTopSectionPane");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules.
		/// </summary>
		[Export("showTreeViewGroupLast")]
		public bool ShowTreeViewGroupLast
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowTreeViewGroupLast;
			}
			set
			{
				if (baseOption.ShowTreeViewGroupLast != value)
				{
					WillChangeValue("showTreeViewGroupLast");
					baseOption.ShowTreeViewGroupLast = value;
					DidChangeValue("showTreeViewGroupLast");
					OnPropertyChanged("ShowTreeViewGroupLast");
				}
			}
		}

		/// <summary>
		/// Exported with a lower-case s followed by "SHKeyGenerator…", matching the first-letter
		/// rule applied to SSHKeyGenerator.
		/// </summary>
		[Export("sSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard")]
		public bool SSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard
		{
			// Returns false with no model. Reads and writes touch only this key.
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.SSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard;
			}
			set
			{
				if (baseOption.SSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard != value)
				{
					WillChangeValue("sSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard");
					baseOption.SSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard = value;
					DidChangeValue("sSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard");
					OnPropertyChanged("SSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard");
				}
			}
		}

		/// <summary>
		/// The comment text is stored verbatim, with the null/empty string rules.
		/// </summary>
		[Export("sSHKeyGeneratorComment")]
		public string SSHKeyGeneratorComment
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.SSHKeyGeneratorComment == null)
					return string.Empty;

				return baseOption.SSHKeyGeneratorComment;
			}
			set
			{
				if (baseOption.SSHKeyGeneratorComment != value)
				{
					WillChangeValue("sSHKeyGeneratorComment");
					baseOption.SSHKeyGeneratorComment = value;
					DidChangeValue("sSHKeyGeneratorComment");
					OnPropertyChanged("SSHKeyGeneratorComment");
				}
			}
		}

		/// <summary>
		/// An integer key length stored as given. The exported key is
		/// "sSHKeyGeneratorECDSAKeyLengths".
		/// </summary>
		[Export("sSHKeyGeneratorECDSAKeyLengths")]
		public int SSHKeyGeneratorECDSAKeyLengths
		{
			// Returns 0 without a model. The integer is not checked against any set of lengths.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.SSHKeyGeneratorECDSAKeyLengths;
			}
			// Trace: stored 256, value 384 notifies "sSHKeyGeneratorECDSAKeyLengths". Writing 384
			// again sends nothing.
			set
			{
				if (baseOption.SSHKeyGeneratorECDSAKeyLengths != value)
				{
					WillChangeValue("sSHKeyGeneratorECDSAKeyLengths");
					baseOption.SSHKeyGeneratorECDSAKeyLengths = value;
					DidChangeValue("sSHKeyGeneratorECDSAKeyLengths");
					OnPropertyChanged("SSHKeyGeneratorECDSAKeyLengths");
				}
			}
		}

		/// <summary>
		/// The round count is returned as stored, 0 with no model.
		/// </summary>
		[Export("sSHKeyGeneratorRounds")]
		public int SSHKeyGeneratorRounds
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.SSHKeyGeneratorRounds;
			}
			set
			{
				if (baseOption.SSHKeyGeneratorRounds != value)
				{
					WillChangeValue("sSHKeyGeneratorRounds");
					baseOption.SSHKeyGeneratorRounds = value;
					DidChangeValue("sSHKeyGeneratorRounds");
					OnPropertyChanged("SSHKeyGeneratorRounds");
				}
			}
		}

		/// <summary>
		/// Exported as "sSHKeyGeneratorRSAKeyLengths". The value is not checked against any list of
		/// lengths here.
		/// </summary>
		[Export("sSHKeyGeneratorRSAKeyLengths")]
		public int SSHKeyGeneratorRSAKeyLengths
		{
			// Returns 0 when baseOption is null.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.SSHKeyGeneratorRSAKeyLengths;
			}
			set
			{
				if (baseOption.SSHKeyGeneratorRSAKeyLengths != value)
				{
					WillChangeValue("sSHKeyGeneratorRSAKeyLengths");
					baseOption.SSHKeyGeneratorRSAKeyLengths = value;
					DidChangeValue("sSHKeyGeneratorRSAKeyLengths");
					OnPropertyChanged("SSHKeyGeneratorRSAKeyLengths");
				}
			}
		}

		/// <summary>
		/// An integer delay passed through unchanged.
		/// </summary>
		[Export("startupDelay")]
		public int StartupDelay
		{
			// Returns 0 without a model, the same as a stored delay of 0.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.StartupDelay;
			}
			// Trace: stored 0, value 5 notifies. Negative values are stored as given.
			set
			{
				if (baseOption.StartupDelay != value)
				{
					WillChangeValue("startupDelay");
					baseOption.StartupDelay = value;
					DidChangeValue("startupDelay");
					OnPropertyChanged("StartupDelay");
				}
			}
		}

		/// <summary>
		/// The string is returned verbatim. The model does not split it into folder entries.
		/// </summary>
		[Export("treeViewCloakedFolders")]
		public string TreeViewCloakedFolders
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.TreeViewCloakedFolders == null)
					return string.Empty;

				return baseOption.TreeViewCloakedFolders;
			}
			set
			{
				if (baseOption.TreeViewCloakedFolders != value)
				{
					WillChangeValue("treeViewCloakedFolders");
					baseOption.TreeViewCloakedFolders = value;
					DidChangeValue("treeViewCloakedFolders");
					OnPropertyChanged("TreeViewCloakedFolders");
				}
			}
		}

		/// <summary>
		/// The treeViewHide keys are independent flags.
		/// </summary>
		[Export("treeViewHideArchivedEntries")]
		public bool TreeViewHideArchivedEntries
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.TreeViewHideArchivedEntries;
			}
			set
			{
				if (baseOption.TreeViewHideArchivedEntries != value)
				{
					WillChangeValue("treeViewHideArchivedEntries");
					baseOption.TreeViewHideArchivedEntries = value;
					DidChangeValue("treeViewHideArchivedEntries");
					OnPropertyChanged("TreeViewHideArchivedEntries");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("treeViewHideDisabledEntries")]
		public bool TreeViewHideDisabledEntries
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.TreeViewHideDisabledEntries;
			}
			set
			{
				if (baseOption.TreeViewHideDisabledEntries != value)
				{
					WillChangeValue("treeViewHideDisabledEntries");
					baseOption.TreeViewHideDisabledEntries = value;
					DidChangeValue("treeViewHideDisabledEntries");
					OnPropertyChanged("TreeViewHideDisabledEntries");
				}
			}
		}

		/// <summary>
		/// Separate from excludeExpired above.
		/// </summary>
		[Export("treeViewHideExpiredEntries")]
		public bool TreeViewHideExpiredEntries
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.TreeViewHideExpiredEntries;
			}
			set
			{
				if (baseOption.TreeViewHideExpiredEntries != value)
				{
					WillChangeValue("treeViewHideExpiredEntries");
					baseOption.TreeViewHideExpiredEntries = value;
					DidChangeValue("treeViewHideExpiredEntries");
					OnPropertyChanged("TreeViewHideExpiredEntries");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("useDefaultSort")]
		public bool UseDefaultSort
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.UseDefaultSort;
			}
			set
			{
				if (baseOption.UseDefaultSort != value)
				{
					WillChangeValue("useDefaultSort");
					baseOption.UseDefaultSort = value;
					DidChangeValue("useDefaultSort");
					OnPropertyChanged("UseDefaultSort");
				}
			}
		}

		/// <summary>
		/// A stored flag only. This class opens no browser.
		/// </summary>
		[Export("useEmbeddedBrowserForLogin")]
		public bool UseEmbeddedBrowserForLogin
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.UseEmbeddedBrowserForLogin;
			}
			set
			{
				if (baseOption.UseEmbeddedBrowserForLogin != value)
				{
					WillChangeValue("useEmbeddedBrowserForLogin");
					baseOption.UseEmbeddedBrowserForLogin = value;
					DidChangeValue("useEmbeddedBrowserForLogin");
					OnPropertyChanged("UseEmbeddedBrowserForLogin");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules.
		/// </summary>
		[Export("useLucidAuthCodeFlow")]
		public bool UseLucidAuthCodeFlow
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.UseLucidAuthCodeFlow;
			}
			set
			{
				if (baseOption.UseLucidAuthCodeFlow != value)
				{
					WillChangeValue("useLucidAuthCodeFlow");
					baseOption.UseLucidAuthCodeFlow = value;
					DidChangeValue("useLucidAuthCodeFlow");
					OnPropertyChanged("UseLucidAuthCodeFlow");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("useOldEditContextMenu")]
		public bool UseOldEditContextMenu
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.UseOldEditContextMenu;
			}
			set
			{
				if (baseOption.UseOldEditContextMenu != value)
				{
					WillChangeValue("useOldEditContextMenu");
					baseOption.UseOldEditContextMenu = value;
					DidChangeValue("useOldEditContextMenu");
					OnPropertyChanged("UseOldEditContextMenu");
				}
			}
		}

		/// <summary>
		/// An integer returned as stored, with no range applied.
		/// </summary>
		[Export("videoQuality")]
		public int VideoQuality
		{
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.VideoQuality;
			}
			set
			{
				if (baseOption.VideoQuality != value)
				{
					WillChangeValue("videoQuality");
					baseOption.VideoQuality = value;
					DidChangeValue("videoQuality");
					OnPropertyChanged("VideoQuality");
				}
			}
		}

		/// <summary>
		/// Separate from wakeOnLanAutoCloseMessageSeconds. Turning the flag off leaves the seconds
		/// value untouched.
		/// </summary>
		[Export("wakeOnLanAutoCloseMessage")]
		public bool WakeOnLanAutoCloseMessage
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.WakeOnLanAutoCloseMessage;
			}
			set
			{
				if (baseOption.WakeOnLanAutoCloseMessage != value)
				{
					WillChangeValue("wakeOnLanAutoCloseMessage");
					baseOption.WakeOnLanAutoCloseMessage = value;
					DidChangeValue("wakeOnLanAutoCloseMessage");
					OnPropertyChanged("WakeOnLanAutoCloseMessage");
				}
			}
		}

		/// <summary>
		/// Seconds value paired with the WakeOnLanAutoCloseMessage flag. The two are stored and
		/// notified independently.
		/// </summary>
		[Export("wakeOnLanAutoCloseMessageSeconds")]
		public int WakeOnLanAutoCloseMessageSeconds
		{
			// Returns 0 without a model.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.WakeOnLanAutoCloseMessageSeconds;
			}
			set
			{
				if (baseOption.WakeOnLanAutoCloseMessageSeconds != value)
				{
					WillChangeValue("wakeOnLanAutoCloseMessageSeconds");
					baseOption.WakeOnLanAutoCloseMessageSeconds = value;
					DidChangeValue("wakeOnLanAutoCloseMessageSeconds");
					OnPropertyChanged("WakeOnLanAutoCloseMessageSeconds");
				}
			}
		}

		/// <summary>
		/// Exported as "wakeOnLANBroadcastIPAddress", which keeps LAN in capitals. The neighbouring
		/// "wakeOnLanPort" uses "Lan", so the two keys differ in case.
		/// </summary>
		[Export("wakeOnLANBroadcastIPAddress")]
		public string WakeOnLANBroadcastIPAddress
		{
			// Returns null with no model and "" when unset. The text is not parsed as an address.
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.WakeOnLANBroadcastIPAddress == null)
					return string.Empty;

				return baseOption.WakeOnLANBroadcastIPAddress;
			}
			set
			{
				if (baseOption.WakeOnLANBroadcastIPAddress != value)
				{
					WillChangeValue("wakeOnLANBroadcastIPAddress");
					baseOption.WakeOnLANBroadcastIPAddress = value;
					DidChangeValue("wakeOnLANBroadcastIPAddress");
					OnPropertyChanged("WakeOnLANBroadcastIPAddress");
				}
			}
		}

		/// <summary>
		/// An integer port stored as given. No range is applied in this model.
		/// </summary>
		[Export("wakeOnLanPort")]
		public int WakeOnLanPort
		{
			// Returns 0 without a model, the same as a stored port of 0.
			get
			{

				if (baseOption == null)
					return 0;

				return baseOption.WakeOnLanPort;
			}
			// Trace: stored 9, value 7 notifies "wakeOnLanPort". Values above 65535 are not
			// rejected here.
			set
			{
				if (baseOption.WakeOnLanPort != value)
				{
					WillChangeValue("wakeOnLanPort");
					baseOption.WakeOnLanPort = value;
					DidChangeValue("wakeOnLanPort");
					OnPropertyChanged("WakeOnLanPort");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("zohoVaultKeepSessionActive")]
		public bool ZohoVaultKeepSessionActive
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ZohoVaultKeepSessionActive;
			}
			set
			{
				if (baseOption.ZohoVaultKeepSessionActive != value)
				{
					WillChangeValue("zohoVaultKeepSessionActive");
					baseOption.ZohoVaultKeepSessionActive = value;
					DidChangeValue("zohoVaultKeepSessionActive");
					OnPropertyChanged("ZohoVaultKeepSessionActive");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("logConnectionDateFilterGetAll")]
		public bool LogConnectionDateFilterGetAll
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.LogConnectionDateFilterGetAll;
			}
			set
			{
				if (baseOption.LogConnectionDateFilterGetAll != value)
				{
					WillChangeValue("logConnectionDateFilterGetAll");
					baseOption.LogConnectionDateFilterGetAll = value;
					DidChangeValue("logConnectionDateFilterGetAll");
					OnPropertyChanged("LogConnectionDateFilterGetAll");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("showLiveSession")]
		public bool ShowLiveSession
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowLiveSession;
			}
			set
			{
				if (baseOption.ShowLiveSession != value)
				{
					WillChangeValue("showLiveSession");
					baseOption.ShowLiveSession = value;
					DidChangeValue("showLiveSession");
					OnPropertyChanged("ShowLiveSession");
				}
			}
		}

		/// <summary>
		/// A path stored as text, compared case-sensitively, with no existence check.
		/// </summary>
		[Export("applicationLogPath")]
		public string ApplicationLogPath
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.ApplicationLogPath == null)
					return string.Empty;

				return baseOption.ApplicationLogPath;
			}
			set
			{
				if (baseOption.ApplicationLogPath != value)
				{
					WillChangeValue("applicationLogPath");
					baseOption.ApplicationLogPath = value;
					DidChangeValue("applicationLogPath");
					OnPropertyChanged("ApplicationLogPath");
				}
			}
		}

		/// <summary>
		/// Separate from temporaryFolderPath. Changing one does not notify the other.
		/// </summary>
		[Export("temporaryScriptFolderPath")]
		public string TemporaryScriptFolderPath
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.TemporaryScriptFolderPath == null)
					return string.Empty;

				return baseOption.TemporaryScriptFolderPath;
			}
			set
			{
				if (baseOption.TemporaryScriptFolderPath != value)
				{
					WillChangeValue("temporaryScriptFolderPath");
					baseOption.TemporaryScriptFolderPath = value;
					DidChangeValue("temporaryScriptFolderPath");
					OnPropertyChanged("TemporaryScriptFolderPath");
				}
			}
		}

		/// <summary>
		/// Follows the string rules, stored verbatim.
		/// </summary>
		[Export("temporaryFolderPath")]
		public string TemporaryFolderPath
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.TemporaryFolderPath == null)
					return string.Empty;

				return baseOption.TemporaryFolderPath;
			}
			set
			{
				if (baseOption.TemporaryFolderPath != value)
				{
					WillChangeValue("temporaryFolderPath");
					baseOption.TemporaryFolderPath = value;
					DidChangeValue("temporaryFolderPath");
					OnPropertyChanged("TemporaryFolderPath");
				}
			}
		}

		/// <summary>
		/// The key keeps "CLI" in capitals. The path is stored as given.
		/// </summary>
		[Export("cyteniaCLIPath")]
		public string CyteniaCLIPath
		{
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.CyteniaCLIPath == null)
					return string.Empty;

				return baseOption.CyteniaCLIPath;
			}
			set
			{
				if (baseOption.CyteniaCLIPath != value)
				{
					WillChangeValue("cyteniaCLIPath");
					baseOption.CyteniaCLIPath = value;
					DidChangeValue("cyteniaCLIPath");
					OnPropertyChanged("CyteniaCLIPath");
				}
			}
		}

		/// <summary>
		/// A boolean with default false.
		/// </summary>
		[Export("disableBackgroundRefresh")]
		public bool DisableBackgroundRefresh
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableBackgroundRefresh;
			}
			set
			{
				if (baseOption.DisableBackgroundRefresh != value)
				{
					WillChangeValue("disableBackgroundRefresh");
					baseOption.DisableBackgroundRefresh = value;
					DidChangeValue("disableBackgroundRefresh");
					OnPropertyChanged("DisableBackgroundRefresh");
				}
			}
		}

		/// <summary>
		/// An independent flag.
		/// </summary>
		[Export("disablePortableLicenses")]
		public bool DisablePortableLicenses
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisablePortableLicenses;
			}
			set
			{
				if (baseOption.DisablePortableLicenses != value)
				{
					WillChangeValue("disablePortableLicenses");
					baseOption.DisablePortableLicenses = value;
					DidChangeValue("disablePortableLicenses");
					OnPropertyChanged("DisablePortableLicenses");
				}
			}
		}

		/// <summary>
		/// The long key is copied verbatim into the switch.
		/// </summary>
		[Export("disableReadOnlyModeFromMajorVersionMismatch")]
		public bool DisableReadOnlyModeFromMajorVersionMismatch
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.DisableReadOnlyModeFromMajorVersionMismatch;
			}
			set
			{
				if (baseOption.DisableReadOnlyModeFromMajorVersionMismatch != value)
				{
					WillChangeValue("disableReadOnlyModeFromMajorVersionMismatch");
					baseOption.DisableReadOnlyModeFromMajorVersionMismatch = value;
					DidChangeValue("disableReadOnlyModeFromMajorVersionMismatch");
					OnPropertyChanged("DisableReadOnlyModeFromMajorVersionMismatch");
				}
			}
		}

		/// <summary>
		/// Separate from userVaultMoveProtectionDisabler.
		/// </summary>
		[Export("globalVaultMoveProtectionDisabler")]
		public bool GlobalVaultMoveProtectionDisabler
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.GlobalVaultMoveProtectionDisabler;
			}
			set
			{
				if (baseOption.GlobalVaultMoveProtectionDisabler != value)
				{
					WillChangeValue("globalVaultMoveProtectionDisabler");
					baseOption.GlobalVaultMoveProtectionDisabler = value;
					DidChangeValue("globalVaultMoveProtectionDisabler");
					OnPropertyChanged("GlobalVaultMoveProtectionDisabler");
				}
			}
		}

		/// <summary>
		/// A stored flag only. No variables are resolved in this model.
		/// </summary>
		[Export("resolveUnixEnvironmentVariables")]
		public bool ResolveUnixEnvironmentVariables
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ResolveUnixEnvironmentVariables;
			}
			set
			{
				if (baseOption.ResolveUnixEnvironmentVariables != value)
				{
					WillChangeValue("resolveUnixEnvironmentVariables");
					baseOption.ResolveUnixEnvironmentVariables = value;
					DidChangeValue("resolveUnixEnvironmentVariables");
					OnPropertyChanged("ResolveUnixEnvironmentVariables");
				}
			}
		}

		/// <summary>
		/// Returns false without a model.
		/// </summary>
		[Export("showRootDashboardSaveAs")]
		public bool ShowRootDashboardSaveAs
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.ShowRootDashboardSaveAs;
			}
			set
			{
				if (baseOption.ShowRootDashboardSaveAs != value)
				{
					WillChangeValue("showRootDashboardSaveAs");
					baseOption.ShowRootDashboardSaveAs = value;
					DidChangeValue("showRootDashboardSaveAs");
					OnPropertyChanged("ShowRootDashboardSaveAs");
				}
			}
		}

		/// <summary>
		/// A boolean with shared rules.
		/// </summary>
		[Export("useQuotingDaldevelNetForLicenseValidation")]
		public bool UseQuotingDaldevelNetForLicenseValidation
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.UseQuotingDaldevelNetForLicenseValidation;
			}
			set
			{
				if (baseOption.UseQuotingDaldevelNetForLicenseValidation != value)
				{
					WillChangeValue("useQuotingDaldevelNetForLicenseValidation");
					baseOption.UseQuotingDaldevelNetForLicenseValidation = value;
					DidChangeValue("useQuotingDaldevelNetForLicenseValidation");
					OnPropertyChanged("UseQuotingDaldevelNetForLicenseValidation");
				}
			}
		}

		/// <summary>
		/// An independent flag, separate from the global vault key.
		/// </summary>
		[Export("userVaultMoveProtectionDisabler")]
		public bool UserVaultMoveProtectionDisabler
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.UserVaultMoveProtectionDisabler;
			}
			set
			{
				if (baseOption.UserVaultMoveProtectionDisabler != value)
				{
					WillChangeValue("userVaultMoveProtectionDisabler");
					baseOption.UserVaultMoveProtectionDisabler = value;
					DidChangeValue("userVaultMoveProtectionDisabler");
					OnPropertyChanged("UserVaultMoveProtectionDisabler");
				}
			}
		}

		/// <summary>
		/// Stored and notified like any other string setting. Observers of this key receive the new
		/// value through key-value observing like every other key.
		/// </summary>
		[Export("daldevelAccountApplicationPassword")]
		public string DaldevelAccountApplicationPassword
		{
			// The getter returns the stored text itself. Any binding or observer of this key
			// receives it as a plain string.
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.DaldevelAccountApplicationPassword == null)
					return string.Empty;

				return baseOption.DaldevelAccountApplicationPassword;
			}
			// Trace: stored "" and value null differ, so clearing with null notifies. The next
			// read still returns "".
			set
			{
				if (baseOption.DaldevelAccountApplicationPassword != value)
				{
					WillChangeValue("daldevelAccountApplicationPassword");
					baseOption.DaldevelAccountApplicationPassword = value;
					DidChangeValue("daldevelAccountApplicationPassword");
					OnPropertyChanged("DaldevelAccountApplicationPassword");
				}
			}
		}

		/// <summary>
		/// Follows the same string rules: null without a model, empty when unset.
		/// </summary>
		[Export("offlineSafePassword")]
		public string OfflineSafePassword
		{
			// With a model attached, the stored string is returned unchanged.
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.OfflineSafePassword == null)
					return string.Empty;

				return baseOption.OfflineSafePassword;
			}
			// An ordinal comparison: a value equal to the stored text sends nothing.
			set
			{
				if (baseOption.OfflineSafePassword != value)
				{
					WillChangeValue("offlineSafePassword");
					baseOption.OfflineSafePassword = value;
					DidChangeValue("offlineSafePassword");
					OnPropertyChanged("OfflineSafePassword");
				}
			}
		}

		/// <summary>
		/// Same behaviour as the other string keys, with manual notification only.
		/// </summary>
		[Export("safeDaldevelAccountApplicationPassword")]
		public string SafeDaldevelAccountApplicationPassword
		{
			// Returns null without a model and "" when unset.
			get
			{

				if (baseOption == null)
					return null;

				if (baseOption.SafeDaldevelAccountApplicationPassword == null)
					return string.Empty;

				return baseOption.SafeDaldevelAccountApplicationPassword;
			}
			set
			{
				if (baseOption.SafeDaldevelAccountApplicationPassword != value)
				{
					WillChangeValue("safeDaldevelAccountApplicationPassword");
					baseOption.SafeDaldevelAccountApplicationPassword = value;
					DidChangeValue("safeDaldevelAccountApplicationPassword");
					OnPropertyChanged("SafeDaldevelAccountApplicationPassword");
				}
			}
		}

		/// <summary>
		/// A boolean with default false. It is only stored and notified, and no compression happens
		/// here.
		/// </summary>
		[Export("useZipCryptoCompression")]
		public bool UseZipCryptoCompression
		{
			get
			{

				if (baseOption == null)
					return false;

				return baseOption.UseZipCryptoCompression;
			}
			set
			{
				if (baseOption.UseZipCryptoCompression != value)
				{
					WillChangeValue("useZipCryptoCompression");
					baseOption.UseZipCryptoCompression = value;
					DidChangeValue("useZipCryptoCompression");
					OnPropertyChanged("UseZipCryptoCompression");
				}
			}
		}

		/// <summary>
		/// Tells Foundation which keys get automatic change notification. For every key listed
		/// below this returns false, so Foundation does not wrap the setter with its own will/did
		/// calls. The setters above send WillChangeValue and DidChangeValue themselves. If a listed
		/// key returned true, observers would get each change twice. If a setter lost its manual
		/// calls, observers would get nothing.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// The optional exclusion list is checked before the switch. A key in it returns false
			// even when the switch does not list it. While the array is null this check is skipped
			// and only the switch decides.
			if (KeysIgnoringAutoNotification != null && Array.IndexOf(KeysIgnoringAutoNotification, key) >= 0)
				return false;

			// Each case string must match an Export name above, character for character, including
			// the lower-cased first letter. A new property needs its key added here, or it falls
			// through to true and picks up automatic notification on top of its manual calls.
			switch (key)
			{
				// A null key matches no case and reaches the final return true. C# rejects
				// duplicate case labels, so each key can appear only once in this group.
				case "currentLanguage":
				// Every label falls through to one shared return false, so the order of the cases
				// has no effect on the result.
				case "agentConnectionTimeOut":
				case "allowMultiInstance":
				case "repositoryIncludeDescriptionInFilterResult":
				case "allowMultipleConnectionPerSession":
				case "allowNonUpgradedDataSource":
				case "allowOpenPromptForCredentials":
				case "allowSpecialOpenInDashboard":
				case "allowSwitchDisplayOpenInDashboard":
				case "applicationPasswordEncrypt":
				case "autoFocusTabOnItemSelect":
				case "automaticallyOpenFileLocationAfterSessionRecording":
				case "autoRefreshHyperVVirtualMachines":
				case "autoRefreshTodo":
				case "batchOpenWaitInterval":
				case "caseSensitiveFilter":
				case "checkForUpdateAtStartup":
				// This string key's case sits among the boolean ones. The switch does not care
				// about the property type.
				case "checkForUpdateVersionToSkip":
				case "clearFilterOnOpenConnection":
				case "clearPasswordGeneratorAfter":
				case "collapseOnClearFilter":
				case "collapseSubConnectionsOnFilter":
				case "contextMenuIncludeMacrosScriptsTools":
				case "contextMenuIncludeParametersAdvanced":
				case "contextMenuIncludeParametersDisplay":
				case "contextMenuIncludeParametersTemplate":
				case "contextMenuIncludeSessions":
				case "customInstallerUseNewConfiguration":
				case "customRegex":
				case "cyberArkKeepAuthenticatedSessionsAlive":
				case "debugLevel":
				case "debugRegistration":
				case "defaultCertificateCommonName":
				case "defaultMailToBody":
				case "defaultMailToSubject":
				case "defaultMD5Hash":
				case "defaultOpenEmbedded":
				case "defaultPlayList":
				case "defaultSaveAsDocumentPath":
				case "defaultScreenShotFolder":
				case "daldevelAccountConnectionTimeout":
				case "daldevelAccountUsername":
				case "disableAllGravatar":
				case "disableAIAssistant":
				case "disableAnalytics":
				case "disableAutoFocusRDMAfterLogin":
				case "disableAutoUpdate":
				case "disableDragAndDrop":
				case "disableHttpLinker":
				case "disableHttpLinkerPrivateVault":
				case "disableLicensesWarnings":
				case "disableMultiThreadLoading":
				case "disableOAuthContextSharing":
				case "disableOfflineMultiThread":
				case "disablePwnedCheck":
				case "disableResilientDatabaseConnectionHandling":
				case "disableSendingAnalytics":
				case "disableStackTrace":
				case "disableTimedCaches":
				case "disableUserGravatar":
				case "dontExpandFoldersInPromptForCredentials":
				case "dontShowSubscriptionExpired":
				case "dontShowVaultContentTypeSelection":
				case "duplicateEntryStartAtFormat":
				case "duplicateEntrySuffix":
				case "embedDatasourceWebInterface":
				case "embedSecureNoteInDashboard":
				case "enableApplicationTools":
				case "enableBalloonNotifications":
				case "enableChatNotifications":
				case "enableDaldevelTerminalLogging":
				case "enableOfflineReadWriteLocks":
				case "errorCompany":
				case "errorEmail":
				case "errorIncludeApplicationLogs":
				case "errorIncludeDiagnostic":
				case "errorIncludeProfilerLogs":
				case "errorName":
				case "excludeArchived":
				case "excludeDisabled":
				case "excludeExpired":
				case "filterIgnoreDiacriticalMarks":
				case "filterMaxItem":
				case "filterResolveVariables":
				case "filterShowOnlyOpenedSessions":
				case "fuzzySearchEnabled":
				case "favoriteConnectionTypes":
				case "forceUpdate":
				case "googleAuthenticatorAccountNameOverride":
				case "hideLastOpenedPlayListInPlayListManagement":
				// These two keys start with lower-case a followed by capital I, matching their
				// Export attributes exactly.
				case "aIApiKeyFingerprint":
				case "aITranslationLanguages":
				case "hideLoadingDataSourcesProgressBar":
				case "hideMacroScriptToolNode":
				case "ignoreApplicationCertificateErrors":
				case "ignoreFilterInFavoriteTab":
				case "ignorePowerShellScriptErrorsInSessionEvents":
				case "includeAddressInFilter":
				case "includeAllVaultsInFilter":
				case "includeAlternateHostInFilter":
				case "includeCellInFilter":
				case "includeCityInFilter":
				case "includeCompanyInFilter":
				case "includeContactNameInFilter":
				case "includeContactReferenceInFilter":
				case "includeContactsInFilter":
				case "includeCountryInFilter":
				case "includeCredentialsInFilter":
				case "includeCustomerNumberInFilter":
				case "includeCustomInFilter":
				case "includeDataEntryInFilter":
				case "includeDescriptionInFilter":
				case "includeDescriptionInFilterAllVaults":
				case "includeDocumentsInFilter":
				case "includeDomainInFilter":
				case "includeEmailInFilter":
				case "includeEmptyFolders":
				case "includeExpiredEntryInReport":
				case "includeExpiredPassportInReport":
				case "includeExpiredSoftwareRenewalInReport":
				case "includeExpiredWarrantyInReport":
				case "includeExpiringEntryInReport":
				case "includeExpiringPassportInReport":
				case "includeExpiringSoftwareRenewalInReport":
				case "includeExpiringWarrantyInReport":
				case "includeFaxInFilter":
				case "includeGroupContentInFilter":
				case "includeGroupInFilter":
				case "includeHostFromPasswordList":
				case "includeHostInFilter":
				case "includeInformationDomainInFilter":
				case "includeInformationIPInFilter":
				case "includeInformationNotesInFilter":
				case "includeInformationSiteInFilter":
				case "includeInformationSoftwareInFilter":
				case "includeInformationVersionInFilter":
				case "includeKeywordInFilter":
				case "includeMACAddressInFilter":
				case "includeManufacturerInFilter":
				case "includeModelInformationInFilter":
				case "includeNetworkNeighborhoodInSelectComputer":
				case "includeOnlyFavoriteOnlyInFilter":
				case "includePhoneInFilter":
				case "includePortInFilter":
				case "includeReferencingItemsFilter":
				case "includeSerialInFilter":
				case "includeServiceTagInFilter":
				case "includeSessionsInFilter":
				case "includeSessionToolsInFilter":
				case "includeShortcutsInFilter":
				case "includeStateInFilter":
				case "includeStatusMessageInFilter":
				case "includeStatusMessageInReport":
				case "includeSubConnectionsInFilter":
				case "includeSubConnectionsOnlyInFilter":
				case "includeSyncInFilter":
				case "includeTabGroupInFilter":
				case "includeTypeInFilter":
				case "includeUrlInFilter":
				case "includeUrlInFilterAllVaults":
				case "includeUserNameInFilter":
				// "Username" here has a lower-case n, while includeUserNameInFilter above has a
				// capital N. The ordinal match needs each spelling as exported.
				case "includeUsernameInFilterAllVaults":
				case "includeVPNInFilter":
				case "includeWorkPhoneInFilter":
				case "includeZipCodeInFilter":
				case "keePassUseCustomCredentials":
				case "keepDaldevelAccountLoggedIn":
				case "lastCommentsCount":
				case "lastOpenedPlayList":
				case "loadSessionToolInSessions":
				case "loadSubConnectionInTreeView":
				case "lockApplicationWindowSize":
				case "mcpServerAutoStart":
				case "mcpServerAutoApproveClientOnNewConnection":
				case "mcpServerExcludeSensitiveData":
				// The selroVia spelling must match the Export attributes. An all-capital form
				// would fall through to true.
				case "selroViaMaxItem":
				case "selroViaPasswordPatternMaxItem":
				case "multiOpenConnectionWarning":
				case "multiOpenConnectionWarningCount":
				case "noInternetConnection":
				case "notificationDontShowExpiredAfter":
				case "notificationDontShowExpiredAfterCount":
				case "notificationExpiringDays":
				case "notificationExpiringPassportDays":
				case "notificationExpiringSoftwareRenewalDays":
				case "notificationExpiringWarrantyDays":
				case "notificationTodoDueDays":
				case "pingTimeout":
				case "playListConfirmationAtStartup":
				case "playListDisableCountWarningOnOpen":
				case "profilerLevel":
				case "promptForOfflineAccess":
				case "promptOnboardingOnStartUp":
				// These keys keep their capitals after the first letter, as in their Export
				// attributes.
				case "rDMOAutomaticSignIn":
				case "rDMOUserName":
				case "rDPCustomHeight":
				case "rDPCustomWidth":
				case "rDPLogOffWhenDisconnecting":
				case "rDPOpenPromptCredentialHandleByHost":
				case "rDPTcpAcknowledgementTimeout":
				case "viewBrowserSourceRoot":
				case "refreshBeforeEdit":
				case "reOpenLastDatasource":
				case "checkForServerAvailability":
				case "reloadAgentOnDataSourceVaultChange":
				case "ribbonExpanded":
				case "roboFormDevideId":
				case "selectedNewEntryItem":
				case "saveViewPasswordMaskPasswordState":
				case "searchBasedOnSelectionFilter":
				case "searchForSimilarCredentialsOnEmptyPrivateVaultSearchResult":
				case "quickConnectCloseDontAskAgain":
				case "quickSearchCloseAfterEdit":
				case "quickSearchCloseAfterOpen":
				case "quickSearchCloseAfterSelect":
				case "quickSearchLaunchOnEnter":
				case "quickSearchSearchDataSourceList":
				case "quickSearchSearchEmbeddedTabs":
				case "quickSearchSearchAllVaults":
				case "quickSearchSearchInGlobalVault":
				case "quickSearchSearchInUserVault":
				case "quickSearchSearchTools":
				case "quickSearchSearchVaultNames":
				case "quickSearchShowDetails":
				case "quickSearchUseSearchOperators":
				case "quickSearchMatchAnyTag":
				case "secretServerKeepOAuthContextWhenAlwaysAskPassword":
				case "secureNoteRenderHtmlInPlaintext":
				case "selectInNavigationPaneOnDoubleClickInAdvancedSearch":
				case "shareUsageData":
				case "showCloakedFolders":
				case "showDashboardSectionPane":
				case "showDataSourceNameInTreeView":
				case "showDeprecatedDataSource":
				case "showDeprecatedEntry":
				case "showRepositoryImageInTreeView":
				case "showSessionSectionPane":
				case "showAIAssistantSectionPane":
				case "showStatusBar":
				case "showTopSectionPane":
				case "showTreeViewGroupLast":
				// The sSH prefix here matches the SSHKeyGenerator Export attributes character for
				// character.
				case "sSHKeyGeneratorAutomaticallyCopyPublicKeyToClipboard":
				case "sSHKeyGeneratorComment":
				case "sSHKeyGeneratorECDSAKeyLengths":
				case "sSHKeyGeneratorRounds":
				case "sSHKeyGeneratorRSAKeyLengths":
				case "startupDelay":
				case "treeViewCloakedFolders":
				case "treeViewHideArchivedEntries":
				case "treeViewHideDisabledEntries":
				case "treeViewHideExpiredEntries":
				case "useDefaultSort":
				case "useEmbeddedBrowserForLogin":
				case "useLucidAuthCodeFlow":
				case "useOldEditContextMenu":
				case "videoQuality":
				case "wakeOnLanAutoCloseMessage":
				case "wakeOnLanAutoCloseMessageSeconds":
				// "wakeOnLAN" with capitals differs from "wakeOnLan" on the neighbouring lines.
				// Each case must match its own property's key.
				case "wakeOnLANBroadcastIPAddress":
				case "wakeOnLanPort":
				case "zohoVaultKeepSessionActive":
				case "logConnectionDateFilterGetAll":
				case "showLiveSession":
				case "applicationLogPath":
				case "temporaryScriptFolderPath":
				case "temporaryFolderPath":
				case "cyteniaCLIPath":
				case "disableBackgroundRefresh":
				case "disablePortableLicenses":
				case "disableReadOnlyModeFromMajorVersionMismatch":
				case "globalVaultMoveProtectionDisabler":
				case "resolveUnixEnvironmentVariables":
				case "showRootDashboardSaveAs":
				case "useQuotingDaldevelNetForLicenseValidation":
				case "userVaultMoveProtectionDisabler":
				case "daldevelAccountApplicationPassword":
				case "offlineSafePassword":
				case "safeDaldevelAccountApplicationPassword":
				// The last label of the group. Removing a property's case would turn on automatic
				// notification for that key if its property stayed.
				case "useZipCryptoCompression":
					// Every listed key shares this result: manual notification only.
					return false;

			}
			// Keys not listed above, including keys owned by subclasses or NSObject, keep the
			// default automatic notification.
			return true;
		}
	}
}
