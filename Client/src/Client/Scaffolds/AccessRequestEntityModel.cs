 /*
  * Wraps an AccessRequestEntity in an NSObject so Cocoa key-value coding and bindings can read and
  * edit it through exported camelCase keys. Each editable property forwards to the entity and,
  * only when the value differs, sends manual KVO notifications under its exported key and then
  * raises PropertyChanged under its C# name. AutomaticallyNotifiesObserversForKey turns off
  * automatic KVO for those keys, so the setters' manual calls are the only notifications for them.
  * String getters return null when no entity is held and an empty string when the entity's field
  * is null. Two duration selections are kept only in private fields as enum values and are read
  * back by matching them against a cached list of EnumValueModel entries.
  */
 using System;
using System.ComponentModel;
using System.Linq;

using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using System.Runtime.CompilerServices;


namespace Client.Scaffolds
{
    public partial class AccessRequestEntityModel : NSObject
    {
        #region Members

        /// <summary>
        /// Raised after each KVO notification pair in the entity setters, with the C# property name
        /// rather than the exported key; the two selected-duration setters do not raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // delegate, even if a subscriber is removed in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
		/// <summary>
		/// The wrapped entity that every property reads or writes directly; it is null only if the
		/// second constructor was given null.
		/// </summary>
		private AccessRequestEntity _accessRequestEntity;
		/// <summary>
		/// Holds the C# property names, while the switch in AutomaticallyNotifiesObserversForKey
		/// lists the exported camelCase keys; a match in either returns false. The two read-only
		/// display properties appear in neither.
		/// </summary>
		private static readonly string[] ManualNotificationKeys = new[] 
        { 
			"AuthorizationMessage",
			"AuthorizedLoggedUserName",
			"AuthorizedUserID",
			"AuthorizedUserName",
			"ConnectionID",
			"ConnectionName",
			"ID",
			"Locked",
			"LockedByID",
			"RequestedLoggedUserName",
			"RequestedToID",
			"RequestedUserID",
			"RequestedUserName",
			"RequestMessage",
			"Signature"
		};
        /// <summary>
        /// Filled on the first read of AvailableAccessDurations and reused after that.
        /// </summary>
        private NSArray _availableAccessDurations;
        /// <summary>
        /// Hold the two duration selections as enum values; nothing in this class copies them into
        /// the entity.
        /// </summary>
        private TemporaryAccessDurationLength _selectedAccessAccessDurationLength;
        private TemporaryAccessDurationLength _selectedAuthorizedAccessDurationLength;

        #endregion
        
        #region Constructors
        /// <summary>
        /// Used by the native runtime when it creates the object from its handle; a new empty
        /// entity is created so the properties have something to forward to.
        /// </summary>
        public AccessRequestEntityModel(IntPtr handle) 
			: base(handle) { _accessRequestEntity = new AccessRequestEntity(); }
		
		/// <summary>
		/// Keeps the given entity as is. A null entity is tolerated only by the string and Locked
		/// getters; the setters and the Status, Action, Date and sort properties need a non-null
		/// entity.
		/// </summary>
		public AccessRequestEntityModel(AccessRequestEntity accessRequestEntity)
        {
			_accessRequestEntity = accessRequestEntity;
        }
        #endregion
		
        #region Properties
        
		[Export("authorizationMessage")]
        public string AuthorizationMessage
        {
            get 
			{
				// Null here (no entity) and empty string below (entity without a message) keep the
				// two cases apart; the other string getters follow the same pattern.
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.AuthorizationMessage != null)
					return this.AccessRequestEntity.AuthorizationMessage;

				return String.Empty;
			}
            set 
			{
                // String != compares contents, so setting the same text again sends nothing. The
                // order WillChangeValue, write, DidChangeValue lets KVO observers see the old
                // value before and the new value after; the .NET event follows last.
                if (this.AccessRequestEntity.AuthorizationMessage != value)
                {
                    WillChangeValue("authorizationMessage");
                    this.AccessRequestEntity.AuthorizationMessage = value;
                    DidChangeValue("authorizationMessage");
                    OnPropertyChanged("AuthorizationMessage");
                }
            }
        }
        
