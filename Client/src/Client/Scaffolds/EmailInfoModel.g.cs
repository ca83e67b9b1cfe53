using System;
using System.Linq;
using Foundation;
using ObjCRuntime;
using AppKit;
using WebKit;

namespace Client.Scaffolds
{
	public class EmailInfoModel : NSObject
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			var hander = PropertyChanged;
			if (hander != null)
				hander(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		Daldevel.RemoteDesktopManager.Business.EmailInfo _currentTemplate;

		public EmailInfoModel (IntPtr handle) : base (handle)
		{
			this._currentTemplate = new Daldevel.RemoteDesktopManager.Business.EmailInfo ();
		}

		public EmailInfoModel (Daldevel.RemoteDesktopManager.Business.EmailInfo emailInfo)
		{		
			this._currentTemplate = emailInfo;
		}

		[Export ("companyName")]
		public string CompanyName {
			get {
				if (this._currentTemplate == null)
					return null;
				else if (this._currentTemplate.CompanyName == null)
					return String.Empty;
				else 	
					return this._currentTemplate.CompanyName;
			}
			set {
				if (this._currentTemplate.CompanyName != value)
				{
					WillChangeValue ("companyName");
					this._currentTemplate.CompanyName = value;
					DidChangeValue ("companyName");
					OnPropertyChanged ("CompanyName");
				}
			}
		}

		[Export ("email")]
		public string Email {
			get {
				if (this._currentTemplate == null)
					return null;
				else if (this._currentTemplate.Email == null)
					return String.Empty;
				else 	
					return this._currentTemplate.Email;
			}
			set {
				if (this._currentTemplate.Email != value)
				{
					WillChangeValue ("email");
					this._currentTemplate.Email = value;
					DidChangeValue ("email");
					OnPropertyChanged ("Email");
				}
			}
		}

		[Export ("lockedEmail")]
		public bool LockedEmail {
			get {
				if (this._currentTemplate == null)
					return default(bool);

				return this._currentTemplate.LockedEmail;
			}
			set {
				if (this._currentTemplate.LockedEmail != value)
				{
					WillChangeValue ("lockedEmail");
					this._currentTemplate.LockedEmail = value;
					DidChangeValue ("lockedEmail");
					OnPropertyChanged ("LockedEmail");
				}
			}
		}

		[Export ("message")]
		public string Message {
			get {
				if (this._currentTemplate == null)
					return null;
				else if (this._currentTemplate.Message == null)
					return String.Empty;
				else 	
					return this._currentTemplate.Message;
			}
			set {
				if (this._currentTemplate.Message != value)
				{
					WillChangeValue ("message");
					this._currentTemplate.Message = value;
					DidChangeValue ("message");
					OnPropertyChanged ("Message");
				}
			}
		}

		[Export ("name")]
		public string Name {
			get {
				if (this._currentTemplate == null)
					return null;
				else if (this._currentTemplate.Name == null)
					return String.Empty;
				else 	
					return this._currentTemplate.Name;
			}
			set {
				if (this._currentTemplate.Name != value)
				{
					WillChangeValue ("name");
					this._currentTemplate.Name = value;
					DidChangeValue ("name");
					OnPropertyChanged ("Name");
				}
			}
		}

		[Export ("subject")]
		public string Subject {
			get {
				if (this._currentTemplate == null)
					return null;
				else if (this._currentTemplate.Subject == null)
					return String.Empty;
				else 	
					return this._currentTemplate.Subject;
			}
			set {
				if (this._currentTemplate.Subject != value)
				{
					WillChangeValue ("subject");
					this._currentTemplate.Subject = value;
					DidChangeValue ("subject");
					OnPropertyChanged ("Subject");
				}
			}
		}

		public Daldevel.RemoteDesktopManager.Business.EmailInfo EmailInfo {
			get {
				return this._currentTemplate;
			}
		}

		[Export ("automaticallyNotifiesObserversForKey:")]
		new public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			var keys = new string[] {
			};
		
			if (keys != null && keys.Contains (key))
				return false;
		
			if (key == "companyName" || key == "email" || key == "lockedEmail" || key == "message" || key == "name" || key == "subject")
				return false;
		
			return true;
		}
	}
}
