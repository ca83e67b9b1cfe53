/*
 * Exposes a PamProviderConnection to Cocoa bindings: each exported property reads or writes one
 * field of the connection kept in the base class's baseConnection, and turns nulls into empty
 * strings, false or 0. Setters write only when the value differs, and wrap the write in
 * WillChangeValue and DidChangeValue. The static AutomaticallyNotifiesObserversForKey turns
 * automatic KVO off for those same keys, so observers hear each change once. Properties in the
 * AdditionalProperties region reach into nested policy objects, skip the write when those objects
 * are absent, and raise no OnPropertyChanged. ConnectionStringPropertiesText maps the string array
 * to and from newline-separated text.
 */
using System;
using System.Linq;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// Holds no copy of the connection itself; every property goes through pamProviderConnection,
	/// which reads and writes baseConnection.
	/// </summary>
	public class PamProviderConnectionModel : BaseConnectionModel
	{
        /// <summary>
        /// Assigned only by the constructor that takes an engine; the other constructors leave it
        /// at null.
        /// </summary>
        readonly ConnectionEngine engine;
		/// <summary>
		/// Used when the runtime wraps an existing native object; a fresh PamProviderConnection is
		/// stored so the setters have a target from the start.
		/// </summary>
		public PamProviderConnectionModel(NativeHandle handle) : base(handle) {
			pamProviderConnection = new PamProviderConnection();
		}
		/// <summary>
		/// The getter casts baseConnection. A null base value gives null, and a base value of
		/// another connection type throws InvalidCastException. The setter stores into
		/// baseConnection, so the two always refer to the same object.
		/// </summary>
		protected PamProviderConnection pamProviderConnection
        {
			get => (PamProviderConnection)baseConnection;
            set
            {
                baseConnection = value;
            }
        }
        /// <summary>
        /// The parameterless base constructor runs implicitly before the connection and engine are
        /// assigned.
        /// </summary>
        public PamProviderConnectionModel(ConnectionEngine engine, PamProviderConnection pamProviderConnection)
		{
            this.pamProviderConnection = pamProviderConnection;
			this.engine = engine;
		}
        /// <summary>
        /// Assigns no connection itself, so whatever the base constructor leaves in baseConnection
        /// is what the properties see.
        /// </summary>
        protected PamProviderConnectionModel() : base()
        {
            
        }

        [Export("anyIdentityTemplateID")]
		public String AnyIdentityTemplateID
		{
			// There are three outcomes: no connection gives null, a connection with a null field
			// gives an empty string, and otherwise the stored text. Every string property down to
			// Username follows this same pattern.
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.AnyIdentityTemplateID == null)
                    return string.Empty;
                return pamProviderConnection.AnyIdentityTemplateID; 
            }
			set
            {
                // String != compares text, so writing the value already stored raises nothing. The
                // getter maps null to "" but this test uses the raw field, so writing "" over a
                // null field still counts as a change and notifies.
                if (pamProviderConnection.AnyIdentityTemplateID != value)
                {
                    // WillChangeValue must run before the write and DidChangeValue after it, so
                    // KVO observers can capture the old value. OnPropertyChanged then reports the
                    // change under the C# property name, not the exported key.
                    WillChangeValue( "anyIdentityTemplateID");
                    pamProviderConnection.AnyIdentityTemplateID = value;
                    DidChangeValue( "anyIdentityTemplateID");
                    OnPropertyChanged("AnyIdentityTemplateID");
                }
            }
		}

		[Export("authenticationDatabase")]
		public String AuthenticationDatabase
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.AuthenticationDatabase == null)
                    return string.Empty;
                return pamProviderConnection.AuthenticationDatabase; 
            }
			set
            {
                if (pamProviderConnection.AuthenticationDatabase != value)
                {
                    WillChangeValue( "authenticationDatabase");
                    pamProviderConnection.AuthenticationDatabase = value;
                    DidChangeValue( "authenticationDatabase");
                    OnPropertyChanged("AuthenticationDatabase");
                }
            }
		}

		[Export("clientID")]
		public String ClientID
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.ClientID == null)
                    return string.Empty;
                return pamProviderConnection.ClientID; 
            }
			set
            {
                if (pamProviderConnection.ClientID != value)
                {
                    WillChangeValue( "clientID");
                    pamProviderConnection.ClientID = value;
                    DidChangeValue( "clientID");
                    OnPropertyChanged("ClientID");
                }
            }
		}

		[Export("connectionSubType")]
		public String ConnectionSubType
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.ConnectionSubType == null)
                    return string.Empty;
                return pamProviderConnection.ConnectionSubType; 
            }
			set
            {
                if (pamProviderConnection.ConnectionSubType != value)
                {
                    WillChangeValue( "connectionSubType");
                    pamProviderConnection.ConnectionSubType = value;
                    DidChangeValue( "connectionSubType");
                    OnPropertyChanged("ConnectionSubType");
                }
            }
		}

		[Export("credentialConnectionID")]
		public String CredentialConnectionID
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.CredentialConnectionID == null)
                    return string.Empty;
                return pamProviderConnection.CredentialConnectionID; 
            }
			set
            {
                if (pamProviderConnection.CredentialConnectionID != value)
                {
                    WillChangeValue( "credentialConnectionID");
                    pamProviderConnection.CredentialConnectionID = value;
                    DidChangeValue( "credentialConnectionID");
                    OnPropertyChanged("CredentialConnectionID");
                }
            }
		}

		[Export("credentialRepositoryID")]
		public String CredentialRepositoryID
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.CredentialRepositoryID == null)
                    return string.Empty;
                return pamProviderConnection.CredentialRepositoryID; 
            }
			set
            {
                if (pamProviderConnection.CredentialRepositoryID != value)
                {
                    WillChangeValue( "credentialRepositoryID");
                    pamProviderConnection.CredentialRepositoryID = value;
                    DidChangeValue( "credentialRepositoryID");
                    OnPropertyChanged("CredentialRepositoryID");
                }
            }
		}

		[Export("databaseName")]
		public String DatabaseName
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.DatabaseName == null)
                    return string.Empty;
                return pamProviderConnection.DatabaseName; 
            }
			set
            {
                if (pamProviderConnection.DatabaseName != value)
                {
                    WillChangeValue( "databaseName");
                    pamProviderConnection.DatabaseName = value;
                    DidChangeValue( "databaseName");
                    OnPropertyChanged("DatabaseName");
                }
            }
		}

		[Export("daldevelGatewayID")]
		public String DaldevelGatewayID
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.DaldevelGatewayID == null)
                    return string.Empty;
                return pamProviderConnection.DaldevelGatewayID; 
            }
			set
            {
                if (pamProviderConnection.DaldevelGatewayID != value)
                {
                    // The key string passed to WillChangeValue and DidChangeValue must match the
                    // Export name and the entry in the switch below. If they differ, observers
                    // either miss the change or hear it twice.
                    WillChangeValue( "daldevelGatewayID");
                    pamProviderConnection.DaldevelGatewayID = value;
                    DidChangeValue( "daldevelGatewayID");
                    OnPropertyChanged("DaldevelGatewayID");
                }
            }
		}

		[Export("domainController")]
		public String DomainController
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.DomainController == null)
                    return string.Empty;
                return pamProviderConnection.DomainController; 
            }
			set
            {
                if (pamProviderConnection.DomainController != value)
                {
                    WillChangeValue( "domainController");
                    pamProviderConnection.DomainController = value;
                    DidChangeValue( "domainController");
                    OnPropertyChanged("DomainController");
                }
            }
		}

		[Export("domainName")]
		public String DomainName
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.DomainName == null)
                    return string.Empty;
                return pamProviderConnection.DomainName; 
            }
			set
            {
                if (pamProviderConnection.DomainName != value)
                {
                    WillChangeValue( "domainName");
                    pamProviderConnection.DomainName = value;
                    DidChangeValue( "domainName");
                    OnPropertyChanged("DomainName");
                }
            }
		}

		[Export("host")]
		public String Host
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.Host == null)
                    return string.Empty;
                return pamProviderConnection.Host; 
            }
			set
            {
                if (pamProviderConnection.Host != value)
                {
                    WillChangeValue( "host");
                    pamProviderConnection.Host = value;
                    DidChangeValue( "host");
                    OnPropertyChanged("Host");
                }
            }
		}

		[Export("ipAddress")]
		public String IpAddress
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.IpAddress == null)
                    return string.Empty;
                return pamProviderConnection.IpAddress; 
            }
			set
            {
                // Host and IpAddress are separate fields with separate keys, so changing one sends
                // no notification for the other.
                if (pamProviderConnection.IpAddress != value)
                {
                    WillChangeValue( "ipAddress");
                    pamProviderConnection.IpAddress = value;
                    DidChangeValue( "ipAddress");
                    OnPropertyChanged("IpAddress");
                }
            }
		}

		/// <summary>
		/// The exported key is "lDAPSEnable", with only the first letter lowered, and the switch
		/// below uses the same spelling.
		/// </summary>
		[Export("lDAPSEnable")]
		public bool LDAPSEnable
		{
			get {
                // Value-type properties have no null to return, so a missing connection reads as
                // false here and as 0 for the int properties.
                if (pamProviderConnection == null)
                    return default(bool);
                return pamProviderConnection.LDAPSEnable; 
            }
			set
            {
                if (pamProviderConnection.LDAPSEnable != value)
                {
                    WillChangeValue( "lDAPSEnable");
                    pamProviderConnection.LDAPSEnable = value;
                    DidChangeValue( "lDAPSEnable");
                    OnPropertyChanged("LDAPSEnable");
                }
            }
		}

		[Export("parentProviderID")]
		public String ParentProviderID
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.ParentProviderID == null)
                    return string.Empty;
                return pamProviderConnection.ParentProviderID; 
            }
			set
            {
                if (pamProviderConnection.ParentProviderID != value)
                {
                    WillChangeValue( "parentProviderID");
                    pamProviderConnection.ParentProviderID = value;
                    DidChangeValue( "parentProviderID");
                    OnPropertyChanged("ParentProviderID");
                }
            }
		}

		[Export("password")]
		public String Password
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.Password == null)
                    return string.Empty;
                return pamProviderConnection.Password; 
            }
			set
            {
                if (pamProviderConnection.Password != value)
                {
                    WillChangeValue( "password");
                    pamProviderConnection.Password = value;
                    DidChangeValue( "password");
                    OnPropertyChanged("Password");
                }
            }
		}

		[Export("passwordTemplateID")]
		public String PasswordTemplateID
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.PasswordTemplateID == null)
                    return string.Empty;
                return pamProviderConnection.PasswordTemplateID; 
            }
			set
            {
                if (pamProviderConnection.PasswordTemplateID != value)
                {
                    WillChangeValue( "passwordTemplateID");
                    pamProviderConnection.PasswordTemplateID = value;
                    DidChangeValue( "passwordTemplateID");
                    OnPropertyChanged("PasswordTemplateID");
                }
            }
		}

		[Export("port")]
		public int Port
		{
			get {
                if (pamProviderConnection == null)
                    return default(int);
                return pamProviderConnection.Port; 
            }
			set
            {
                // Any int is stored as given. Because 0 is also what the getter returns with no
                // connection, a binding sees the two cases alike.
                if (pamProviderConnection.Port != value)
                {
                    WillChangeValue( "port");
                    pamProviderConnection.Port = value;
                    DidChangeValue( "port");
                    OnPropertyChanged("Port");
                }
            }
		}

		[Export("safePassword")]
		public String SafePassword
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.SafePassword == null)
                    return string.Empty;
                return pamProviderConnection.SafePassword; 
            }
			set
            {
                if (pamProviderConnection.SafePassword != value)
                {
                    WillChangeValue( "safePassword");
                    pamProviderConnection.SafePassword = value;
                    DidChangeValue( "safePassword");
                    OnPropertyChanged("SafePassword");
                }
            }
		}

		[Export("sid")]
		public String Sid
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.Sid == null)
                    return string.Empty;
                return pamProviderConnection.Sid; 
            }
			set
            {
                if (pamProviderConnection.Sid != value)
                {
                    WillChangeValue( "sid");
                    pamProviderConnection.Sid = value;
                    DidChangeValue( "sid");
                    OnPropertyChanged("Sid");
                }
            }
		}

		[Export("sshKeyRotationBitCount")]
		public int SshKeyRotationBitCount
		{
			get {
                if (pamProviderConnection == null)
                    return default(int);
                return pamProviderConnection.SshKeyRotationBitCount; 
            }
			set
            {
                // Compared and stored as a plain int. Unlike SshKeyRotationType further down, it
                // is reported through OnPropertyChanged as well as KVO.
                if (pamProviderConnection.SshKeyRotationBitCount != value)
                {
                    WillChangeValue( "sshKeyRotationBitCount");
                    pamProviderConnection.SshKeyRotationBitCount = value;
                    DidChangeValue( "sshKeyRotationBitCount");
                    OnPropertyChanged("SshKeyRotationBitCount");
                }
            }
		}

		[Export("tenantID")]
		public String TenantID
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.TenantID == null)
                    return string.Empty;
                return pamProviderConnection.TenantID; 
            }
			set
            {
                if (pamProviderConnection.TenantID != value)
                {
                    WillChangeValue( "tenantID");
                    pamProviderConnection.TenantID = value;
                    DidChangeValue( "tenantID");
                    OnPropertyChanged("TenantID");
                }
            }
		}

		[Export("timeout")]
		public int Timeout
		{
			get {
                if (pamProviderConnection == null)
                    return default(int);
                return pamProviderConnection.Timeout; 
            }
			set
            {
                if (pamProviderConnection.Timeout != value)
                {
                    WillChangeValue( "timeout");
                    pamProviderConnection.Timeout = value;
                    DidChangeValue( "timeout");
                    OnPropertyChanged("Timeout");
                }
            }
		}

		[Export("useCredSSP")]
		public bool UseCredSSP
		{
			get {
                if (pamProviderConnection == null)
                    return default(bool);
                return pamProviderConnection.UseCredSSP; 
            }
			set
            {
                // Setting the flag to the state it already has sends no notification.
                if (pamProviderConnection.UseCredSSP != value)
                {
                    WillChangeValue( "useCredSSP");
                    pamProviderConnection.UseCredSSP = value;
                    DidChangeValue( "useCredSSP");
                    OnPropertyChanged("UseCredSSP");
                }
            }
		}

		/// <summary>
		/// Last of the first group: each key from anyIdentityTemplateID to username also appears in
		/// the switch below.
		/// </summary>
		[Export("username")]
		public String Username
		{
			get {
                if (pamProviderConnection == null)
                    return null;
                if (pamProviderConnection.Username == null)
                    return string.Empty;
                return pamProviderConnection.Username; 
            }
			set
            {
                if (pamProviderConnection.Username != value)
                {
                    WillChangeValue( "username");
                    pamProviderConnection.Username = value;
                    DidChangeValue( "username");
                    OnPropertyChanged("Username");
                }
            }
		}

        /// <summary>
        /// Being static readonly, it can only be given a value in its declaration or a static
        /// constructor. Its contents are extra keys to exclude from automatic notification.
        /// </summary>
        static readonly string[] KeysIgnoringAutoNotification;

        /// <summary>
        /// Exported under the KVO class-method selector, so the Objective-C runtime asks it, key by
        /// key, whether to send change notifications automatically. It returns false for each key
        /// whose setter already calls WillChangeValue and DidChangeValue, which would otherwise be
        /// reported twice.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// A refusal from NSObject wins: a key the base does not auto-notify is never switched
			// back on here.
			if (!NSObject.AutomaticallyNotifiesObserversForKey(key))
			{
				return false;
			}

			// The ?. together with == true makes a null array count as no match, so the check
			// falls through to the switch.
			if (KeysIgnoringAutoNotification?.Contains(key) == true)
            {
                return false;
            }
			// For example, "host" matches a case and returns false.
			// "connectionStringPropertiesText" matches none and returns true, so KVO reports
			// writes to it automatically.
			switch (key)
			{
				case "anyIdentityTemplateID":
				case "authenticationDatabase":
				case "clientID":
				case "connectionSubType":
				case "credentialConnectionID":
				case "credentialRepositoryID":
				case "databaseName":
				case "daldevelGatewayID":
				case "domainController":
				case "domainName":
				case "host":
				case "ipAddress":
				case "lDAPSEnable":
				case "parentProviderID":
				case "password":
				case "passwordTemplateID":
				case "port":
				case "safePassword":
				case "sid":
				case "sshKeyRotationBitCount":
				case "tenantID":
				case "timeout":
				case "useCredSSP":
				case "username":
				case "accountLifecyclePolicyMode":
				case "awsAccessKeyId":
				case "checkoutPolicyID":
				case "checkoutPolicyMode":
				case "jitElevationAssociatePrivilegeSetsWithEntries":
				case "jitElevationDelayInSecond":
				case "jitElevationPrivilegeSetsEnabled":
				case "jitElevationTemplateAccountCreationLocation":
				case "jitElevationTemporaryGroupCreationLocation":
				case "jitElevationTemporaryGroupNamePrefix":
				case "powershellResolutionMode":
				case "sshKeyRotationType":
					return false;
			}
			// Keys in the AdditionalProperties region that notify by hand are listed above; any
			// other key keeps automatic notification.
			return true;
		}
	#region AdditionalProperties
    [Export("accountLifecyclePolicyMode")]
	public int AccountLifecyclePolicyMode
	{
		// The enum reaches bindings as its int value. With no connection or no policy, ?? default
		// yields the enum's zero value, read as 0.
		get => (int)(pamProviderConnection?.AccountLifecyclePolicy?.PolicyMode ?? default);
		set
		{
			// If the policy object is missing, the write does nothing and creates no policy.
			// Unlike the first group, no OnPropertyChanged follows a change.
			if (pamProviderConnection?.AccountLifecyclePolicy != null && 
			    (int)pamProviderConnection.AccountLifecyclePolicy.PolicyMode != value)
			{
				WillChangeValue("accountLifecyclePolicyMode");
				// Any int is cast straight to the enum type, so numbers outside its named members
				// are stored as they are.
				pamProviderConnection.AccountLifecyclePolicy.PolicyMode = (Daldevel.Server.Managers.Pam.Enums.AccountLifecyclePolicyMode)value;
				DidChangeValue("accountLifecyclePolicyMode");
			}
		}
	}

	[Export("awsAccessKeyId")]
	public string AwsAccessKeyId
	{
		// Unlike the first group, a missing connection or AWS object reads as an empty string, not
		// null.
		get => pamProviderConnection?.AWS?.AccessKeyId ?? string.Empty;
		set
		{
			// Writes are skipped while AWS is null.
			if (pamProviderConnection?.AWS != null && pamProviderConnection.AWS.AccessKeyId != value)
			{
				WillChangeValue("awsAccessKeyId");
				pamProviderConnection.AWS.AccessKeyId = value;
				DidChangeValue("awsAccessKeyId");
			}
		}
	}

	[Export("checkoutPolicyID")]
	public string CheckoutPolicyID
	{
		get => pamProviderConnection?.CheckoutPolicy?.PolicyID ?? string.Empty;
		set
		{
			if (pamProviderConnection?.CheckoutPolicy != null && 
			    pamProviderConnection.CheckoutPolicy.PolicyID != value)
			{
				WillChangeValue("checkoutPolicyID");
				pamProviderConnection.CheckoutPolicy.PolicyID = value;
				DidChangeValue("checkoutPolicyID");
			}
		}
	}

	[Export("checkoutPolicyMode")]
	public int CheckoutPolicyMode
	{
		// CheckoutPolicyID and CheckoutPolicyMode share one CheckoutPolicy object, so both setters
		// do nothing until that object exists.
		get => (int)(pamProviderConnection?.CheckoutPolicy?.PolicyMode ?? default);
		set
		{
			if (pamProviderConnection?.CheckoutPolicy != null && 
			    (int)pamProviderConnection.CheckoutPolicy.PolicyMode != value)
			{
				WillChangeValue("checkoutPolicyMode");
				pamProviderConnection.CheckoutPolicy.PolicyMode = (Daldevel.Server.Managers.Pam.Enums.CheckoutPolicyMode)value;
				DidChangeValue("checkoutPolicyMode");
			}
		}
	}

	[Export("connectionStringPropertiesText")]
	public string ConnectionStringPropertiesText
	{
		get
		{
			// A null array and a zero-length array both read as an empty string.
			if (pamProviderConnection?.ConnectionStringProperties == null || 
			    pamProviderConnection.ConnectionStringProperties.Length == 0)
			{
				return string.Empty;
			}
			// For example, ["a=1", "b=2"] reads as "a=1\nb=2". Reading back after a write
			// therefore gives \n line ends and trimmed lines.
			return string.Join("\n", pamProviderConnection.ConnectionStringProperties);
		}
		set
		{
			// With no connection, the text is dropped.
			if (pamProviderConnection == null)
				return;
				
			// Blank or whitespace-only text stores an empty array rather than null.
			if (string.IsNullOrWhiteSpace(value))
			{
				pamProviderConnection.ConnectionStringProperties = Array.Empty<string>();
			}
			else
			{
				// Splitting on both \r and \n with RemoveEmptyEntries handles \r\n, \n and \r line
				// ends. Whitespace-only lines survive that step, hence the trim and the filter.
				// Example: "  a=1 \r\n\r\n   \nb=2" splits to "  a=1 ", "   ", "b=2" and ends as
				// ["a=1", "b=2"]. No KVO or OnPropertyChanged call is made here.
				pamProviderConnection.ConnectionStringProperties = value
					.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(line => line.Trim())
					.Where(line => !string.IsNullOrWhiteSpace(line))
					.ToArray();
			}
		}
	}

	[Export("jitElevationAssociatePrivilegeSetsWithEntries")]
	public bool JitElevationAssociatePrivilegeSetsWithEntries
	{
		// All six JitElevation properties go through the same JitElevation object. When it or the
		// connection is missing, the bools read false, the delay reads 0 and the strings read
		// empty.
		get => pamProviderConnection?.JitElevation?.AssociatePrivilegeSetsWithEntries ?? default;
		set
		{
			// Writes are skipped while JitElevation is null, as in each setter through to
			// TemporaryGroupNamePrefix.
			if (pamProviderConnection?.JitElevation != null && 
			    pamProviderConnection.JitElevation.AssociatePrivilegeSetsWithEntries != value)
			{
				WillChangeValue("jitElevationAssociatePrivilegeSetsWithEntries");
				pamProviderConnection.JitElevation.AssociatePrivilegeSetsWithEntries = value;
				DidChangeValue("jitElevationAssociatePrivilegeSetsWithEntries");
			}
		}
	}

	[Export("jitElevationDelayInSecond")]
	public int JitElevationDelayInSecond
	{
		get => pamProviderConnection?.JitElevation?.DelayInSecond ?? default;
		set
		{
			if (pamProviderConnection?.JitElevation != null && 
			    pamProviderConnection.JitElevation.DelayInSecond != value)
			{
				WillChangeValue("jitElevationDelayInSecond");
				pamProviderConnection.JitElevation.DelayInSecond = value;
				DidChangeValue("jitElevationDelayInSecond");
			}
		}
	}

	[Export("jitElevationPrivilegeSetsEnabled")]
	public bool JitElevationPrivilegeSetsEnabled
	{
		get => pamProviderConnection?.JitElevation?.PrivilegeSetsEnabled ?? default;
		set
		{
			if (pamProviderConnection?.JitElevation != null && 
			    pamProviderConnection.JitElevation.PrivilegeSetsEnabled != value)
			{
				WillChangeValue("jitElevationPrivilegeSetsEnabled");
				pamProviderConnection.JitElevation.PrivilegeSetsEnabled = value;
				DidChangeValue("jitElevationPrivilegeSetsEnabled");
			}
		}
	}

	[Export("jitElevationTemplateAccountCreationLocation")]
	public string JitElevationTemplateAccountCreationLocation
	{
		// Setting null stores null, yet this getter then reads it back as an empty string.
		get => pamProviderConnection?.JitElevation?.TemplateAccountCreationLocation ?? string.Empty;
		set
		{
			if (pamProviderConnection?.JitElevation != null && 
			    pamProviderConnection.JitElevation.TemplateAccountCreationLocation != value)
			{
				WillChangeValue("jitElevationTemplateAccountCreationLocation");
				pamProviderConnection.JitElevation.TemplateAccountCreationLocation = value;
				DidChangeValue("jitElevationTemplateAccountCreationLocation");
			}
		}
	}

	[Export("jitElevationTemporaryGroupCreationLocation")]
	public string JitElevationTemporaryGroupCreationLocation
	{
		get => pamProviderConnection?.JitElevation?.TemporaryGroupCreationLocation ?? string.Empty;
		set
		{
			if (pamProviderConnection?.JitElevation != null && 
			    pamProviderConnection.JitElevation.TemporaryGroupCreationLocation != value)
			{
				WillChangeValue("jitElevationTemporaryGroupCreationLocation");
				pamProviderConnection.JitElevation.TemporaryGroupCreationLocation = value;
				DidChangeValue("jitElevationTemporaryGroupCreationLocation");
			}
		}
	}

	[Export("jitElevationTemporaryGroupNamePrefix")]
	public string JitElevationTemporaryGroupNamePrefix
	{
		get => pamProviderConnection?.JitElevation?.TemporaryGroupNamePrefix ?? string.Empty;
		set
		{
			// A later write of "" over a stored null still counts as a change, because the
			// comparison uses the raw field.
			if (pamProviderConnection?.JitElevation != null && 
			    pamProviderConnection.JitElevation.TemporaryGroupNamePrefix != value)
			{
				WillChangeValue("jitElevationTemporaryGroupNamePrefix");
				pamProviderConnection.JitElevation.TemporaryGroupNamePrefix = value;
				DidChangeValue("jitElevationTemporaryGroupNamePrefix");
			}
		}
	}

	/// <summary>
	/// The enum is exposed as int for bindings; the getter returns 0 when no connection is bound.
	/// </summary>
	[Export("powershellResolutionMode")]
	public int PowershellResolutionMode
	{
		get => (int)(pamProviderConnection?.PowershellResolutionMode ?? default);
		set
		{
			// This value sits on the connection itself, not on a nested policy, so only a missing
			// connection blocks the write.
			if (pamProviderConnection != null && 
			    (int)pamProviderConnection.PowershellResolutionMode != value)
			{
				WillChangeValue("powershellResolutionMode");
				pamProviderConnection.PowershellResolutionMode = (Daldevel.Server.Managers.Pam.Enums.PowershellResolutionMode)value;
				DidChangeValue("powershellResolutionMode");
			}
		}
	}

	/// <summary>
	/// Exposed as int like the one above; the int is cast to SSHKeyType without validation.
	/// </summary>
	[Export("sshKeyRotationType")]
	public int SshKeyRotationType
	{
		// With no connection, ?? default gives SSHKeyType's zero value, read as 0.
		get => (int)(pamProviderConnection?.SshKeyRotationType ?? default);
		set
		{
			if (pamProviderConnection != null && 
			    (int)pamProviderConnection.SshKeyRotationType != value)
			{
				WillChangeValue("sshKeyRotationType");
				// Casts to SSHKeyType from the RemoteDesktopManager namespace, not to one of the
				// Pam enums used above.
				pamProviderConnection.SshKeyRotationType = (Daldevel.RemoteDesktopManager.SSHKeyType)value;
				DidChangeValue("sshKeyRotationType");
			}
		}
	}
	#endregion
    }
}
