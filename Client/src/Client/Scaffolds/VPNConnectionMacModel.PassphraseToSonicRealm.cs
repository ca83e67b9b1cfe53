/*
 * Forwards a set of connection settings between Cocoa key-value coding and the wrapped object in
 * c99c100e8a4fcd7ab1ac51bd97262fb0e. Each property reads and writes the field of the same name on
 * that object. Getters return a default when nothing is wrapped: null for strings, 0 for the port
 * and false for flags. A wrapped null string is read back as empty. Setters do nothing when the
 * value is unchanged; otherwise they bracket the write with WillChangeValue and DidChangeValue
 * under the exported key, then call OnPropertyChanged with the C# property name.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using Daldevel.RemoteDesktopManager.Business;
namespace Client.Scaffolds
{
	public partial class VPNConnectionMacModel : NSObject
	{
		/// <summary>
		/// Export registers the lower-camel key "passphrase" with the Objective-C runtime. Cocoa
		/// bindings and key-value observers address the property by this key, not by the C# name
		/// Passphrase, so the attribute string and the keys passed to WillChangeValue and
		/// DidChangeValue must stay identical.
		/// </summary>
		[Export("passphrase")]
		public string Passphrase
		{
			get
			{
				// Three outcomes: no wrapped object gives null, a wrapped null Passphrase gives
				// "", and anything else is returned as stored. A null result therefore means only
				// that nothing is wrapped, never that the field is unset.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.Passphrase != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.Passphrase : String.Empty);
			}

			set	
			{
				// Unlike the getter, the setter dereferences c99c100e8a4fcd7ab1ac51bd97262fb0e
				// without a null check, so the wrapped object must be assigned before any write.
				// The test compares against the raw stored value, not the getter's coerced one.
				// For example, if the stored value is null and "" is assigned, string inequality
				// holds and observers are notified, even though the getter reported "" both before
				// and after. Assigning the same text again sends nothing.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.Passphrase != value)
				{
					// Key-value observing pairs WillChangeValue and DidChangeValue by key to
					// capture the old and new values. The will call must therefore precede the
					// assignment and the did call must follow it, both with the same key.
					this.WillChangeValue("passphrase");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Passphrase = value;
					this.DidChangeValue("passphrase");
					// This call receives the C# name "Passphrase", not the exported key. Renaming
					// the property means updating the Export string, both key-value calls and this
					// string together.
					OnPropertyChanged("Passphrase");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.Password != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.Password : String.Empty);
			}

			set	
			{
				// The same precondition and comparison rules as the Passphrase setter apply here.
				// Raw stored value against the new one decides whether any notification is sent.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.Password != value)
				{
					this.WillChangeValue("password");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Password = value;
					this.DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}

		[Export("personalConnectionID")]
		public string PersonalConnectionID
		{
			get
			{
				// A string property whose stored value may be null; the getter hides that by
				// returning "" while an object is wrapped.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.PersonalConnectionID != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.PersonalConnectionID : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.PersonalConnectionID != value)
				{
					this.WillChangeValue("personalConnectionID");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.PersonalConnectionID = value;
					this.DidChangeValue("personalConnectionID");
					OnPropertyChanged("PersonalConnectionID");
				}
			}
		}

		[Export("phonebook")]
		public string Phonebook
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.Phonebook != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.Phonebook : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.Phonebook != value)
				{
					this.WillChangeValue("phonebook");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Phonebook = value;
					this.DidChangeValue("phonebook");
					OnPropertyChanged("Phonebook");
				}
			}
		}

		[Export("phonebookConnectionID")]
		public string PhonebookConnectionID
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookConnectionID != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookConnectionID : String.Empty);
			}

			set	
			{
				// Assigning null where "" is stored also counts as a change, so both notification
				// channels fire and the stored field becomes null again.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookConnectionID != value)
				{
					this.WillChangeValue("phonebookConnectionID");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookConnectionID = value;
					this.DidChangeValue("phonebookConnectionID");
					OnPropertyChanged("PhonebookConnectionID");
				}
			}
		}

		[Export("phonebookEmbedded")]
		public string PhonebookEmbedded
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookEmbedded != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookEmbedded : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookEmbedded != value)
				{
					this.WillChangeValue("phonebookEmbedded");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookEmbedded = value;
					this.DidChangeValue("phonebookEmbedded");
					OnPropertyChanged("PhonebookEmbedded");
				}
			}
		}

		[Export("phonebookEmbeddedData")]
		public string PhonebookEmbeddedData
		{
			get
			{
				// The getter follows the same null-to-empty rule as the other string properties in
				// this class.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookEmbeddedData != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookEmbeddedData : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookEmbeddedData != value)
				{
					this.WillChangeValue("phonebookEmbeddedData");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.PhonebookEmbeddedData = value;
					this.DidChangeValue("phonebookEmbeddedData");
					OnPropertyChanged("PhonebookEmbeddedData");
				}
			}
		}

		[Export("pingCustomHost")]
		public string PingCustomHost
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.PingCustomHost != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.PingCustomHost : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.PingCustomHost != value)
				{
					this.WillChangeValue("pingCustomHost");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.PingCustomHost = value;
					this.DidChangeValue("pingCustomHost");
					OnPropertyChanged("PingCustomHost");
				}
			}
		}

		[Export("pingCustomPort")]
		public Int32 PingCustomPort
		{
			get
			{
				// As a value type, the port needs no empty fallback. A missing wrapped object
				// reads as 0, which cannot be told apart from a stored port of 0.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? 0 : c99c100e8a4fcd7ab1ac51bd97262fb0e.PingCustomPort;
			}

			set	
			{
				// Integer equality decides the change. With 3389 stored, assigning 3389 sends
				// nothing, while assigning 22 runs the will/assign/did/OnPropertyChanged sequence
				// once.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.PingCustomPort != value)
				{
					this.WillChangeValue("pingCustomPort");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.PingCustomPort = value;
					this.DidChangeValue("pingCustomPort");
					OnPropertyChanged("PingCustomPort");
				}
			}
		}

		[Export("privateVaultSearchString")]
		public string PrivateVaultSearchString
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.PrivateVaultSearchString != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.PrivateVaultSearchString : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.PrivateVaultSearchString != value)
				{
					this.WillChangeValue("privateVaultSearchString");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.PrivateVaultSearchString = value;
					this.DidChangeValue("privateVaultSearchString");
					OnPropertyChanged("PrivateVaultSearchString");
				}
			}
		}

		[Export("rasPhoneNumber")]
		public string RasPhoneNumber
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.RasPhoneNumber != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.RasPhoneNumber : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.RasPhoneNumber != value)
				{
					this.WillChangeValue("rasPhoneNumber");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.RasPhoneNumber = value;
					this.DidChangeValue("rasPhoneNumber");
					OnPropertyChanged("RasPhoneNumber");
				}
			}
		}

		[Export("runRoutesInBatch")]
		public bool RunRoutesInBatch
		{
			get
			{
				// When nothing is wrapped this reads false, the same as a stored false, so callers
				// cannot use it to detect a missing object.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? false : c99c100e8a4fcd7ab1ac51bd97262fb0e.RunRoutesInBatch;
			}

			set	
			{
				// Only a real flip, such as false to true, notifies observers. Reassigning the
				// current value leaves observers untouched.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.RunRoutesInBatch != value)
				{
					this.WillChangeValue("runRoutesInBatch");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.RunRoutesInBatch = value;
					this.DidChangeValue("runRoutesInBatch");
					OnPropertyChanged("RunRoutesInBatch");
				}
			}
		}

		[Export("safeSecret")]
		public string SafeSecret
		{
			get
			{
				// The getter returns the stored text as is, apart from the null-to-empty rule
				// shared by every string property here.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.SafeSecret != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.SafeSecret : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SafeSecret != value)
				{
					this.WillChangeValue("safeSecret");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.SafeSecret = value;
					this.DidChangeValue("safeSecret");
					OnPropertyChanged("SafeSecret");
				}
			}
		}

		[Export("safeSonicPassword")]
		public string SafeSonicPassword
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.SafeSonicPassword != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.SafeSonicPassword : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SafeSonicPassword != value)
				{
					this.WillChangeValue("safeSonicPassword");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.SafeSonicPassword = value;
					this.DidChangeValue("safeSonicPassword");
					OnPropertyChanged("SafeSonicPassword");
				}
			}
		}

		[Export("secret")]
		public string Secret
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.Secret != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.Secret : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.Secret != value)
				{
					this.WillChangeValue("secret");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.Secret = value;
					this.DidChangeValue("secret");
					OnPropertyChanged("Secret");
				}
			}
		}

		[Export("secureGatewayOpenedConnectionID")]
		public string SecureGatewayOpenedConnectionID
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.SecureGatewayOpenedConnectionID != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.SecureGatewayOpenedConnectionID : String.Empty);
			}

			set	
			{
				// This setter also requires a wrapped object; the comparison and notification
				// order match the other setters.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SecureGatewayOpenedConnectionID != value)
				{
					this.WillChangeValue("secureGatewayOpenedConnectionID");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.SecureGatewayOpenedConnectionID = value;
					this.DidChangeValue("secureGatewayOpenedConnectionID");
					OnPropertyChanged("SecureGatewayOpenedConnectionID");
				}
			}
		}

		[Export("sendCredentialsThroughKeystrokes")]
		public bool SendCredentialsThroughKeystrokes
		{
			get
			{
				// This is the same default-false read as the other flags, so a missing wrapped
				// object and a stored false look alike.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? false : c99c100e8a4fcd7ab1ac51bd97262fb0e.SendCredentialsThroughKeystrokes;
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SendCredentialsThroughKeystrokes != value)
				{
					this.WillChangeValue("sendCredentialsThroughKeystrokes");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.SendCredentialsThroughKeystrokes = value;
					this.DidChangeValue("sendCredentialsThroughKeystrokes");
					OnPropertyChanged("SendCredentialsThroughKeystrokes");
				}
			}
		}

		[Export("showConsoleError")]
		public bool ShowConsoleError
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? false : c99c100e8a4fcd7ab1ac51bd97262fb0e.ShowConsoleError;
			}

			set	
			{
				// The notification runs only on a change of value, in the order will, assign, did,
				// then OnPropertyChanged.
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.ShowConsoleError != value)
				{
					this.WillChangeValue("showConsoleError");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.ShowConsoleError = value;
					this.DidChangeValue("showConsoleError");
					OnPropertyChanged("ShowConsoleError");
				}
			}
		}

		[Export("sonicDomain")]
		public string SonicDomain
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicDomain != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicDomain : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicDomain != value)
				{
					this.WillChangeValue("sonicDomain");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicDomain = value;
					this.DidChangeValue("sonicDomain");
					OnPropertyChanged("SonicDomain");
				}
			}
		}

		[Export("sonicPassword")]
		public string SonicPassword
		{
			get
			{
				// The exported key "sonicPassword" differs from the C# name only in the case of
				// its first letter. Both spellings must be kept in step when either changes.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicPassword != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicPassword : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicPassword != value)
				{
					this.WillChangeValue("sonicPassword");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicPassword = value;
					this.DidChangeValue("sonicPassword");
					OnPropertyChanged("SonicPassword");
				}
			}
		}

		[Export("sonicProfile")]
		public string SonicProfile
		{
			get
			{
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicProfile != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicProfile : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicProfile != value)
				{
					this.WillChangeValue("sonicProfile");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicProfile = value;
					this.DidChangeValue("sonicProfile");
					OnPropertyChanged("SonicProfile");
				}
			}
		}

		[Export("sonicRealm")]
		public string SonicRealm
		{
			get
			{
				// This is the last forwarded string in this part of the class. A new property
				// added here needs the same Export key, null-to-empty getter and four-step setter
				// to behave like the rest.
				return c99c100e8a4fcd7ab1ac51bd97262fb0e == null ? null : (c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicRealm != null ? c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicRealm : String.Empty);
			}

			set	
			{
				if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicRealm != value)
				{
					this.WillChangeValue("sonicRealm");
					c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicRealm = value;
					this.DidChangeValue("sonicRealm");
					OnPropertyChanged("SonicRealm");
				}
			}
		}
	}
}
