/*
 * Exposes fields of a connection object held in `_connection` as exported Objective-C properties,
 * so AppKit controls can bind to them through key-value coding. Each property reads and writes
 * straight through to `_connection` and keeps no copy of its own. A setter that receives a
 * different value raises two kinds of change notice. One is the Cocoa key-value notice under the
 * exported key; the other is `OnPropertyChanged` with the C# property name. Getters give defaults
 * when there is no connection, so bound controls can be drawn before a connection is supplied. The
 * `Mobile*` properties at the end have no setter and are read-only to bindings.
 */
using AppKit;
using Client.ViewControllers;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class DataEntryConnectionModel : NSObject
	{
		/// <summary>
		/// The exported key is the name Cocoa bindings and key-value coding use. Renaming the C#
		/// property does not change it, but renaming the string here breaks every binding that
		/// names it.
		/// </summary>
		[Export("emailIMAPSSL")]
		public bool EmailIMAPSSL
		{
			// The setter reads `_connection` with no null check, unlike the getter. A connection
			// must be set before any binding writes back, or the first comparison throws.
			set
			{
				// Notifications fire only when the stored value changes. Writing true over true
				// does nothing, so bound controls are not told about an edit that did not happen.
				if (this._connection.EmailIMAPSSL != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it.
					// Cocoa bindings read the old value in the first call and the new one in the
					// second. The key passed is the exported "emailIMAPSSL" key, not the C#
					// property name.
					WillChangeValue("emailIMAPSSL");

					this._connection.EmailIMAPSSL = value;

					DidChangeValue("emailIMAPSSL");
					// This raises a second notice under the C# name, not the exported key.
					// Listeners keyed on `EmailIMAPSSL` and observers keyed on `emailIMAPSSL` both
					// hear of the change.
					OnPropertyChanged(nameof(EmailIMAPSSL));
				}
			}

			get
			{
				// With no connection, value-type properties fall back to their type default: false
				// here and 0 for the ports.
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.EmailIMAPSSL; 
			}

		}

		[Export("emailIMAPUserName")]
		public string EmailIMAPUserName
		{
			set
			{
				// The comparison is against the raw stored string, not the value the getter shows.
				// If the field is null, the getter reports "". A binding that writes "" back still
				// finds "" != null, stores "", and raises both notices, even though the displayed
				// text did not change.
				if (this._connection.EmailIMAPUserName != value)
				{
					WillChangeValue("emailIMAPUserName");

					this._connection.EmailIMAPUserName = value;

					DidChangeValue("emailIMAPUserName");
					OnPropertyChanged(nameof(EmailIMAPUserName));
				}
			}

			get
			{
				if(this._connection is null)
				{
					// String getters return null when there is no connection, but "" when a
					// connection exists and its field is null. Callers can use this to tell the
					// two cases apart.
					return null;
				}
				// The null-to-empty mapping lets text fields bound to this key show an empty
				// string instead of whatever a bound control does with null.
				return this._connection.EmailIMAPUserName is null ? string.Empty : this._connection.EmailIMAPUserName; 
			}

		}

		[Export("emailPOP3EncryptedPassword")]
		public string EmailPOP3EncryptedPassword
		{
			set
			{
				// The value is stored exactly as given; this class neither encrypts nor decrypts
				// it. The plain `EmailPOP3Password` property is stored by the same path.
				if (this._connection.EmailPOP3EncryptedPassword != value)
				{
					WillChangeValue("emailPOP3EncryptedPassword");

					this._connection.EmailPOP3EncryptedPassword = value;

					DidChangeValue("emailPOP3EncryptedPassword");
					OnPropertyChanged(nameof(EmailPOP3EncryptedPassword));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailPOP3EncryptedPassword is null ? string.Empty : this._connection.EmailPOP3EncryptedPassword; 
			}

		}

		[Export("emailPOP3HostName")]
		public string EmailPOP3HostName
		{
			set
			{
				if (this._connection.EmailPOP3HostName != value)
				{
					WillChangeValue("emailPOP3HostName");

					this._connection.EmailPOP3HostName = value;

					DidChangeValue("emailPOP3HostName");
					OnPropertyChanged(nameof(EmailPOP3HostName));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailPOP3HostName is null ? string.Empty : this._connection.EmailPOP3HostName; 
			}

		}

		[Export("emailPOP3Password")]
		public string EmailPOP3Password
		{
			set
			{
				if (this._connection.EmailPOP3Password != value)
				{
					WillChangeValue("emailPOP3Password");

					this._connection.EmailPOP3Password = value;

					DidChangeValue("emailPOP3Password");
					OnPropertyChanged(nameof(EmailPOP3Password));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailPOP3Password is null ? string.Empty : this._connection.EmailPOP3Password; 
			}

		}

		[Export("emailPOP3Port")]
		public int EmailPOP3Port
		{
			set
			{
				// Any int is accepted, including 0 or negative numbers, because there is no range
				// check before the store. Setting 0 on a connection whose port is already 0 raises
				// no notice.
				if (this._connection.EmailPOP3Port != value)
				{
					WillChangeValue("emailPOP3Port");

					this._connection.EmailPOP3Port = value;

					DidChangeValue("emailPOP3Port");
					OnPropertyChanged(nameof(EmailPOP3Port));
				}
			}

			get
			{
				if(this._connection is null)
				{
					// A port of 0 here can mean either that there is no connection or that the
					// stored port really is 0. Callers cannot tell these apart from this getter
					// alone.
					return 0;
				}
				return this._connection.EmailPOP3Port; 
			}

		}

		[Export("emailPOP3SSL")]
		public bool EmailPOP3SSL
		{
			set
			{
				if (this._connection.EmailPOP3SSL != value)
				{
					WillChangeValue("emailPOP3SSL");

					this._connection.EmailPOP3SSL = value;

					DidChangeValue("emailPOP3SSL");
					OnPropertyChanged(nameof(EmailPOP3SSL));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.EmailPOP3SSL; 
			}

		}

		[Export("emailPOP3UserName")]
		public string EmailPOP3UserName
		{
			set
			{
				if (this._connection.EmailPOP3UserName != value)
				{
					WillChangeValue("emailPOP3UserName");

					this._connection.EmailPOP3UserName = value;

					DidChangeValue("emailPOP3UserName");
					OnPropertyChanged(nameof(EmailPOP3UserName));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailPOP3UserName is null ? string.Empty : this._connection.EmailPOP3UserName; 
			}

		}

		[Export("emailSMIME")]
		public bool EmailSMIME
		{
			set
			{
				// This follows the same guard, write and notify order as the other boolean
				// properties. The notice is raised only after the new value is already in
				// `_connection`, so observers read the updated value.
				if (this._connection.EmailSMIME != value)
				{
					WillChangeValue("emailSMIME");

					this._connection.EmailSMIME = value;

					DidChangeValue("emailSMIME");
					OnPropertyChanged(nameof(EmailSMIME));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.EmailSMIME; 
			}

		}

		[Export("emailSMTPEncryptedPassword")]
		public string EmailSMTPEncryptedPassword
		{
			set
			{
				// Like the POP3 pair, the encrypted and plain SMTP password properties are
				// separate fields. Setting one does not touch the other.
				if (this._connection.EmailSMTPEncryptedPassword != value)
				{
					WillChangeValue("emailSMTPEncryptedPassword");

					this._connection.EmailSMTPEncryptedPassword = value;

					DidChangeValue("emailSMTPEncryptedPassword");
					OnPropertyChanged(nameof(EmailSMTPEncryptedPassword));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailSMTPEncryptedPassword is null ? string.Empty : this._connection.EmailSMTPEncryptedPassword; 
			}

		}

		[Export("emailSMTPHostName")]
		public string EmailSMTPHostName
		{
			set
			{
				if (this._connection.EmailSMTPHostName != value)
				{
					WillChangeValue("emailSMTPHostName");

					this._connection.EmailSMTPHostName = value;

					DidChangeValue("emailSMTPHostName");
					OnPropertyChanged(nameof(EmailSMTPHostName));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailSMTPHostName is null ? string.Empty : this._connection.EmailSMTPHostName; 
			}

		}

		[Export("emailSMTPPassword")]
		public string EmailSMTPPassword
		{
			set
			{
				if (this._connection.EmailSMTPPassword != value)
				{
					WillChangeValue("emailSMTPPassword");

					this._connection.EmailSMTPPassword = value;

					DidChangeValue("emailSMTPPassword");
					OnPropertyChanged(nameof(EmailSMTPPassword));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailSMTPPassword is null ? string.Empty : this._connection.EmailSMTPPassword; 
			}

		}

		[Export("emailSMTPPort")]
		public int EmailSMTPPort
		{
			set
			{
				// The SMTP port follows the same rules as the POP3 port. The two are stored
				// independently and do not affect each other.
				if (this._connection.EmailSMTPPort != value)
				{
					WillChangeValue("emailSMTPPort");

					this._connection.EmailSMTPPort = value;

					DidChangeValue("emailSMTPPort");
					OnPropertyChanged(nameof(EmailSMTPPort));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return 0;
				}
				return this._connection.EmailSMTPPort; 
			}

		}

		[Export("emailSMTPRequiresAuthentication")]
		public bool EmailSMTPRequiresAuthentication
		{
			set
			{
				if (this._connection.EmailSMTPRequiresAuthentication != value)
				{
					WillChangeValue("emailSMTPRequiresAuthentication");

					this._connection.EmailSMTPRequiresAuthentication = value;

					DidChangeValue("emailSMTPRequiresAuthentication");
					OnPropertyChanged(nameof(EmailSMTPRequiresAuthentication));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.EmailSMTPRequiresAuthentication; 
			}

		}

		[Export("emailSMTPSSL")]
		public bool EmailSMTPSSL
		{
			set
			{
				if (this._connection.EmailSMTPSSL != value)
				{
					WillChangeValue("emailSMTPSSL");

					this._connection.EmailSMTPSSL = value;

					DidChangeValue("emailSMTPSSL");
					OnPropertyChanged(nameof(EmailSMTPSSL));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.EmailSMTPSSL; 
			}

		}

		[Export("emailSMTPUserName")]
		public string EmailSMTPUserName
		{
			set
			{
				if (this._connection.EmailSMTPUserName != value)
				{
					WillChangeValue("emailSMTPUserName");

					this._connection.EmailSMTPUserName = value;

					DidChangeValue("emailSMTPUserName");
					OnPropertyChanged(nameof(EmailSMTPUserName));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailSMTPUserName is null ? string.Empty : this._connection.EmailSMTPUserName; 
			}

		}

		/// <summary>
		/// The exported key keeps the spelling `emailSMTPUseSamesAsIncoming`, so any binding must
		/// use that exact string.
		/// </summary>
		[Export("emailSMTPUseSamesAsIncoming")]
		public bool EmailSMTPUseSamesAsIncoming
		{
			set
			{
				// Changing this flag only stores the flag. This class does not copy incoming
				// settings into the SMTP fields or clear them.
				if (this._connection.EmailSMTPUseSamesAsIncoming != value)
				{
					WillChangeValue("emailSMTPUseSamesAsIncoming");

					this._connection.EmailSMTPUseSamesAsIncoming = value;

					DidChangeValue("emailSMTPUseSamesAsIncoming");
					OnPropertyChanged(nameof(EmailSMTPUseSamesAsIncoming));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.EmailSMTPUseSamesAsIncoming; 
			}

		}

		[Export("emailYourName")]
		public string EmailYourName
		{
			set
			{
				if (this._connection.EmailYourName != value)
				{
					WillChangeValue("emailYourName");

					this._connection.EmailYourName = value;

					DidChangeValue("emailYourName");
					OnPropertyChanged(nameof(EmailYourName));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EmailYourName is null ? string.Empty : this._connection.EmailYourName; 
			}

		}
		/// <summary>
		/// `Employee` is passed straight through like the other strings, with the same "" for a
		/// null field and null for a missing connection.
		/// </summary>
		[Export("employee")]
		public string Employee
		{
			set
			{
				if (this._connection.Employee != value)
				{
					WillChangeValue("employee");

					this._connection.Employee = value;

					DidChangeValue("employee");
					OnPropertyChanged(nameof(Employee));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.Employee is null ? string.Empty : this._connection.Employee; 
			}

		}
		[Export("enableAutoFillDelay")]
		public bool EnableAutoFillDelay
		{
			set
			{
				// `EnableAutoFillDelay` only stores a flag here. Nothing in this class reads it to
				// delay anything.
				if (this._connection.EnableAutoFillDelay != value)
				{
					WillChangeValue("enableAutoFillDelay");

					this._connection.EnableAutoFillDelay = value;

					DidChangeValue("enableAutoFillDelay");
					OnPropertyChanged(nameof(EnableAutoFillDelay));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.EnableAutoFillDelay; 
			}

		}

		[Export("enableWebBrowserExtension")]
		public bool EnableWebBrowserExtension
		{
			set
			{
				if (this._connection.EnableWebBrowserExtension != value)
				{
					WillChangeValue("enableWebBrowserExtension");

					this._connection.EnableWebBrowserExtension = value;

					DidChangeValue("enableWebBrowserExtension");
					OnPropertyChanged(nameof(EnableWebBrowserExtension));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.EnableWebBrowserExtension; 
			}

		}

		[Export("encryptedSecureNote")]
		public string EncryptedSecureNote
		{
			set
			{
				// The note is stored as the string it is given. No encryption or decoding happens
				// in this property.
				if (this._connection.EncryptedSecureNote != value)
				{
					WillChangeValue("encryptedSecureNote");

					this._connection.EncryptedSecureNote = value;

					DidChangeValue("encryptedSecureNote");
					OnPropertyChanged(nameof(EncryptedSecureNote));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.EncryptedSecureNote is null ? string.Empty : this._connection.EncryptedSecureNote; 
			}

		}

		[Export("formId")]
		public string FormId
		{
			set
			{
				// `FormId` can be written, but the mobile form id further down is read-only
				// through this class. Setting `FormId` does not change `MobileFormId`.
				if (this._connection.FormId != value)
				{
					WillChangeValue("formId");

					this._connection.FormId = value;

					DidChangeValue("formId");
					OnPropertyChanged(nameof(FormId));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.FormId is null ? string.Empty : this._connection.FormId; 
			}

		}
		[Export("host")]
		public string Host
		{
			set
			{
				// `Host` gets the same change guard as the email host names, so repeated writes of
				// the same text from a bound field cause no notices.
				if (this._connection.Host != value)
				{
					WillChangeValue("host");

					this._connection.Host = value;

					DidChangeValue("host");
					OnPropertyChanged(nameof(Host));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.Host is null ? string.Empty : this._connection.Host; 
			}

		}

		[Export("ignoreCertificateAuthentication")]
		public bool IgnoreCertificateAuthentication
		{
			set
			{
				// `IgnoreCertificateAuthentication` and `IgnoreCertificateErrors` are separate
				// fields with separate keys. Toggling one leaves the other as it was.
				if (this._connection.IgnoreCertificateAuthentication != value)
				{
					WillChangeValue("ignoreCertificateAuthentication");

					this._connection.IgnoreCertificateAuthentication = value;

					DidChangeValue("ignoreCertificateAuthentication");
					OnPropertyChanged(nameof(IgnoreCertificateAuthentication));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.IgnoreCertificateAuthentication; 
			}

		}

		[Export("ignoreCertificateErrors")]
		public bool IgnoreCertificateErrors
		{
			set
			{
				if (this._connection.IgnoreCertificateErrors != value)
				{
					WillChangeValue("ignoreCertificateErrors");

					this._connection.IgnoreCertificateErrors = value;

					DidChangeValue("ignoreCertificateErrors");
					OnPropertyChanged(nameof(IgnoreCertificateErrors));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return false;
				}
				return this._connection.IgnoreCertificateErrors; 
			}

		}

		[Export("mapping")]
		public string Mapping
		{
			set
			{
				// `Mapping` is stored as an opaque string with no parsing or checking at this
				// level.
				if (this._connection.Mapping != value)
				{
					WillChangeValue("mapping");

					this._connection.Mapping = value;

					DidChangeValue("mapping");
					OnPropertyChanged(nameof(Mapping));
				}
			}

			get
			{
				if(this._connection is null)
				{
					return null;
				}
				return this._connection.Mapping is null ? string.Empty : this._connection.Mapping; 
			}

		}
		/// <summary>
		/// With no setter, a binding that tries to write this key cannot store a value through this
		/// class. These properties also never raise change notices here, so bound controls will not
		/// refresh on their own if the underlying value changes elsewhere.
		/// </summary>
		[Export("mobileDomainControlId")]
		public string MobileDomainControlId
		{
			get
			{
				if(this._connection is null)
				{
					return null;
				}
				// The same two-level fallback applies: null with no connection, and "" when the
				// connection's field is null.
				return this._connection.MobileDomainControlId is null ? string.Empty : this._connection.MobileDomainControlId; 
			}
		}

		[Export("mobileFormId")]
		public string MobileFormId
		{
			get
			{
				if(this._connection is null)
				{
					return null;
				}
				// `MobileFormId` is read separately from `FormId` above and may hold a different
				// value.
				return this._connection.MobileFormId is null ? string.Empty : this._connection.MobileFormId; 
			}
		}

		[Export("mobileOTPControlId")]
		public string MobileOTPControlId
		{
			get
			{
				if(this._connection is null)
				{
					return null;
				}
				// Read-only like its neighbours, so it should be set on the connection object
				// itself rather than through this model.
				return this._connection.MobileOTPControlId is null ? string.Empty : this._connection.MobileOTPControlId; 
			}
		}

		[Export("mobilePasswordControlId")]
		public string MobilePasswordControlId
		{
			get
			{
				if(this._connection is null)
				{
					return null;
				}
				// The value comes from the connection unchanged apart from null becoming "".
				return this._connection.MobilePasswordControlId is null ? string.Empty : this._connection.MobilePasswordControlId; 
			}
		}

		[Export("mobileSubmitControlId")]
		public string MobileSubmitControlId
		{
			get
			{
				if(this._connection is null)
				{
					return null;
				}
				// This is the last of the read-only mobile control ids. It shares the same null
				// handling and the same lack of change notices.
				return this._connection.MobileSubmitControlId is null ? string.Empty : this._connection.MobileSubmitControlId; 
			}
		}
	}
}
