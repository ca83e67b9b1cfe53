/*
 * Wraps an AttachmentHistoryEntity in an NSObject so Cocoa key-value coding and bindings can read
 * and edit its fields under the exported keys. Each property forwards to the wrapped entity.
 * Getters substitute null, empty, zero or false where a value is missing. Setters change nothing
 * when the value is equal; otherwise they bracket the assignment with WillChangeValue and
 * DidChangeValue, then raise PropertyChanged. Because those setters notify by hand,
 * AutomaticallyNotifiesObserversForKey turns off automatic notification for the same keys, so each
 * change is announced once.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
namespace Client.Scaffolds
{
	// @interface AttachmentHistoryEntityModel : NSObject
	public class AttachmentHistoryEntityModel : NSObject
	{
		/// <summary>
		/// The single entity every property reads and writes in place. Getters guard against it
		/// being null, but setters dereference it directly, so a setter needs a non-null entity.
		/// </summary>
		AttachmentHistoryEntity _attachmentHistoryEntity;

		/// <summary>
		/// Lists exactly the thirteen keys whose setters call WillChangeValue and DidChangeValue
		/// themselves. AutomaticallyNotifiesObserversForKey returns false for these, so Cocoa does
		/// not add a second notification.
		/// </summary>
		static readonly string[] exceptSet = new[] {
			"data",
			"description",
			"fileSize",
			"flags",
			"groupName",
			"historyType",
			"iD",
			"isDeletedByConnection",
			"isPrivate",
			"modifiedLoggedUsername",
			"modifiedUsername",
			"privateSubType",
			"username",
		};

		/// <summary>
		/// Returns the same reference the model edits, so callers can persist the changes made
		/// through bindings.
		/// </summary>
		public AttachmentHistoryEntity AttachmentHistoryEntity => _attachmentHistoryEntity;

		/// <summary>
		/// Native-handle constructor used when the Objective-C side creates the peer. It gives the
		/// model a fresh empty entity so setters have something to write to.
		/// </summary>
		public AttachmentHistoryEntityModel (IntPtr handle) : base (handle) => this._attachmentHistoryEntity = new AttachmentHistoryEntity();

		/// <summary>
		/// Stores the caller's reference rather than a copy, so edits show up in that object. If
		/// null is passed, every getter falls back to its default.
		/// </summary>
		public AttachmentHistoryEntityModel (AttachmentHistoryEntity attachmentHistoryEntity) => this._attachmentHistoryEntity = attachmentHistoryEntity;

		/// <summary>
		/// A .NET-side change event, separate from KVO. It is raised with the property name
		/// prefixed by "AttachmentHistoryEntity", not with the KVO key; for example, setting
		/// FileSize raises "AttachmentHistoryEntityFileSize".
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name) {
			// Reads the delegate into a local once, so an unsubscribe between the check and the
			// call cannot leave it null.
			var handler = PropertyChanged;
			if (handler != null)
				handler?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		[Export("data")]
		public string Data {
			get {
				// Three outcomes separate "no entity" (null) from "entity without data" (empty
				// string), so bound text fields never receive null while an entity exists.
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.Data == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.Data;
				}
			}
			set {
				// Skipping equal values avoids observer notifications and PropertyChanged when
				// nothing changed. For strings, != compares by value.
				if (_attachmentHistoryEntity.Data != value) {
					// WillChangeValue must come before the assignment and DidChangeValue after it,
					// as a pair. This lets observers capture the old value, and an unpaired call
					// would leave KVO out of balance.
					WillChangeValue("data");
					_attachmentHistoryEntity.Data = value;
					DidChangeValue("data");
					// The .NET event fires last, after the KVO notification has completed.
					OnPropertyChanged("AttachmentHistoryEntityData");
				}
			}
		}

		[Export("description")]
		public string AttachmentHistoryEntityDescription {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.Description == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.Description;
				}
			}
			set {
				if (_attachmentHistoryEntity.Description != value) {
					WillChangeValue("description");
					_attachmentHistoryEntity.Description = value;
					DidChangeValue("description");
					OnPropertyChanged("AttachmentHistoryEntityDescription");
				}
			}
		}

		/// <summary>
		/// Read-only with no setter, so it is absent from the manual-notification keys and never
		/// changes through this model.
		/// </summary>
		[Export("fileName")]
		public string FileName {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.FileName == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.FileName;
				}
			}
		}

		[Export("fileSize")]
		public int FileSize {
			get {
				// A missing entity yields 0, which looks the same as a genuine size of zero.
				if (_attachmentHistoryEntity == null) {
					return 0;
				} else {
					return _attachmentHistoryEntity.FileSize;
				}
			}
			set {
				if (_attachmentHistoryEntity.FileSize != value) {
					WillChangeValue("fileSize");
					_attachmentHistoryEntity.FileSize = value;
					DidChangeValue("fileSize");
					OnPropertyChanged("AttachmentHistoryEntityFileSize");
				}
			}
		}

		[Export("flags")]
		public int Flags {
			get {
				// The raw integer is passed through unchanged; no bits are interpreted here.
				if (_attachmentHistoryEntity == null) {
					return 0;
				} else {
					return _attachmentHistoryEntity.Flags;
				}
			}
			set {
				if (_attachmentHistoryEntity.Flags != value) {
					WillChangeValue("flags");
					_attachmentHistoryEntity.Flags = value;
					DidChangeValue("flags");
					OnPropertyChanged("AttachmentHistoryEntityFlags");
				}
			}
		}

		[Export("groupName")]
		public string GroupName {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.GroupName == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.GroupName;
				}
			}
			set {
				if (_attachmentHistoryEntity.GroupName != value) {
					WillChangeValue("groupName");
					_attachmentHistoryEntity.GroupName = value;
					DidChangeValue("groupName");
					OnPropertyChanged("AttachmentHistoryEntityGroupName");
				}
			}
		}

		[Export("historyType")]
		public string HistoryType {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.HistoryType == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.HistoryType;
				}
			}
			set {
				if (_attachmentHistoryEntity.HistoryType != value) {
					WillChangeValue("historyType");
					_attachmentHistoryEntity.HistoryType = value;
					DidChangeValue("historyType");
					OnPropertyChanged("AttachmentHistoryEntityHistoryType");
				}
			}
		}

		/// <summary>
		/// Read-only text exposed alongside HistoryType and read straight from the entity.
		/// </summary>
		[Export("historyTypeDescription")]
		public string HistoryTypeDescription {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.HistoryTypeDescription == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.HistoryTypeDescription;
				}
			}
		}

		/// <summary>
		/// The KVO key is "iD", the lower-camel form of ID, and it must match the exceptSet entry
		/// and the switch case exactly.
		/// </summary>
		[Export("iD")]
		public int ID {
			get {
				if (_attachmentHistoryEntity == null) {
					return 0;
				} else {
					return _attachmentHistoryEntity.ID;
				}
			}
			set {
				if (_attachmentHistoryEntity.ID != value) {
					WillChangeValue("iD");
					_attachmentHistoryEntity.ID = value;
					DidChangeValue("iD");
					OnPropertyChanged("AttachmentHistoryEntityID");
				}
			}
		}

		[Export("isDeletedByConnection")]
		public bool IsDeletedByConnection {
			get {
				// Boolean keys report false when there is no entity, so bound checkboxes show
				// unchecked.
				if (_attachmentHistoryEntity == null) {
					return false;
				} else {
					return _attachmentHistoryEntity.IsDeletedByConnection;
				}
			}
			set {
				if (_attachmentHistoryEntity.IsDeletedByConnection != value) {
					WillChangeValue("isDeletedByConnection");
					_attachmentHistoryEntity.IsDeletedByConnection = value;
					DidChangeValue("isDeletedByConnection");
					OnPropertyChanged("AttachmentHistoryEntityIsDeletedByConnection");
				}
			}
		}

		[Export("isPrivate")]
		public bool IsPrivate {
			get {
				if (_attachmentHistoryEntity == null) {
					return false;
				} else {
					return _attachmentHistoryEntity.IsPrivate;
				}
			}
			set {
				if (_attachmentHistoryEntity.IsPrivate != value) {
					WillChangeValue("isPrivate");
					_attachmentHistoryEntity.IsPrivate = value;
					DidChangeValue("isPrivate");
					OnPropertyChanged("AttachmentHistoryEntityIsPrivate");
				}
			}
		}

		[Export("modifiedLoggedUsername")]
		public string ModifiedLoggedUsername {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.ModifiedLoggedUsername == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.ModifiedLoggedUsername;
				}
			}
			set {
				if (_attachmentHistoryEntity.ModifiedLoggedUsername != value) {
					WillChangeValue("modifiedLoggedUsername");
					_attachmentHistoryEntity.ModifiedLoggedUsername = value;
					DidChangeValue("modifiedLoggedUsername");
					OnPropertyChanged("AttachmentHistoryEntityModifiedLoggedUsername");
				}
			}
		}

		[Export("modifiedUsername")]
		public string ModifiedUsername {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.ModifiedUsername == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.ModifiedUsername;
				}
			}
			set {
				if (_attachmentHistoryEntity.ModifiedUsername != value) {
					WillChangeValue("modifiedUsername");
					_attachmentHistoryEntity.ModifiedUsername = value;
					DidChangeValue("modifiedUsername");
					OnPropertyChanged("AttachmentHistoryEntityModifiedUsername");
				}
			}
		}

		[Export("privateSubType")]
		public string PrivateSubType {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.PrivateSubType == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.PrivateSubType;
				}
			}
			set {
				if (_attachmentHistoryEntity.PrivateSubType != value) {
					WillChangeValue("privateSubType");
					_attachmentHistoryEntity.PrivateSubType = value;
					DidChangeValue("privateSubType");
					OnPropertyChanged("AttachmentHistoryEntityPrivateSubType");
				}
			}
		}

		/// <summary>
		/// Read-only, like FileName; there is no setter, so no notification code is needed for this
		/// key.
		/// </summary>
		[Export("title")]
		public string Title {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.Title == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.Title;
				}
			}
		}

		[Export("username")]
		public string Username {
			get {
				if (_attachmentHistoryEntity == null) {
					return null;
				} else if (_attachmentHistoryEntity.Username == null) {
					return string.Empty;
				} else {
					return _attachmentHistoryEntity.Username;
				}
			}
			set {
				if (_attachmentHistoryEntity.Username != value) {
					WillChangeValue("username");
					_attachmentHistoryEntity.Username = value;
					DidChangeValue("username");
					OnPropertyChanged("AttachmentHistoryEntityUsername");
				}
			}
		}

		/// <summary>
		/// Cocoa calls this per key to decide whether it should wrap setters with change
		/// notifications itself. For example, "fileSize" returns false at the exceptSet check,
		/// while "title" or "creationDate" matches neither the set nor a case and returns true.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public new static bool AutomaticallyNotifiesObserversForKey(string key) {
			if (exceptSet != null)
				if (exceptSet.Contains(key))
					return false;
			// The cases name the same thirteen keys as exceptSet, so each manually notified key
			// gets false from either check.
			switch (key) {
				case "data":
				case "description":
				case "fileSize":
				case "flags":
				case "groupName":
				case "historyType":
				case "iD":
				case "isDeletedByConnection":
				case "isPrivate":
				case "modifiedLoggedUsername":
				case "modifiedUsername":
				case "privateSubType":
				case "username":
					return false;
				// Unlisted keys fall through to the default, which keeps Cocoa's automatic
				// behaviour.
				default:
					return true;
			}
		}

		// @property (nonatomic, readonly) NSString * _Nullable creationDate;
		[Export("creationDate")]
		public string CreationDate {
			get {
				// Unlike the other string getters, this returns an empty string rather than null
				// when there is no entity.
				if (_attachmentHistoryEntity == null)
					return string.Empty;
				// The display text comes from FormatManager.FormatDateTime, so the format is set
				// there, and the value is read-only.
				return FormatManager.FormatDateTime(_attachmentHistoryEntity.CreationDate);
			}
		}

		// @property (nonatomic, readonly) NSString * _Nullable modifiedDate;
		[Export("modifiedDate")]
		public string ModifiedDate {
			get {
				if (_attachmentHistoryEntity == null)
					return string.Empty;
				// Formatted the same way as CreationDate; because the value is recomputed on every
				// read, it always reflects the entity's current ModifiedDate.
				return FormatManager.FormatDateTime(_attachmentHistoryEntity.ModifiedDate);
			}
		}
	}
}
