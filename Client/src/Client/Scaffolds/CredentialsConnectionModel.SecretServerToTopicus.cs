/*
 * Exposes the values held by the cc23c438bf8fd003014b7bcac03830f33 field as Objective-C exported
 * properties, so Cocoa bindings and key-value observers can read and edit them by key. Every
 * getter first checks that field for null and then returns null, false or 0. String getters also
 * turn a stored null into an empty string. Every setter compares the new value with the stored one
 * and acts only when they differ. It wraps the assignment in WillChangeValue and DidChangeValue
 * for the property's own exported key, then calls OnPropertyChanged with the key hasSaved. All
 * properties share that one backing field.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel : NSObject
	{
		/// <summary>
		/// The Export name is the key that Objective-C callers and bindings use. It must match the
		/// strings passed to WillChangeValue and DidChangeValue below, or observers of this key
		/// receive no notice of the change.
		/// </summary>
		[Export("secretServerPrivateKeyModePassword")]
		public string SecretServerPrivateKeyModePassword
		{
			// Two null cases give different results. A missing backing object gives null, while a
			// missing value on an existing object gives an empty string.
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				// Example: if the backing object exists and this value is null, the getter returns
				// "". A bound text field then shows blank instead of receiving nil.
				return ((cc23c438bf8fd003014b7bcac03830f33.SecretServerPrivateKeyModePassword == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.SecretServerPrivateKeyModePassword);
			}
			// The setter does not convert null to empty. Assigning null stores null, and the next
			// read returns an empty string again.
			set {
				// C# string == compares contents ordinally, so assigning an equal string skips
				// every notification. A stored null and an incoming "" count as different: the
				// store becomes "" and notices fire, even though the getter returned "" both
				// before and after.
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerPrivateKeyModePassword == value))
				{
					// WillChangeValue must come before the assignment, so that key-value observers
					// asking for the old value still see it. Each call needs its matching
					// DidChangeValue for the same key.
					WillChangeValue("secretServerPrivateKeyModePassword");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerPrivateKeyModePassword = value;
					}
					// DidChangeValue runs after the store, so observers that read the property at
					// this point get the new value.
					DidChangeValue("secretServerPrivateKeyModePassword");
					// Every real edit also reports the hasSaved key through OnPropertyChanged.
					// This call comes last, after this property's own will/did pair has finished.
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Uses the same string pattern as the property above: a missing object reads as null, a
		/// null value reads as empty, and the setter notifies only when the contents change.
		/// </summary>
		[Export("secretServerPrivateKeyModeUsername")]
		public string SecretServerPrivateKeyModeUsername
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.SecretServerPrivateKeyModeUsername == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.SecretServerPrivateKeyModeUsername);
			}
			set {
				// The equality check is the only guard on this setter. No trimming or validation
				// is done, so text that is only whitespace is stored exactly as given.
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerPrivateKeyModeUsername == value))
				{
					WillChangeValue("secretServerPrivateKeyModeUsername");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerPrivateKeyModeUsername = value;
					}
					DidChangeValue("secretServerPrivateKeyModeUsername");
					// OnPropertyChanged for hasSaved fires once per actual change. Three setter
					// calls with three different values give three calls, and a fourth call
					// repeating the last value gives none.
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// This value is held as a string and is never parsed here, so any text passes straight
		/// through to the backing object.
		/// </summary>
		[Export("secretServerSecretId")]
		public string SecretServerSecretId
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.SecretServerSecretId == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.SecretServerSecretId);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerSecretId == value))
				{
					WillChangeValue("secretServerSecretId");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerSecretId = value;
					}
					DidChangeValue("secretServerSecretId");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Works like the other string properties: reads swap null for empty, and writes store the
		/// raw value.
		/// </summary>
		[Export("secretServerTemplate")]
		public string SecretServerTemplate
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.SecretServerTemplate == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.SecretServerTemplate);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerTemplate == value))
				{
					WillChangeValue("secretServerTemplate");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerTemplate = value;
					}
					DidChangeValue("secretServerTemplate");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Boolean properties skip the empty-string conversion. A missing backing object reads as
		/// false, which callers cannot tell apart from a stored false.
		/// </summary>
		[Export("secretServerTrimMachineDomainAfterFirstDot")]
		public bool SecretServerTrimMachineDomainAfterFirstDot
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;
				return cc23c438bf8fd003014b7bcac03830f33.SecretServerTrimMachineDomainAfterFirstDot;
			}
			set {
				// bool == compares values. Setting true when the stored flag is already true
				// raises no will/did notices and no hasSaved call.
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerTrimMachineDomainAfterFirstDot == value))
				{
					WillChangeValue("secretServerTrimMachineDomainAfterFirstDot");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerTrimMachineDomainAfterFirstDot = value;
					}
					DidChangeValue("secretServerTrimMachineDomainAfterFirstDot");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// The getter returns the stored flag directly. The only default is the false returned when
		/// there is no backing object.
		/// </summary>
		[Export("secretServerUseRadiusPassword")]
		public bool SecretServerUseRadiusPassword
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;
				return cc23c438bf8fd003014b7bcac03830f33.SecretServerUseRadiusPassword;
			}
			set {
				// A change from false to true, or from true to false, always passes this check and
				// triggers the full notification sequence below it.
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerUseRadiusPassword == value))
				{
					WillChangeValue("secretServerUseRadiusPassword");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerUseRadiusPassword = value;
					}
					DidChangeValue("secretServerUseRadiusPassword");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// As with the other strings, an empty result can mean either no backing object or a stored
		/// null. Only a null result means the object itself is absent.
		/// </summary>
		[Export("secretServerUsername")]
		public string SecretServerUsername
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.SecretServerUsername == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.SecretServerUsername);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerUsername == value))
				{
					WillChangeValue("secretServerUsername");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerUsername = value;
					}
					DidChangeValue("secretServerUsername");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// This holds a field name as plain text. Nothing here checks it against anything, and the
		/// value is stored as given.
		/// </summary>
		[Export("secretServerUsernameField")]
		public string SecretServerUsernameField
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.SecretServerUsernameField == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.SecretServerUsernameField);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerUsernameField == value))
				{
					WillChangeValue("secretServerUsernameField");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerUsernameField = value;
					}
					DidChangeValue("secretServerUsernameField");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// The value is stored exactly as given. The getter does no URL checking; it only swaps
		/// null for empty.
		/// </summary>
		[Export("secretServerWebUrl")]
		public string SecretServerWebUrl
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.SecretServerWebUrl == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.SecretServerWebUrl);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.SecretServerWebUrl == value))
				{
					WillChangeValue("secretServerWebUrl");
					{
						cc23c438bf8fd003014b7bcac03830f33.SecretServerWebUrl = value;
					}
					DidChangeValue("secretServerWebUrl");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// This is the only long-valued property here. A missing backing object reads as 0, which
		/// looks the same as a stored 0.
		/// </summary>
		[Export("stickyPasswordAccountId")]
		public long StickyPasswordAccountId
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return 0;
				return cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAccountId;
			}
			set {
				// long equality is a plain numeric comparison. Example: stored 42 and new 42 skip
				// everything, while going from 42 to 43 fires the will/did pair and then the
				// hasSaved call.
				if (!(cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAccountId == value))
				{
					WillChangeValue("stickyPasswordAccountId");
					{
						cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAccountId = value;
					}
					DidChangeValue("stickyPasswordAccountId");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// A string property with the same null handling as the others. Empty and unset values look
		/// alike to bound views.
		/// </summary>
		[Export("stickyPasswordAccountName")]
		public string StickyPasswordAccountName
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAccountName == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAccountName);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAccountName == value))
				{
					WillChangeValue("stickyPasswordAccountName");
					{
						cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAccountName = value;
					}
					DidChangeValue("stickyPasswordAccountName");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Another boolean that reads false when the backing object is missing.
		/// </summary>
		[Export("stickyPasswordAlwaysPromptForPassword")]
		public bool StickyPasswordAlwaysPromptForPassword
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;
				return cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAlwaysPromptForPassword;
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAlwaysPromptForPassword == value))
				{
					WillChangeValue("stickyPasswordAlwaysPromptForPassword");
					{
						cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAlwaysPromptForPassword = value;
					}
					DidChangeValue("stickyPasswordAlwaysPromptForPassword");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Follows the boolean pattern: return the stored flag directly, and notify only when it
		/// actually flips.
		/// </summary>
		[Export("stickyPasswordAlwaysPromptWithList")]
		public bool StickyPasswordAlwaysPromptWithList
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;
				return cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAlwaysPromptWithList;
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAlwaysPromptWithList == value))
				{
					WillChangeValue("stickyPasswordAlwaysPromptWithList");
					{
						cc23c438bf8fd003014b7bcac03830f33.StickyPasswordAlwaysPromptWithList = value;
					}
					DidChangeValue("stickyPasswordAlwaysPromptWithList");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// The getter swaps null for empty, and the setter writes the given text straight to the
		/// backing object.
		/// </summary>
		[Export("stickyPasswordCredentialUsername")]
		public string StickyPasswordCredentialUsername
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.StickyPasswordCredentialUsername == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.StickyPasswordCredentialUsername);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.StickyPasswordCredentialUsername == value))
				{
					WillChangeValue("stickyPasswordCredentialUsername");
					{
						cc23c438bf8fd003014b7bcac03830f33.StickyPasswordCredentialUsername = value;
					}
					DidChangeValue("stickyPasswordCredentialUsername");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// The value passes through unchanged apart from the null-to-empty swap on reads. The
		/// setter stores exactly what it receives.
		/// </summary>
		[Export("stickyPasswordPassword")]
		public string StickyPasswordPassword
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.StickyPasswordPassword == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.StickyPasswordPassword);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.StickyPasswordPassword == value))
				{
					WillChangeValue("stickyPasswordPassword");
					{
						cc23c438bf8fd003014b7bcac03830f33.StickyPasswordPassword = value;
					}
					DidChangeValue("stickyPasswordPassword");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Reading this value twice with no change in between gives equal strings. The getter does
		/// nothing except the null check and the null swap.
		/// </summary>
		[Export("stickyPasswordUsername")]
		public string StickyPasswordUsername
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.StickyPasswordUsername == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.StickyPasswordUsername);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.StickyPasswordUsername == value))
				{
					WillChangeValue("stickyPasswordUsername");
					{
						cc23c438bf8fd003014b7bcac03830f33.StickyPasswordUsername = value;
					}
					DidChangeValue("stickyPasswordUsername");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// A string property whose key is the camel-cased property name, as with every other
		/// property in this class.
		/// </summary>
		[Export("teamPassAccount")]
		public string TeamPassAccount
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TeamPassAccount == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TeamPassAccount);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TeamPassAccount == value))
				{
					WillChangeValue("teamPassAccount");
					{
						cc23c438bf8fd003014b7bcac03830f33.TeamPassAccount = value;
					}
					DidChangeValue("teamPassAccount");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// The exported key keeps the uppercase ID from the property name. Bindings and observers
		/// must use that exact spelling, or they will not match this property.
		/// </summary>
		[Export("teamPassAccountID")]
		public string TeamPassAccountID
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TeamPassAccountID == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TeamPassAccountID);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TeamPassAccountID == value))
				{
					WillChangeValue("teamPassAccountID");
					{
						cc23c438bf8fd003014b7bcac03830f33.TeamPassAccountID = value;
					}
					DidChangeValue("teamPassAccountID");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// A missing backing object reads as false here too, so an unset object and an unchecked
		/// option look alike.
		/// </summary>
		[Export("teamPassAlwaysPromptWithList")]
		public bool TeamPassAlwaysPromptWithList
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;
				return cc23c438bf8fd003014b7bcac03830f33.TeamPassAlwaysPromptWithList;
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TeamPassAlwaysPromptWithList == value))
				{
					WillChangeValue("teamPassAlwaysPromptWithList");
					{
						cc23c438bf8fd003014b7bcac03830f33.TeamPassAlwaysPromptWithList = value;
					}
					DidChangeValue("teamPassAlwaysPromptWithList");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// The value is returned and stored as plain text. This class does no encoding or
		/// transformation on it.
		/// </summary>
		[Export("teamPassApiKey")]
		public string TeamPassApiKey
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TeamPassApiKey == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TeamPassApiKey);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TeamPassApiKey == value))
				{
					WillChangeValue("teamPassApiKey");
					{
						cc23c438bf8fd003014b7bcac03830f33.TeamPassApiKey = value;
					}
					DidChangeValue("teamPassApiKey");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Reads return "" for a stored null. Writes of "" over a stored null still count as a
		/// change and fire notices.
		/// </summary>
		[Export("teamPassHost")]
		public string TeamPassHost
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TeamPassHost == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TeamPassHost);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TeamPassHost == value))
				{
					WillChangeValue("teamPassHost");
					{
						cc23c438bf8fd003014b7bcac03830f33.TeamPassHost = value;
					}
					DidChangeValue("teamPassHost");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Only a real flip of the flag triggers WillChangeValue, DidChangeValue and the hasSaved
		/// call.
		/// </summary>
		[Export("teamPassUsePersonalCredential")]
		public bool TeamPassUsePersonalCredential
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;
				return cc23c438bf8fd003014b7bcac03830f33.TeamPassUsePersonalCredential;
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TeamPassUsePersonalCredential == value))
				{
					WillChangeValue("teamPassUsePersonalCredential");
					{
						cc23c438bf8fd003014b7bcac03830f33.TeamPassUsePersonalCredential = value;
					}
					DidChangeValue("teamPassUsePersonalCredential");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Works the same as the other username properties in this class, with no extra checks.
		/// </summary>
		[Export("teamPassUsername")]
		public string TeamPassUsername
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TeamPassUsername == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TeamPassUsername);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TeamPassUsername == value))
				{
					WillChangeValue("teamPassUsername");
					{
						cc23c438bf8fd003014b7bcac03830f33.TeamPassUsername = value;
					}
					DidChangeValue("teamPassUsername");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// A null tenant value on the backing object reads as empty. An empty text field and an
		/// unset value therefore look alike to the view.
		/// </summary>
		[Export("tenantID")]
		public string TenantID
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TenantID == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TenantID);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TenantID == value))
				{
					WillChangeValue("tenantID");
					{
						cc23c438bf8fd003014b7bcac03830f33.TenantID = value;
					}
					DidChangeValue("tenantID");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Repeating the current boolean value is ignored by the setter, so bindings that push the
		/// same state again cause no notices.
		/// </summary>
		[Export("topicusAlwaysPromptWithList")]
		public bool TopicusAlwaysPromptWithList
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;
				return cc23c438bf8fd003014b7bcac03830f33.TopicusAlwaysPromptWithList;
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TopicusAlwaysPromptWithList == value))
				{
					WillChangeValue("topicusAlwaysPromptWithList");
					{
						cc23c438bf8fd003014b7bcac03830f33.TopicusAlwaysPromptWithList = value;
					}
					DidChangeValue("topicusAlwaysPromptWithList");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// The value is stored as text and never parsed. Its key spelling, with uppercase ID, must
		/// match exactly for bindings.
		/// </summary>
		[Export("topicusApplicationID")]
		public string TopicusApplicationID
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TopicusApplicationID == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TopicusApplicationID);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TopicusApplicationID == value))
				{
					WillChangeValue("topicusApplicationID");
					{
						cc23c438bf8fd003014b7bcac03830f33.TopicusApplicationID = value;
					}
					DidChangeValue("topicusApplicationID");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// The value is stored as text. No link validation happens here; reads only swap null for
		/// empty.
		/// </summary>
		[Export("topicusRecordHref")]
		public string TopicusRecordHref
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TopicusRecordHref == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TopicusRecordHref);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TopicusRecordHref == value))
				{
					WillChangeValue("topicusRecordHref");
					{
						cc23c438bf8fd003014b7bcac03830f33.TopicusRecordHref = value;
					}
					DidChangeValue("topicusRecordHref");
					OnPropertyChanged("hasSaved");
				}
			}
		}
		/// <summary>
		/// Like every setter here, this one runs in a fixed order: compare, will-change, assign,
		/// did-change, then hasSaved. Keep that order when adding properties, so the hasSaved call
		/// always follows a finished change.
		/// </summary>
		[Export("topicusRecordName")]
		public string TopicusRecordName
		{
			get {
				if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;
				return ((cc23c438bf8fd003014b7bcac03830f33.TopicusRecordName == null) ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TopicusRecordName);
			}
			set {
				if (!(cc23c438bf8fd003014b7bcac03830f33.TopicusRecordName == value))
				{
					WillChangeValue("topicusRecordName");
					{
						cc23c438bf8fd003014b7bcac03830f33.TopicusRecordName = value;
					}
					DidChangeValue("topicusRecordName");
					OnPropertyChanged("hasSaved");
				}
			}
		}
	}
}
