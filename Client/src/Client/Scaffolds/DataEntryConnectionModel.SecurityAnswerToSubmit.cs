/*
 * Exposes fields of the object held in c7fefcbe7046d61dcd505bb725d953fbd as Foundation
 * key-value-coding properties, so Cocoa bindings and observers can read and edit them by their
 * exported keys. Each getter reads straight through to that object and falls back to a default
 * when it is null. Each setter writes only when the new value differs, and wraps the write in the
 * WillChangeValue/DidChangeValue pair for its own key. After that it calls OnPropertyChanged with
 * a second, differently named key tied to the field. No state is kept here beyond the shared
 * object reference.
 */
namespace Client.Scaffolds
{
	using Daldevel.RemoteDesktopManager.Business;
	using Foundation;

	public partial class DataEntryConnectionModel : NSObject
	{
		#region Properties

		/// <summary>
		/// The Export name is the key that KVC and KVO use, and the same literal is repeated in the
		/// Will/Did calls below, so renaming one without the others would make observers of that
		/// key miss the change.
		/// </summary>
		[Export("securityAnswer5")]
		public string SecurityAnswer5
		{
			// Strings have two empty forms: null when there is no backing object at all, and
			// string.Empty when the object exists but its field is null, so callers can tell the
			// two cases apart.
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityAnswer5 ?? string.Empty); }
			set
			{
				// The comparison uses the stored field, not the coalesced value the getter
				// returns. For example, with a stored null the getter reports "", yet setting ""
				// still counts as a change: it writes "" and raises both notifications. String !=
				// compares by content, so an equal string passed as a different instance raises
				// nothing.
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityAnswer5 != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// KVO observers can take the old value first and the new value second; the
					// pair must also stay balanced on every path.
					this.WillChangeValue("securityAnswer5");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityAnswer5 = value;
					this.DidChangeValue("securityAnswer5");
					// The companion key is raised only after the KVO pair has finished, so
					// anything that reacts to it reads the value already stored.
					this.OnPropertyChanged("securityAnswerPassword5");
				}
			}
		}

		/// <summary>
		/// Each question raises the companion key of its numbered answer ("securityAnswerPassword1"
		/// here). Changing either a question or an answer therefore refreshes the same dependent
		/// key.
		/// </summary>
		[Export("securityQuestion1")]
		public string SecurityQuestion1
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion1 ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion1 != value)
				{
					this.WillChangeValue("securityQuestion1");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion1 = value;
					this.DidChangeValue("securityQuestion1");
					this.OnPropertyChanged("securityAnswerPassword1");
				}
			}
		}

		/// <summary>
		/// Same pattern as the other questions, with index 2 mapped to "securityAnswerPassword2";
		/// the pairing of numbers has to stay in step if a property is added or renumbered.
		/// </summary>
		[Export("securityQuestion2")]
		public string SecurityQuestion2
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion2 ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion2 != value)
				{
					this.WillChangeValue("securityQuestion2");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion2 = value;
					this.DidChangeValue("securityQuestion2");
					this.OnPropertyChanged("securityAnswerPassword2");
				}
			}
		}

		[Export("securityQuestion3")]
		public string SecurityQuestion3
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion3 ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion3 != value)
				{
					this.WillChangeValue("securityQuestion3");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion3 = value;
					this.DidChangeValue("securityQuestion3");
					this.OnPropertyChanged("securityAnswerPassword3");
				}
			}
		}

		[Export("securityQuestion4")]
		public string SecurityQuestion4
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion4 ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion4 != value)
				{
					this.WillChangeValue("securityQuestion4");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion4 = value;
					this.DidChangeValue("securityQuestion4");
					this.OnPropertyChanged("securityAnswerPassword4");
				}
			}
		}

		/// <summary>
		/// Both this setter and SecurityAnswer5 raise "securityAnswerPassword5", so the fifth pair
		/// shares one companion key.
		/// </summary>
		[Export("securityQuestion5")]
		public string SecurityQuestion5
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion5 ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion5 != value)
				{
					this.WillChangeValue("securityQuestion5");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SecurityQuestion5 = value;
					this.DidChangeValue("securityQuestion5");
					this.OnPropertyChanged("securityAnswerPassword5");
				}
			}
		}

		/// <summary>
		/// The group, the credential connection ID and the personal connection ID setters all raise
		/// "sendKeyCredentialPersonalConnectionPath", so a change to any one of the three refreshes
		/// that single derived key.
		/// </summary>
		[Export("sendKeyCredentialConnectionGroup")]
		public string SendKeyCredentialConnectionGroup
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialConnectionGroup ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialConnectionGroup != value)
				{
					this.WillChangeValue("sendKeyCredentialConnectionGroup");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialConnectionGroup = value;
					this.DidChangeValue("sendKeyCredentialConnectionGroup");
					this.OnPropertyChanged("sendKeyCredentialPersonalConnectionPath");
				}
			}
		}

		[Export("sendKeyCredentialConnectionID")]
		public string SendKeyCredentialConnectionID
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialConnectionID ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialConnectionID != value)
				{
					this.WillChangeValue("sendKeyCredentialConnectionID");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialConnectionID = value;
					this.DidChangeValue("sendKeyCredentialConnectionID");
					this.OnPropertyChanged("sendKeyCredentialPersonalConnectionPath");
				}
			}
		}

		/// <summary>
		/// Unlike the connection fields above, the dynamic description and the dynamic value each
		/// raise their own "…Path" key instead of a shared one.
		/// </summary>
		[Export("sendKeyCredentialDynamicDescription")]
		public string SendKeyCredentialDynamicDescription
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialDynamicDescription ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialDynamicDescription != value)
				{
					this.WillChangeValue("sendKeyCredentialDynamicDescription");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialDynamicDescription = value;
					this.DidChangeValue("sendKeyCredentialDynamicDescription");
					this.OnPropertyChanged("sendKeyCredentialDynamicDescriptionPath");
				}
			}
		}

		[Export("sendKeyCredentialDynamicValue")]
		public string SendKeyCredentialDynamicValue
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialDynamicValue ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialDynamicValue != value)
				{
					this.WillChangeValue("sendKeyCredentialDynamicValue");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyCredentialDynamicValue = value;
					this.DidChangeValue("sendKeyCredentialDynamicValue");
					this.OnPropertyChanged("sendKeyCredentialDynamicValuePath");
				}
			}
		}

		[Export("sendKeyPersonalConnectionID")]
		public string SendKeyPersonalConnectionID
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyPersonalConnectionID ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyPersonalConnectionID != value)
				{
					this.WillChangeValue("sendKeyPersonalConnectionID");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SendKeyPersonalConnectionID = value;
					this.DidChangeValue("sendKeyPersonalConnectionID");
					this.OnPropertyChanged("sendKeyCredentialPersonalConnectionPath");
				}
			}
		}

		/// <summary>
		/// Boolean properties report false when there is no backing object, which looks the same as
		/// a stored false.
		/// </summary>
		[Export("showFavicon")]
		public bool ShowFavicon
		{
			// No null-coalescing is needed here because a bool field can't be null; only the
			// missing object case is mapped to false.
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? false : this.c7fefcbe7046d61dcd505bb725d953fbd.ShowFavicon; }
			set
			{
				// Setting the value already stored, such as true onto true, raises no
				// notifications at all.
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.ShowFavicon != value)
				{
					this.WillChangeValue("showFavicon");
					this.c7fefcbe7046d61dcd505bb725d953fbd.ShowFavicon = value;
					this.DidChangeValue("showFavicon");
					this.OnPropertyChanged("showFaviconText");
				}
			}
		}

		[Export("showToolbar")]
		public bool ShowToolbar
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? false : this.c7fefcbe7046d61dcd505bb725d953fbd.ShowToolbar; }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.ShowToolbar != value)
				{
					this.WillChangeValue("showToolbar");
					this.c7fefcbe7046d61dcd505bb725d953fbd.ShowToolbar = value;
					this.DidChangeValue("showToolbar");
					this.OnPropertyChanged("showToolbarText");
				}
			}
		}

		[Export("showUrl")]
		public bool ShowUrl
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? false : this.c7fefcbe7046d61dcd505bb725d953fbd.ShowUrl; }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.ShowUrl != value)
				{
					this.WillChangeValue("showUrl");
					this.c7fefcbe7046d61dcd505bb725d953fbd.ShowUrl = value;
					this.DidChangeValue("showUrl");
					this.OnPropertyChanged("showUrlText");
				}
			}
		}

		/// <summary>
		/// The companion key drops the "BasicAuth" suffix ("skipCredentialConfirmationText"), so it
		/// does not follow the exported name with "Text" appended the way the software keys do.
		/// </summary>
		[Export("skipCredentialConfirmationBasicAuth")]
		public bool SkipCredentialConfirmationBasicAuth
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? false : this.c7fefcbe7046d61dcd505bb725d953fbd.SkipCredentialConfirmationBasicAuth; }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SkipCredentialConfirmationBasicAuth != value)
				{
					this.WillChangeValue("skipCredentialConfirmationBasicAuth");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SkipCredentialConfirmationBasicAuth = value;
					this.DidChangeValue("skipCredentialConfirmationBasicAuth");
					this.OnPropertyChanged("skipCredentialConfirmationText");
				}
			}
		}

		/// <summary>
		/// The software fields follow a fixed rule: each raises its exported key with "Text"
		/// appended, for example "software" gives "softwareText".
		/// </summary>
		[Export("software")]
		public string Software
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.Software ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.Software != value)
				{
					this.WillChangeValue("software");
					this.c7fefcbe7046d61dcd505bb725d953fbd.Software = value;
					this.DidChangeValue("software");
					this.OnPropertyChanged("softwareText");
				}
			}
		}

		[Export("softwareBuild")]
		public string SoftwareBuild
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareBuild ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareBuild != value)
				{
					this.WillChangeValue("softwareBuild");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareBuild = value;
					this.DidChangeValue("softwareBuild");
					this.OnPropertyChanged("softwareBuildText");
				}
			}
		}

		[Export("softwareEmail")]
		public string SoftwareEmail
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareEmail ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareEmail != value)
				{
					this.WillChangeValue("softwareEmail");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareEmail = value;
					this.DidChangeValue("softwareEmail");
					this.OnPropertyChanged("softwareEmailText");
				}
			}
		}

		/// <summary>
		/// Both subscription flags follow the boolean pattern: false without a backing object, and
		/// "…Text" raised only when the flag actually flips.
		/// </summary>
		[Export("softwareIsAutomaticRenewal")]
		public bool SoftwareIsAutomaticRenewal
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? false : this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareIsAutomaticRenewal; }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareIsAutomaticRenewal != value)
				{
					this.WillChangeValue("softwareIsAutomaticRenewal");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareIsAutomaticRenewal = value;
					this.DidChangeValue("softwareIsAutomaticRenewal");
					this.OnPropertyChanged("softwareIsAutomaticRenewalText");
				}
			}
		}

		[Export("softwareIsSubscription")]
		public bool SoftwareIsSubscription
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? false : this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareIsSubscription; }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareIsSubscription != value)
				{
					this.WillChangeValue("softwareIsSubscription");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareIsSubscription = value;
					this.DidChangeValue("softwareIsSubscription");
					this.OnPropertyChanged("softwareIsSubscriptionText");
				}
			}
		}

		[Export("softwareLanguage")]
		public string SoftwareLanguage
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareLanguage ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareLanguage != value)
				{
					this.WillChangeValue("softwareLanguage");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareLanguage = value;
					this.DidChangeValue("softwareLanguage");
					this.OnPropertyChanged("softwareLanguageText");
				}
			}
		}

		/// <summary>
		/// The count accepts any int with no range check, so negative values are stored and
		/// announced like any other value.
		/// </summary>
		[Export("softwareLicenseCount")]
		public int SoftwareLicenseCount
		{
			// A missing backing object reads as 0, which can't be told apart from a stored count
			// of 0.
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? 0 : this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareLicenseCount; }
			set
			{
				// A change from 3 to 5 raises "softwareLicenseCount" and then
				// "softwareLicenseCountText"; setting 5 again afterwards raises nothing.
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareLicenseCount != value)
				{
					this.WillChangeValue("softwareLicenseCount");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareLicenseCount = value;
					this.DidChangeValue("softwareLicenseCount");
					this.OnPropertyChanged("softwareLicenseCountText");
				}
			}
		}

		[Export("softwareManufacturer")]
		public string SoftwareManufacturer
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareManufacturer ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareManufacturer != value)
				{
					this.WillChangeValue("softwareManufacturer");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareManufacturer = value;
					this.DidChangeValue("softwareManufacturer");
					this.OnPropertyChanged("softwareManufacturerText");
				}
			}
		}

		/// <summary>
		/// Read-only: there is no setter, so no accessor here ever raises a change for
		/// "softwareSerial". Its value changes only through the backing object, and KVO observers
		/// of this key are not told when it does.
		/// </summary>
		[Export("softwareSerial")]
		public string SoftwareSerial
		{
			// Same string rule as the others: null without a backing object, and "" for a null
			// field.
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareSerial ?? string.Empty); }
		}

		/// <summary>
		/// This plural field is the writable one and is separate from SoftwareSerial above; a write
		/// here raises only "softwareSerials" and "softwareSerialsText".
		/// </summary>
		[Export("softwareSerials")]
		public string SoftwareSerials
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareSerials ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareSerials != value)
				{
					this.WillChangeValue("softwareSerials");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareSerials = value;
					this.DidChangeValue("softwareSerials");
					this.OnPropertyChanged("softwareSerialsText");
				}
			}
		}

		[Export("softwareSupplier")]
		public string SoftwareSupplier
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareSupplier ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareSupplier != value)
				{
					this.WillChangeValue("softwareSupplier");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareSupplier = value;
					this.DidChangeValue("softwareSupplier");
					this.OnPropertyChanged("softwareSupplierText");
				}
			}
		}

		/// <summary>
		/// The user name follows the same string rules; an empty value set over a stored null still
		/// counts as a change.
		/// </summary>
		[Export("softwareUserName")]
		public string SoftwareUserName
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareUserName ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareUserName != value)
				{
					this.WillChangeValue("softwareUserName");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareUserName = value;
					this.DidChangeValue("softwareUserName");
					this.OnPropertyChanged("softwareUserNameText");
				}
			}
		}

		/// <summary>
		/// The version is kept as free text; no format or ordering is checked before it is stored.
		/// </summary>
		[Export("softwareVersion")]
		public string SoftwareVersion
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareVersion ?? string.Empty); }
			set
			{
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareVersion != value)
				{
					this.WillChangeValue("softwareVersion");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SoftwareVersion = value;
					this.DidChangeValue("softwareVersion");
					this.OnPropertyChanged("softwareVersionText");
				}
			}
		}

		/// <summary>
		/// Last exported field in this group. It follows the same null/empty read rule, and its
		/// companion key is "submitControlIdText".
		/// </summary>
		[Export("submitControlId")]
		public string SubmitControlId
		{
			get { return this.c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (this.c7fefcbe7046d61dcd505bb725d953fbd.SubmitControlId ?? string.Empty); }
			set
			{
				// The write is skipped when the value is unchanged, which keeps bound controls
				// from re-firing when they push back the value they just read.
				if (this.c7fefcbe7046d61dcd505bb725d953fbd.SubmitControlId != value)
				{
					this.WillChangeValue("submitControlId");
					this.c7fefcbe7046d61dcd505bb725d953fbd.SubmitControlId = value;
					this.DidChangeValue("submitControlId");
					this.OnPropertyChanged("submitControlIdText");
				}
			}
		}
		#endregion Properties
	}
}
