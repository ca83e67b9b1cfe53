/*
 * Wraps a single ToolConnection business object in an NSObject so Cocoa key-value coding and
 * bindings can read and edit its fields through exported keys. The same edits are also reported to
 * managed listeners through a PropertyChanged event. Each settable property forwards to the
 * wrapped object. Its getter returns a default when nothing is wrapped, and its setter acts only
 * when the value really differs: it brackets the assignment with WillChangeValue and
 * DidChangeValue, then raises PropertyChanged. The static AutomaticallyNotifiesObserversForKey
 * switches off automatic observer notification for every key that has a setter, so changes are
 * announced only by those explicit calls. The key in each Export attribute, the strings passed to
 * WillChangeValue and DidChangeValue, and the switch cases must match exactly.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Foundation;
using AppKit;

namespace Client.Scaffolds
{
	public class ToolConnectionModel : NSObject
	{
		// Used for model notification
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged with the given name. Callers pass the PascalCase property name,
		/// such as "Host", while key-value observing uses the camel-case key, such as "host". With
		/// no subscribers nothing happens.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate into a local first means an unsubscribe on another thread
			// between the null check and the call cannot leave a null delegate to invoke.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				// The sender is this wrapper, not the wrapped ToolConnection, so listeners can
				// read the new value back through the same property they bind to.
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// The only store behind every property. Nothing is cached in the wrapper, so changes made
		/// directly on the ToolConnection show up on the next get, but they raise no notification.
		/// </summary>
		private Daldevel.RemoteDesktopManager.Business.ToolConnection m_Data;

		/// <summary>
		/// Xamarin.Mac calls an IntPtr constructor when it needs a managed wrapper for an existing
		/// native instance. Here the wrapper gets a fresh ToolConnection so that getters and
		/// setters have an object to work on.
		/// </summary>
		public ToolConnectionModel(IntPtr handle) : base(handle)
		{
			this.m_Data = new Daldevel.RemoteDesktopManager.Business.ToolConnection ();
		}

		/// <summary>
		/// Keeps the caller's reference rather than a copy, so every setter edits that same
		/// ToolConnection instance. Getters tolerate a null argument, but setters read m_Data
		/// before assigning, so they need a non-null object.
		/// </summary>
		public ToolConnectionModel (Daldevel.RemoteDesktopManager.Business.ToolConnection toolConnection)
		{
			this.m_Data = toolConnection;
		}

		/// <summary>
		/// Trace: with the stored value false, setting true calls
		/// WillChangeValue("allowBatchExecute"), assigns, calls DidChangeValue, then raises
		/// PropertyChanged("AllowBatchExecute"). Setting true a second time fails the comparison
		/// and does nothing.
		/// </summary>
		[Export("allowBatchExecute")]
		public bool AllowBatchExecute {
			get {
				// With no wrapped object the getter reports false instead of throwing, so bound
				// checkboxes show as unchecked.
				if (m_Data == null)
					return false;
				return this.m_Data.AllowBatchExecute;
			}
			set {
				// The comparison runs before any notification, so a control that pushes back the
				// value it just read does not trigger observers again.
				if (m_Data.AllowBatchExecute != value) {
					// WillChangeValue is called before the assignment so observers that ask for
					// the old value receive the prior setting. DidChangeValue then reports the new
					// one.
					WillChangeValue ("allowBatchExecute");
					this.m_Data.AllowBatchExecute = value;
					DidChangeValue ("allowBatchExecute");
					// The managed event fires last, after the native observers have already been
					// told.
					OnPropertyChanged("AllowBatchExecute");
				}
			}
		}

		/// <summary>
		/// Follows the same compare, notify, assign pattern. Its key is listed in the switch below,
		/// so the only notification comes from this setter.
		/// </summary>
		[Export("allowCredentialsToToolsAddOn")]
		public bool AllowCredentialsToToolsAddOn {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.AllowCredentialsToToolsAddOn;
			}
			set {
				if (m_Data.AllowCredentialsToToolsAddOn != value) {
					WillChangeValue ("allowCredentialsToToolsAddOn");
					this.m_Data.AllowCredentialsToToolsAddOn = value;
					DidChangeValue ("allowCredentialsToToolsAddOn");
					OnPropertyChanged("AllowCredentialsToToolsAddOn");
				}
			}
		}

		/// <summary>
		/// A bool key. It reads false when no object is wrapped, and it notifies only on an actual
		/// change.
		/// </summary>
		[Export("allowRunViaAgent")]
		public bool AllowRunViaAgent {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.AllowRunViaAgent;
			}
			set {
				if (m_Data.AllowRunViaAgent != value) {
					WillChangeValue ("allowRunViaAgent");
					this.m_Data.AllowRunViaAgent = value;
					DidChangeValue ("allowRunViaAgent");
					OnPropertyChanged("AllowRunViaAgent");
				}
			}
		}

		/// <summary>
		/// This key is read-only and absent from the switch, so it falls through to automatic
		/// notification. No code in this class calls WillChangeValue for it, so a change inside the
		/// wrapped object goes unannounced.
		/// </summary>
		[Export ("alwaysRequireHost")]
		public bool AlwaysRequireHost {
			get
			{
				if (m_Data == null)
					return false;
				return (m_Data.AlwaysRequireHost);
			}
		}

		/// <summary>
		/// Behaves like the other bool keys: it defaults to false without a wrapped object and
		/// notifies once per real change.
		/// </summary>
		[Export("autoHotKeyErrorStdOut")]
		public bool AutoHotKeyErrorStdOut {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.AutoHotKeyErrorStdOut;
			}
			set {
				if (m_Data.AutoHotKeyErrorStdOut != value) {
					WillChangeValue ("autoHotKeyErrorStdOut");
					this.m_Data.AutoHotKeyErrorStdOut = value;
					DidChangeValue ("autoHotKeyErrorStdOut");
					OnPropertyChanged("AutoHotKeyErrorStdOut");
				}
			}
		}

		/// <summary>
		/// The exported key begins with a lowercase letter, while the event name keeps the
		/// PascalCase property name. Both strings must be kept in step if this property is renamed.
		/// </summary>
		[Export("autoHotKeyForce")]
		public bool AutoHotKeyForce {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.AutoHotKeyForce;
			}
			set {
				if (m_Data.AutoHotKeyForce != value) {
					WillChangeValue ("autoHotKeyForce");
					this.m_Data.AutoHotKeyForce = value;
					DidChangeValue ("autoHotKeyForce");
					OnPropertyChanged("AutoHotKeyForce");
				}
			}
		}

		/// <summary>
		/// Uses the standard bool pattern. Its key must also appear in
		/// AutomaticallyNotifiesObserversForKey to keep manual notification only.
		/// </summary>
		[Export("autoHotKeyRestart")]
		public bool AutoHotKeyRestart {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.AutoHotKeyRestart;
			}
			set {
				if (m_Data.AutoHotKeyRestart != value) {
					WillChangeValue ("autoHotKeyRestart");
					this.m_Data.AutoHotKeyRestart = value;
					DidChangeValue ("autoHotKeyRestart");
					OnPropertyChanged("AutoHotKeyRestart");
				}
			}
		}

		/// <summary>
		/// Setting the current value again is a no-op: there is no assignment and no notification.
		/// </summary>
		[Export("automaticallyOpenTargetConnection")]
		public bool AutomaticallyOpenTargetConnection {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.AutomaticallyOpenTargetConnection;
			}
			set {
				if (m_Data.AutomaticallyOpenTargetConnection != value) {
					WillChangeValue ("automaticallyOpenTargetConnection");
					this.m_Data.AutomaticallyOpenTargetConnection = value;
					DidChangeValue ("automaticallyOpenTargetConnection");
					OnPropertyChanged("AutomaticallyOpenTargetConnection");
				}
			}
		}

		/// <summary>
		/// A bool forwarded directly to the wrapped object's field of the same name.
		/// </summary>
		[Export("availableInDashboard")]
		public bool AvailableInDashboard {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.AvailableInDashboard;
			}
			set {
				if (m_Data.AvailableInDashboard != value) {
					WillChangeValue ("availableInDashboard");
					this.m_Data.AvailableInDashboard = value;
					DidChangeValue ("availableInDashboard");
					OnPropertyChanged("AvailableInDashboard");
				}
			}
		}

		/// <summary>
		/// Follows the bool pattern, listed in the switch under
		/// "closeTargetConnectionAfterExecution".
		/// </summary>
		[Export("closeTargetConnectionAfterExecution")]
		public bool CloseTargetConnectionAfterExecution {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.CloseTargetConnectionAfterExecution;
			}
			set {
				if (m_Data.CloseTargetConnectionAfterExecution != value) {
					WillChangeValue ("closeTargetConnectionAfterExecution");
					this.m_Data.CloseTargetConnectionAfterExecution = value;
					DidChangeValue ("closeTargetConnectionAfterExecution");
					OnPropertyChanged("CloseTargetConnectionAfterExecution");
				}
			}
		}

		/// <summary>
		/// The string getter has three outcomes. It returns null when nothing is wrapped, an empty
		/// string when the wrapped field is null, and the stored text otherwise. So a bound text
		/// field shows blank rather than nil once an object exists.
		/// </summary>
		[Export("connectionSubType")]
		public string ConnectionSubType {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.ConnectionSubType == null)
					return string.Empty;
				return this.m_Data.ConnectionSubType;
			}
			set {
				// C# string != compares by value. Trace: with null stored, setting "" counts as a
				// change, so notifications fire and "" is stored, even though the getter returned
				// "" both before and after.
				if (m_Data.ConnectionSubType != value) {
					WillChangeValue ("connectionSubType");
					this.m_Data.ConnectionSubType = value;
					DidChangeValue ("connectionSubType");
					OnPropertyChanged("ConnectionSubType");
				}
			}
		}

		/// <summary>
		/// A bool key. A missing wrapped object reads as false.
		/// </summary>
		[Export("controlUpIsSupported")]
		public bool ControlUpIsSupported {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.ControlUpIsSupported;
			}
			set {
				if (m_Data.ControlUpIsSupported != value) {
					WillChangeValue ("controlUpIsSupported");
					this.m_Data.ControlUpIsSupported = value;
					DidChangeValue ("controlUpIsSupported");
					OnPropertyChanged("ControlUpIsSupported");
				}
			}
		}

		/// <summary>
		/// Follows the string pattern. Assigning null stores null, and the getter then reports an
		/// empty string.
		/// </summary>
		[Export("credentialConnectionGroup")]
		public string CredentialConnectionGroup {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.CredentialConnectionGroup == null)
					return string.Empty;
				return this.m_Data.CredentialConnectionGroup;
			}
			set {
				if (m_Data.CredentialConnectionGroup != value) {
					WillChangeValue ("credentialConnectionGroup");
					this.m_Data.CredentialConnectionGroup = value;
					DidChangeValue ("credentialConnectionGroup");
					OnPropertyChanged("CredentialConnectionGroup");
				}
			}
		}

		/// <summary>
		/// The string getter normalizes a null field to an empty string; the setter stores exactly
		/// what it receives.
		/// </summary>
		[Export("credentialConnectionID")]
		public string CredentialConnectionID {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.CredentialConnectionID == null)
					return string.Empty;
				return this.m_Data.CredentialConnectionID;
			}
			set {
				if (m_Data.CredentialConnectionID != value) {
					WillChangeValue ("credentialConnectionID");
					this.m_Data.CredentialConnectionID = value;
					DidChangeValue ("credentialConnectionID");
					OnPropertyChanged("CredentialConnectionID");
				}
			}
		}

		/// <summary>
		/// Same string handling as the other credential keys, with its own key
		/// "credentialDynamicDescription".
		/// </summary>
		[Export("credentialDynamicDescription")]
		public string CredentialDynamicDescription {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.CredentialDynamicDescription == null)
					return string.Empty;
				return this.m_Data.CredentialDynamicDescription;
			}
			set {
				if (m_Data.CredentialDynamicDescription != value) {
					WillChangeValue ("credentialDynamicDescription");
					this.m_Data.CredentialDynamicDescription = value;
					DidChangeValue ("credentialDynamicDescription");
					OnPropertyChanged("CredentialDynamicDescription");
				}
			}
		}

		/// <summary>
		/// The string pattern. An unchanged value raises neither key-value notification nor
		/// PropertyChanged.
		/// </summary>
		[Export("credentialDynamicValue")]
		public string CredentialDynamicValue {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.CredentialDynamicValue == null)
					return string.Empty;
				return this.m_Data.CredentialDynamicValue;
			}
			set {
				if (m_Data.CredentialDynamicValue != value) {
					WillChangeValue ("credentialDynamicValue");
					this.m_Data.CredentialDynamicValue = value;
					DidChangeValue ("credentialDynamicValue");
					OnPropertyChanged("CredentialDynamicValue");
				}
			}
		}

		/// <summary>
		/// A string key whose getter returns an empty string for a null field and null when nothing
		/// is wrapped.
		/// </summary>
		[Export("databaseQuery")]
		public string DatabaseQuery {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.DatabaseQuery == null)
					return string.Empty;
				return this.m_Data.DatabaseQuery;
			}
			set {
				if (m_Data.DatabaseQuery != value) {
					WillChangeValue ("databaseQuery");
					this.m_Data.DatabaseQuery = value;
					DidChangeValue ("databaseQuery");
					OnPropertyChanged("DatabaseQuery");
				}
			}
		}

		/// <summary>
		/// The string pattern. Observers of "domain" hear about changes only through this setter,
		/// because automatic notification is off for the key.
		/// </summary>
		[Export("domain")]
		public string Domain {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.Domain == null)
					return string.Empty;
				return this.m_Data.Domain;
			}
			set {
				if (m_Data.Domain != value) {
					WillChangeValue ("domain");
					this.m_Data.Domain = value;
					DidChangeValue ("domain");
					OnPropertyChanged("Domain");
				}
			}
		}

		/// <summary>
		/// A bool key that follows the compare-then-notify pattern.
		/// </summary>
		[Export("executeInPreviousWindow")]
		public bool ExecuteInPreviousWindow {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.ExecuteInPreviousWindow;
			}
			set {
				if (m_Data.ExecuteInPreviousWindow != value) {
					WillChangeValue ("executeInPreviousWindow");
					this.m_Data.ExecuteInPreviousWindow = value;
					DidChangeValue ("executeInPreviousWindow");
					OnPropertyChanged("ExecuteInPreviousWindow");
				}
			}
		}

		/// <summary>
		/// A bool that defaults to false without a wrapped object.
		/// </summary>
		[Export("forceRunAsAdministratorIfSupported")]
		public bool ForceRunAsAdministratorIfSupported {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.ForceRunAsAdministratorIfSupported;
			}
			set {
				if (m_Data.ForceRunAsAdministratorIfSupported != value) {
					WillChangeValue ("forceRunAsAdministratorIfSupported");
					this.m_Data.ForceRunAsAdministratorIfSupported = value;
					DidChangeValue ("forceRunAsAdministratorIfSupported");
					OnPropertyChanged("ForceRunAsAdministratorIfSupported");
				}
			}
		}

		/// <summary>
		/// Trace: if the stored host is "a" and the setter receives "b", the comparison is true,
		/// observers are bracketed around the assignment, and PropertyChanged("Host") follows.
		/// Receiving "a" again does nothing.
		/// </summary>
		[Export("host")]
		public string Host {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.Host == null)
					return string.Empty;
				return this.m_Data.Host;
			}
			set {
				if (m_Data.Host != value) {
					WillChangeValue ("host");
					this.m_Data.Host = value;
					DidChangeValue ("host");
					OnPropertyChanged("Host");
				}
			}
		}

		/// <summary>
		/// The exported key "iLOIsSupported" lowercases only the first character of the property
		/// name; the switch uses the same spelling.
		/// </summary>
		[Export("iLOIsSupported")]
		public bool ILOIsSupported {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.ILOIsSupported;
			}
			set {
				if (m_Data.ILOIsSupported != value) {
					WillChangeValue ("iLOIsSupported");
					this.m_Data.ILOIsSupported = value;
					DidChangeValue ("iLOIsSupported");
					OnPropertyChanged("ILOIsSupported");
				}
			}
		}

		/// <summary>
		/// A bool key using the standard pattern.
		/// </summary>
		[Export("iLOSuppressScriptErrors")]
		public bool ILOSuppressScriptErrors {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.ILOSuppressScriptErrors;
			}
			set {
				if (m_Data.ILOSuppressScriptErrors != value) {
					WillChangeValue ("iLOSuppressScriptErrors");
					this.m_Data.ILOSuppressScriptErrors = value;
					DidChangeValue ("iLOSuppressScriptErrors");
					OnPropertyChanged("ILOSuppressScriptErrors");
				}
			}
		}

		/// <summary>
		/// A string key. A null field reads as an empty string, and no wrapped object reads as
		/// null.
		/// </summary>
		[Export("intelAMTCredentialConnectionGroup")]
		public string IntelAMTCredentialConnectionGroup {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTCredentialConnectionGroup == null)
					return string.Empty;
				return this.m_Data.IntelAMTCredentialConnectionGroup;
			}
			set {
				if (m_Data.IntelAMTCredentialConnectionGroup != value) {
					WillChangeValue ("intelAMTCredentialConnectionGroup");
					this.m_Data.IntelAMTCredentialConnectionGroup = value;
					DidChangeValue ("intelAMTCredentialConnectionGroup");
					OnPropertyChanged("IntelAMTCredentialConnectionGroup");
				}
			}
		}

		/// <summary>
		/// The string pattern, with the key "intelAMTCredentialConnectionID".
		/// </summary>
		[Export("intelAMTCredentialConnectionID")]
		public string IntelAMTCredentialConnectionID {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTCredentialConnectionID == null)
					return string.Empty;
				return this.m_Data.IntelAMTCredentialConnectionID;
			}
			set {
				if (m_Data.IntelAMTCredentialConnectionID != value) {
					WillChangeValue ("intelAMTCredentialConnectionID");
					this.m_Data.IntelAMTCredentialConnectionID = value;
					DidChangeValue ("intelAMTCredentialConnectionID");
					OnPropertyChanged("IntelAMTCredentialConnectionID");
				}
			}
		}

		/// <summary>
		/// String handling matches the non-prefixed credential keys.
		/// </summary>
		[Export("intelAMTCredentialDynamicDescription")]
		public string IntelAMTCredentialDynamicDescription {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTCredentialDynamicDescription == null)
					return string.Empty;
				return this.m_Data.IntelAMTCredentialDynamicDescription;
			}
			set {
				if (m_Data.IntelAMTCredentialDynamicDescription != value) {
					WillChangeValue ("intelAMTCredentialDynamicDescription");
					this.m_Data.IntelAMTCredentialDynamicDescription = value;
					DidChangeValue ("intelAMTCredentialDynamicDescription");
					OnPropertyChanged("IntelAMTCredentialDynamicDescription");
				}
			}
		}

		/// <summary>
		/// A string key. Its setter does not normalize input, so null may be stored and is read
		/// back as an empty string.
		/// </summary>
		[Export("intelAMTCredentialDynamicValue")]
		public string IntelAMTCredentialDynamicValue {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTCredentialDynamicValue == null)
					return string.Empty;
				return this.m_Data.IntelAMTCredentialDynamicValue;
			}
			set {
				if (m_Data.IntelAMTCredentialDynamicValue != value) {
					WillChangeValue ("intelAMTCredentialDynamicValue");
					this.m_Data.IntelAMTCredentialDynamicValue = value;
					DidChangeValue ("intelAMTCredentialDynamicValue");
					OnPropertyChanged("IntelAMTCredentialDynamicValue");
				}
			}
		}

		/// <summary>
		/// A bool key, false when nothing is wrapped.
		/// </summary>
		[Export("intelAMTIsSupported")]
		public bool IntelAMTIsSupported {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.IntelAMTIsSupported;
			}
			set {
				if (m_Data.IntelAMTIsSupported != value) {
					WillChangeValue ("intelAMTIsSupported");
					this.m_Data.IntelAMTIsSupported = value;
					DidChangeValue ("intelAMTIsSupported");
					OnPropertyChanged("IntelAMTIsSupported");
				}
			}
		}

		/// <summary>
		/// A string key following the same null-to-empty getter rule.
		/// </summary>
		[Export("intelAMTKVMCredentialConnectionGroup")]
		public string IntelAMTKVMCredentialConnectionGroup {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTKVMCredentialConnectionGroup == null)
					return string.Empty;
				return this.m_Data.IntelAMTKVMCredentialConnectionGroup;
			}
			set {
				if (m_Data.IntelAMTKVMCredentialConnectionGroup != value) {
					WillChangeValue ("intelAMTKVMCredentialConnectionGroup");
					this.m_Data.IntelAMTKVMCredentialConnectionGroup = value;
					DidChangeValue ("intelAMTKVMCredentialConnectionGroup");
					OnPropertyChanged("IntelAMTKVMCredentialConnectionGroup");
				}
			}
		}

		/// <summary>
		/// The string pattern. A change notifies both key-value observers and PropertyChanged
		/// listeners.
		/// </summary>
		[Export("intelAMTKVMCredentialConnectionID")]
		public string IntelAMTKVMCredentialConnectionID {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTKVMCredentialConnectionID == null)
					return string.Empty;
				return this.m_Data.IntelAMTKVMCredentialConnectionID;
			}
			set {
				if (m_Data.IntelAMTKVMCredentialConnectionID != value) {
					WillChangeValue ("intelAMTKVMCredentialConnectionID");
					this.m_Data.IntelAMTKVMCredentialConnectionID = value;
					DidChangeValue ("intelAMTKVMCredentialConnectionID");
					OnPropertyChanged("IntelAMTKVMCredentialConnectionID");
				}
			}
		}

		/// <summary>
		/// A string key. Identical text assigned again is ignored.
		/// </summary>
		[Export("intelAMTKVMCredentialDynamicDescription")]
		public string IntelAMTKVMCredentialDynamicDescription {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTKVMCredentialDynamicDescription == null)
					return string.Empty;
				return this.m_Data.IntelAMTKVMCredentialDynamicDescription;
			}
			set {
				if (m_Data.IntelAMTKVMCredentialDynamicDescription != value) {
					WillChangeValue ("intelAMTKVMCredentialDynamicDescription");
					this.m_Data.IntelAMTKVMCredentialDynamicDescription = value;
					DidChangeValue ("intelAMTKVMCredentialDynamicDescription");
					OnPropertyChanged("IntelAMTKVMCredentialDynamicDescription");
				}
			}
		}

		/// <summary>
		/// A string key, listed in the switch so that notification stays manual.
		/// </summary>
		[Export("intelAMTKVMCredentialDynamicValue")]
		public string IntelAMTKVMCredentialDynamicValue {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTKVMCredentialDynamicValue == null)
					return string.Empty;
				return this.m_Data.IntelAMTKVMCredentialDynamicValue;
			}
			set {
				if (m_Data.IntelAMTKVMCredentialDynamicValue != value) {
					WillChangeValue ("intelAMTKVMCredentialDynamicValue");
					this.m_Data.IntelAMTKVMCredentialDynamicValue = value;
					DidChangeValue ("intelAMTKVMCredentialDynamicValue");
					OnPropertyChanged("IntelAMTKVMCredentialDynamicValue");
				}
			}
		}

		/// <summary>
		/// A string forwarded as-is in both directions, apart from the getter's null-to-empty
		/// mapping.
		/// </summary>
		[Export("intelAMTKVMPassword")]
		public string IntelAMTKVMPassword {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTKVMPassword == null)
					return string.Empty;
				return this.m_Data.IntelAMTKVMPassword;
			}
			set {
				if (m_Data.IntelAMTKVMPassword != value) {
					WillChangeValue ("intelAMTKVMPassword");
					this.m_Data.IntelAMTKVMPassword = value;
					DidChangeValue ("intelAMTKVMPassword");
					OnPropertyChanged("IntelAMTKVMPassword");
				}
			}
		}

		/// <summary>
		/// A bool key using the compare-then-notify pattern.
		/// </summary>
		[Export("intelAMTKVMPromptForCredentials")]
		public bool IntelAMTKVMPromptForCredentials {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.IntelAMTKVMPromptForCredentials;
			}
			set {
				if (m_Data.IntelAMTKVMPromptForCredentials != value) {
					WillChangeValue ("intelAMTKVMPromptForCredentials");
					this.m_Data.IntelAMTKVMPromptForCredentials = value;
					DidChangeValue ("intelAMTKVMPromptForCredentials");
					OnPropertyChanged("IntelAMTKVMPromptForCredentials");
				}
			}
		}

		/// <summary>
		/// A bool key, false when nothing is wrapped.
		/// </summary>
		[Export("intelAMTKVMPromptForPassword")]
		public bool IntelAMTKVMPromptForPassword {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.IntelAMTKVMPromptForPassword;
			}
			set {
				if (m_Data.IntelAMTKVMPromptForPassword != value) {
					WillChangeValue ("intelAMTKVMPromptForPassword");
					this.m_Data.IntelAMTKVMPromptForPassword = value;
					DidChangeValue ("intelAMTKVMPromptForPassword");
					OnPropertyChanged("IntelAMTKVMPromptForPassword");
				}
			}
		}

		/// <summary>
		/// A string key. Its getter returns an empty string for a null field.
		/// </summary>
		[Export("intelAMTKVMSafePassword")]
		public string IntelAMTKVMSafePassword {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTKVMSafePassword == null)
					return string.Empty;
				return this.m_Data.IntelAMTKVMSafePassword;
			}
			set {
				if (m_Data.IntelAMTKVMSafePassword != value) {
					WillChangeValue ("intelAMTKVMSafePassword");
					this.m_Data.IntelAMTKVMSafePassword = value;
					DidChangeValue ("intelAMTKVMSafePassword");
					OnPropertyChanged("IntelAMTKVMSafePassword");
				}
			}
		}

		/// <summary>
		/// A string key following the standard pattern.
		/// </summary>
		[Export("intelAMTKVMUserName")]
		public string IntelAMTKVMUserName {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTKVMUserName == null)
					return string.Empty;
				return this.m_Data.IntelAMTKVMUserName;
			}
			set {
				if (m_Data.IntelAMTKVMUserName != value) {
					WillChangeValue ("intelAMTKVMUserName");
					this.m_Data.IntelAMTKVMUserName = value;
					DidChangeValue ("intelAMTKVMUserName");
					OnPropertyChanged("IntelAMTKVMUserName");
				}
			}
		}

		/// <summary>
		/// A string forwarded to the wrapped object's field of the same name.
		/// </summary>
		[Export("intelAMTPassword")]
		public string IntelAMTPassword {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTPassword == null)
					return string.Empty;
				return this.m_Data.IntelAMTPassword;
			}
			set {
				if (m_Data.IntelAMTPassword != value) {
					WillChangeValue ("intelAMTPassword");
					this.m_Data.IntelAMTPassword = value;
					DidChangeValue ("intelAMTPassword");
					OnPropertyChanged("IntelAMTPassword");
				}
			}
		}

		/// <summary>
		/// A bool key, notified only on a real change.
		/// </summary>
		[Export("intelAMTPromptForCredentials")]
		public bool IntelAMTPromptForCredentials {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.IntelAMTPromptForCredentials;
			}
			set {
				if (m_Data.IntelAMTPromptForCredentials != value) {
					WillChangeValue ("intelAMTPromptForCredentials");
					this.m_Data.IntelAMTPromptForCredentials = value;
					DidChangeValue ("intelAMTPromptForCredentials");
					OnPropertyChanged("IntelAMTPromptForCredentials");
				}
			}
		}

		/// <summary>
		/// A string key with the null-to-empty getter.
		/// </summary>
		[Export("intelAMTSafePassword")]
		public string IntelAMTSafePassword {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTSafePassword == null)
					return string.Empty;
				return this.m_Data.IntelAMTSafePassword;
			}
			set {
				if (m_Data.IntelAMTSafePassword != value) {
					WillChangeValue ("intelAMTSafePassword");
					this.m_Data.IntelAMTSafePassword = value;
					DidChangeValue ("intelAMTSafePassword");
					OnPropertyChanged("IntelAMTSafePassword");
				}
			}
		}

		/// <summary>
		/// A string key. When no object is wrapped, it reads null rather than an empty string.
		/// </summary>
		[Export("intelAMTUserName")]
		public string IntelAMTUserName {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.IntelAMTUserName == null)
					return string.Empty;
				return this.m_Data.IntelAMTUserName;
			}
			set {
				if (m_Data.IntelAMTUserName != value) {
					WillChangeValue ("intelAMTUserName");
					this.m_Data.IntelAMTUserName = value;
					DidChangeValue ("intelAMTUserName");
					OnPropertyChanged("IntelAMTUserName");
				}
			}
		}

		/// <summary>
		/// Read-only. When nothing is wrapped this reports false, so "no object" does not read as
		/// empty. Like alwaysRequireHost, it is not in the switch and has no manual notification.
		/// </summary>
		[Export ("isEmpty")]
		public bool IsEmpty {
			get
			{
				if (m_Data == null)
					return false;
				return (m_Data.IsEmpty);
			}
		}

		/// <summary>
		/// A bool key following the standard pattern.
		/// </summary>
		[Export("keepTemplateDomain")]
		public bool KeepTemplateDomain {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.KeepTemplateDomain;
			}
			set {
				if (m_Data.KeepTemplateDomain != value) {
					WillChangeValue ("keepTemplateDomain");
					this.m_Data.KeepTemplateDomain = value;
					DidChangeValue ("keepTemplateDomain");
					OnPropertyChanged("KeepTemplateDomain");
				}
			}
		}

		/// <summary>
		/// A bool key, false when nothing is wrapped.
		/// </summary>
		[Export("keepTemplateHost")]
		public bool KeepTemplateHost {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.KeepTemplateHost;
			}
			set {
				if (m_Data.KeepTemplateHost != value) {
					WillChangeValue ("keepTemplateHost");
					this.m_Data.KeepTemplateHost = value;
					DidChangeValue ("keepTemplateHost");
					OnPropertyChanged("KeepTemplateHost");
				}
			}
		}

		/// <summary>
		/// A bool key that notifies once per real change.
		/// </summary>
		[Export("keepTemplatePassword")]
		public bool KeepTemplatePassword {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.KeepTemplatePassword;
			}
			set {
				if (m_Data.KeepTemplatePassword != value) {
					WillChangeValue ("keepTemplatePassword");
					this.m_Data.KeepTemplatePassword = value;
					DidChangeValue ("keepTemplatePassword");
					OnPropertyChanged("KeepTemplatePassword");
				}
			}
		}

		/// <summary>
		/// The key is spelled "keepTemplateUsername" with a lowercase n, and the switch case must
		/// use that exact spelling.
		/// </summary>
		[Export("keepTemplateUsername")]
		public bool KeepTemplateUsername {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.KeepTemplateUsername;
			}
			set {
				if (m_Data.KeepTemplateUsername != value) {
					WillChangeValue ("keepTemplateUsername");
					this.m_Data.KeepTemplateUsername = value;
					DidChangeValue ("keepTemplateUsername");
					OnPropertyChanged("KeepTemplateUsername");
				}
			}
		}

		/// <summary>
		/// A bool key with the standard compare, notify and assign sequence.
		/// </summary>
		[Export("openVPNBeforeExecutingTool")]
		public bool OpenVPNBeforeExecutingTool {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.OpenVPNBeforeExecutingTool;
			}
			set {
				if (m_Data.OpenVPNBeforeExecutingTool != value) {
					WillChangeValue ("openVPNBeforeExecutingTool");
					this.m_Data.OpenVPNBeforeExecutingTool = value;
					DidChangeValue ("openVPNBeforeExecutingTool");
					OnPropertyChanged("OpenVPNBeforeExecutingTool");
				}
			}
		}

		/// <summary>
		/// A string key. Its getter maps a null field to an empty string.
		/// </summary>
		[Export("otherParameters")]
		public string OtherParameters {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.OtherParameters == null)
					return string.Empty;
				return this.m_Data.OtherParameters;
			}
			set {
				if (m_Data.OtherParameters != value) {
					WillChangeValue ("otherParameters");
					this.m_Data.OtherParameters = value;
					DidChangeValue ("otherParameters");
					OnPropertyChanged("OtherParameters");
				}
			}
		}

		/// <summary>
		/// A string forwarded directly. The getter returns an empty string for a null field and
		/// null with no wrapped object.
		/// </summary>
		[Export("password")]
		public string Password {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.Password == null)
					return string.Empty;
				return this.m_Data.Password;
			}
			set {
				if (m_Data.Password != value) {
					WillChangeValue ("password");
					this.m_Data.Password = value;
					DidChangeValue ("password");
					OnPropertyChanged("Password");
				}
			}
		}

		/// <summary>
		/// A string key following the standard pattern.
		/// </summary>
		[Export("personalConnectionID")]
		public string PersonalConnectionID {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.PersonalConnectionID == null)
					return string.Empty;
				return this.m_Data.PersonalConnectionID;
			}
			set {
				if (m_Data.PersonalConnectionID != value) {
					WillChangeValue ("personalConnectionID");
					this.m_Data.PersonalConnectionID = value;
					DidChangeValue ("personalConnectionID");
					OnPropertyChanged("PersonalConnectionID");
				}
			}
		}

		/// <summary>
		/// A string key. Identical text assigned again raises nothing.
		/// </summary>
		[Export("preparedDomain")]
		public string PreparedDomain {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.PreparedDomain == null)
					return string.Empty;
				return this.m_Data.PreparedDomain;
			}
			set {
				if (m_Data.PreparedDomain != value) {
					WillChangeValue ("preparedDomain");
					this.m_Data.PreparedDomain = value;
					DidChangeValue ("preparedDomain");
					OnPropertyChanged("PreparedDomain");
				}
			}
		}

		/// <summary>
		/// A string key with the same null handling as the other prepared keys.
		/// </summary>
		[Export("preparedPassword")]
		public string PreparedPassword {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.PreparedPassword == null)
					return string.Empty;
				return this.m_Data.PreparedPassword;
			}
			set {
				if (m_Data.PreparedPassword != value) {
					WillChangeValue ("preparedPassword");
					this.m_Data.PreparedPassword = value;
					DidChangeValue ("preparedPassword");
					OnPropertyChanged("PreparedPassword");
				}
			}
		}

		/// <summary>
		/// A string key listed in the switch as "preparedUserName".
		/// </summary>
		[Export("preparedUserName")]
		public string PreparedUserName {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.PreparedUserName == null)
					return string.Empty;
				return this.m_Data.PreparedUserName;
			}
			set {
				if (m_Data.PreparedUserName != value) {
					WillChangeValue ("preparedUserName");
					this.m_Data.PreparedUserName = value;
					DidChangeValue ("preparedUserName");
					OnPropertyChanged("PreparedUserName");
				}
			}
		}

		/// <summary>
		/// A bool key, false when nothing is wrapped.
		/// </summary>
		[Export("promptForConfirmation")]
		public bool PromptForConfirmation {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.PromptForConfirmation;
			}
			set {
				if (m_Data.PromptForConfirmation != value) {
					WillChangeValue ("promptForConfirmation");
					this.m_Data.PromptForConfirmation = value;
					DidChangeValue ("promptForConfirmation");
					OnPropertyChanged("PromptForConfirmation");
				}
			}
		}

		/// <summary>
		/// A bool key that notifies only when the value differs.
		/// </summary>
		[Export("promptForCredentials")]
		public bool PromptForCredentials {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.PromptForCredentials;
			}
			set {
				if (m_Data.PromptForCredentials != value) {
					WillChangeValue ("promptForCredentials");
					this.m_Data.PromptForCredentials = value;
					DidChangeValue ("promptForCredentials");
					OnPropertyChanged("PromptForCredentials");
				}
			}
		}

		/// <summary>
		/// A bool key following the standard pattern.
		/// </summary>
		[Export("promptForHost")]
		public bool PromptForHost {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.PromptForHost;
			}
			set {
				if (m_Data.PromptForHost != value) {
					WillChangeValue ("promptForHost");
					this.m_Data.PromptForHost = value;
					DidChangeValue ("promptForHost");
					OnPropertyChanged("PromptForHost");
				}
			}
		}

		/// <summary>
		/// The exported key "rDCommanderIsSupported" keeps the second letter uppercase, and the
		/// switch matches it.
		/// </summary>
		[Export("rDCommanderIsSupported")]
		public bool RDCommanderIsSupported {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.RDCommanderIsSupported;
			}
			set {
				if (m_Data.RDCommanderIsSupported != value) {
					WillChangeValue ("rDCommanderIsSupported");
					this.m_Data.RDCommanderIsSupported = value;
					DidChangeValue ("rDCommanderIsSupported");
					OnPropertyChanged("RDCommanderIsSupported");
				}
			}
		}

		/// <summary>
		/// A string key with the null-to-empty getter.
		/// </summary>
		[Export("safePassword")]
		public string SafePassword {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.SafePassword == null)
					return string.Empty;
				return this.m_Data.SafePassword;
			}
			set {
				if (m_Data.SafePassword != value) {
					WillChangeValue ("safePassword");
					this.m_Data.SafePassword = value;
					DidChangeValue ("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}

		/// <summary>
		/// A bool key, false when nothing is wrapped.
		/// </summary>
		[Export("spiceworksIsSupported")]
		public bool SpiceworksIsSupported {
			get {
				if (m_Data == null)
					return false;
				return this.m_Data.SpiceworksIsSupported;
			}
			set {
				if (m_Data.SpiceworksIsSupported != value) {
					WillChangeValue ("spiceworksIsSupported");
					this.m_Data.SpiceworksIsSupported = value;
					DidChangeValue ("spiceworksIsSupported");
					OnPropertyChanged("SpiceworksIsSupported");
				}
			}
		}

		/// <summary>
		/// A string key. Setting it announces "templateID" to observers and "TemplateID" to event
		/// listeners.
		/// </summary>
		[Export("templateID")]
		public string TemplateID {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.TemplateID == null)
					return string.Empty;
				return this.m_Data.TemplateID;
			}
			set {
				if (m_Data.TemplateID != value) {
					WillChangeValue ("templateID");
					this.m_Data.TemplateID = value;
					DidChangeValue ("templateID");
					OnPropertyChanged("TemplateID");
				}
			}
		}

		/// <summary>
		/// A string key following the standard pattern.
		/// </summary>
		[Export("templateName")]
		public string TemplateName {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.TemplateName == null)
					return string.Empty;
				return this.m_Data.TemplateName;
			}
			set {
				if (m_Data.TemplateName != value) {
					WillChangeValue ("templateName");
					this.m_Data.TemplateName = value;
					DidChangeValue ("templateName");
					OnPropertyChanged("TemplateName");
				}
			}
		}

		/// <summary>
		/// The key is spelled "userName" with an uppercase N, unlike "keepTemplateUsername".
		/// </summary>
		[Export("userName")]
		public string UserName {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.UserName == null)
					return string.Empty;
				return this.m_Data.UserName;
			}
			set {
				if (m_Data.UserName != value) {
					WillChangeValue ("userName");
					this.m_Data.UserName = value;
					DidChangeValue ("userName");
					OnPropertyChanged("UserName");
				}
			}
		}

		/// <summary>
		/// The exported key "wMINamespace" lowercases only the first letter.
		/// </summary>
		[Export("wMINamespace")]
		public string WMINamespace {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.WMINamespace == null)
					return string.Empty;
				return this.m_Data.WMINamespace;
			}
			set {
				if (m_Data.WMINamespace != value) {
					WillChangeValue ("wMINamespace");
					this.m_Data.WMINamespace = value;
					DidChangeValue ("wMINamespace");
					OnPropertyChanged("WMINamespace");
				}
			}
		}

		/// <summary>
		/// The last string key. Like the others, it reads null with no wrapped object and an empty
		/// string for a null field.
		/// </summary>
		[Export("wMIQuery")]
		public string WMIQuery {
			get {
				if (m_Data == null)
					return null;
				if (m_Data.WMIQuery == null)
					return string.Empty;
				return this.m_Data.WMIQuery;
			}
			set {
				if (m_Data.WMIQuery != value) {
					WillChangeValue ("wMIQuery");
					this.m_Data.WMIQuery = value;
					DidChangeValue ("wMIQuery");
					OnPropertyChanged("WMIQuery");
				}
			}
		}

		/// <summary>
		/// An optional static list of keys that opt out of automatic notification. It is checked
		/// for null before use, so the method works whether or not the array is set.
		/// </summary>
		private static readonly string[] dontDoTheseKeys;

		/// <summary>
		/// Exported so the Objective-C runtime's key-value observing consults it per key. Returning
		/// false stops automatic notification around the setter, leaving the setters' explicit
		/// WillChangeValue and DidChangeValue calls as the only notifications.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			// Contains here is the System.Linq extension. Any key found in the list returns false
			// before the switch is consulted.
			if (dontDoTheseKeys != null && dontDoTheseKeys.Contains (key))
			{
				return false;
			}

			// Lists every key that has a setter in this class. For example, "host" returns false,
			// while "isEmpty" and "alwaysRequireHost" are not listed and fall through to true.
			switch (key)
			{
				// Each case returns false: the key is announced only by its setter's explicit
				// calls.
				case "allowBatchExecute":
					return false;
				case "allowCredentialsToToolsAddOn":
					return false;
				case "allowRunViaAgent":
					return false;
				case "autoHotKeyErrorStdOut":
					return false;
				case "autoHotKeyForce":
					return false;
				case "autoHotKeyRestart":
					return false;
				case "automaticallyOpenTargetConnection":
					return false;
				case "availableInDashboard":
					return false;
				case "closeTargetConnectionAfterExecution":
					return false;
				// String keys are included as well as bool keys, since their setters notify
				// explicitly too.
				case "connectionSubType":
					return false;
				case "controlUpIsSupported":
					return false;
				case "credentialConnectionGroup":
					return false;
				case "credentialConnectionID":
					return false;
				case "credentialDynamicDescription":
					return false;
				case "credentialDynamicValue":
					return false;
				case "databaseQuery":
					return false;
				case "domain":
					return false;
				case "executeInPreviousWindow":
					return false;
				case "forceRunAsAdministratorIfSupported":
					return false;
				case "host":
					return false;
				case "iLOIsSupported":
					return false;
				case "iLOSuppressScriptErrors":
					return false;
				case "intelAMTCredentialConnectionGroup":
					return false;
				case "intelAMTCredentialConnectionID":
					return false;
				case "intelAMTCredentialDynamicDescription":
					return false;
				case "intelAMTCredentialDynamicValue":
					return false;
				case "intelAMTIsSupported":
					return false;
				case "intelAMTKVMCredentialConnectionGroup":
					return false;
				case "intelAMTKVMCredentialConnectionID":
					return false;
				case "intelAMTKVMCredentialDynamicDescription":
					return false;
				case "intelAMTKVMCredentialDynamicValue":
					return false;
				// Cases are matched by exact, case-sensitive string, so a key spelled differently
				// here would get automatic notification on top of the setter's own calls.
				case "intelAMTKVMPassword":
					return false;
				case "intelAMTKVMPromptForCredentials":
					return false;
				case "intelAMTKVMPromptForPassword":
					return false;
				case "intelAMTKVMSafePassword":
					return false;
				case "intelAMTKVMUserName":
					return false;
				case "intelAMTPassword":
					return false;
				case "intelAMTPromptForCredentials":
					return false;
				case "intelAMTSafePassword":
					return false;
				case "intelAMTUserName":
					return false;
				case "keepTemplateDomain":
					return false;
				case "keepTemplateHost":
					return false;
				case "keepTemplatePassword":
					return false;
				case "keepTemplateUsername":
					return false;
				case "openVPNBeforeExecutingTool":
					return false;
				case "otherParameters":
					return false;
				// Keys without a namespace prefix, such as "password", and the prefixed ones are
				// all listed individually.
				case "password":
					return false;
				case "personalConnectionID":
					return false;
				case "preparedDomain":
					return false;
				case "preparedPassword":
					return false;
				case "preparedUserName":
					return false;
				case "promptForConfirmation":
					return false;
				case "promptForCredentials":
					return false;
				case "promptForHost":
					return false;
				case "rDCommanderIsSupported":
					return false;
				case "safePassword":
					return false;
				case "spiceworksIsSupported":
					return false;
				case "templateID":
					return false;
				case "templateName":
					return false;
				case "userName":
					return false;
				case "wMINamespace":
					return false;
				// A property added with a setter needs its own case like this one to keep
				// notification manual.
				case "wMIQuery":
					return false;
			}

			// Any other key, including the two read-only keys and anything inherited from
			// NSObject, keeps default automatic notification.
			return true;
		}
	}
}
