/*
 * Maps each field of the wrapped AttachmentItem to a key-value coding key so Cocoa bindings can
 * read and edit it. String getters return null when there is no item and turn a null field into an
 * empty string, while Size and IsPrivate fall back to 0 and false. Each setter writes only when
 * the value differs, brackets the write with manual will-change and did-change notifications, then
 * raises the .NET PropertyChanged event with the C# property name.
 * AutomaticallyNotifiesObserversForKey switches off automatic observer notification for these
 * keys, so the manual calls are the ones observers receive.
 */
using System;
using System.Linq;

using AppKit;
using Foundation;

using RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.Business;



namespace Client.Scaffolds
{
	public partial class AttachmentItemModel: NSObject
	{
		#region properties

		[Export("createdBy")]
		public string CreatedBy
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				// No item gives null, while an item without a value gives an empty string; the
				// other string getters below follow the same rule.
				return AttachmentItem.CreatedBy == null ? string.Empty : AttachmentItem.CreatedBy;
			}
			set
			{
				// Assigning an equal value does nothing, so observers hear of no change that did
				// not happen; the comparison is by string value, not reference.
				if (AttachmentItem.CreatedBy != value)
				{
					// The will-change call must come before the write and the did-change call
					// after it, so observers can read the old and then the new value.
					WillChangeValue("createdBy");
					AttachmentItem.CreatedBy = value;
					DidChangeValue("createdBy");

					// PropertyChanged carries the C# name, while the KVO calls use the exported
					// key; here they differ only in case.
					OnPropertyChanged("CreatedBy");
				}
			}
		}

		/// <summary>
		/// The exported key is description but the C# name is AttachmentItemDescription, and each
		/// notification path uses its own name.
		/// </summary>
		[Export("description")]
		public string AttachmentItemDescription
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.Description == null ? string.Empty : AttachmentItem.Description;
			}
			set
			{
				if (AttachmentItem.Description != value)
				{
					WillChangeValue("description");
					AttachmentItem.Description = value;
					DidChangeValue("description");

					OnPropertyChanged("AttachmentItemDescription");
				}
			}
		}

		[Export("filename")]
		public string Filename
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.Filename == null ? string.Empty : AttachmentItem.Filename;
			}
			set
			{
				if (AttachmentItem.Filename != value)
				{
					WillChangeValue("filename");
					AttachmentItem.Filename = value;
					DidChangeValue("filename");

					OnPropertyChanged("Filename");
				}
			}
		}

		/// <summary>
		/// Read-only: the item supplies the already formatted text, so there is no setter and no
		/// notification.
		/// </summary>
		[Export("formattedLocalCreationDate")]
		public string FormattedLocalCreationDate
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.FormattedLocalCreationDate == null ? string.Empty : AttachmentItem.FormattedLocalCreationDate;
			}
		}

		/// <summary>
		/// Also read-only, taken as already formatted from the item.
		/// </summary>
		[Export("formattedSize")]
		public string FormattedSize
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.FormattedSize == null ? string.Empty : AttachmentItem.FormattedSize;
			}
		}

		[Export("groupName")]
		public string GroupName
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.GroupName == null ? string.Empty : AttachmentItem.GroupName;
			}
			set
			{
				if (AttachmentItem.GroupName != value)
				{
					WillChangeValue("groupName");
					AttachmentItem.GroupName = value;
					DidChangeValue("groupName");

					OnPropertyChanged("GroupName");
				}
			}
		}

		[Export("historyID")]
		public string HistoryID
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.HistoryID == null ? string.Empty : AttachmentItem.HistoryID;
			}
			set
			{
				if (AttachmentItem.HistoryID != value)
				{
					WillChangeValue("historyID");
					AttachmentItem.HistoryID = value;
					DidChangeValue("historyID");

					OnPropertyChanged("HistoryID");
				}
			}
		}

		[Export("isPrivate")]
		public bool IsPrivate
		{
			get
			{
				// Without an item this reads as false, as Size below reads as 0.
				if (AttachmentItem == null)
				{
					return false;
				}
				return AttachmentItem.IsPrivate;
			}
			set
			{
				if (AttachmentItem.IsPrivate != value)
				{
					WillChangeValue("isPrivate");
					AttachmentItem.IsPrivate = value;
					DidChangeValue("isPrivate");

					OnPropertyChanged("IsPrivate");
				}
			}
		}

		[Export("modifiedLoggedUsername")]
		public string ModifiedLoggedUsername
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.ModifiedLoggedUsername == null ? string.Empty : AttachmentItem.ModifiedLoggedUsername;
			}
			set
			{
				if (AttachmentItem.ModifiedLoggedUsername != value)
				{
					WillChangeValue("modifiedLoggedUsername");
					AttachmentItem.ModifiedLoggedUsername = value;
					DidChangeValue("modifiedLoggedUsername");

					OnPropertyChanged("ModifiedLoggedUsername");
				}
			}
		}

		[Export("modifiedUsername")]
		public string ModifiedUsername
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.ModifiedUsername == null ? string.Empty : AttachmentItem.ModifiedUsername;
			}
			set
			{
				if (AttachmentItem.ModifiedUsername != value)
				{
					WillChangeValue("modifiedUsername");
					AttachmentItem.ModifiedUsername = value;
					DidChangeValue("modifiedUsername");

					OnPropertyChanged("ModifiedUsername");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.Password == null ? string.Empty : AttachmentItem.Password;
			}
			set
			{
				if (AttachmentItem.Password != value)
				{
					WillChangeValue("password");
					AttachmentItem.Password = value;
					DidChangeValue("password");

					OnPropertyChanged("Password");
				}
			}
		}

		[Export("privateSubType")]
		public string PrivateSubType
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.PrivateSubType == null ? string.Empty : AttachmentItem.PrivateSubType;
			}
			set
			{
				if (AttachmentItem.PrivateSubType != value)
				{
					WillChangeValue("privateSubType");
					AttachmentItem.PrivateSubType = value;
					DidChangeValue("privateSubType");

					OnPropertyChanged("PrivateSubType");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.SafePassword == null ? string.Empty : AttachmentItem.SafePassword;
			}
			set
			{
				if (AttachmentItem.SafePassword != value)
				{
					WillChangeValue("safePassword");
					AttachmentItem.SafePassword = value;
					DidChangeValue("safePassword");

					OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export("size")]
		public int Size
		{
			get
			{
				if (AttachmentItem == null)
				{
					return 0;
				}
				return AttachmentItem.Size;
			}
			set
			{
				if (AttachmentItem.Size != value)
				{
					WillChangeValue("size");
					AttachmentItem.Size = value;
					DidChangeValue("size");

					OnPropertyChanged("Size");
				}
			}
		}

		[Export("title")]
		public string Title
		{
			get
			{
				if (AttachmentItem == null)
				{
					return null;
				}
				return AttachmentItem.Title == null ? string.Empty : AttachmentItem.Title;
			}
			set
			{
				if (AttachmentItem.Title != value)
				{
					WillChangeValue("title");
					AttachmentItem.Title = value;
					DidChangeValue("title");

					OnPropertyChanged("Title");
				}
			}
		}

		#endregion

		#region events

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name)
		{
			// With no subscribers the event field is null and nothing is raised.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs (name));
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Cocoa asks this per key to decide whether to send change notifications itself. Keys in
		/// excludedKeys, when that array is set, return false; the listed keys return false because
		/// their setters send the notifications by hand; any other key, such as securityGroup or
		/// viewEmbedded, gets true.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey (string key) {
			if (excludedKeys != null && excludedKeys.Contains(key)) {
				return false;
			}
			
			switch (key) {
				case "createdBy": return false;
				case "description": return false;
				case "filename": return false;
				case "groupName": return false;
				case "historyID": return false;
				case "isPrivate": return false;
				case "modifiedLoggedUsername": return false;
				case "modifiedUsername": return false;
				case "password": return false;
				case "privateSubType": return false;
				case "safePassword": return false;
				case "size": return false;
				case "title": return false;
				default: return true;
			}
		}


		#endregion

	}
}
