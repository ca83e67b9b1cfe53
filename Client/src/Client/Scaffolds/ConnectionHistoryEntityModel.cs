/*
 * Wraps one ConnectionHistoryEntity so Cocoa key-value observing and bindings can read and edit
 * it, and also raises .NET PropertyChanged events. Each exported property forwards to the wrapped
 * entity. With no entity, getters return null, false or 0, and a null string field comes back as
 * empty. A setter writes only when the value differs, brackets the write with WillChangeValue and
 * DidChangeValue, then raises PropertyChanged. AutomaticallyNotifiesObserversForKey turns
 * automatic notices off for those settable keys, so the manual bracketing is the only key-value
 * notice observers receive.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;

using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Client.Scaffolds
{
	/// <summary>
	/// Each instance owns one entity reference for its whole life; nothing here swaps it after
	/// construction.
	/// </summary>
	public class ConnectionHistoryEntityModel : NSObject
	{
		/// <summary>
		/// The record behind every property; writes land on it directly, so other holders of the
		/// same entity see them at once.
		/// </summary>
		private ConnectionHistoryEntity connectionHistoryEntity;

		#region override variables

		/// <summary>
		/// Raised after the key-value notices and named with the C# property name rather than the
		/// exported key.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate first means an unsubscribe between the null check and the call
			// cannot leave a null handler to invoke.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion override variables

		/// <summary>
		/// Used when the native runtime builds the managed peer for an existing Objective-C object;
		/// it gets a fresh empty entity so the setters have something to write to.
		/// </summary>
		public ConnectionHistoryEntityModel(IntPtr handle) : base(handle)
		{
			this.connectionHistoryEntity = new ConnectionHistoryEntity();
		}

		/// <summary>
		/// Keeps the caller's entity by reference; passing null makes string getters return null
		/// and the bool and int getters return false and 0.
		/// </summary>
		public ConnectionHistoryEntityModel(ConnectionHistoryEntity connectionHistoryEntity)
		{
			this.connectionHistoryEntity = connectionHistoryEntity;
		}

		[Export("connectionMasterSubType")]
		public string ConnectionMasterSubType
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				// A record whose field is null yields "" while a missing record yields null, so
				// callers can tell the two apart.
				return connectionHistoryEntity.ConnectionMasterSubType ?? String.Empty; 
			}	
			set			{
                // String != compares by value, so assigning "RDP" over "RDP" writes nothing and
                // raises no notice.
                if (connectionHistoryEntity.ConnectionMasterSubType != value)
				{
	                // Will and Did must pair around the write with the exact exported key, so
	                // observers can read both the old and the new value.
	                WillChangeValue("connectionMasterSubType");
	                connectionHistoryEntity.ConnectionMasterSubType = value;
	                DidChangeValue("connectionMasterSubType");
					// Unlike the key-value notice, this event uses the C# property name.
					OnPropertyChanged("ConnectionMasterSubType");
				}
			}
		}

		[Export("connectionSubType")]
		public string ConnectionSubType
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.ConnectionSubType ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.ConnectionSubType != value)
				{
	                WillChangeValue("connectionSubType");
	                connectionHistoryEntity.ConnectionSubType = value;
	                DidChangeValue("connectionSubType");
					OnPropertyChanged("ConnectionSubType");
				}
			}
		}

		/// <summary>
		/// Read-only, so this class never raises a notice under this key; a change in the entity
		/// shows only when an observer reads it again.
		/// </summary>
		[Export("connectionTypeDescription")]
		public string ConnectionTypeDescription
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.ConnectionTypeDescription ?? String.Empty; 
			}	
		}

		[Export("data")]
		public string Data
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.Data ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.Data != value)
				{
	                WillChangeValue("data");
	                connectionHistoryEntity.Data = value;
	                DidChangeValue("data");
					OnPropertyChanged("Data");
				}
			}
		}

		/// <summary>
		/// The exported selector is the one NSObject answers to describe itself, so this property
		/// also serves that message.
		/// </summary>
		[Export("description")]
		public string ConnectionHistoryEntityDescription
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.Description ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.Description != value)
				{
	                WillChangeValue("description");
	                connectionHistoryEntity.Description = value;
	                DidChangeValue("description");
					// The event name differs from the key "description" because it follows the C#
					// property name.
					OnPropertyChanged("ConnectionHistoryEntityDescription");
				}
			}
		}

		[Export("eventProcessed")]
		public bool EventProcessed
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					// Missing record reads as false, the same as an unset flag.
					return false;
				}

				return connectionHistoryEntity.EventProcessed; 
			}	
			set			{
                if (connectionHistoryEntity.EventProcessed != value)
				{
	                WillChangeValue("eventProcessed");
	                connectionHistoryEntity.EventProcessed = value;
	                DidChangeValue("eventProcessed");
					OnPropertyChanged("EventProcessed");
				}
			}
		}

		[Export("groupName")]
		public string GroupName
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.GroupName ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.GroupName != value)
				{
	                WillChangeValue("groupName");
	                connectionHistoryEntity.GroupName = value;
	                DidChangeValue("groupName");
					OnPropertyChanged("GroupName");
				}
			}
		}

		[Export("groups")]
		public string Groups
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.Groups ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.Groups != value)
				{
	                WillChangeValue("groups");
	                connectionHistoryEntity.Groups = value;
	                DidChangeValue("groups");
					OnPropertyChanged("Groups");
				}
			}
		}

		[Export("historyType")]
		public string HistoryType
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.HistoryType ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.HistoryType != value)
				{
	                WillChangeValue("historyType");
	                connectionHistoryEntity.HistoryType = value;
	                DidChangeValue("historyType");
					OnPropertyChanged("HistoryType");
				}
			}
		}

		[Export("historyTypeDescription")]
		public string HistoryTypeDescription
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.HistoryTypeDescription ?? String.Empty; 
			}	
		}

		/// <summary>
		/// The key is spelled "iD", and the Will/Did strings and the switch case must match that
		/// spelling exactly.
		/// </summary>
		[Export("iD")]
		public int ID
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					// Missing record reads as 0.
					return 0;
				}

				return connectionHistoryEntity.ID; 
			}	
			set			{
                if (connectionHistoryEntity.ID != value)
				{
	                WillChangeValue("iD");
	                connectionHistoryEntity.ID = value;
	                DidChangeValue("iD");
					OnPropertyChanged("ID");
				}
			}
		}

		[Export("keywords")]
		public string Keywords
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.Keywords ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.Keywords != value)
				{
	                WillChangeValue("keywords");
	                connectionHistoryEntity.Keywords = value;
	                DidChangeValue("keywords");
					OnPropertyChanged("Keywords");
				}
			}
		}

		[Export("metaData")]
		public string MetaData
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.MetaData ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.MetaData != value)
				{
	                WillChangeValue("metaData");
	                connectionHistoryEntity.MetaData = value;
	                DidChangeValue("metaData");
					OnPropertyChanged("MetaData");
				}
			}
		}

		[Export("modifiedLoggedUserName")]
		public string ModifiedLoggedUserName
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.ModifiedLoggedUserName ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.ModifiedLoggedUserName != value)
				{
	                WillChangeValue("modifiedLoggedUserName");
	                connectionHistoryEntity.ModifiedLoggedUserName = value;
	                DidChangeValue("modifiedLoggedUserName");
					OnPropertyChanged("ModifiedLoggedUserName");
				}
			}
		}

		[Export("modifiedUsername")]
		public string ModifiedUsername
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.ModifiedUsername ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.ModifiedUsername != value)
				{
	                WillChangeValue("modifiedUsername");
	                connectionHistoryEntity.ModifiedUsername = value;
	                DidChangeValue("modifiedUsername");
					OnPropertyChanged("ModifiedUsername");
				}
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.Name ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.Name != value)
				{
	                WillChangeValue("name");
	                connectionHistoryEntity.Name = value;
	                DidChangeValue("name");
					OnPropertyChanged("Name");
				}
			}
		}

		[Export("nameFull")]
		public string NameFull
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				// Read-only and null-to-empty like the other string getters.
				return connectionHistoryEntity.NameFull ?? String.Empty; 
			}	
		}

		/// <summary>The security group the history record holds; null without a record or a group.</summary>
		public Guid? SecurityGroup => connectionHistoryEntity?.SecurityGroup;

		/// <summary>
		/// Read-only; false when there is no record.
		/// </summary>
		[Export("sharedTemplate")]
		public bool SharedTemplate
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return false;
				}

				return connectionHistoryEntity.SharedTemplate; 
			}	
		}

		[Export("status")]
		public string Status
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.Status ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.Status != value)
				{
	                WillChangeValue("status");
	                connectionHistoryEntity.Status = value;
	                DidChangeValue("status");
					OnPropertyChanged("Status");
				}
			}
		}

		[Export("statusMessage")]
		public string StatusMessage
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.StatusMessage ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.StatusMessage != value)
				{
	                WillChangeValue("statusMessage");
	                connectionHistoryEntity.StatusMessage = value;
	                DidChangeValue("statusMessage");
					OnPropertyChanged("StatusMessage");
				}
			}
		}

		/// <summary>
		/// Read-only; like the other computed getters, it never raises a notice from here.
		/// </summary>
		[Export("svgName")]
		public string SvgName
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.SvgName ?? String.Empty; 
			}	
		}

		[Export("urlLink")]
		public string UrlLink
		{
			get
			{ 
				if (connectionHistoryEntity == null) 
				{
					return null;
				}

				return connectionHistoryEntity.UrlLink ?? String.Empty; 
			}	
			set			{
                if (connectionHistoryEntity.UrlLink != value)
				{
	                WillChangeValue("urlLink");
	                connectionHistoryEntity.UrlLink = value;
	                DidChangeValue("urlLink");
					OnPropertyChanged("UrlLink");
				}
			}
		}

		#region override methods

		/// <summary>
		/// Returning false stops the runtime from sending its own notices for a key, leaving only
		/// the setters' manual ones. For example, "name" gives false and "nameFull" gives true. A
		/// new settable property needs its key added here, or observers may be notified twice.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		new public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// A key found in this list returns false before the switch is reached.
			var keys = new [] { "connectionID", "creationDate", "modifiedDate", "uuid" };
			if (keys != null && keys.Contains(key))
			{
				return false;
			}

			switch (key)
			{
				case "connectionMasterSubType":
				case "connectionSubType":
				case "data":
				case "description":
				case "eventProcessed":
				case "groupName":
				case "groups":
				case "historyType":
				case "iD":
				case "keywords":
				case "metaData":
				case "modifiedLoggedUserName":
				case "modifiedUsername":
				case "name":
				case "status":
				case "statusMessage":
				case "urlLink":
					return false;

				// Every other key, including read-only exported ones such as "nameFull" and
				// "svgName", keeps automatic notification.
				default:
					return true;
			}
		}

		#endregion override methods

		/// <summary>
		/// Hands out the wrapped entity itself, so edits made through it raise neither key-value
		/// notices nor PropertyChanged.
		/// </summary>
		public ConnectionHistoryEntity ConnectionHistoryEntity
		{
			get
			{
				return this.connectionHistoryEntity;
			}
		}

		/// <summary>
		/// Not exported, and unlike the exported getters it reads the entity without a null check,
		/// so it needs a record.
		/// </summary>
		public Guid ConnectionID
		{
			get
			{ 
				return connectionHistoryEntity.ConnectionID; 
			}
		}

		[Export("creationDate")]
		public string CreationDate
		{
			get
			{ 
				// Formats the date with its parameterless ToString, so bindings get text rather
				// than a date value.
				return connectionHistoryEntity.CreationDate.ToString() ?? String.Empty; 
			}
		}

		[Export("modifiedDate")]
		public string ModifiedDate
		{
			get
			{ 
				// Same formatting as CreationDate, without the fallback to an empty string.
				return connectionHistoryEntity.ModifiedDate.ToString(); 
			}
		}

		/// <summary>
		/// Not exported and read without a null check; it needs a record, as ConnectionID does.
		/// </summary>
		public Guid Uuid
		{
			get
			{ 
				return connectionHistoryEntity.Uuid; 
			}
		}

	}
}
