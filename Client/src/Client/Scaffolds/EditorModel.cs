/*
 * Wraps three business objects (a password history entry, a playlist connection and a token
 * record) in NSObject subclasses so AppKit can read and write their fields through exported
 * Objective-C keys. Each exported setter ignores a value equal to the current one. Otherwise it
 * brackets the write with WillChangeValue/DidChangeValue for Cocoa observers and then raises the
 * .NET PropertyChanged event, so both binding systems see one change. The static
 * AutomaticallyNotifiesObserversForKey methods turn off automatic KVO notification for those same
 * keys, so each change is announced once.
 */
using System;
using System.Linq;

using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Presenter;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Commands;
using Client.ViewControllers;

namespace Client.Scaffolds{
	public class PasswordHistoryModel : NSObject
    {
        private PasswordHistory _passwordHistory;

        /// <summary>
        /// The Objective-C runtime uses this constructor when it creates the managed peer for a
        /// native object; it starts from a new empty PasswordHistory, so the getters do not take
        /// their null branch.
        /// </summary>
        public PasswordHistoryModel(IntPtr handle) : base(handle) {
            _passwordHistory = new PasswordHistory();
        }

        /// <summary>
        /// Keeps the reference it is given, so writes through this model change the caller's
        /// PasswordHistory directly; passing null makes every string getter return null and
        /// IsRevealed return false.
        /// </summary>
        public PasswordHistoryModel(PasswordHistory passwordHistory) {
            _passwordHistory = passwordHistory;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
  
        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name) {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        [Export("isRevealed")]
		public bool IsRevealed {
            // A bool cannot be null, so with no wrapped entry this reports false rather than null.
            get {
                if (_passwordHistory == null)
                    return false;
                return _passwordHistory.IsRevealed;
            }
			set {
                // Setting the value it already holds returns early and sends no KVO or
                // PropertyChanged notification.
                if (_passwordHistory.IsRevealed != value)
                {
					// The key string must match the Export name exactly, or observers bound to
					// "isRevealed" would never see the change.
					WillChangeValue(@"isRevealed");
                    _passwordHistory.IsRevealed = value;
					DidChangeValue(@"isRevealed");
                    // PropertyChanged carries the C# property name, while the KVO calls above use
                    // the lower-camel Cocoa key.
                    OnPropertyChanged(@"IsRevealed");
                }
			}
		}

        [Export("itemID")]
		public string ItemID {
            get {
                if(_passwordHistory == null)
                    return null;

                // Null means no entry is wrapped, while an entry whose ItemID is null reads as "",
                // so callers can tell the two cases apart.
                return _passwordHistory.ItemID ?? string.Empty;
            }
			set {
                if (_passwordHistory.ItemID != value)
                {
					WillChangeValue(@"itemID");
                    _passwordHistory.ItemID = value;
					DidChangeValue(@"itemID");
                    OnPropertyChanged(@"ItemID");
                }
			}
		}

        [Export("loggedModifiedBy")]
		public string LoggedModifiedBy {
            get {
                if (_passwordHistory == null)
                    return null;
                return _passwordHistory.LoggedModifiedBy ?? string.Empty;
            }
			set {
                if (_passwordHistory.LoggedModifiedBy != value)
                {
					WillChangeValue(@"loggedModifiedBy");
                    _passwordHistory.LoggedModifiedBy = value;
					DidChangeValue(@"loggedModifiedBy");
                    OnPropertyChanged(@"LoggedModifiedBy");
                }
			}
		}

        [Export("modifiedBy")]
		public string ModifiedBy {
            get {
                if (_passwordHistory == null)
                    return null;
                return _passwordHistory.ModifiedBy ?? string.Empty;
            }
			set {
                if (_passwordHistory.ModifiedBy != value)
                {
					WillChangeValue(@"modifiedBy");
                    _passwordHistory.ModifiedBy = value;
					DidChangeValue(@"modifiedBy");
                    OnPropertyChanged(@"ModifiedBy");
                }
			}
		}

        [Export("modifiedDateTimeString")]
		public string ModifiedDateTimeString {
            get {
                if (_passwordHistory == null)
                    return null;
                return _passwordHistory.ModifiedDateTimeString ?? string.Empty;
            }
			set {
                if (_passwordHistory.ModifiedDateTimeString != value)
                {
					WillChangeValue(@"modifiedDateTimeString");
                    _passwordHistory.ModifiedDateTimeString = value;
					DidChangeValue(@"modifiedDateTimeString");
                    OnPropertyChanged(@"ModifiedDateTimeString");
                }
			}
		}

        [Export("password")]
		public string Password {
            get {
                if (_passwordHistory == null)
                    return null;
                return _passwordHistory.Password ?? string.Empty;
            }
			set {
                if (_passwordHistory.Password != value)
                {
					WillChangeValue(@"password");
                    _passwordHistory.Password = value;
					DidChangeValue(@"password");
                    OnPropertyChanged(@"Password");
                }
			}
		}

        [Export("safePassword")]
		public string SafePassword {
            get {
                if (_passwordHistory == null)
                    return null;
                return _passwordHistory.SafePassword ?? string.Empty;
            }
			set {
                if (_passwordHistory.SafePassword != value)
                {
					WillChangeValue(@"safePassword");
                    _passwordHistory.SafePassword = value;
					DidChangeValue(@"safePassword");
                    OnPropertyChanged(@"SafePassword");
                }
			}
		}

		/// <summary>
		/// Cocoa calls this per key when deciding whether to add its own change notifications
		/// around setters; returning false for the exported keys leaves the manual
		/// Will/DidChangeValue calls as the only ones.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			var keys = new string[] { };
			if (keys != null && keys.Contains (key))
				return false;

			// For "password" this returns false, while an unlisted key such as "modifiedDateTime"
			// falls through to true.
			switch (key) {
				case "isRevealed":
                case "itemID":
                case "loggedModifiedBy":
                case "modifiedBy":
                case "modifiedDateTimeString":
                case "password":
                case "safePassword": 
				return false;
			}

			return true;
		}

