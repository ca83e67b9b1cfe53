/*
 * Exposes settings held by the object in c7fefcbe7046d61dcd505bb725d953fbd to Cocoa key-value
 * coding under lowerCamel Export keys, so AppKit bindings can read and edit them. Each getter
 * forwards to the same-named member of that object. A missing object reads as null, false or 0,
 * and a stored null string reads as an empty string. Each setter writes through only when the new
 * value differs, wrapping the write in WillChangeValue and DidChangeValue for the
 * "childConnections" key and then raising OnPropertyChanged with the property's own name. Nothing
 * is cached here, so reads reflect the object's current state, and UrlMain and UserNameControlId
 * have getters only.
 */
#pragma warning disable 109
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class DataEntryConnectionModel : NSObject
    {
		/// <summary>
		/// The Export attribute publishes the property to the Objective-C runtime as
		/// submitHtmlElementName, the key that KVC and bindings use, so renaming the key breaks any
		/// binding that still refers to the old one.
		/// </summary>
		[Export ("submitHtmlElementName")]
		public string SubmitHtmlElementName
		{
			// There are two distinct empty results: null means no object is attached, while an
			// empty string means the object exists but holds null. For example, an attached object
			// with SubmitHtmlElementName null reads as "", and no object reads as null.
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.SubmitHtmlElementName ?? string.Empty); }
			set
			{
				// The setter dereferences the field without a null check, so an object must be
				// attached before any write. The comparison uses the raw stored value, not the
				// getter's result: with null stored, setting "" counts as a change, stores "" and
				// fires every notification, even though the getter already showed "".
				if (c7fefcbe7046d61dcd505bb725d953fbd.SubmitHtmlElementName != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it,
					// as a matched pair, so KVO observers registered for "childConnections" see
					// the change; the key announced is childConnections, not this property's own
					// key.
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. SubmitHtmlElementName = value;
					DidChangeValue ("childConnections");
					// OnPropertyChanged runs only after the KVO pair has completed, and it carries
					// the C# property name rather than the exported key.
					OnPropertyChanged ("SubmitHtmlElementName");
				}
			}
		}
		
		[Export ("submitWithoutUserName")]
		public bool SubmitWithoutUserName
		{
			// A missing object reads as false, so a bound control cannot tell an absent object
			// from a stored false.
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.SubmitWithoutUserName ?? false; }
			set
			{
				// Writing the value that is already stored is a no-op, with no assignment and no
				// notifications, so a binding that writes back the value it just read triggers
				// nothing.
				if (c7fefcbe7046d61dcd505bb725d953fbd.SubmitWithoutUserName != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. SubmitWithoutUserName = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("SubmitWithoutUserName");
				}
			}
		}
		
		[Export ("unsafeCreditCardPin")]
		public string UnsafeCreditCardPin
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.UnsafeCreditCardPin ?? string.Empty); }
			set
			{
				// The value is passed to the object unchanged; this class does no trimming,
				// masking or validation.
				if (c7fefcbe7046d61dcd505bb725d953fbd.UnsafeCreditCardPin != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. UnsafeCreditCardPin = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("UnsafeCreditCardPin");
				}
			}
		}
		
		[Export ("url")]
		public string Url
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.Url ?? string.Empty); }
			set
			{
				// String != is an ordinal, case-sensitive comparison, so changing only the letter
				// case (for example "Example" to "example") counts as a change and notifies.
				if (c7fefcbe7046d61dcd505bb725d953fbd.Url != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. Url = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("Url");
				}
			}
		}
		
		[Export ("urlEncodeBasicAuthentication")]
		public bool UrlEncodeBasicAuthentication
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.UrlEncodeBasicAuthentication ?? false; }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.UrlEncodeBasicAuthentication != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. UrlEncodeBasicAuthentication = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("UrlEncodeBasicAuthentication");
				}
			}
		}
		
		/// <summary>
		/// This property is read-only here, with no setter and no notifications, so a change to the
		/// underlying UrlMain reaches KVO observers only if other code announces it.
		/// </summary>
		[Export ("urlMain")]
		public string UrlMain
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.UrlMain ?? string.Empty); }
		}
		
		[Export ("urls")]
		public string Urls
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.Urls ?? string.Empty); }
			set
			{
				// The whole Urls text is compared and replaced as one string; any splitting into
				// separate entries is not done in this class.
				if (c7fefcbe7046d61dcd505bb725d953fbd.Urls != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. Urls = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("Urls");
				}
			}
		}
		
		[Export ("urlUseRegularExpression")]
		public bool UrlUseRegularExpression
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.UrlUseRegularExpression ?? false; }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.UrlUseRegularExpression != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. UrlUseRegularExpression = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("UrlUseRegularExpression");
				}
			}
		}
		
		[Export ("useBasicAuthentication")]
		public bool UseBasicAuthentication
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.UseBasicAuthentication ?? false; }
			set
			{
				// The same no-op rule as the other bool setters applies: only a real flip from
				// false to true or back writes and notifies.
				if (c7fefcbe7046d61dcd505bb725d953fbd.UseBasicAuthentication != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. UseBasicAuthentication = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("UseBasicAuthentication");
				}
			}
		}
		
		[Export ("userName")]
		public string UserName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.UserName ?? string.Empty); }
			set
			{
				// Assigning null to an attached object stores null, and the getter then returns ""
				// for it.
				if (c7fefcbe7046d61dcd505bb725d953fbd.UserName != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. UserName = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("UserName");
				}
			}
		}
		
		/// <summary>
		/// This property is read-only like UrlMain: null when no object is attached, otherwise the
		/// stored value or "".
		/// </summary>
		[Export ("userNameControlId")]
		public string UserNameControlId
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.UserNameControlId ?? string.Empty); }
		}
		
		[Export ("usernameHtmlElementName")]
		public string UsernameHtmlElementName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.UsernameHtmlElementName ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.UsernameHtmlElementName != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. UsernameHtmlElementName = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("UsernameHtmlElementName");
				}
			}
		}
		
		[Export ("walletDriverLicense")]
		public string WalletDriverLicense
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WalletDriverLicense ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WalletDriverLicense != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WalletDriverLicense = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WalletDriverLicense");
				}
			}
		}
		
		[Export ("walletMembership")]
		public string WalletMembership
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WalletMembership ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WalletMembership != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WalletMembership = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WalletMembership");
				}
			}
		}
		
		[Export ("walletSocialSecurityNumber")]
		public string WalletSocialSecurityNumber
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WalletSocialSecurityNumber ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WalletSocialSecurityNumber != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WalletSocialSecurityNumber = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WalletSocialSecurityNumber");
				}
			}
		}
		
		[Export ("webClearCache")]
		public bool WebClearCache
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.WebClearCache ?? false; }
			set
			{
				// The notification order is the same for every setter: childConnections observers
				// hear first, then OnPropertyChanged listeners, so code relying on both must not
				// expect the reverse order.
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebClearCache != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebClearCache = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebClearCache");
				}
			}
		}
		
		[Export ("webDomain")]
		public string WebDomain
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebDomain ?? string.Empty); }
			set
			{
				// Setting null when the object holds "" is also a change. Null is stored and
				// notifications fire, yet the getter reports "" both before and after.
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebDomain != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebDomain = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebDomain");
				}
			}
		}
		
		[Export ("webDomainHtmlElementName")]
		public string WebDomainHtmlElementName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebDomainHtmlElementName ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebDomainHtmlElementName != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebDomainHtmlElementName = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebDomainHtmlElementName");
				}
			}
		}
		
		[Export ("webEnableWebBrowserExtension")]
		public bool WebEnableWebBrowserExtension
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.WebEnableWebBrowserExtension ?? false; }
			set
			{
				// As with every setter here, reading the stored value comes first, so a missing
				// object fails at the comparison before any notification is sent.
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebEnableWebBrowserExtension != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebEnableWebBrowserExtension = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebEnableWebBrowserExtension");
				}
			}
		}
		
		[Export ("webFormIdHtmlElementName")]
		public string WebFormIdHtmlElementName
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebFormIdHtmlElementName ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebFormIdHtmlElementName != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebFormIdHtmlElementName = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebFormIdHtmlElementName");
				}
			}
		}
		
		[Export ("webOTPAccount")]
		public string WebOTPAccount
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPAccount ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPAccount != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebOTPAccount = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebOTPAccount");
				}
			}
		}
		
		[Export ("webOTPApplication")]
		public string WebOTPApplication
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPApplication ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPApplication != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebOTPApplication = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebOTPApplication");
				}
			}
		}
		
		[Export ("webOTPCredentialId")]
		public string WebOTPCredentialId
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPCredentialId ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPCredentialId != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebOTPCredentialId = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebOTPCredentialId");
				}
			}
		}
		
		[Export ("webOTPHtmlElementName")]
		public string WebOTPHtmlElementName
		{
			// Each HTML element name property here maps one-to-one to a member of the same name;
			// no property derives its value from another one.
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPHtmlElementName ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPHtmlElementName != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebOTPHtmlElementName = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebOTPHtmlElementName");
				}
			}
		}
		
		[Export ("webOTPKey")]
		public string WebOTPKey
		{
			// The key text is stored and returned as given, with no encoding or decoding in this
			// class.
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPKey ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPKey != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebOTPKey = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebOTPKey");
				}
			}
		}
		
		[Export ("webOTPPrivateVaultSearchString")]
		public string WebOTPPrivateVaultSearchString
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPPrivateVaultSearchString ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPPrivateVaultSearchString != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebOTPPrivateVaultSearchString = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebOTPPrivateVaultSearchString");
				}
			}
		}
		
		[Export ("webOTPTimeStep")]
		public int WebOTPTimeStep
		{
			// With no object the result is 0, the same value a stored 0 gives, so 0 does not show
			// whether an object exists.
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.WebOTPTimeStep ?? 0; }
			set
			{
				// Any int that differs from the stored one is written as is; no range check
				// happens here, so 0 or negative values pass through to the object.
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebOTPTimeStep != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebOTPTimeStep = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebOTPTimeStep");
				}
			}
		}
		
		[Export ("webPassword")]
		public string WebPassword
		{
			// Bound controls receive the stored text as plain string content, since the getter
			// hands it back unaltered apart from turning null into "".
			get { return c7fefcbe7046d61dcd505bb725d953fbd == null ? null : (c7fefcbe7046d61dcd505bb725d953fbd.WebPassword ?? string.Empty); }
			set
			{
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebPassword != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebPassword = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebPassword");
				}
			}
		}
		
		[Export ("webPasswordForAdministrator")]
		public bool WebPasswordForAdministrator
		{
			get { return c7fefcbe7046d61dcd505bb725d953fbd?.WebPasswordForAdministrator ?? false; }
			set
			{
				// This is the last flag exported here; like the other bool setters it notifies
				// only when the value actually changes.
				if (c7fefcbe7046d61dcd505bb725d953fbd.WebPasswordForAdministrator != value)
				{
					WillChangeValue ("childConnections");
					c7fefcbe7046d61dcd505bb725d953fbd. WebPasswordForAdministrator = value;
					DidChangeValue ("childConnections");
					OnPropertyChanged ("WebPasswordForAdministrator");
				}
			}
		}
		
    }
} // namespace Client.Scaffolds
#pragma warning restore 109
