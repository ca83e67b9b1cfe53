/*
 * Exposes the fields of the model's Connection object to Cocoa key-value coding and bindings, with
 * one exported property per field, as one part of the partial VPNConnectionMacModel class. Each
 * getter reads straight through to Connection. When no connection is set it returns null, false or
 * 0, and it turns a stored null string into an empty string. Each setter writes to Connection only
 * when the value differs. It brackets the assignment with WillChangeValue and DidChangeValue under
 * the exported key, then calls OnPropertyChanged with the C# property name. Nothing is cached
 * here, so Connection is the only state these properties share.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

using AppKit;

namespace Client.Scaffolds
{
    public partial class VPNConnectionMacModel : NSObject
    {
		/// <summary>
		/// The Export key is the name that Objective-C code and bindings use. It must match the
		/// string passed to WillChangeValue and DidChangeValue in the setter, or observers of this
		/// key are not told about changes.
		/// </summary>
		[Export("beforeVPNDisconnectionCommandLine")]
		public string BeforeVPNDisconnectionCommandLine
		{
			get
			{
                // With no connection the getter returns null, so a binding can tell an unset model
                // apart from a connection whose value is empty.
                if (this.Connection == null)
                    return null;
                // A stored null reads back as an empty string. For example, a connection whose
                // command line was never set shows "" here rather than null.
                return Connection.BeforeVPNDisconnectionCommandLine == null ? string.Empty : Connection.BeforeVPNDisconnectionCommandLine;
			}
			set
			{
                // The string != operator compares contents, so writing the same text again skips
                // every notification. Writing "" over a stored null still counts as a change: it
                // stores "" and notifies, even though the getter showed "" both before and after.
                if (Connection.BeforeVPNDisconnectionCommandLine != value)
                {
                    // Cocoa can capture the old value during WillChangeValue for observers that
                    // asked for it, so the assignment has to sit between this call and
                    // DidChangeValue.
                    this.WillChangeValue("beforeVPNDisconnectionCommandLine");
                    Connection.BeforeVPNDisconnectionCommandLine = value;
                    this.DidChangeValue("beforeVPNDisconnectionCommandLine");
                    // OnPropertyChanged receives the C# property name, not the lower-camel
                    // exported key, so .NET listeners and Cocoa observers spell the same property
                    // differently.
                    this.OnPropertyChanged("BeforeVPNDisconnectionCommandLine");
                }
			}
		}
		[Export("beforeVPNDisconnectionPromptMessage")]
		public string BeforeVPNDisconnectionPromptMessage
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // Same null-to-empty rule as the command line, so a text field bound here never
                // receives a null while a connection exists.
                return Connection.BeforeVPNDisconnectionPromptMessage == null ? string.Empty : Connection.BeforeVPNDisconnectionPromptMessage;
			}
			set
			{
                // This key and the OnPropertyChanged name below must be kept in step with the
                // Export attribute if the property is renamed.
                if (Connection.BeforeVPNDisconnectionPromptMessage != value)
                {
                    this.WillChangeValue("beforeVPNDisconnectionPromptMessage");
                    Connection.BeforeVPNDisconnectionPromptMessage = value;
                    this.DidChangeValue("beforeVPNDisconnectionPromptMessage");
                    this.OnPropertyChanged("BeforeVPNDisconnectionPromptMessage");
                }
			}
		}
		[Export("beforeVPNDisconnectionScriptFileName")]
		public string BeforeVPNDisconnectionScriptFileName
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // The file name is passed through as stored; no path checks or normalisation
                // happen in this model.
                return Connection.BeforeVPNDisconnectionScriptFileName == null ? string.Empty : Connection.BeforeVPNDisconnectionScriptFileName;
			}
			set
			{
                if (Connection.BeforeVPNDisconnectionScriptFileName != value)
                {
                    this.WillChangeValue("beforeVPNDisconnectionScriptFileName");
                    Connection.BeforeVPNDisconnectionScriptFileName = value;
                    this.DidChangeValue("beforeVPNDisconnectionScriptFileName");
                    this.OnPropertyChanged("BeforeVPNDisconnectionScriptFileName");
                }
			}
		}
		/// <summary>
		/// Boolean fields have no null case, so the getter falls back to false only when Connection
		/// is missing.
		/// </summary>
		[Export("ciscoAcceptContinuePrompt")]
		public bool CiscoAcceptContinuePrompt
		{
			get
			{
                if (this.Connection == null)
                    return false;
                // A connection that is present but stores false looks the same to a binding as a
                // model with no connection.
                return Connection.CiscoAcceptContinuePrompt;
			}
			set
			{
                // bool comparison here is by value, so toggling a checkbox to its current state
                // raises no notifications.
                if (Connection.CiscoAcceptContinuePrompt != value)
                {
                    this.WillChangeValue("ciscoAcceptContinuePrompt");
                    Connection.CiscoAcceptContinuePrompt = value;
                    this.DidChangeValue("ciscoAcceptContinuePrompt");
                    this.OnPropertyChanged("CiscoAcceptContinuePrompt");
                }
			}
		}
		[Export("ciscoNoCertPwd")]
		public bool CiscoNoCertPwd
		{
			get
			{
                if (this.Connection == null)
                    return false;
                // Returned directly from Connection with no conversion, like the other boolean
                // properties.
                return Connection.CiscoNoCertPwd;
			}
			set
			{
                if (Connection.CiscoNoCertPwd != value)
                {
                    this.WillChangeValue("ciscoNoCertPwd");
                    Connection.CiscoNoCertPwd = value;
                    this.DidChangeValue("ciscoNoCertPwd");
                    this.OnPropertyChanged("CiscoNoCertPwd");
                }
			}
		}
		/// <summary>
		/// The text goes to and from Connection unchanged; nothing in this model transforms it
		/// before binding code sees it.
		/// </summary>
		[Export("ciscoPassword")]
		public string CiscoPassword
		{
			get
			{
                if (this.Connection == null)
                    return null;
                return Connection.CiscoPassword == null ? string.Empty : Connection.CiscoPassword;
			}
			set
			{
                // Only a real change reaches Connection, so bindings that push the same text on
                // every edit do not trigger repeated notifications.
                if (Connection.CiscoPassword != value)
                {
                    this.WillChangeValue("ciscoPassword");
                    Connection.CiscoPassword = value;
                    this.DidChangeValue("ciscoPassword");
                    this.OnPropertyChanged("CiscoPassword");
                }
			}
		}
		[Export("ciscoProfile")]
		public string CiscoProfile
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // Null becomes empty here as well, so a bound selection or text field always gets
                // a string once a connection is present.
                return Connection.CiscoProfile == null ? string.Empty : Connection.CiscoProfile;
			}
			set
			{
                if (Connection.CiscoProfile != value)
                {
                    this.WillChangeValue("ciscoProfile");
                    Connection.CiscoProfile = value;
                    this.DidChangeValue("ciscoProfile");
                    this.OnPropertyChanged("CiscoProfile");
                }
			}
		}
		[Export("ciscoPromptForPassword")]
		public bool CiscoPromptForPassword
		{
			get
			{
                if (this.Connection == null)
                    return false;
                // Falls back to false without a connection, so the bound control shows as off
                // until a connection is assigned.
                return Connection.CiscoPromptForPassword;
			}
			set
			{
                if (Connection.CiscoPromptForPassword != value)
                {
                    this.WillChangeValue("ciscoPromptForPassword");
                    Connection.CiscoPromptForPassword = value;
                    this.DidChangeValue("ciscoPromptForPassword");
                    this.OnPropertyChanged("CiscoPromptForPassword");
                }
			}
		}
		[Export("ciscoSafePassword")]
		public string CiscoSafePassword
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // Same pass-through rule as the other password property: the stored value is
                // returned as is, or "" if null.
                return Connection.CiscoSafePassword == null ? string.Empty : Connection.CiscoSafePassword;
			}
			set
			{
                if (Connection.CiscoSafePassword != value)
                {
                    this.WillChangeValue("ciscoSafePassword");
                    Connection.CiscoSafePassword = value;
                    this.DidChangeValue("ciscoSafePassword");
                    this.OnPropertyChanged("CiscoSafePassword");
                }
			}
		}
		[Export("ciscoUserName")]
		public string CiscoUserName
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // An empty string and a never-set value both read back as "".
                return Connection.CiscoUserName == null ? string.Empty : Connection.CiscoUserName;
			}
			set
			{
                if (Connection.CiscoUserName != value)
                {
                    this.WillChangeValue("ciscoUserName");
                    Connection.CiscoUserName = value;
                    this.DidChangeValue("ciscoUserName");
                    this.OnPropertyChanged("CiscoUserName");
                }
			}
		}
		[Export("ciscoWaitForExit")]
		public bool CiscoWaitForExit
		{
			get
			{
                if (this.Connection == null)
                    return false;
                // Read straight from Connection; no default other than false applies, and only
                // when the connection is absent.
                return Connection.CiscoWaitForExit;
			}
			set
			{
                if (Connection.CiscoWaitForExit != value)
                {
                    this.WillChangeValue("ciscoWaitForExit");
                    Connection.CiscoWaitForExit = value;
                    this.DidChangeValue("ciscoWaitForExit");
                    this.OnPropertyChanged("CiscoWaitForExit");
                }
			}
		}
		/// <summary>
		/// Integer fields return 0 without a connection, which a binding cannot tell apart from a
		/// stored 0.
		/// </summary>
		[Export("ciscoWaitTimeCommand")]
		public int CiscoWaitTimeCommand
		{
			get
			{
                if (this.Connection == null)
                    return 0;
                return Connection.CiscoWaitTimeCommand;
			}
			set
			{
                // int equality means a bound stepper or text field that commits the same number
                // leaves Connection untouched.
                if (Connection.CiscoWaitTimeCommand != value)
                {
                    this.WillChangeValue("ciscoWaitTimeCommand");
                    Connection.CiscoWaitTimeCommand = value;
                    this.DidChangeValue("ciscoWaitTimeCommand");
                    this.OnPropertyChanged("CiscoWaitTimeCommand");
                }
			}
		}
		[Export("closeArguments")]
		public string CloseArguments
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // Arguments are returned as one stored string. This property does no splitting or
                // quoting.
                return Connection.CloseArguments == null ? string.Empty : Connection.CloseArguments;
			}
			set
			{
                if (Connection.CloseArguments != value)
                {
                    this.WillChangeValue("closeArguments");
                    Connection.CloseArguments = value;
                    this.DidChangeValue("closeArguments");
                    this.OnPropertyChanged("CloseArguments");
                }
			}
		}
		[Export("closeConnectionAfterTime")]
		public int CloseConnectionAfterTime
		{
			get
			{
                // Like the other integer property, 0 stands in for a missing connection. The model
                // does not validate or clamp the stored number.
                if (this.Connection == null)
                    return 0;
                return Connection.CloseConnectionAfterTime;
			}
			set
			{
                // Any int reaches Connection, negative values included, because the only check is
                // for a change.
                if (Connection.CloseConnectionAfterTime != value)
                {
                    this.WillChangeValue("closeConnectionAfterTime");
                    Connection.CloseConnectionAfterTime = value;
                    this.DidChangeValue("closeConnectionAfterTime");
                    this.OnPropertyChanged("CloseConnectionAfterTime");
                }
			}
		}
		[Export("credentialConnectionGroup")]
		public string CredentialConnectionGroup
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // A null group name reads back as "", so observers see an empty string once a
                // connection exists.
                return Connection.CredentialConnectionGroup == null ? string.Empty : Connection.CredentialConnectionGroup;
			}
			set
			{
                if (Connection.CredentialConnectionGroup != value)
                {
                    this.WillChangeValue("credentialConnectionGroup");
                    Connection.CredentialConnectionGroup = value;
                    this.DidChangeValue("credentialConnectionGroup");
                    this.OnPropertyChanged("CredentialConnectionGroup");
                }
			}
		}
		[Export("credentialDynamicDescription")]
		public string CredentialDynamicDescription
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // Description and value below follow the identical null and change rules, so
                // updating one never notifies observers of the other.
                return Connection.CredentialDynamicDescription == null ? string.Empty : Connection.CredentialDynamicDescription;
			}
			set
			{
                if (Connection.CredentialDynamicDescription != value)
                {
                    this.WillChangeValue("credentialDynamicDescription");
                    Connection.CredentialDynamicDescription = value;
                    this.DidChangeValue("credentialDynamicDescription");
                    this.OnPropertyChanged("CredentialDynamicDescription");
                }
			}
		}
		[Export("credentialDynamicValue")]
		public string CredentialDynamicValue
		{
			get
			{
                if (this.Connection == null)
                    return null;
                return Connection.CredentialDynamicValue == null ? string.Empty : Connection.CredentialDynamicValue;
			}
			set
			{
                // Each setter notifies only its own key, so bindings on sibling properties are not
                // refreshed when this one changes.
                if (Connection.CredentialDynamicValue != value)
                {
                    this.WillChangeValue("credentialDynamicValue");
                    Connection.CredentialDynamicValue = value;
                    this.DidChangeValue("credentialDynamicValue");
                    this.OnPropertyChanged("CredentialDynamicValue");
                }
			}
		}
		[Export("customWaitForExit")]
		public bool CustomWaitForExit
		{
			get
			{
                if (this.Connection == null)
                    return false;
                // Returns false without a connection; otherwise it returns the stored flag
                // unchanged.
                return Connection.CustomWaitForExit;
			}
			set
			{
                if (Connection.CustomWaitForExit != value)
                {
                    this.WillChangeValue("customWaitForExit");
                    Connection.CustomWaitForExit = value;
                    this.DidChangeValue("customWaitForExit");
                    this.OnPropertyChanged("CustomWaitForExit");
                }
			}
		}
		[Export("detectNetworkAdapterName")]
		public string DetectNetworkAdapterName
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // The adapter name is stored verbatim; no lookup of real network adapters happens
                // in this model.
                return Connection.DetectNetworkAdapterName == null ? string.Empty : Connection.DetectNetworkAdapterName;
			}
			set
			{
                if (Connection.DetectNetworkAdapterName != value)
                {
                    this.WillChangeValue("detectNetworkAdapterName");
                    Connection.DetectNetworkAdapterName = value;
                    this.DidChangeValue("detectNetworkAdapterName");
                    this.OnPropertyChanged("DetectNetworkAdapterName");
                }
			}
		}
		[Export("daldevelGatewayID")]
		public string DaldevelGatewayID
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // Null becomes "", in keeping with the other string properties, so the bound field
                // stays empty rather than null.
                return Connection.DaldevelGatewayID == null ? string.Empty : Connection.DaldevelGatewayID;
			}
			set
			{
                if (Connection.DaldevelGatewayID != value)
                {
                    this.WillChangeValue("daldevelGatewayID");
                    Connection.DaldevelGatewayID = value;
                    this.DidChangeValue("daldevelGatewayID");
                    this.OnPropertyChanged("DaldevelGatewayID");
                }
			}
		}
		[Export("domain")]
		public string Domain
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // The domain string passes through unchanged, with the same null-connection and
                // null-value handling as the other strings.
                return Connection.Domain == null ? string.Empty : Connection.Domain;
			}
			set
			{
                if (Connection.Domain != value)
                {
                    this.WillChangeValue("domain");
                    Connection.Domain = value;
                    this.DidChangeValue("domain");
                    this.OnPropertyChanged("Domain");
                }
			}
		}
		[Export("embeddedMicrosoftConfiguration")]
		public string EmbeddedMicrosoftConfiguration
		{
			get
			{
                if (this.Connection == null)
                    return null;
                // The configuration is kept as one string on Connection and is returned whole. It
                // is not parsed or validated here.
                return Connection.EmbeddedMicrosoftConfiguration == null ? string.Empty : Connection.EmbeddedMicrosoftConfiguration;
			}
			set
			{
                if (Connection.EmbeddedMicrosoftConfiguration != value)
                {
                    this.WillChangeValue("embeddedMicrosoftConfiguration");
                    Connection.EmbeddedMicrosoftConfiguration = value;
                    this.DidChangeValue("embeddedMicrosoftConfiguration");
                    // This is the last change hook in this part of the class. Any new property
                    // added here needs the same Will, assign, Did and OnPropertyChanged order to
                    // keep both kinds of observers in sync.
                    this.OnPropertyChanged("EmbeddedMicrosoftConfiguration");
                }
			}
		}
    }
}
