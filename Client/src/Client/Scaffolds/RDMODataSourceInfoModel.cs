/*
 * Wraps one RDMODataSourceInfo entity in an NSObject so its fields can be read and written through
 * Objective‑C key‑value coding under the exported lowercase keys. Each getter reads straight from
 * the wrapped entity and substitutes false, 0 or an empty string when a value is missing. Each
 * setter changes the entity and raises notifications by hand: first WillChangeValue, then the
 * assignment, then DidChangeValue, and last the .NET PropertyChanged event under the C# property
 * name. AutomaticallyNotifiesObserversForKey turns off automatic observer notification for these
 * keys, so each change is reported once, by the setter.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
    /// <summary>
    /// Holds no copy of the data; every property goes through the single wrapped entity instance.
    /// </summary>
    public class RDMODataSourceInfoModel : NSObject
	{
        /// <summary>
        /// The entity that all properties read and write. Getters handle null here, but setters and
        /// ID dereference it directly, so they need it to be non-null.
        /// </summary>
        private RDMODataSourceInfo RDMODataSourceInfo;
        /// <summary>
        /// Extra keys to exclude from automatic notification. It is checked before the fixed switch
        /// list, and a null array simply skips that check.
        /// </summary>
        private static readonly string[] PropertyKeys;

		/// <summary>
		/// Used when the object is created from a native handle. It starts with a new, empty entity
		/// so that setters have something to write to.
		/// </summary>
		public RDMODataSourceInfoModel (IntPtr handle) : base (handle)
        {
            RDMODataSourceInfo = new RDMODataSourceInfo();
        }

        /// <summary>
        /// Stores the caller's instance as is, so changes made through this model show up on that
        /// same object.
        /// </summary>
        public RDMODataSourceInfoModel(RDMODataSourceInfo  rDMODataSourceInfo)
        {
            RDMODataSourceInfo = rDMODataSourceInfo;
        }
        #region View Source
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check lets a change proceed quietly when nothing has subscribed to the event.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
        #region Members
        /// <summary>
        /// Every exported property follows this pattern: the Export key is the lowercase name that
        /// bindings and observers use, and the C# name is what PropertyChanged reports.
        /// </summary>
        [Export("allowAttachments")]
        public bool AllowAttachments { 
            get 
            { 
                // If no entity is wrapped, the getter returns false instead of throwing.
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.AllowAttachments : false;
            }
            set
            {
                // The equality check suppresses notifications when the value does not change. For
                // example, setting true when the value is already true fires nothing.
                if (RDMODataSourceInfo.AllowAttachments != value)
                {
                    // WillChangeValue must come before the assignment and DidChangeValue after it,
                    // so that observers see the old value and then the new one.
                    WillChangeValue("allowAttachments");
                    RDMODataSourceInfo.AllowAttachments = value;
                    DidChangeValue("allowAttachments");

                    // This raises the C# property name rather than the KVC key, so .NET listeners
                    // get "AllowAttachments", not "allowAttachments".
                    OnPropertyChanged("AllowAttachments");
                }
            }
        }
        [Export("allowConnectionLogs")]
        public bool AllowConnectionLogs { 
            get 
            { 
				return null != RDMODataSourceInfo ? RDMODataSourceInfo.AllowConnectionLogs : false;
            }
            set
            {                
                if (RDMODataSourceInfo.AllowConnectionLogs != value)
                {
                    WillChangeValue("allowConnectionLogs");
                    RDMODataSourceInfo.AllowConnectionLogs = value;
                    DidChangeValue("allowConnectionLogs");

                    OnPropertyChanged("AllowConnectionLogs");
                }
            }
        }
        [Export("allowSharing")]
        public bool AllowSharing { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.AllowSharing : false;
            }
            set
            {
                if (RDMODataSourceInfo.AllowSharing != value)
                {
                    WillChangeValue("allowSharing");
                    RDMODataSourceInfo.AllowSharing = value;
                    DidChangeValue("allowSharing");

                    OnPropertyChanged("AllowSharing");
                }
            }
        }
        /// <summary>
        /// Integer properties fall back to 0 when there is no entity. They use the same change
        /// check, so writing the current number again raises nothing.
        /// </summary>
        [Export("attachmentSize")]
        public int AttachmentSize { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.AttachmentSize : 0;
            }
            set
            {
                if (RDMODataSourceInfo.AttachmentSize != value)
                {
                    WillChangeValue("attachmentSize");
                    RDMODataSourceInfo.AttachmentSize = value;
                    DidChangeValue("attachmentSize");

                    OnPropertyChanged("AttachmentSize");
                }
            }
        }
        [Export("connectionCount")]
        public int ConnectionCount { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.ConnectionCount : 0;
            }
            set
            {
                if (RDMODataSourceInfo.ConnectionCount != value)
                {
                    WillChangeValue("connectionCount");
                    RDMODataSourceInfo.ConnectionCount = value;
                    DidChangeValue("connectionCount");

                    OnPropertyChanged("ConnectionCount");
                }
            }
        }
		/// <summary>
		/// Exported under the key "description", while PropertyChanged reports
		/// "RDMODataSourceInfoDescription".
		/// </summary>
		[Export("description")]
        public string RDMODataSourceInfoDescription { 
            get 
            {
				// There are two fallbacks: a missing entity gives null, and an entity with a null
				// Description gives an empty string.
				return null != RDMODataSourceInfo ? (null != RDMODataSourceInfo.Description ? RDMODataSourceInfo.Description : string.Empty) : null;
            }
            set
            {
                if (RDMODataSourceInfo.Description != value)
                {
                    WillChangeValue("description");
                    RDMODataSourceInfo.Description = value;
                    DidChangeValue("description");

                    OnPropertyChanged("RDMODataSourceInfoDescription");
                }
            }
        }
        [Export("isDeleted")]
        public bool IsDeleted { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.IsDeleted : false;
            }
            set
            {
                if (RDMODataSourceInfo.IsDeleted != value)
                {
                    WillChangeValue("isDeleted");
                    RDMODataSourceInfo.IsDeleted = value;
                    DidChangeValue("isDeleted");

                    OnPropertyChanged("IsDeleted");
                }
            }
        }
        [Export("isEnabled")]
        public bool IsEnabled { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.IsEnabled : false;
            }
            set
            {
                if (RDMODataSourceInfo.IsEnabled != value)
                {
                    WillChangeValue("isEnabled");
                    RDMODataSourceInfo.IsEnabled = value;
                    DidChangeValue("isEnabled");

                    OnPropertyChanged("IsEnabled");
                }
            }
        }
        /// <summary>
        /// This property is read-only, with no setter and no notifications. It is not in the switch
        /// below either, so it uses the default result there.
        /// </summary>
        [Export("isExpired")]
        public bool IsExpired { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.IsExpired : false;
            }
        }
        [Export("isTrial")]
        public bool IsTrial { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.IsTrial : false;
            }
            set
            {
                if (RDMODataSourceInfo.IsTrial != value)
                {
                    WillChangeValue("isTrial");
                    RDMODataSourceInfo.IsTrial = value;
                    DidChangeValue("isTrial");

                    OnPropertyChanged("IsTrial");
                }
            }
        }
        [Export("license")]
        public string License { 
            get 
            {
                // Same pattern as the description getter: null when there is no entity, an empty
                // string when the license text is null.
                return null != RDMODataSourceInfo ? (null != RDMODataSourceInfo.License ? RDMODataSourceInfo.License : string.Empty)  : null;
            }
            set
            {
                if (RDMODataSourceInfo.License != value)
                {
                    WillChangeValue("license");
                    RDMODataSourceInfo.License = value;
                    DidChangeValue("license");

                    OnPropertyChanged("License");
                }
            }
        }
        [Export("maxAttachmentSize")]
        public int MaxAttachmentSize { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.MaxAttachmentSize : 0;
            }
            set
            {
                if (RDMODataSourceInfo.MaxAttachmentSize != value)
                {
                    WillChangeValue("maxAttachmentSize");
                    RDMODataSourceInfo.MaxAttachmentSize = value;
                    DidChangeValue("maxAttachmentSize");

                    OnPropertyChanged("MaxAttachmentSize");
                }
            }
        }
        /// <summary>
        /// Only stores the value. Nothing here compares it with ConnectionCount or checks it
        /// against any limit.
        /// </summary>
        [Export("maxConnectionCount")]
        public int MaxConnectionCount { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.MaxConnectionCount : 0;
            }
            set
            {
                if (RDMODataSourceInfo.MaxConnectionCount != value)
                {
                    WillChangeValue("maxConnectionCount");
                    RDMODataSourceInfo.MaxConnectionCount = value;
                    DidChangeValue("maxConnectionCount");

                    OnPropertyChanged("MaxConnectionCount");
                }
            }
        }
        [Export("maxUserCount")]
        public int MaxUserCount { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.MaxUserCount : 0;
            }
            set
            {
                if (RDMODataSourceInfo.MaxUserCount != value)
                {
                    WillChangeValue("maxUserCount");
                    RDMODataSourceInfo.MaxUserCount = value;
                    DidChangeValue("maxUserCount");

                    OnPropertyChanged("MaxUserCount");
                }
            }
        }
		/// <summary>
		/// The getter returns an empty string for a null name, which spares bound text fields from
		/// having to handle null.
		/// </summary>
		[Export("name")]
        public string Name { 
            get 
            {
				return null != RDMODataSourceInfo ? (null != RDMODataSourceInfo.Name ? RDMODataSourceInfo.Name : string.Empty) : null;
            }
            set
            {
                if (RDMODataSourceInfo.Name != value)
                {
                    WillChangeValue("name");
                    RDMODataSourceInfo.Name = value;
                    DidChangeValue("name");

                    OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// Like the other counters, it is stored exactly as given, with no range check.
        /// </summary>
        [Export("userCount")]
        public int UserCount { 
            get 
            {
                return null != RDMODataSourceInfo ? RDMODataSourceInfo.UserCount : 0;
            }
            set
            {
                if (RDMODataSourceInfo.UserCount != value)
                {
                    WillChangeValue("userCount");
                    RDMODataSourceInfo.UserCount = value;
                    DidChangeValue("userCount");

                    OnPropertyChanged("UserCount");
                }
            }
        }
        /// <summary>
        /// The exported selector lets the Objective‑C runtime ask this class which keys it should
        /// notify about automatically. It is static and uses "new" to hide the inherited member.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
			// Any key in PropertyKeys is reported as manual, before the fixed list is consulted.
			if (PropertyKeys != null && PropertyKeys.Contains (key))
				return false;
            // Both spellings of each property are listed, so both the KVC keys and the C# names
            // are treated as manual.
            switch (key)
            {
                case "AllowAttachments":
                case "AllowConnectionLogs":
                case "AllowSharing":
                case "AttachmentSize":
                case "ConnectionCount":
				case "RDMODataSourceInfoDescription":
                case "IsDeleted":
                case "IsEnabled":
                case "IsTrial":
				case "License":
                case "MaxAttachmentSize":
                case "MaxConnectionCount":
                case "MaxUserCount":
				case "Name":
                case "UserCount":
                case "allowAttachments":
                case "allowConnectionLogs":
                case "allowSharing":
                case "attachmentSize":
                case "connectionCount":
                case "description":
                case "isDeleted":
                case "isEnabled":
                case "isTrial":
                case "license":
                case "maxAttachmentSize":
                case "maxConnectionCount":
                case "maxUserCount":
                case "name":
                case "userCount":
                    return false;
                // Any key not listed, such as "isExpired" or "id", is left to automatic
                // notification.
                default:
                    return true;
            }
        }
        /// <summary>
        /// Exposes the entity's Guid as a string for bindings. It raises Will/DidChangeValue but
        /// not PropertyChanged.
        /// </summary>
        [Export("id")]
		public string ID {
			get {
				// Guid.Empty becomes an empty string. Any other value becomes the default
				// hyphenated 36-character form.
				return RDMODataSourceInfo.ID == Guid.Empty ? string.Empty : RDMODataSourceInfo.ID.ToString();
			}
			set {
                // Unlike the other setters, this one has no equality check, so every assignment
                // notifies observers.
                WillChangeValue("id");

                Guid id;
				// Null, empty or unparseable text all give Guid.Empty. For example, "abc" fails
				// TryParse and clears the ID.
				if (string.IsNullOrEmpty (value) || !Guid.TryParse (value, out id))
                    RDMODataSourceInfo.ID = Guid.Empty;
                else
                    RDMODataSourceInfo.ID = id;

                DidChangeValue("id");
			}
		}
        #endregion
	}
}
