/*
 * Adapts a VPNConnection business object for AppKit key-value coding and bindings, with each
 * exported property reading from and writing to the wrapped connection. Getters tolerate a missing
 * connection by returning 0, false or null, and turn a stored null string into an empty one. Every
 * setter compares first, then brackets the write with WillChangeValue and DidChangeValue, and
 * afterwards raises the managed PropertyChanged event, so Cocoa observers and .NET listeners both
 * hear about each real change. The key names in those notifications come from constants on
 * VPNConnection, not from the Export attribute strings.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Foundation;

using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;

using RemoteDesktopManager.AddOn;
using RemoteDesktopManager.AddOn.Wake;
using RemoteDesktopManager.AddOn.SSHTunnel;

namespace Client.Scaffolds {
	public partial class VPNConnectionModel : NSObject
	{
		/// <summary>
		/// Backing object for every exported property. Reads and writes go straight through to it,
		/// so the model keeps no copy of the values itself.
		/// </summary>
		private VPNConnection vPNConnection;
		private static readonly string[] propertyKeys;
		private const int MaximumTimeout = 4320;
		private const int MinimumTimeout = 0;
		private const string UnknownApplicationName = "Unknown Application";
		private const int MaximumDelay = 1000;
		private const int MinimumDelay = 0;
		private const int MaximumWaitTime = 180;
		private const int NoSelectionIndex = -1;
		private AddOnInfo[] addOnInfos;
		private NSArray typeValues;
		private NSArray modeValues;
		private NSArray protocolValues;
		private NSArray authenticationValues;
		private NSArray encryptionValues;
		private NSArray certificateValues;
		private NSArray adapterValues;
		private NSArray applicationValues;
		private EnumValueModel selectedEnumValue;
		private NSArray optionValues;
		private bool isInitialized;
		private bool isUpdating;
		private bool isRefreshing;
		private bool isValidating;
		private NSArray connectionTypeValues;
		private NSArray profileValues;
		private NSArray serverValues;
		private NSArray addOnValues;

		/// <summary>
		/// Constructor the Xamarin.Mac runtime uses when it wraps a native instance, for example
		/// one loaded from a nib. It starts with a new VPNConnection so that getters and setters
		/// have an object to work on.
		/// </summary>
		public VPNConnectionModel (IntPtr handle) : base (handle)
		{
			this.vPNConnection = new VPNConnection();
		}

		/// <summary>
		/// Wraps the caller's connection by reference, so edits made through bindings change that
		/// same object. A null argument is accepted: getters then return defaults, but setters
		/// dereference the field directly and would throw a NullReferenceException.
		/// </summary>
		public VPNConnectionModel (VPNConnection vPNConnection) 
		{
			this.vPNConnection = vPNConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Runs after the Cocoa notification pair in each setter. With no subscribers, the
		/// null-conditional call does nothing. The name passed is the same VPNConnection constant
		/// used for KVO, so managed listeners must match against those constants.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Exported under the key adapterAfterIPDelayMilliseconds. The getter yields 0 when no
		/// connection is wrapped, so a bound control cannot tell that state apart from a stored 0.
		/// </summary>
		[Export("adapterAfterIPDelayMilliseconds")]
		public int AdapterAfterIPDelayMilliseconds {
			get {
				return this.vPNConnection?.AdapterAfterIPDelayMilliseconds ?? 0;
			}
			set {
				// Equality guard: assigning the current value, for example 250 over 250, sends no
				// notifications at all. This avoids redundant notifications when a bound control
				// writes back the value it just read.
				if (this.vPNConnection.AdapterAfterIPDelayMilliseconds != value) {
					// WillChangeValue must come before the assignment and DidChangeValue after it,
					// so KVO observers can capture the old value and then read the new one. The
					// two calls must stay balanced for every change.
					this.WillChangeValue(VPNConnection.AdapterAfterIPDelayMillisecondsPropertyName);
					this.vPNConnection.AdapterAfterIPDelayMilliseconds = value;
					this.DidChangeValue(VPNConnection.AdapterAfterIPDelayMillisecondsPropertyName);
					this.OnPropertyChanged(VPNConnection.AdapterAfterIPDelayMillisecondsPropertyName);
				}
			}
			}
		/// <summary>
		/// No range check happens here; any int, including a negative one, is passed to the
		/// connection as given.
		/// </summary>
		[Export("adapterIPWaitTime")]
		public int AdapterIPWaitTime {
			get {
				return this.vPNConnection?.AdapterIPWaitTime ?? 0;
			}
			set {
				if (this.vPNConnection.AdapterIPWaitTime != value) {
					this.WillChangeValue(VPNConnection.AdapterIPWaitTimePropertyName);
					this.vPNConnection.AdapterIPWaitTime = value;
					this.DidChangeValue(VPNConnection.AdapterIPWaitTimePropertyName);
					this.OnPropertyChanged(VPNConnection.AdapterIPWaitTimePropertyName);
				}
			}
			}
		[Export("adapterName")]
		public string AdapterName {
			get {
				// Strings have three outcomes: no connection gives null, a stored null gives an
				// empty string, and anything else passes through unchanged. Bound text fields
				// therefore see an empty string rather than nil whenever a connection exists.
				return this.vPNConnection == null ? null : this.vPNConnection.AdapterName ?? string.Empty;
			}
			set {
				// The comparison is ordinal string equality, so replacing a stored null with an
				// empty string counts as a change. The getter showed an empty string both before
				// and after, yet Will/Did and PropertyChanged still fire once.
				if (this.vPNConnection.AdapterName != value) {
					this.WillChangeValue(VPNConnection.AdapterNamePropertyName);
					this.vPNConnection.AdapterName = value;
					this.DidChangeValue(VPNConnection.AdapterNamePropertyName);
					this.OnPropertyChanged(VPNConnection.AdapterNamePropertyName);
				}
			}
			}
		/// <summary>
		/// Command line, prompt message and script file name come in four groups (before or after,
		/// connection or disconnection). All twelve follow the same getter and setter shape as this
		/// one; only the exported key and the backing property differ.
		/// </summary>
		[Export("afterVPNConnectionCommandLine")]
		public string AfterVPNConnectionCommandLine {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.AfterVPNConnectionCommandLine ?? string.Empty;
			}
			set {
				if (this.vPNConnection.AfterVPNConnectionCommandLine != value) {
					this.WillChangeValue(VPNConnection.AfterVPNConnectionCommandLinePropertyName);
					this.vPNConnection.AfterVPNConnectionCommandLine = value;
					this.DidChangeValue(VPNConnection.AfterVPNConnectionCommandLinePropertyName);
					this.OnPropertyChanged(VPNConnection.AfterVPNConnectionCommandLinePropertyName);
				}
			}
			}
		[Export("afterVPNConnectionPromptMessage")]
		public string AfterVPNConnectionPromptMessage {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.AfterVPNConnectionPromptMessage ?? string.Empty;
			}
			set {
				if (this.vPNConnection.AfterVPNConnectionPromptMessage != value) {
					this.WillChangeValue(VPNConnection.AfterVPNConnectionPromptMessagePropertyName);
					this.vPNConnection.AfterVPNConnectionPromptMessage = value;
					this.DidChangeValue(VPNConnection.AfterVPNConnectionPromptMessagePropertyName);
					this.OnPropertyChanged(VPNConnection.AfterVPNConnectionPromptMessagePropertyName);
				}
			}
			}
		[Export("afterVPNConnectionScriptFileName")]
		public string AfterVPNConnectionScriptFileName {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.AfterVPNConnectionScriptFileName ?? string.Empty;
			}
			set {
				if (this.vPNConnection.AfterVPNConnectionScriptFileName != value) {
					this.WillChangeValue(VPNConnection.AfterVPNConnectionScriptFileNamePropertyName);
					this.vPNConnection.AfterVPNConnectionScriptFileName = value;
					this.DidChangeValue(VPNConnection.AfterVPNConnectionScriptFileNamePropertyName);
					this.OnPropertyChanged(VPNConnection.AfterVPNConnectionScriptFileNamePropertyName);
				}
			}
			}
		[Export("afterVPNDisconnectionCommandLine")]
		public string AfterVPNDisconnectionCommandLine {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.AfterVPNDisconnectionCommandLine ?? string.Empty;
			}
			set {
				if (this.vPNConnection.AfterVPNDisconnectionCommandLine != value) {
					this.WillChangeValue(VPNConnection.AfterVPNDisconnectionCommandLinePropertyName);
					this.vPNConnection.AfterVPNDisconnectionCommandLine = value;
					this.DidChangeValue(VPNConnection.AfterVPNDisconnectionCommandLinePropertyName);
					this.OnPropertyChanged(VPNConnection.AfterVPNDisconnectionCommandLinePropertyName);
				}
			}
			}
		[Export("afterVPNDisconnectionPromptMessage")]
		public string AfterVPNDisconnectionPromptMessage {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.AfterVPNDisconnectionPromptMessage ?? string.Empty;
			}
			set {
				if (this.vPNConnection.AfterVPNDisconnectionPromptMessage != value) {
					this.WillChangeValue(VPNConnection.AfterVPNDisconnectionPromptMessagePropertyName);
					this.vPNConnection.AfterVPNDisconnectionPromptMessage = value;
					this.DidChangeValue(VPNConnection.AfterVPNDisconnectionPromptMessagePropertyName);
					this.OnPropertyChanged(VPNConnection.AfterVPNDisconnectionPromptMessagePropertyName);
				}
			}
			}
		[Export("afterVPNDisconnectionScriptFileName")]
		public string AfterVPNDisconnectionScriptFileName {
			get {
				// Returning an empty string for a stored null lets callers test or append to the
				// text without a null check, provided a connection is wrapped.
				return this.vPNConnection == null ? null : this.vPNConnection.AfterVPNDisconnectionScriptFileName ?? string.Empty;
			}
			set {
				if (this.vPNConnection.AfterVPNDisconnectionScriptFileName != value) {
					this.WillChangeValue(VPNConnection.AfterVPNDisconnectionScriptFileNamePropertyName);
					this.vPNConnection.AfterVPNDisconnectionScriptFileName = value;
					this.DidChangeValue(VPNConnection.AfterVPNDisconnectionScriptFileNamePropertyName);
					this.OnPropertyChanged(VPNConnection.AfterVPNDisconnectionScriptFileNamePropertyName);
				}
			}
			}
		[Export("appleVPNName")]
		public string AppleVPNName {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.AppleVPNName ?? string.Empty;
			}
			set {
				if (this.vPNConnection.AppleVPNName != value) {
					this.WillChangeValue(VPNConnection.AppleVPNNamePropertyName);
					this.vPNConnection.AppleVPNName = value;
					this.DidChangeValue(VPNConnection.AppleVPNNamePropertyName);
					this.OnPropertyChanged(VPNConnection.AppleVPNNamePropertyName);
				}
			}
			}
		[Export("applicationSubType")]
		public string ApplicationSubType {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.ApplicationSubType ?? string.Empty;
			}
			set {
				if (this.vPNConnection.ApplicationSubType != value) {
					this.WillChangeValue(VPNConnection.ApplicationSubTypePropertyName);
					this.vPNConnection.ApplicationSubType = value;
					this.DidChangeValue(VPNConnection.ApplicationSubTypePropertyName);
					this.OnPropertyChanged(VPNConnection.ApplicationSubTypePropertyName);
				}
			}
			}
		[Export("autoClose")]
		public bool AutoClose {
			get {
				// Booleans fall back to false without a connection, so a bound checkbox shows
				// unchecked in that state.
				return this.vPNConnection?.AutoClose ?? false;
			}
			set {
				if (this.vPNConnection.AutoClose != value) {
					this.WillChangeValue(VPNConnection.AutoClosePropertyName);
					this.vPNConnection.AutoClose = value;
					this.DidChangeValue(VPNConnection.AutoClosePropertyName);
					this.OnPropertyChanged(VPNConnection.AutoClosePropertyName);
				}
			}
			}
		[Export("autofillCredentials")]
		public bool AutofillCredentials {
			get {
				return this.vPNConnection?.AutofillCredentials ?? false;
			}
			set {
				if (this.vPNConnection.AutofillCredentials != value) {
					this.WillChangeValue(VPNConnection.AutofillCredentialsPropertyName);
					this.vPNConnection.AutofillCredentials = value;
					this.DidChangeValue(VPNConnection.AutofillCredentialsPropertyName);
					this.OnPropertyChanged(VPNConnection.AutofillCredentialsPropertyName);
				}
			}
			}
		/// <summary>
		/// As with the other ints, the value goes to the connection unchanged. The model does no
		/// unit conversion, and a missing connection reads as 0.
		/// </summary>
		[Export("autofillDelay")]
		public int AutofillDelay {
			get {
				return this.vPNConnection?.AutofillDelay ?? 0;
			}
			set {
				if (this.vPNConnection.AutofillDelay != value) {
					this.WillChangeValue(VPNConnection.AutofillDelayPropertyName);
					this.vPNConnection.AutofillDelay = value;
					this.DidChangeValue(VPNConnection.AutofillDelayPropertyName);
					this.OnPropertyChanged(VPNConnection.AutofillDelayPropertyName);
				}
			}
			}
		[Export("autofillPassphrase")]
		public bool AutofillPassphrase {
			get {
				return this.vPNConnection?.AutofillPassphrase ?? false;
			}
			set {
				if (this.vPNConnection.AutofillPassphrase != value) {
					this.WillChangeValue(VPNConnection.AutofillPassphrasePropertyName);
					this.vPNConnection.AutofillPassphrase = value;
					this.DidChangeValue(VPNConnection.AutofillPassphrasePropertyName);
					this.OnPropertyChanged(VPNConnection.AutofillPassphrasePropertyName);
				}
			}
			}
		/// <summary>
		/// Writing an empty string here replaces a null in the connection. After that, the
		/// connection itself holds an empty string rather than null.
		/// </summary>
		[Export("beforeVPNConnectionCommandLine")]
		public string BeforeVPNConnectionCommandLine {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.BeforeVPNConnectionCommandLine ?? string.Empty;
			}
			set {
				if (this.vPNConnection.BeforeVPNConnectionCommandLine != value) {
					this.WillChangeValue(VPNConnection.BeforeVPNConnectionCommandLinePropertyName);
					this.vPNConnection.BeforeVPNConnectionCommandLine = value;
					this.DidChangeValue(VPNConnection.BeforeVPNConnectionCommandLinePropertyName);
					this.OnPropertyChanged(VPNConnection.BeforeVPNConnectionCommandLinePropertyName);
				}
			}
			}
		[Export("beforeVPNConnectionPromptMessage")]
		public string BeforeVPNConnectionPromptMessage {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.BeforeVPNConnectionPromptMessage ?? string.Empty;
			}
			set {
				if (this.vPNConnection.BeforeVPNConnectionPromptMessage != value) {
					this.WillChangeValue(VPNConnection.BeforeVPNConnectionPromptMessagePropertyName);
					this.vPNConnection.BeforeVPNConnectionPromptMessage = value;
					this.DidChangeValue(VPNConnection.BeforeVPNConnectionPromptMessagePropertyName);
					this.OnPropertyChanged(VPNConnection.BeforeVPNConnectionPromptMessagePropertyName);
				}
			}
			}
		[Export("beforeVPNConnectionScriptFileName")]
		public string BeforeVPNConnectionScriptFileName {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.BeforeVPNConnectionScriptFileName ?? string.Empty;
			}
			set {
				if (this.vPNConnection.BeforeVPNConnectionScriptFileName != value) {
					this.WillChangeValue(VPNConnection.BeforeVPNConnectionScriptFileNamePropertyName);
					this.vPNConnection.BeforeVPNConnectionScriptFileName = value;
					this.DidChangeValue(VPNConnection.BeforeVPNConnectionScriptFileNamePropertyName);
					this.OnPropertyChanged(VPNConnection.BeforeVPNConnectionScriptFileNamePropertyName);
				}
			}
			}
		[Export("beforeVPNDisconnectionCommandLine")]
		public string BeforeVPNDisconnectionCommandLine {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.BeforeVPNDisconnectionCommandLine ?? string.Empty;
			}
			set {
				if (this.vPNConnection.BeforeVPNDisconnectionCommandLine != value) {
					this.WillChangeValue(VPNConnection.BeforeVPNDisconnectionCommandLinePropertyName);
					this.vPNConnection.BeforeVPNDisconnectionCommandLine = value;
					this.DidChangeValue(VPNConnection.BeforeVPNDisconnectionCommandLinePropertyName);
					this.OnPropertyChanged(VPNConnection.BeforeVPNDisconnectionCommandLinePropertyName);
				}
			}
			}
		[Export("beforeVPNDisconnectionPromptMessage")]
		public string BeforeVPNDisconnectionPromptMessage {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.BeforeVPNDisconnectionPromptMessage ?? string.Empty;
			}
			set {
				if (this.vPNConnection.BeforeVPNDisconnectionPromptMessage != value) {
					this.WillChangeValue(VPNConnection.BeforeVPNDisconnectionPromptMessagePropertyName);
					this.vPNConnection.BeforeVPNDisconnectionPromptMessage = value;
					this.DidChangeValue(VPNConnection.BeforeVPNDisconnectionPromptMessagePropertyName);
					this.OnPropertyChanged(VPNConnection.BeforeVPNDisconnectionPromptMessagePropertyName);
				}
			}
			}
		[Export("beforeVPNDisconnectionScriptFileName")]
		public string BeforeVPNDisconnectionScriptFileName {
			get {
				return this.vPNConnection == null ? null : this.vPNConnection.BeforeVPNDisconnectionScriptFileName ?? string.Empty;
			}
			set {
				if (this.vPNConnection.BeforeVPNDisconnectionScriptFileName != value) {
					this.WillChangeValue(VPNConnection.BeforeVPNDisconnectionScriptFileNamePropertyName);
					this.vPNConnection.BeforeVPNDisconnectionScriptFileName = value;
					this.DidChangeValue(VPNConnection.BeforeVPNDisconnectionScriptFileNamePropertyName);
					this.OnPropertyChanged(VPNConnection.BeforeVPNDisconnectionScriptFileNamePropertyName);
				}
			}
			}
		/// <summary>
		/// Observers registered for the exported key ciscoAcceptContinuePrompt see the change only
		/// if VPNConnection.CiscoAcceptContinuePromptPropertyName holds the same string, because
		/// the Will/Did pair uses that constant.
		/// </summary>
		[Export("ciscoAcceptContinuePrompt")]
		public bool CiscoAcceptContinuePrompt {
			get {
				return this.vPNConnection?.CiscoAcceptContinuePrompt ?? false;
			}
			set {
				if (this.vPNConnection.CiscoAcceptContinuePrompt != value) {
					this.WillChangeValue(VPNConnection.CiscoAcceptContinuePromptPropertyName);
					this.vPNConnection.CiscoAcceptContinuePrompt = value;
					this.DidChangeValue(VPNConnection.CiscoAcceptContinuePromptPropertyName);
					this.OnPropertyChanged(VPNConnection.CiscoAcceptContinuePromptPropertyName);
				}
			}
			}
		/// <summary>
		/// To add a property, give it an Export key and a VPNConnection property-name constant. It
		/// also needs the same order of compare, Will, assign, Did and raise, so that both
		/// notification paths stay in step.
		/// </summary>
		[Export("ciscoNoCertPwd")]
		public bool CiscoNoCertPwd {
			get {
				return this.vPNConnection?.CiscoNoCertPwd ?? false;
			}
			set {
				if (this.vPNConnection.CiscoNoCertPwd != value) {
					this.WillChangeValue(VPNConnection.CiscoNoCertPwdPropertyName);
					this.vPNConnection.CiscoNoCertPwd = value;
					this.DidChangeValue(VPNConnection.CiscoNoCertPwdPropertyName);
					this.OnPropertyChanged(VPNConnection.CiscoNoCertPwdPropertyName);
				}
			}
			}
	}
}