		/// <summary>
		/// Read-only and absent from both manual-notification lists; nothing in this class notifies
		/// observers when it changes.
		/// </summary>
		[Export("authorizedDurationDisplay")]
        public string AuthorizedDurationDisplay
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.AuthorizedDurationDisplay != null)
					return this.AccessRequestEntity.AuthorizedDurationDisplay;

				return String.Empty;
			}
        }
        
		[Export("authorizedLoggedUserName")]
        public string AuthorizedLoggedUserName
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.AuthorizedLoggedUserName != null)
					return this.AccessRequestEntity.AuthorizedLoggedUserName;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.AuthorizedLoggedUserName != value)
                {
                    WillChangeValue("authorizedLoggedUserName");
                    this.AccessRequestEntity.AuthorizedLoggedUserName = value;
                    DidChangeValue("authorizedLoggedUserName");
                    OnPropertyChanged("AuthorizedLoggedUserName");
                }
            }
        }
        
		[Export("authorizedUserID")]
        public string AuthorizedUserID
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.AuthorizedUserID != null)
					return this.AccessRequestEntity.AuthorizedUserID;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.AuthorizedUserID != value)
                {
                    WillChangeValue("authorizedUserID");
                    this.AccessRequestEntity.AuthorizedUserID = value;
                    DidChangeValue("authorizedUserID");
                    OnPropertyChanged("AuthorizedUserID");
                }
            }
        }
        
		[Export("authorizedUserName")]
        public string AuthorizedUserName
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.AuthorizedUserName != null)
					return this.AccessRequestEntity.AuthorizedUserName;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.AuthorizedUserName != value)
                {
                    WillChangeValue("authorizedUserName");
                    this.AccessRequestEntity.AuthorizedUserName = value;
                    DidChangeValue("authorizedUserName");
                    OnPropertyChanged("AuthorizedUserName");
                }
            }
        }
        
		[Export("connectionID")]
        public string ConnectionID
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.ConnectionID != null)
					return this.AccessRequestEntity.ConnectionID;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.ConnectionID != value)
                {
                    WillChangeValue("connectionID");
                    this.AccessRequestEntity.ConnectionID = value;
                    DidChangeValue("connectionID");
                    OnPropertyChanged("ConnectionID");
                }
            }
        }
        
		[Export("connectionName")]
        public string ConnectionName
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.ConnectionName != null)
					return this.AccessRequestEntity.ConnectionName;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.ConnectionName != value)
                {
                    WillChangeValue("connectionName");
                    this.AccessRequestEntity.ConnectionName = value;
                    DidChangeValue("connectionName");
                    OnPropertyChanged("ConnectionName");
                }
            }
        }
        
		/// <summary>
		/// Exported as iD, so the manual notifications and the switch below must use that exact
		/// casing.
		/// </summary>
		[Export("iD")]
        public string ID
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.ID != null)
					return this.AccessRequestEntity.ID;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.ID != value)
                {
                    WillChangeValue("iD");
                    this.AccessRequestEntity.ID = value;
                    DidChangeValue("iD");
                    OnPropertyChanged("ID");
                }
            }
        }
        
		/// <summary>
		/// Unlike the string properties, this returns false rather than null when there is no
		/// entity.
		/// </summary>
		[Export("locked")]
        public Boolean Locked
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return false;

				return this.AccessRequestEntity.Locked;
			}
            set 
			{
                if (this.AccessRequestEntity.Locked != value)
                {
                    WillChangeValue("locked");
                    this.AccessRequestEntity.Locked = value;
                    DidChangeValue("locked");
                    OnPropertyChanged("Locked");
                }
            }
        }
        
		[Export("lockedByID")]
        public string LockedByID
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.LockedByID != null)
					return this.AccessRequestEntity.LockedByID;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.LockedByID != value)
                {
                    WillChangeValue("lockedByID");
                    this.AccessRequestEntity.LockedByID = value;
                    DidChangeValue("lockedByID");
                    OnPropertyChanged("LockedByID");
                }
            }
        }
        
		[Export("requestedDurationDisplay")]
        public string RequestedDurationDisplay
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.RequestedDurationDisplay != null)
					return this.AccessRequestEntity.RequestedDurationDisplay;

				return String.Empty;
			}
        }
        
		[Export("requestedLoggedUserName")]
        public string RequestedLoggedUserName
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.RequestedLoggedUserName != null)
					return this.AccessRequestEntity.RequestedLoggedUserName;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.RequestedLoggedUserName != value)
                {
                    WillChangeValue("requestedLoggedUserName");
                    this.AccessRequestEntity.RequestedLoggedUserName = value;
                    DidChangeValue("requestedLoggedUserName");
                    OnPropertyChanged("RequestedLoggedUserName");
                }
            }
        }
        
		[Export("requestedToID")]
        public string RequestedToID
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.RequestedToID != null)
					return this.AccessRequestEntity.RequestedToID;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.RequestedToID != value)
                {
                    WillChangeValue("requestedToID");
                    this.AccessRequestEntity.RequestedToID = value;
                    DidChangeValue("requestedToID");
                    OnPropertyChanged("RequestedToID");
                }
            }
        }
        
		[Export("requestedUserID")]
        public string RequestedUserID
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.RequestedUserID != null)
					return this.AccessRequestEntity.RequestedUserID;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.RequestedUserID != value)
                {
                    WillChangeValue("requestedUserID");
                    this.AccessRequestEntity.RequestedUserID = value;
                    DidChangeValue("requestedUserID");
                    OnPropertyChanged("RequestedUserID");
                }
            }
        }
        
		[Export("requestedUserName")]
        public string RequestedUserName
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.RequestedUserName != null)
					return this.AccessRequestEntity.RequestedUserName;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.RequestedUserName != value)
                {
                    WillChangeValue("requestedUserName");
                    this.AccessRequestEntity.RequestedUserName = value;
                    DidChangeValue("requestedUserName");
                    OnPropertyChanged("RequestedUserName");
                }
            }
        }
        
		[Export("requestMessage")]
        public string RequestMessage
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.RequestMessage != null)
					return this.AccessRequestEntity.RequestMessage;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.RequestMessage != value)
                {
                    WillChangeValue("requestMessage");
                    this.AccessRequestEntity.RequestMessage = value;
                    DidChangeValue("requestMessage");
                    OnPropertyChanged("RequestMessage");
                }
            }
        }
        
		[Export("signature")]
        public string Signature
        {
            get 
			{
				if (this.AccessRequestEntity == null)
					return null;

                if (this.AccessRequestEntity.Signature != null)
					return this.AccessRequestEntity.Signature;

				return String.Empty;
			}
            set 
			{
                if (this.AccessRequestEntity.Signature != value)
                {
                    WillChangeValue("signature");
                    this.AccessRequestEntity.Signature = value;
                    DidChangeValue("signature");
                    OnPropertyChanged("Signature");
                }
            }
        }
        
		/// <summary>
		/// Cocoa asks this for each key before adding automatic KVO notifications; returning false
		/// leaves only the manual WillChangeValue and DidChangeValue calls in the setters.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Contains here is LINQ's, with case-sensitive string equality. For example,
			// "connectionID" misses the array, which holds "ConnectionID", and then hits the
			// switch, giving false; "status" matches neither and gives true.
			if (ManualNotificationKeys != null && ManualNotificationKeys.Contains (key))
				return false;
			
			switch (key)
			{
				case "authorizationMessage":
				case "authorizedLoggedUserName":
				case "authorizedUserID":
				case "authorizedUserName":
				case "connectionID":
				case "connectionName":
				case "iD":
				case "locked":
				case "lockedByID":
				case "requestedLoggedUserName":
				case "requestedToID":
				case "requestedUserID":
				case "requestedUserName":
				case "requestMessage":
				case "signature":
					return false;
				default:
					return true;
			}	
		}

		[Export("availableAccessDurations")]
		public NSArray AvailableAccessDurations
		{
			get
			{
				// Built once from the TemporaryAccessDurationLength values through UIHelper and
				// cached; both selected-duration getters search this list.
				if (_availableAccessDurations == null)
					_availableAccessDurations = UIHelper.GetEnumValues<TemporaryAccessDurationLength>(null);
				return _availableAccessDurations;
			}
		}
		/// <summary>
		/// Reads back the listed duration that matches the stored value
		/// (IsSelectedAuthorizedAccessDuration).
		/// </summary>
		[Export("selectedAuthorizedAccessDuration")]
        public EnumValueModel SelectedAuthorizedAccessDuration {
			// Returns the first listed entry whose Value equals the stored enum as an int, or null
			// when none matches.
			get => AvailableAccessDurations.ToManagedArray<EnumValueModel>().FirstOrDefault(IsSelectedAuthorizedAccessDuration);
			set {
				// The notification is sent under this property's own exported key.
				WillChangeValue("selectedAuthorizedAccessDuration");

                // A null model and a Value that names no enum member both reset the selection to
                // the enum's zero value. For example, an undefined Value of 9999 stores default,
                // and the getter then returns the listed entry with Value 0, or null if there is
                // none.
                if (value == null || !Enum.IsDefined(typeof(TemporaryAccessDurationLength),  value.Value))
                {
                    _selectedAuthorizedAccessDurationLength = default(TemporaryAccessDurationLength);
                }
                else
                {
                    _selectedAuthorizedAccessDurationLength = (TemporaryAccessDurationLength) value.Value;
                }
               	
				// Sent even when the stored value did not actually change.
				DidChangeValue("selectedAuthorizedAccessDuration");
			}
		}

		/// <summary>
		/// Has no Export attribute, so it is reachable from C# but is not a KVC key.
		/// </summary>
		public AccessRequestEntity AccessRequestEntity {
			get {
				return _accessRequestEntity;
			}
		}
		[Export("status")]
		public string Status
		{
			// The text forms below read the entity without a null check and send no change
			// notifications.
			get { return _accessRequestEntity.Status.ToString(); }
		}
		[Export("action")]
		public string Action
		{
			get { return _accessRequestEntity.RequestedAction.ToString(); }
		}
		[Export("date")]
		public string Date
		{
			get { return _accessRequestEntity.RequestedDate.ToString(); }
		}
		[Export("sortRequestedDuration")]
		public double SortRequestedDuration
		{
			// The numeric counterpart to RequestedDurationDisplay, returned as stored in the
			// entity.
			get { return _accessRequestEntity.RequestedDuration; }
		}
		[Export("sortAuthorizedDuration")]
		public double SortAuthorizedDuration
		{
			// Converts the TimeSpan to fractional minutes; for example, 1 hour 30 minutes gives
			// 90.0.
			get { return _accessRequestEntity.AuthorizedDuration.TotalMinutes; }
		}
		/// <summary>
		/// It uses the same fallback as SelectedAuthorizedAccessDuration but stores into a
		/// separate field read by IsSelectedAccessDuration, through which it is read back.
		/// </summary>
		[Export("selectedAccessDuration")]
        public EnumValueModel SelectedAccessDuration {
			// The same lookup as SelectedAuthorizedAccessDuration, but against
			// _selectedAccessAccessDurationLength.
			get => AvailableAccessDurations.ToManagedArray<EnumValueModel>().FirstOrDefault(IsSelectedAccessDuration);
			set {
				// Neither this setter nor the authorized one raises PropertyChanged, so only KVO
				// observers learn of a new selection.
				WillChangeValue("selectedAccessDuration");

                if (value == null || !Enum.IsDefined(typeof(TemporaryAccessDurationLength),  value.Value))
                {
                    _selectedAccessAccessDurationLength = default(TemporaryAccessDurationLength);
                }
                else
                {
                    _selectedAccessAccessDurationLength = (TemporaryAccessDurationLength) value.Value;
                }
               	
				DidChangeValue("selectedAccessDuration");
			}
		}
        #endregion

        #region Helpers

		/// <summary>
		/// Used as the FirstOrDefault predicate: it compares the model's integer Value with the
		/// stored enum cast to int.
		/// </summary>
		private bool IsSelectedAuthorizedAccessDuration(EnumValueModel durationModel)
		{
			return durationModel.Value == (int)_selectedAuthorizedAccessDurationLength;
		}

		private bool IsSelectedAccessDuration(EnumValueModel durationModel)
		{
			return durationModel.Value == (int)_selectedAccessAccessDurationLength;
		}

        #endregion
    }
}
