/*
 * Wraps a UserProfileEntity in an NSObject so that Cocoa key-value coding and bindings can read
 * and edit its fields. Each exported property is keyed by a camelCase name: getters read through
 * to the entity, and setters write to it. A setter that changes a value sends Cocoa's manual
 * will/did change notifications and then raises the .NET PropertyChanged event with the PascalCase
 * property name. The static AutomaticallyNotifiesObserversForKey switches off automatic Cocoa
 * notification for every key that has a setter here, so each change is announced once, by the
 * setter.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Client.Scaffolds
{
	public class UserProfileEntityModel : NSObject
	{
		#region Events

		/// <summary>
		/// Raised after the Cocoa notifications, so both Cocoa observers and .NET listeners see
		/// each change that a setter makes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Invokes the handlers only when at least one is subscribed. The name passed in is the C#
		/// property name, such as "Address", not the exported key, such as "address".
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion

		#region Fields and constructor

		/// <summary>
		/// Backing store for every property. Getters tolerate it being null, but setters
		/// dereference it without a check, so writes need a non-null entity.
		/// </summary>
		private UserProfileEntity _userProfileEntity;

		// Called when created from unmanaged code
		public UserProfileEntityModel(IntPtr handle) : base(handle)
		{
			// A fresh empty entity means that every string getter returns an empty string rather
			// than null for an instance created this way.
			_userProfileEntity = new UserProfileEntity();
		}

		// Called when created directly from a CLR context
		public UserProfileEntityModel(UserProfileEntity userProfileEntity)
		{
			// Stored as given. If this is null, string getters return null, SubscribeToNewsletter
			// returns false, and any setter throws a NullReferenceException.
			_userProfileEntity = userProfileEntity;
		}

		#endregion

		#region NSKeyValueObserving support

		/// <summary>
		/// Any key placed in this array makes the method below return false before the switch is
		/// reached.
		/// </summary>
		static readonly string[] propertyKeys = new string[0];

		/// <summary>
		/// Cocoa asks this per key. Returning false means observers are told only through the
		/// WillChangeValue and DidChangeValue calls in the setters, which avoids duplicate
		/// notifications. Each case string must match its Export name exactly, including the
		/// lowercase "workphone".
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		static public bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (propertyKeys != null && propertyKeys.Contains(key))
			{
				return false;
			}
			switch (key)
			{
				case "address":
				case "cellPhone":
				case "companyName":
				case "countryCode":
				case "countryName":
				case "culture":
				case "department":
				case "fax":
				case "firstName":
				case "gravatarEmail":
				case "gravatarUrl":
				case "jobTitle":
				case "lastName":
				case "phone":
				case "serial":
				case "state":
				case "subscribeToNewsletter":
				case "workphone": return false;
			}
			// Every other key keeps automatic notification, including "fullName", which has no
			// setter here.
			return true;
		}

		#endregion

		#region Properties

		[Export("address")]
		public String Address
		{
			get { 
				// A null entity yields null, while a null field yields an empty string. For
				// example, a new entity with no address reads as "", which suits text fields bound
				// to this key.
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.Address == null)
					return String.Empty;

				return _userProfileEntity.Address;
			}
			set {
				// The comparison uses the raw stored value, not what the getter returns. So when
				// the stored Address is null and the UI writes "", the values differ:
				// notifications fire and "" is stored, even though the getter showed "" both
				// before and after.
				if (_userProfileEntity.Address != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it,
					// so that observers can capture the old and new values. PropertyChanged is
					// raised last, once the new value is in place.
					WillChangeValue("address");
					_userProfileEntity.Address = value;
					DidChangeValue("address");
					OnPropertyChanged("Address");
				}
			}
		}

		[Export("cellPhone")]
		public String CellPhone
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.CellPhone == null)
					return String.Empty;

				return _userProfileEntity.CellPhone;
			}
			set {
				// Same pattern as Address: a raw comparison, the Cocoa will/did pair around the
				// write, then PropertyChanged.
				if (_userProfileEntity.CellPhone != value)
				{
					WillChangeValue("cellPhone");
					_userProfileEntity.CellPhone = value;
					DidChangeValue("cellPhone");
					OnPropertyChanged("CellPhone");
				}
			}
		}

		[Export("companyName")]
		public String CompanyName
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.CompanyName == null)
					return String.Empty;

				return _userProfileEntity.CompanyName;
			}
			set {
				if (_userProfileEntity.CompanyName != value)
				{
					WillChangeValue("companyName");
					_userProfileEntity.CompanyName = value;
					DidChangeValue("companyName");
					OnPropertyChanged("CompanyName");
				}
			}
		}

		[Export("countryCode")]
		public String CountryCode
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.CountryCode == null)
					return String.Empty;

				return _userProfileEntity.CountryCode;
			}
			set {
				if (_userProfileEntity.CountryCode != value)
				{
					// Each key passed to WillChangeValue and DidChangeValue must equal the Export
					// name and appear in the switch above; otherwise Cocoa would also send its own
					// automatic notification.
					WillChangeValue("countryCode");
					_userProfileEntity.CountryCode = value;
					DidChangeValue("countryCode");
					OnPropertyChanged("CountryCode");
				}
			}
		}

		[Export("countryName")]
		public String CountryName
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.CountryName == null)
					return String.Empty;

				return _userProfileEntity.CountryName;
			}
			set {
				if (_userProfileEntity.CountryName != value)
				{
					WillChangeValue("countryName");
					_userProfileEntity.CountryName = value;
					DidChangeValue("countryName");
					OnPropertyChanged("CountryName");
				}
			}
		}

		[Export("culture")]
		public String Culture
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.Culture == null)
					return String.Empty;

				return _userProfileEntity.Culture;
			}
			set {
				if (_userProfileEntity.Culture != value)
				{
					WillChangeValue("culture");
					_userProfileEntity.Culture = value;
					DidChangeValue("culture");
					OnPropertyChanged("Culture");
				}
			}
		}

		[Export("department")]
		public String Department
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.Department == null)
					return String.Empty;

				return _userProfileEntity.Department;
			}
			set {
				if (_userProfileEntity.Department != value)
				{
					WillChangeValue("department");
					_userProfileEntity.Department = value;
					DidChangeValue("department");
					OnPropertyChanged("Department");
				}
			}
		}

		[Export("fax")]
		public String Fax
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.Fax == null)
					return String.Empty;

				return _userProfileEntity.Fax;
			}
			set {
				if (_userProfileEntity.Fax != value)
				{
					WillChangeValue("fax");
					_userProfileEntity.Fax = value;
					DidChangeValue("fax");
					OnPropertyChanged("Fax");
				}
			}
		}

		[Export("firstName")]
		public String FirstName
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.FirstName == null)
					return String.Empty;

				return _userProfileEntity.FirstName;
			}
			set {
				if (_userProfileEntity.FirstName != value)
				{
					WillChangeValue("firstName");
					_userProfileEntity.FirstName = value;
					DidChangeValue("firstName");
					OnPropertyChanged("FirstName");
				}
			}
		}

		/// <summary>
		/// Read-only. This class never calls WillChangeValue or DidChangeValue for "fullName", so a
		/// binding to it is refreshed only through Cocoa's own mechanisms.
		/// </summary>
		[Export("fullName")]
		public String FullName
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.FullName == null)
					return String.Empty;

				return _userProfileEntity.FullName;
			}
		}

		[Export("gravatarEmail")]
		public String GravatarEmail
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.GravatarEmail == null)
					return String.Empty;

				return _userProfileEntity.GravatarEmail;
			}
			set {
				if (_userProfileEntity.GravatarEmail != value)
				{
					WillChangeValue("gravatarEmail");
					_userProfileEntity.GravatarEmail = value;
					DidChangeValue("gravatarEmail");
					OnPropertyChanged("GravatarEmail");
				}
			}
		}

		[Export("gravatarUrl")]
		public String GravatarUrl
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.GravatarUrl == null)
					return String.Empty;

				return _userProfileEntity.GravatarUrl;
			}
			set {
				if (_userProfileEntity.GravatarUrl != value)
				{
					WillChangeValue("gravatarUrl");
					_userProfileEntity.GravatarUrl = value;
					DidChangeValue("gravatarUrl");
					OnPropertyChanged("GravatarUrl");
				}
			}
		}

		[Export("jobTitle")]
		public String JobTitle
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.JobTitle == null)
					return String.Empty;

				return _userProfileEntity.JobTitle;
			}
			set {
				if (_userProfileEntity.JobTitle != value)
				{
					WillChangeValue("jobTitle");
					_userProfileEntity.JobTitle = value;
					DidChangeValue("jobTitle");
					OnPropertyChanged("JobTitle");
				}
			}
		}

		[Export("lastName")]
		public String LastName
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.LastName == null)
					return String.Empty;

				return _userProfileEntity.LastName;
			}
			set {
				if (_userProfileEntity.LastName != value)
				{
					WillChangeValue("lastName");
					_userProfileEntity.LastName = value;
					DidChangeValue("lastName");
					OnPropertyChanged("LastName");
				}
			}
		}

		[Export("phone")]
		public String Phone
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.Phone == null)
					return String.Empty;

				return _userProfileEntity.Phone;
			}
			set {
				if (_userProfileEntity.Phone != value)
				{
					WillChangeValue("phone");
					_userProfileEntity.Phone = value;
					DidChangeValue("phone");
					OnPropertyChanged("Phone");
				}
			}
		}

		[Export("serial")]
		public String Serial
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.Serial == null)
					return String.Empty;

				return _userProfileEntity.Serial;
			}
			set {
				if (_userProfileEntity.Serial != value)
				{
					WillChangeValue("serial");
					_userProfileEntity.Serial = value;
					DidChangeValue("serial");
					OnPropertyChanged("Serial");
				}
			}
		}

		[Export("state")]
		public String State
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.State == null)
					return String.Empty;

				return _userProfileEntity.State;
			}
			set {
				if (_userProfileEntity.State != value)
				{
					WillChangeValue("state");
					_userProfileEntity.State = value;
					DidChangeValue("state");
					OnPropertyChanged("State");
				}
			}
		}

		[Export("subscribeToNewsletter")]
		public bool SubscribeToNewsletter
		{
			get { 
				// Unlike the string properties, a null entity reads as false instead of null.
				if (_userProfileEntity == null)
					return false;

				return _userProfileEntity.SubscribeToNewsletter;
			}
			set {
				// Boolean comparison: only an actual flip, such as false to true, triggers
				// notifications. Rewriting the same value does nothing.
				if (_userProfileEntity.SubscribeToNewsletter != value)
				{
					WillChangeValue("subscribeToNewsletter");
					_userProfileEntity.SubscribeToNewsletter = value;
					DidChangeValue("subscribeToNewsletter");
					OnPropertyChanged("SubscribeToNewsletter");
				}
			}
		}

		[Export("workphone")]
		public String Workphone
		{
			get { 
				if (_userProfileEntity == null)
					return null;

				if (_userProfileEntity.Workphone == null)
					return String.Empty;

				return _userProfileEntity.Workphone;
			}
			set {
				// The exported key is all lowercase, "workphone", unlike the camelCase of the
				// other keys. Bindings must use exactly this spelling.
				if (_userProfileEntity.Workphone != value)
				{
					WillChangeValue("workphone");
					_userProfileEntity.Workphone = value;
					DidChangeValue("workphone");
					OnPropertyChanged("Workphone");
				}
			}
		}

		#endregion

	}
}
