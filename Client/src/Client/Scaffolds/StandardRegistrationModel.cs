/*
 * Holds the fields of a registration form as an NSObject, so Cocoa bindings can read and write
 * them through exported key-value coding keys. Each setter sends key-value observing notifications
 * by hand and, for most keys, also raises the .NET PropertyChanged event. The constructor fills
 * the country, market type and company size lists and preselects the first entry of each. The
 * derived isComplete key reports whether the form can be submitted, and
 * KeyPathsForValuesAffectingIsComplete tells observers which keys make it change.
 */
using System;
using System.ComponentModel;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Foundation;

namespace Client.Scaffolds
{
	public class StandardRegistrationModel: NSObject
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private string _companyName = string.Empty;
		private NSMutableArray _companySizes = new NSMutableArray();
		private CountryInfoModel _country;
		private string _confirmEmail = string.Empty;
		private NSMutableArray _countries = new NSMutableArray();
		private string _email = string.Empty;
		private string _firstName = string.Empty;
		private bool _keepMeInformed;
		private string _lastName = string.Empty;
		private EnumValueModel _companySize;
		private EnumValueModel _marketType;
		private NSMutableArray _marketTypes = new NSMutableArray();

		readonly EnumHelper _enumHelper = new EnumHelper();

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local means an unsubscribe between the null check and the
			// call cannot leave a null delegate to invoke.
			var changed = PropertyChanged;

