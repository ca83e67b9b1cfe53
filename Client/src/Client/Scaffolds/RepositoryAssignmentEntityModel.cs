/*
 * Wraps a RepositoryAssignmentEntity in an NSObject so Cocoa bindings can read and edit it through
 * the Objective-C keys exported on each property. Getters return null, or false for flags, when no
 * entity is held, and turn a null or empty string into an empty string. Setters write through to
 * the entity only when the value differs, bracket the write with manual
 * WillChangeValue/DidChangeValue calls, then raise the .NET PropertyChanged event. Automatic
 * key-value notification is turned off for the settable keys, so observers hear about each change
 * once. Kind and TypeName are read-only.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Helpers;

namespace Client.Scaffolds
{
	public class RepositoryAssignmentEntityModel : NSObject
	{
		/// <summary>
		/// Set only by the constructors; setters dereference it without a null check, so editing
		/// needs a non-null entity.
		/// </summary>
		RepositoryAssignmentEntity _RepositoryAssignmentEntity;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the event only when at least one handler is attached; with none, nothing happens.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		[Export("description")]
		public string RepositoryAssignmentEntityDescription {
			get {
				// No entity yields null, while an empty description yields an empty string, so a
				// caller can tell "no entity" apart from "no text".
				if (_RepositoryAssignmentEntity == null)
                {
					return null;
				}
				return string.IsNullOrEmpty(_RepositoryAssignmentEntity.Description)? string.Empty: _RepositoryAssignmentEntity.Description;
			}
			set {
				// Unchanged values send no notifications: setting "a" when the description is
				// already "a" leaves observers and PropertyChanged silent.
				if (_RepositoryAssignmentEntity.Description != value) {
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// observers can capture the old value before it is replaced.
					WillChangeValue ("description");
					this._RepositoryAssignmentEntity.Description = value;
					DidChangeValue ("description");
					this.OnPropertyChanged("Description");
				}
			}
		}

		[Export("email")]
		public string Email {
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return null;
				}
				return string.IsNullOrEmpty(_RepositoryAssignmentEntity.Email)? string.Empty: _RepositoryAssignmentEntity.Email;
			}
			set {
				if (_RepositoryAssignmentEntity.Email != value) {
					WillChangeValue ("email");
					this._RepositoryAssignmentEntity.Email = value;
					DidChangeValue ("email");
					this.OnPropertyChanged("Email");
				}
			}
		}

		[Export("gravatarEmail")]
		public string GravatarEmail {
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return null;
				}
				return string.IsNullOrEmpty(_RepositoryAssignmentEntity.GravatarEmail)? string.Empty: _RepositoryAssignmentEntity.GravatarEmail;
			}
			set {
				if (_RepositoryAssignmentEntity.GravatarEmail != value) {
					WillChangeValue ("gravatarEmail");
					this._RepositoryAssignmentEntity.GravatarEmail = value;
					DidChangeValue ("gravatarEmail");
					this.OnPropertyChanged("GravatarEmail");
				}
			}
		}

		[Export("gravatarUrl")]
		public string GravatarUrl {
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return null;
				}
				return string.IsNullOrEmpty(_RepositoryAssignmentEntity.GravatarUrl)? string.Empty: _RepositoryAssignmentEntity.GravatarUrl;
			}
			set {
				if (_RepositoryAssignmentEntity.GravatarUrl != value) {
					WillChangeValue ("gravatarUrl");
					this._RepositoryAssignmentEntity.GravatarUrl = value;
					DidChangeValue ("gravatarUrl");
					this.OnPropertyChanged("GravatarUrl");
				}
			}
		}

		[Export("isAdministrator")]
		public bool IsAdministrator {
			// Flags have no null state, so a missing entity reads as false.
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return false;
				}
				return _RepositoryAssignmentEntity.IsAdministrator;
			}
			set {
				if (_RepositoryAssignmentEntity.IsAdministrator != value) {
					WillChangeValue ("isAdministrator");
					this._RepositoryAssignmentEntity.IsAdministrator = value;
					DidChangeValue ("isAdministrator");
					this.OnPropertyChanged("IsAdministrator");
				}
			}
		}

		[Export("isMember")]
		public bool IsMember {
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return false;
				}
				return _RepositoryAssignmentEntity.IsMember;
			}
			set {
				if (_RepositoryAssignmentEntity.IsMember != value) {
					WillChangeValue ("isMember");
					this._RepositoryAssignmentEntity.IsMember = value;
					DidChangeValue ("isMember");
					this.OnPropertyChanged("IsMember");
				}
			}
		}

		[Export("isRole")]
		public bool IsRole {
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return false;
				}
				return _RepositoryAssignmentEntity.IsRole;
			}
			set {
				if (_RepositoryAssignmentEntity.IsRole != value) {
					WillChangeValue ("isRole");
					this._RepositoryAssignmentEntity.IsRole = value;
					DidChangeValue ("isRole");
					this.OnPropertyChanged("IsRole");
				}
			}
		}

		/// <summary>
		/// No setter, so this key never sends change notifications from this class.
		/// </summary>
		[Export("kind")]
		public string Kind {
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return null;
				}
				return string.IsNullOrEmpty(_RepositoryAssignmentEntity.Kind)? string.Empty: _RepositoryAssignmentEntity.Kind;
			}
		}

		[Export("name")]
		public string Name {
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return null;
				}
				return string.IsNullOrEmpty(_RepositoryAssignmentEntity.Name)? string.Empty: _RepositoryAssignmentEntity.Name;
			}
			set {
				if (_RepositoryAssignmentEntity.Name != value) {
					WillChangeValue ("name");
					this._RepositoryAssignmentEntity.Name = value;
					DidChangeValue ("name");
					this.OnPropertyChanged("Name");
				}
			}
		}
        [Export("typeName")]
		public string TypeName {
			get {
				if (_RepositoryAssignmentEntity == null)
                {
					return null;
				}
				return string.IsNullOrEmpty(_RepositoryAssignmentEntity.TypeName)? string.Empty: _RepositoryAssignmentEntity.TypeName;
			}
		}

		/// <summary>
		/// Cocoa asks this per key; false means only the manual Will/Did calls in the setters
		/// notify, true lets Cocoa notify automatically. For example, "email" gives false and an
		/// unlisted key gives true.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public new static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			// Contains compares exactly, so "Kind" returns false here, while the exported key
			// "kind" reaches the switch, is not listed, and returns true.
			var keysToExcluded = new string[] {
				"Kind",
				"TypeName"
			};
			if (keysToExcluded != null)
				if (keysToExcluded.Contains (key))
					return false;

			switch (key) {
				case "description" :
				case "email":
				case "gravatarEmail":
				case "gravatarUrl":
				case "isAdministrator":
				case "isMember":
				case "isRole":
				case "name":
					return false;
			}
			return true;
		}

		/// <summary>
		/// Used when the native side creates the object from a handle; it starts with a fresh
		/// entity so the setters have something to write to.
		/// </summary>
		public RepositoryAssignmentEntityModel(IntPtr handle) : base(handle)
		{
			this._RepositoryAssignmentEntity = new RepositoryAssignmentEntity();
		}

		/// <summary>
		/// Stores the given entity as-is; passing null leaves the getters returning null or false
		/// and the setters failing.
		/// </summary>
		public RepositoryAssignmentEntityModel(RepositoryAssignmentEntity repositoryAssignmentEntity)
		{
			this._RepositoryAssignmentEntity = repositoryAssignmentEntity;
		}

		/// <summary>
		/// Returns the same wrapped instance, so edits made through the bindings can be read back
		/// from it.
		/// </summary>
		public RepositoryAssignmentEntity RepositoryAssignmentEntity
		{
			get { return _RepositoryAssignmentEntity; }
		}
	}
}