        /// <summary>
        /// Returns the wrapped instance itself, so code that needs the business object gets back
        /// the one edited through the bindings.
        /// </summary>
        public PasswordHistory PasswordHistory
        {
            get { return _passwordHistory; }
        }

        /// <summary>
        /// Built with ToString() on every read and has no setter, so this model sends no change
        /// notification for it.
        /// </summary>
        [Export("modifiedDateTime")]
        public string ModifiedDateTime
        {
            get { return _passwordHistory.ModifiedDateTime.ToString(); }
        }
	}
	
	/// <summary>
	/// Wraps a PlayListConnection but exports no Cocoa keys, so AppKit bindings cannot reach its
	/// data through this class.
	/// </summary>
	public class PlayListConnectionModel : NSObject
    {
        private PlayListConnection _playListConnection;

        public PlayListConnectionModel(IntPtr handle) : base(handle) {
            _playListConnection = new PlayListConnection();
        }

        public PlayListConnectionModel(PlayListConnection playListConnection) {
            _playListConnection = playListConnection;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
  
        protected void OnPropertyChanged(string name) {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// This pass-through setter raises neither KVO nor PropertyChanged, so bound views are not
        /// told when the playlist is replaced.
        /// </summary>
        public ConnectionPlayList ConnectionPlayList
        {
            get { return _playListConnection.ConnectionPlayList; }
            set { _playListConnection.ConnectionPlayList = value; }
        }
	}
	
	/// <summary>
	/// Exposes a token record to Cocoa bindings using the same compare, notify and write pattern as
	/// PasswordHistoryModel, plus a fixed icon.
	/// </summary>
	public class PMProTokenModel : NSObject
    {
        private PMProToken _pMProToken;
        /// <summary>
        /// Holds the icon after the first read of Image, so the resource is converted to an NSImage
        /// only once per model.
        /// </summary>
        private NSImage _image;

        /// <summary>
        /// Used by the Objective-C runtime; starts from a new empty PMProToken so the getters
        /// return "" rather than null.
        /// </summary>
        public PMProTokenModel(IntPtr handle) : base(handle) {
            _pMProToken = new PMProToken();
        }

        public PMProTokenModel(PMProToken pMProToken) {
            _pMProToken = pMProToken;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
  
        protected void OnPropertyChanged(string name) {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        [Export("safeToken")]
		public string SafeToken {
            get {
                if (_pMProToken == null)
                    return null;
                return _pMProToken.SafeToken ?? string.Empty;
            }
			set {
                // Equal values return early, so rebinding the same text causes no notification.
                if (_pMProToken.SafeToken != value)
                {
					WillChangeValue(@"safeToken");
                    _pMProToken.SafeToken = value;
					DidChangeValue(@"safeToken");
                    OnPropertyChanged(@"SafeToken");
                }
			}
		}

        [Export("token")]
		public string Token {
            get {
                if (_pMProToken == null)
                    return null;
                return _pMProToken.Token ?? string.Empty;
            }
			set {
                if (_pMProToken.Token != value)
                {
					WillChangeValue(@"token");
                    _pMProToken.Token = value;
					DidChangeValue(@"token");
                    OnPropertyChanged(@"Token");
                }
			}
		}

        [Export("userName")]
		public string UserName {
            get {
                if (_pMProToken == null)
                    return null;
                return _pMProToken.UserName ?? string.Empty;
            }
			set {
                if (_pMProToken.UserName != value)
                {
					WillChangeValue(@"userName");
                    _pMProToken.UserName = value;
					DidChangeValue(@"userName");
                    OnPropertyChanged(@"UserName");
                }
			}
		}

        [Export("workstation")]
		public string Workstation {
            get {
                if (_pMProToken == null)
                    return null;
                return _pMProToken.Workstation ?? string.Empty;
            }
			set {
                if (_pMProToken.Workstation != value)
                {
					WillChangeValue(@"workstation");
                    _pMProToken.Workstation = value;
					DidChangeValue(@"workstation");
                    OnPropertyChanged(@"Workstation");
                }
			}
		}

		/// <summary>
		/// Turns off automatic KVO for the four exported token keys, because their setters already
		/// send Will/DidChangeValue themselves.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			var keys = new string[] { };
			if (keys != null && keys.Contains (key))
				return false;

			// "image" is not listed and falls through to true, but Image has no setter, so nothing
			// is announced for it either way.
			switch (key) {
				case "safeToken":
                case "token":
                case "userName":
                case "workstation":  
				return false;
			}

			return true;
		}

        [Export("image")]
        public NSImage Image
        {
            get
            {
                // The first read converts the shared small credential image and caches it, and
                // later reads return that same NSImage instance.
                if(_image == null)
                {
                    _image = Daldevel.RemoteDesktopManager.Managers.ImageResources.CredentialPMProSmall.ToNSImage();
                }
                return _image;
            }
        }

        /// <summary>
        /// Returns the wrapped token object, so edits made through the bindings can be read back as
        /// a PMProToken.
        /// </summary>
        public PMProToken PmProToken
        {
            get { return _pMProToken; }
        }
	}
	

	
}