			if (changed != null)
			{
				changed(this, new PropertyChangedEventArgs(name));
			}
		}

		[Export("companyName")]
		public string CompanyName
		{
			get
			{
				// A binding can store null through the setter, so the getter turns null into an
				// empty string and callers never see null.
				if (_companyName == null)
				{
					return string.Empty;
				}
				return _companyName;
			}
			set
			{
				if (_companyName != value)
				{
					// The will/did pair must wrap the assignment so observers can read both the
					// old and the new value; automatic notification is off for this key.
					WillChangeValue("companyName");
					_companyName = value;
					DidChangeValue("companyName");
					OnPropertyChanged(nameof(CompanyName));
				}
			}
		}

		public void InsertIntoCompanySizes(NSObject value)
		{
			// Appends through the helper extension, passing the exported key and this model so the
			// change is reported under the same key the binding observes.
			var index = _companySizes.InsertObject("companySizes", this, value);
		}

		[Export("companySizes")]
		public NSMutableArray CompanySizes
		{
			get
			{
				return _companySizes;
			}
			set
			{
				if (_companySizes != value)
				{
					WillChangeValue("companySizes");
					_companySizes = value;
					DidChangeValue("companySizes");
					OnPropertyChanged(nameof(CompanySizes));
				}
			}
		}

		[Export("confirmEmail")]
		public string ConfirmEmail
		{
			get
			{
				if (_confirmEmail == null)
				{
					return string.Empty;
				}
				return _confirmEmail;
			}
			set
			{
				if (_confirmEmail != value)
				{
					WillChangeValue("confirmEmail");
					_confirmEmail = value;
					DidChangeValue("confirmEmail");
					OnPropertyChanged(nameof(ConfirmEmail));
				}
			}
		}

		public void InsertIntoCountries(NSObject value)
		{
			var index = _countries.InsertObject("countries", this, value);
		}

		[Export("countries")]
		public NSMutableArray Countries
		{
			get
			{
				return _countries;
			}
			set
			{
				if (_countries != value)
				{
					WillChangeValue("countries");
					_countries = value;
					DidChangeValue("countries");
					OnPropertyChanged(nameof(Countries));
				}
			}
		}

		[Export("email")]
		public string Email
		{
			get
			{
				if (_email == null)
				{
					return string.Empty;
				}
				return _email;
			}
			set
			{
				if (_email != value)
				{
					WillChangeValue("email");
					_email = value;
					DidChangeValue("email");
					OnPropertyChanged(nameof(Email));
				}
			}
		}

		[Export("firstName")]
		public string FirstName
		{
			get
			{
				if (_firstName == null)
				{
					return string.Empty;
				}
				return _firstName;
			}
			set
			{
				if (_firstName != value)
				{
					WillChangeValue("firstName");
					_firstName = value;
					DidChangeValue("firstName");
					OnPropertyChanged(nameof(FirstName));
				}
			}
		}

		[Export("keepMeInformed")]
		public bool KeepMeInformed
		{
			get
			{
				return _keepMeInformed;
			}
			set
			{
				if (_keepMeInformed != value)
				{
					WillChangeValue("keepMeInformed");
					_keepMeInformed = value;
					DidChangeValue("keepMeInformed");
					OnPropertyChanged(nameof(KeepMeInformed));
				}
			}
		}

		[Export("lastName")]
		public string LastName
		{
			get
			{
				if (_lastName == null)
				{
					return string.Empty;
				}
				return _lastName;
			}
			set
			{
				if (_lastName != value)
				{
					WillChangeValue("lastName");
					_lastName = value;
					DidChangeValue("lastName");
					OnPropertyChanged(nameof(LastName));
				}
			}
		}

		public void InsertIntoMarketTypes(NSObject value)
		{
			var index = _marketTypes.InsertObject("marketTypes", this, value);
		}

		[Export("marketTypes")]
		public NSMutableArray MarketTypes
		{
			get
			{
				return _marketTypes;
			}
			set
			{
				if (_marketTypes != value)
				{
					WillChangeValue("marketTypes");
					_marketTypes = value;
					DidChangeValue("marketTypes");
					OnPropertyChanged(nameof(MarketTypes));
				}
			}
		}

		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Returning false for each key whose setter calls WillChangeValue and DidChangeValue
			// itself stops the runtime from sending a second notification. A new exported key with
			// a manual setter must be added here.
			switch (key)
			{
				case "companyName":
				case "companySize":
				case "companySizes":
				case "confirmEmail":
				case "countries":
				case "country":
				case "email":
				case "firstName":
				case "keepMeInformed":
				case "lastName":
				case "marketType":
				case "marketTypes":
					return false;
			}

			return true;
		}

		[Export("country")]
		public CountryInfoModel Country
		{
			get
			{
				return _country;
			}
			// Unlike the other properties, this setter and the two below raise only key-value
			// observing notifications, not PropertyChanged.
			private set
			{
				if (_country != value)
				{
					WillChangeValue("country");
					_country = value;
					DidChangeValue("country");
				}
			}
		}

		/// <summary>
		/// nameof yields "companySize", which matches the key listed in
		/// AutomaticallyNotifiesObserversForKey and KeyPathsForValuesAffectingIsComplete.
		/// </summary>
		[Export(nameof(companySize))]
		EnumValueModel companySize
		{
			get
			{
				return _companySize;
			}
			set
			{
				if (_companySize != value)
				{
					WillChangeValue(nameof(companySize));
					_companySize = value;
					DidChangeValue(nameof(companySize));
				}
			}
		}

		/// <summary>
		/// Turns the selected entry's Text back into the enum through the same EnumHelper that
		/// produced the entries, so Text must round-trip through GetValue.
		/// </summary>
		public CompanySize SelectedCompanySize => _enumHelper.GetValue<CompanySize>(companySize.Text);

		/// <summary>
		/// Example: Email "a@b", ConfirmEmail "", valid selections gives false because ConfirmEmail
		/// is empty; each of the five checks must pass for true.
		/// </summary>
		[Export(nameof(isComplete))]
		private bool isComplete => !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(ConfirmEmail) && (SelectedCompanySize != CompanySize.Unset) && (SelectedMarketType != MarketType.Unset) && !string.IsNullOrEmpty(Country.CountryCode);

		[Export(nameof(marketType))]
		EnumValueModel marketType
		{
			get
			{
				return _marketType;
			}
			set
			{
				if (_marketType != value)
				{
					WillChangeValue(nameof(marketType));
					_marketType = value;
					DidChangeValue(nameof(marketType));
				}
			}
		}

		public MarketType SelectedMarketType => _enumHelper.GetValue<MarketType>(marketType.Text);

		/// <summary>
		/// Observers of isComplete get a change notice whenever any of these keys changes, because
		/// isComplete has no setter to send one.
		/// </summary>
		[Export("keyPathsForValuesAffectingIsComplete")]
		public static NSSet KeyPathsForValuesAffectingIsComplete()
		{
			return new NSSet( new string[] {
				"email",
				"confirmEmail",
				nameof(companySize),
				nameof(marketType),
				"country",
			});
		}


		/// <summary>
		/// The runtime uses this constructor to wrap an existing native object. Field initializers
		/// still create empty lists, but no defaults are selected, so Country, companySize and
		/// marketType stay null.
		/// </summary>
		public StandardRegistrationModel(nint handle) : base(handle)
		{

		}

		public StandardRegistrationModel()
		{
			// Lists are filled before the selections below, because the selections read index 0 of
			// each list.
			CountryService.Countries.ForEach( (countryInfo) => InsertIntoCountries(new CountryInfoModel(countryInfo)) );

			_enumHelper.GetValues<MarketType>().ForEach(enumValue => InsertIntoMarketTypes(new EnumValueModel(enumValue)));
			_enumHelper.GetValues<CompanySize>().ForEach(enumValue => InsertIntoCompanySizes(new EnumValueModel(enumValue)));

			// ValueAt returns a native handle, which GetNSObject maps back to the managed wrapper.
			// Assigning the fields directly sets the defaults without sending any notifications.
			_country = (CountryInfoModel)ObjCRuntime.Runtime.GetNSObject(Countries.ValueAt(0));
			_marketType = (EnumValueModel)ObjCRuntime.Runtime.GetNSObject(MarketTypes.ValueAt(0));
			_companySize = (EnumValueModel)ObjCRuntime.Runtime.GetNSObject(CompanySizes.ValueAt(0));
		}
	}
}
