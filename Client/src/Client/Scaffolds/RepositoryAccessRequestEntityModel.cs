/*
 * Adapts one repository access request entity so AppKit bindings and .NET code can read and edit
 * it. Each exported getter reads through to the wrapped entity, and each setter writes through it,
 * then sends a KVO will/did pair and a PropertyChanged event. AutomaticallyNotifiesObserversForKey
 * turns off automatic KVO for exactly the fourteen settable keys, so the manual pair is their only
 * KVO notification. The entity can come from the caller, be created empty by the native-handle
 * constructor, or stay null with the parameterless one. A few read-only keys (date, status, the
 * two sort keys and vault) format entity fields for display and sorting and are never announced.
 */
using System;
using System.Linq;

using ObjCRuntime;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Client.Scaffolds
{
    /// <summary>
    /// Wraps one RepositoryAccessRequestEntity for Cocoa bindings, exposing its fields under
    /// lower-camel KVO keys and also raising PropertyChanged for .NET listeners.
    /// </summary>
    public class RepositoryAccessRequestEntityModel : NSObject
    {
        /// <summary>
        /// Raised only from setters and only when a value really changes. It carries the C#
        /// property name rather than the KVO key, for example ID rather than iD.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass nameof(...), so the string stays in step with the property name if it is
        /// renamed.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a listener unsubscribing on another
            // thread cannot null it between the check and the call.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #region Constructors

        // Called when created from unmanaged code
        public RepositoryAccessRequestEntityModel(NativeHandle handle) : base(handle)
        {
            // A model built by the native runtime gets an empty entity, so setters have something
            // to write into.
            this.repositoryAccessRequestEntity = new RepositoryAccessRequestEntity();
        }

        /// <summary>
        /// Holds the object the caller passed in, not a copy (it is a reference type, since it is
        /// compared with null). Writes made through this model therefore change the entity that
        /// other code holds.
        /// </summary>
        protected RepositoryAccessRequestEntity repositoryAccessRequestEntity
        { get; set; }
        
        /// <summary>
        /// There is no null check, so a null entity here behaves like the parameterless
        /// constructor. The engine is stored alongside the entity.
        /// </summary>
        public RepositoryAccessRequestEntityModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, RepositoryAccessRequestEntity repositoryAccessRequestEntity)
        {
            this.repositoryAccessRequestEntity = repositoryAccessRequestEntity;
            this.engine = engine;
        }
        
        #endregion
        /// <summary>
        /// The parameterless constructor leaves the entity null; getters then return null, false or
        /// zero, but setters and the sort, date, status and vault getters would dereference null.
        /// </summary>
        protected RepositoryAccessRequestEntityModel() { }
        /// <summary>
        /// The exported key is the lower-camel form of the property name. The same string must
        /// appear in Will/DidChangeValue and in the switch in AutomaticallyNotifiesObserversForKey.
        /// If they drift apart, observers are either not told of changes or told twice.
        /// </summary>
        [Export("authorizationMessage")]
        public string AuthorizationMessage
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                // A null field reads as an empty string so bound text fields never receive nil,
                // while null is kept for the case with no entity at all.
                return this.repositoryAccessRequestEntity.AuthorizationMessage ?? string.Empty;
            }
            set
            {
                // Setting an equal value is skipped so observers and listeners see no notification
                // for a no-op.
                if (this.repositoryAccessRequestEntity.AuthorizationMessage != value)
                {
                    // WillChangeValue must come before the write and DidChangeValue after it;
                    // observers read the old value in between and expect the new one once it is
                    // sent.
                    this.WillChangeValue("authorizationMessage");
                    this.repositoryAccessRequestEntity.AuthorizationMessage = value;
                    this.DidChangeValue("authorizationMessage");
                    // PropertyChanged is raised after the KVO pair, so .NET listeners see the
                    // value already stored.
                    this.OnPropertyChanged(nameof(this.AuthorizationMessage));
                }
            }
        }
        /// <summary>
        /// Read-only and never announced, so bound controls only refresh it when another change
        /// makes them re-read.
        /// </summary>
        [Export("authorizedDurationDisplay")]
        public string AuthorizedDurationDisplay
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.AuthorizedDurationDisplay ?? string.Empty;
            }
        }
        [Export("authorizedLoggedUserName")]
        public string AuthorizedLoggedUserName
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.AuthorizedLoggedUserName ?? string.Empty;
            }
            set
            {
                // Strings compare by value, so null and empty count as different. If the entity
                // holds null, the getter shows an empty string, but assigning an empty string
                // still writes it and sends all three notifications.
                if (this.repositoryAccessRequestEntity.AuthorizedLoggedUserName != value)
                {
                    this.WillChangeValue("authorizedLoggedUserName");
                    this.repositoryAccessRequestEntity.AuthorizedLoggedUserName = value;
                    this.DidChangeValue("authorizedLoggedUserName");
                    this.OnPropertyChanged(nameof(this.AuthorizedLoggedUserName));
                }
            }
        }
        [Export("authorizedUserID")]
        public string AuthorizedUserID
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.AuthorizedUserID ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.AuthorizedUserID != value)
                {
                    this.WillChangeValue("authorizedUserID");
                    this.repositoryAccessRequestEntity.AuthorizedUserID = value;
                    this.DidChangeValue("authorizedUserID");
                    this.OnPropertyChanged(nameof(this.AuthorizedUserID));
                }
            }
        }
        [Export("authorizedUserName")]
        public string AuthorizedUserName
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.AuthorizedUserName ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.AuthorizedUserName != value)
                {
                    this.WillChangeValue("authorizedUserName");
                    this.repositoryAccessRequestEntity.AuthorizedUserName = value;
                    this.DidChangeValue("authorizedUserName");
                    this.OnPropertyChanged(nameof(this.AuthorizedUserName));
                }
            }
        }
        /// <summary>
        /// The key is iD, the lower-camel form of ID, so bindings and the switch below must use
        /// that exact spelling.
        /// </summary>
        [Export("iD")]
        public string ID
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.ID ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.ID != value)
                {
                    this.WillChangeValue("iD");
                    this.repositoryAccessRequestEntity.ID = value;
                    this.DidChangeValue("iD");
                    this.OnPropertyChanged(nameof(this.ID));
                }
            }
        }
        /// <summary>
        /// For bool and int keys a missing entity reads as false or 0, whereas string keys read as
        /// null.
        /// </summary>
        [Export("locked")]
        public bool Locked
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return false;
                }

                return this.repositoryAccessRequestEntity.Locked;
            }
            // Value types need no null-to-empty handling, so the stored value and the compared
            // value are the same.
            set
            {
                if (this.repositoryAccessRequestEntity.Locked != value)
                {
                    this.WillChangeValue("locked");
                    this.repositoryAccessRequestEntity.Locked = value;
                    this.DidChangeValue("locked");
                    this.OnPropertyChanged(nameof(this.Locked));
                }
            }
        }
        [Export("lockedByID")]
        public string LockedByID
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.LockedByID ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.LockedByID != value)
                {
                    this.WillChangeValue("lockedByID");
                    this.repositoryAccessRequestEntity.LockedByID = value;
                    this.DidChangeValue("lockedByID");
                    this.OnPropertyChanged(nameof(this.LockedByID));
                }
            }
        }
        [Export("repositoryID")]
        public string RepositoryID
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.RepositoryID ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.RepositoryID != value)
                {
                    this.WillChangeValue("repositoryID");
                    this.repositoryAccessRequestEntity.RepositoryID = value;
                    this.DidChangeValue("repositoryID");
                    this.OnPropertyChanged(nameof(this.RepositoryID));
                }
            }
        }
        /// <summary>
        /// Any int is stored, including zero or a negative value. Only requestedDuration is
        /// announced, even though sortRequestedDuration reads this same field, so controls bound to
        /// the sort key keep the old number until they re-read.
        /// </summary>
        [Export("requestedDuration")]
        public int RequestedDuration
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return 0;
                }

                return this.repositoryAccessRequestEntity.RequestedDuration;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.RequestedDuration != value)
                {
                    this.WillChangeValue("requestedDuration");
                    this.repositoryAccessRequestEntity.RequestedDuration = value;
                    this.DidChangeValue("requestedDuration");
                    this.OnPropertyChanged(nameof(this.RequestedDuration));
                }
            }
        }
        [Export("requestedDurationDisplay")]
        public string RequestedDurationDisplay
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.RequestedDurationDisplay ?? string.Empty;
            }
        }
        [Export("requestedLoggedUserName")]
        public string RequestedLoggedUserName
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.RequestedLoggedUserName ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.RequestedLoggedUserName != value)
                {
                    this.WillChangeValue("requestedLoggedUserName");
                    this.repositoryAccessRequestEntity.RequestedLoggedUserName = value;
                    this.DidChangeValue("requestedLoggedUserName");
                    this.OnPropertyChanged(nameof(this.RequestedLoggedUserName));
                }
            }
        }
        [Export("requestedUserID")]
        public string RequestedUserID
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.RequestedUserID ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.RequestedUserID != value)
                {
                    this.WillChangeValue("requestedUserID");
                    this.repositoryAccessRequestEntity.RequestedUserID = value;
                    this.DidChangeValue("requestedUserID");
                    this.OnPropertyChanged(nameof(this.RequestedUserID));
                }
            }
        }
        [Export("requestedUserName")]
        public string RequestedUserName
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.RequestedUserName ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.RequestedUserName != value)
                {
                    this.WillChangeValue("requestedUserName");
                    this.repositoryAccessRequestEntity.RequestedUserName = value;
                    this.DidChangeValue("requestedUserName");
                    this.OnPropertyChanged(nameof(this.RequestedUserName));
                }
            }
        }
        [Export("requestMessage")]
        public string RequestMessage
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.RequestMessage ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.RequestMessage != value)
                {
                    this.WillChangeValue("requestMessage");
                    this.repositoryAccessRequestEntity.RequestMessage = value;
                    this.DidChangeValue("requestMessage");
                    this.OnPropertyChanged(nameof(this.RequestMessage));
                }
            }
        }
        /// <summary>
        /// The vault key reads this same field, but this setter announces only vaultName. Controls
        /// bound to vault are not told when the name changes.
        /// </summary>
        [Export("vaultName")]
        public string VaultName
        {
            get
            {
                if (repositoryAccessRequestEntity == null)
                {
                    return null;
                }

                return this.repositoryAccessRequestEntity.VaultName ?? string.Empty;
            }
            set
            {
                if (this.repositoryAccessRequestEntity.VaultName != value)
                {
                    this.WillChangeValue("vaultName");
                    this.repositoryAccessRequestEntity.VaultName = value;
                    this.DidChangeValue("vaultName");
                    this.OnPropertyChanged(nameof(this.VaultName));
                }
            }
        }
        /// <summary>
        /// Empty, so only the switch below decides; adding a key here turns off automatic
        /// notification for it too.
        /// </summary>
        static readonly string[] KeysIgnoringAutoNotification = new string[]{};

        /// <summary>
        /// Every key with a setter returns false here because its setter already sends
        /// Will/DidChangeValue by hand; returning true as well would notify observers twice per
        /// change.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (KeysIgnoringAutoNotification != null
                && KeysIgnoringAutoNotification.Contains(key))
            {
                return false;
            }
            else
            {
                // Matching is exact and case-sensitive. A key spelled differently from its Export
                // string falls through to true and gets automatic notification on top of the
                // manual pair.
                switch (key)
                {
                    case "authorizationMessage":
                    case "authorizedLoggedUserName":
                    case "authorizedUserID":
                    case "authorizedUserName":
                    case "iD":
                    case "locked":
                    case "lockedByID":
                    case "repositoryID":
                    case "requestedDuration":
                    case "requestedLoggedUserName":
                    case "requestedUserID":
                    case "requestedUserName":
                    case "requestMessage":
                    case "vaultName":
                        return false;
                }
                // Keys not listed, including the read-only ones, keep the automatic behaviour.
                return true;
            }
        }
        // Date
        [Export("date")]
        public string Date
        {
            // Unlike the getters above these have no null check and throw when the entity is null.
            get { return repositoryAccessRequestEntity.RequestedDate.ToString(); }
        }

        /// <summary>
        /// Returns the wrapped entity itself. Changes made through it send neither KVO nor
        /// PropertyChanged, so bound views do not refresh until something else makes them re-read.
        /// </summary>
        public RepositoryAccessRequestEntity RepositoryAccessRequestEntity
        {
            get { return repositoryAccessRequestEntity; }
        }
        // SortAuthorizedDuration
        [Export("sortAuthorizedDuration")]
        public double SortAuthorizedDuration
        {
            // Exposed as a plain number so table columns can sort by duration rather than by the
            // display text; for example, 90 minutes sorts as 90.0.
            get { return repositoryAccessRequestEntity.AuthorizedDuration.TotalMinutes; }
        }
        // SortRequestedDuration
        [Export("sortRequestedDuration")]
        public int SortRequestedDuration
        {
            // Same field as requestedDuration, exposed under its own key. A change to
            // requestedDuration sends no notification for this key.
            get { return repositoryAccessRequestEntity.RequestedDuration; }
        }
        // Status
        [Export("status")]
        public string Status
        {
            // The status is turned into text with ToString, so sorting or filtering on this key
            // compares that text.
            get { return repositoryAccessRequestEntity.Status.ToString(); }
        }
        // Vault
        [Export("vault")]
        public string Vault
        {
            // VaultName is a string already, so a null name reads as an empty string here, as it
            // does for the vaultName key.
            get { return repositoryAccessRequestEntity.VaultName ?? string.Empty; }
        }

        private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;
    }
}
