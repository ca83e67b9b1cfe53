/*
 * Wraps a business-layer user security entity in an NSObject so its fields can be bound through
 * Cocoa key-value coding under camelCase exported keys. Getters pass through to the entity and
 * fall back to null, empty, false or 0. Each setter skips unchanged values and wraps the write in
 * WillChangeValue/DidChangeValue. It then raises the .NET PropertyChanged event with the same key.
 * AutomaticallyNotifiesObserversForKey turns off automatic KVO for every settable key, so those
 * keys notify only through the manual calls.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
    /// <summary>
    /// One instance wraps one entity. Both Cocoa observers and PropertyChanged subscribers see the
    /// same notifications, keyed by the exported camelCase names rather than the C# property names.
    /// </summary>
    public class UserSecurityEntityModel : NSObject
    {
        /// <summary>
        /// AutomaticallyNotifiesObserversForKey checks this first. Any key in it, when the array is
        /// non-null, answers false before the switch is consulted.
        /// </summary>
        private static readonly string[] manualNotificationKeys;

        private UserSecurityEntity userSecurityEntity;

		/// <summary>
		/// Handlers added to the public PropertyChanged event are stored here, and
		/// OnPropertyChanged raises them.
		/// </summary>
		private event PropertyChangedEventHandler PropertyChangedEvent;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.PropertyChangedEvent += value;
            }
            remove
            {
                this.PropertyChangedEvent -= value;
            }
        }

        /// <summary>
        /// The null-conditional call makes raising with no subscribers a no-op. Setters pass the
        /// exported KVO key, so an update to CanAdd arrives with "canAdd" as PropertyName.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            this.PropertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs(name));
        }

		/// <summary>
		/// This constructor is called with a native handle. It gives the wrapper a fresh, empty
		/// entity so getters and setters have something to act on.
		/// </summary>
		public UserSecurityEntityModel(IntPtr handle) : base(handle)
        {
            this.userSecurityEntity = new UserSecurityEntity();
		}

        /// <summary>
        /// The supplied entity is used as is, not copied. If null is passed, the getters return
        /// their defaults, but the setters, ID and GetCustomSecurityObject dereference it.
        /// </summary>
        public UserSecurityEntityModel(UserSecurityEntity userSecurityEntity)
        {
            this.userSecurityEntity = userSecurityEntity;
        }

        /// <summary>
        /// Returns the wrapped instance itself. Changes made directly on it bypass the setters, so
        /// no KVO or PropertyChanged notification is sent for them.
        /// </summary>
        public UserSecurityEntity UserSecurityEntity { get { return this.userSecurityEntity; } }

        /// <summary>
        /// The string getters return null only when no entity is wrapped and map a null field to
        /// empty. Each setter returns early when the new value equals the current one, so assigning
        /// the same text twice notifies once. Otherwise it calls WillChangeValue before the write
        /// and DidChangeValue after it, which is the order KVO observers require. PropertyChanged
        /// is raised last.
        /// </summary>
        [Export("assigned")]
        public string Assigned { get { return userSecurityEntity == null ? null : userSecurityEntity.Assigned ?? string.Empty; } set { if(userSecurityEntity.Assigned != value) { WillChangeValue("assigned"); userSecurityEntity.Assigned = value; DidChangeValue("assigned"); OnPropertyChanged("assigned"); } } }

        /// <summary>
        /// The bool properties follow the same pattern, with false when no entity is wrapped. For
        /// example, setting CanAdd to true when it is already true sends nothing.
        /// </summary>
        [Export("canAdd")]
        public bool CanAdd { get { return userSecurityEntity?.CanAdd ?? false; } set { if(userSecurityEntity.CanAdd != value) { WillChangeValue("canAdd"); userSecurityEntity.CanAdd = value; DidChangeValue("canAdd"); OnPropertyChanged("canAdd"); } } }

        [Export("canDelete")]
        public bool CanDelete { get { return userSecurityEntity?.CanDelete ?? false; } set { if(userSecurityEntity.CanDelete != value) { WillChangeValue("canDelete"); userSecurityEntity.CanDelete = value; DidChangeValue("canDelete"); OnPropertyChanged("canDelete"); } } }

        [Export("canEdit")]
        public bool CanEdit { get { return userSecurityEntity?.CanEdit ?? false; } set { if(userSecurityEntity.CanEdit != value) { WillChangeValue("canEdit"); userSecurityEntity.CanEdit = value; DidChangeValue("canEdit"); OnPropertyChanged("canEdit"); } } }

        [Export("createdByLoggedUserName")]
        public string CreatedByLoggedUserName { get { return userSecurityEntity == null ? null : userSecurityEntity.CreatedByLoggedUserName ?? string.Empty; } set { if(userSecurityEntity.CreatedByLoggedUserName != value) { WillChangeValue("createdByLoggedUserName"); userSecurityEntity.CreatedByLoggedUserName = value; DidChangeValue("createdByLoggedUserName"); OnPropertyChanged("createdByLoggedUserName"); } } }

        [Export("createdByUserName")]
        public string CreatedByUserName { get { return userSecurityEntity == null ? null : userSecurityEntity.CreatedByUserName ?? string.Empty; } set { if(userSecurityEntity.CreatedByUserName != value) { WillChangeValue("createdByUserName"); userSecurityEntity.CreatedByUserName = value; DidChangeValue("createdByUserName"); OnPropertyChanged("createdByUserName"); } } }

        [Export("customSecurity")]
        public string CustomSecurity { get { return userSecurityEntity == null ? null : userSecurityEntity.CustomSecurity ?? string.Empty; } set { if(userSecurityEntity.CustomSecurity != value) { WillChangeValue("customSecurity"); userSecurityEntity.CustomSecurity = value; DidChangeValue("customSecurity"); OnPropertyChanged("customSecurity"); } } }

        [Export("domainName")]
        public string DomainName { get { return userSecurityEntity == null ? null : userSecurityEntity.DomainName ?? string.Empty; } set { if(userSecurityEntity.DomainName != value) { WillChangeValue("domainName"); userSecurityEntity.DomainName = value; DidChangeValue("domainName"); OnPropertyChanged("domainName"); } } }

        [Export("hasAccessCli")]
        public bool HasAccessCli { get { return userSecurityEntity?.HasAccessCli ?? false; } set { if(userSecurityEntity.HasAccessCli != value) { WillChangeValue("hasAccessCli"); userSecurityEntity.HasAccessCli = value; DidChangeValue("hasAccessCli"); OnPropertyChanged("hasAccessCli"); } } }

        [Export("hasAccessLauncher")]
        public bool HasAccessLauncher { get { return userSecurityEntity?.HasAccessLauncher ?? false; } set { if(userSecurityEntity.HasAccessLauncher != value) { WillChangeValue("hasAccessLauncher"); userSecurityEntity.HasAccessLauncher = value; DidChangeValue("hasAccessLauncher"); OnPropertyChanged("hasAccessLauncher"); } } }

        [Export("hasAccessRDM")]
        public bool HasAccessRDM { get { return userSecurityEntity?.HasAccessRDM ?? false; } set { if(userSecurityEntity.HasAccessRDM != value) { WillChangeValue("hasAccessRDM"); userSecurityEntity.HasAccessRDM = value; DidChangeValue("hasAccessRDM"); OnPropertyChanged("hasAccessRDM"); } } }

        [Export("hasAccessWeb")]
        public bool HasAccessWeb { get { return userSecurityEntity?.HasAccessWeb ?? false; } set { if(userSecurityEntity.HasAccessWeb != value) { WillChangeValue("hasAccessWeb"); userSecurityEntity.HasAccessWeb = value; DidChangeValue("hasAccessWeb"); OnPropertyChanged("hasAccessWeb"); } } }

        [Export("hasAccessWebLogin")]
        public bool HasAccessWebLogin { get { return userSecurityEntity?.HasAccessWebLogin ?? false; } set { if(userSecurityEntity.HasAccessWebLogin != value) { WillChangeValue("hasAccessWebLogin"); userSecurityEntity.HasAccessWebLogin = value; DidChangeValue("hasAccessWebLogin"); OnPropertyChanged("hasAccessWebLogin"); } } }

        /// <summary>
        /// ID is read-only and does not guard against a missing entity. The entity's ID is
        /// converted to text and upper-cased with invariant culture, so casing does not depend on
        /// the user's locale.
        /// </summary>
        [Export("id")]
        public string ID { get { return userSecurityEntity.ID.ToString().ToUpperInvariant(); } }

        [Export("isAdministrator")]
        public bool IsAdministrator { get { return userSecurityEntity?.IsAdministrator ?? false; } set { if(userSecurityEntity.IsAdministrator != value) { WillChangeValue("isAdministrator"); userSecurityEntity.IsAdministrator = value; DidChangeValue("isAdministrator"); OnPropertyChanged("isAdministrator"); } } }

        [Export("isEnabled")]
        public bool IsEnabled { get { return userSecurityEntity?.IsEnabled ?? false; } set { if(userSecurityEntity.IsEnabled != value) { WillChangeValue("isEnabled"); userSecurityEntity.IsEnabled = value; DidChangeValue("isEnabled"); OnPropertyChanged("isEnabled"); } } }

        [Export("isLockedOut")]
        public bool IsLockedOut { get { return userSecurityEntity?.IsLockedOut ?? false; } set { if(userSecurityEntity.IsLockedOut != value) { WillChangeValue("isLockedOut"); userSecurityEntity.IsLockedOut = value; DidChangeValue("isLockedOut"); OnPropertyChanged("isLockedOut"); } } }

        [Export("isServerUserTypeAssumed")]
        public bool IsServerUserTypeAssumed { get { return userSecurityEntity?.IsServerUserTypeAssumed ?? false; } set { if(userSecurityEntity.IsServerUserTypeAssumed != value) { WillChangeValue("isServerUserTypeAssumed"); userSecurityEntity.IsServerUserTypeAssumed = value; DidChangeValue("isServerUserTypeAssumed"); OnPropertyChanged("isServerUserTypeAssumed"); } } }

        [Export("loginEmail")]
        public string LoginEmail { get { return userSecurityEntity == null ? null : userSecurityEntity.LoginEmail ?? string.Empty; } set { if(userSecurityEntity.LoginEmail != value) { WillChangeValue("loginEmail"); userSecurityEntity.LoginEmail = value; DidChangeValue("loginEmail"); OnPropertyChanged("loginEmail"); } } }

        [Export("modifiedLoggedUserName")]
        public string ModifiedLoggedUserName { get { return userSecurityEntity == null ? null : userSecurityEntity.ModifiedLoggedUserName ?? string.Empty; } set { if(userSecurityEntity.ModifiedLoggedUserName != value) { WillChangeValue("modifiedLoggedUserName"); userSecurityEntity.ModifiedLoggedUserName = value; DidChangeValue("modifiedLoggedUserName"); OnPropertyChanged("modifiedLoggedUserName"); } } }

        [Export("modifiedUserName")]
        public string ModifiedUserName { get { return userSecurityEntity == null ? null : userSecurityEntity.ModifiedUserName ?? string.Empty; } set { if(userSecurityEntity.ModifiedUserName != value) { WillChangeValue("modifiedUserName"); userSecurityEntity.ModifiedUserName = value; DidChangeValue("modifiedUserName"); OnPropertyChanged("modifiedUserName"); } } }

        [Export("name")]
        public string Name { get { return userSecurityEntity == null ? null : userSecurityEntity.Name ?? string.Empty; } set { if(userSecurityEntity.Name != value) { WillChangeValue("name"); userSecurityEntity.Name = value; DidChangeValue("name"); OnPropertyChanged("name"); } } }

        [Export("repositories")]
        public string Repositories { get { return userSecurityEntity == null ? null : userSecurityEntity.Repositories ?? string.Empty; } set { if(userSecurityEntity.Repositories != value) { WillChangeValue("repositories"); userSecurityEntity.Repositories = value; DidChangeValue("repositories"); OnPropertyChanged("repositories"); } } }

        /// <summary>
        /// This getter and the other read-only string keys below have no setter, and they are
        /// absent from the switch in AutomaticallyNotifiesObserversForKey, so Cocoa's automatic
        /// notification rules apply to them.
        /// </summary>
        [Export("repositoryNames")]
        public string RepositoryNames { get { return userSecurityEntity == null ? null : userSecurityEntity.RepositoryNames ?? string.Empty; } }

        [Export("roleNames")]
        public string RoleNames { get { return userSecurityEntity == null ? null : userSecurityEntity.RoleNames ?? string.Empty; } }

        [Export("securityKey")]
        public string SecurityKey { get { return userSecurityEntity == null ? null : userSecurityEntity.SecurityKey ?? string.Empty; } set { if(userSecurityEntity.SecurityKey != value) { WillChangeValue("securityKey"); userSecurityEntity.SecurityKey = value; DidChangeValue("securityKey"); OnPropertyChanged("securityKey"); } } }

        [Export("serverUserTypeString")]
        public string ServerUserTypeString { get { return userSecurityEntity == null ? null : userSecurityEntity.ServerUserTypeString ?? string.Empty; } }

        /// <summary>
        /// The exported key is spelled "uPN", and bindings and observers must use that exact
        /// string.
        /// </summary>
        [Export("uPN")]
        public string UPN { get { return userSecurityEntity == null ? null : userSecurityEntity.UPN ?? string.Empty; } set { if(userSecurityEntity.UPN != value) { WillChangeValue("uPN"); userSecurityEntity.UPN = value; DidChangeValue("uPN"); OnPropertyChanged("uPN"); } } }

        /// <summary>
        /// Yields 0 when no entity is wrapped.
        /// </summary>
        [Export("userType")]
        public int UserType { get { return userSecurityEntity?.UserType ?? 0; } set { if(userSecurityEntity.UserType != value) { WillChangeValue("userType"); userSecurityEntity.UserType = value; DidChangeValue("userType"); OnPropertyChanged("userType"); } } }

        [Export("userTypeString")]
        public string UserTypeString { get { return userSecurityEntity == null ? null : userSecurityEntity.UserTypeString ?? string.Empty; } }
        

        /// <summary>
        /// Each call builds a new CustomSecurityModel around whatever the entity returns, so
        /// separate calls give separate wrapper objects. A wrapped entity is required.
        /// </summary>
        public CustomSecurityModel GetCustomSecurityObject()
        {
			return new CustomSecurityModel(userSecurityEntity.GetCustomSecurityObject());
        }

        /// <summary>
        /// Foundation calls this static method to decide whether a key gets automatic KVO
        /// notifications. Returning false for the settable keys leaves their setters'
        /// WillChangeValue/DidChangeValue calls as the only notifications.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The null check lets this method work when the array is not set.
            if (manualNotificationKeys != null)
            {
                if (Enumerable.Contains(manualNotificationKeys, key))
                {
                    return false;
                }
            }
            // These 25 cases are exactly the keys that have setters, and each of those setters
            // sends its own KVO notifications.
            switch (key)
            {
                case "assigned":
                case "canAdd":
                case "canDelete":
                case "canEdit":
                case "createdByLoggedUserName":
                case "createdByUserName":
                case "customSecurity":
                case "domainName":
                case "hasAccessCli":
                case "hasAccessLauncher":
                case "hasAccessRDM":
                case "hasAccessWeb":
                case "hasAccessWebLogin":
                case "isAdministrator":
                case "isEnabled":
                case "isLockedOut":
                case "isServerUserTypeAssumed":
                case "loginEmail":
                case "modifiedLoggedUserName":
                case "modifiedUserName":
                case "name":
                case "repositories":
                case "securityKey":
                case "uPN":
                case "userType":
                    return false;
            }
            // Any other key, such as "id", "roleNames" or an unknown key, keeps automatic
            // notification.
            return true;
        }
    }
}
