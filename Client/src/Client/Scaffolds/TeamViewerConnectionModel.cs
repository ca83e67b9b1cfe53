/*
 * Wraps a business TeamViewer connection object in an NSObject so Cocoa key-value coding and
 * bindings can read and edit its fields under lowercase exported keys. Each setter compares the
 * new value with the stored one and, only on a change, brackets the write with
 * WillChangeValue/DidChangeValue and then raises the .NET PropertyChanged event with the C#
 * property name. Automatic key-value notification is switched off for these keys, so observers
 * hear only the manual notifications. Connection type is exposed as a wrapper chosen from a lazily
 * built list of enum values.
 */
using System;
using System.ComponentModel;
using Foundation;

namespace Client.Scaffolds
{
	public class TeamViewerConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.TeamViewerConnection teamViewerConnection;

		/// <summary>
		/// Used when the native side creates the model from a handle; it starts with a fresh empty
		/// connection so the getters have an object to read.
		/// </summary>
		public TeamViewerConnectionModel (nint handle) : base (handle)
		{
			this.teamViewerConnection = new Daldevel.RemoteDesktopManager.Business.TeamViewerConnection();
		}

		/// <summary>
		/// Edits write through to the caller's instance; if it is null, the getters return null,
		/// false or 0.
		/// </summary>
		public TeamViewerConnectionModel (Daldevel.RemoteDesktopManager.Business.TeamViewerConnection teamViewerConnection)
		{
			this.teamViewerConnection = teamViewerConnection;
		}

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local first means a handler removed between the check and
			// the call cannot cause a null invocation.
			var evt = this.PropertyChanged;
			if (evt != null)
				evt(this, new PropertyChangedEventArgs(name));
		}

		#endregion

		[Export("iD")]
		public string ID
		{
			get
			{
				// A missing connection yields null, but a missing ID yields an empty string, so
				// bound controls get text.
				if (this.teamViewerConnection == null)
				{
					return null;
				}
				if (this.teamViewerConnection.ID == null)
				{
					return string.Empty;
				}
				else
				{
                    return this.teamViewerConnection.ID;
				}
			}
			set
			{
				// Setting an equal value returns without any notification.
				if (this.teamViewerConnection.ID != value)
				{
					// The key-value key "iD" must match the Export name, while PropertyChanged
					// uses the C# name "ID".
					this.WillChangeValue("iD");
					this.teamViewerConnection.ID = value;
					this.DidChangeValue("iD");
					this.OnPropertyChanged("ID");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				if (this.teamViewerConnection == null)
				{
					return null;
				}
				if (this.teamViewerConnection.Password == null)
				{
					return string.Empty;
				}
				else
				{
                    return this.teamViewerConnection.Password;
				}
			}
			set
			{
				if (this.teamViewerConnection.Password != value)
				{
					this.WillChangeValue("password");
					this.teamViewerConnection.Password = value;
					this.DidChangeValue("password");
					this.OnPropertyChanged("Password");
				}
			}
		}

		[Export("promptForPassword")]
		public bool PromptForPassword
		{
			get
			{
				if (this.teamViewerConnection == null)
				{
					return false;
				}
				return this.teamViewerConnection.PromptForPassword;
			}
			set
			{
				if (this.teamViewerConnection.PromptForPassword != value)
				{
					this.WillChangeValue("promptForPassword");
					this.teamViewerConnection.PromptForPassword = value;
					this.DidChangeValue("promptForPassword");
					this.OnPropertyChanged("PromptForPassword");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				if (this.teamViewerConnection == null)
				{
					return null;
				}
				if (this.teamViewerConnection.SafePassword == null)
				{
					return string.Empty;
				}
				else
				{
					return this.teamViewerConnection.SafePassword;
				}
			}
			set
			{
				if (this.teamViewerConnection.SafePassword != value)
				{
					this.WillChangeValue("safePassword");
					this.teamViewerConnection.SafePassword = value;
					this.DidChangeValue("safePassword");
					this.OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export("waitTime")]
		public int WaitTime
		{
			get
			{
				if (this.teamViewerConnection == null)
				{
					return 0;
				}
				return this.teamViewerConnection.WaitTime;
			}
			set
			{
				if (this.teamViewerConnection.WaitTime != value)
				{
					this.WillChangeValue("waitTime");
					this.teamViewerConnection.WaitTime = value;
					this.DidChangeValue("waitTime");
					this.OnPropertyChanged("WaitTime");
				}
			}
		}

		/// <summary>
		/// This list is empty, so the check below never returns false here; keys added to it would
		/// opt out of automatic notification.
		/// </summary>
		static readonly string[] NotAutomaticallyNotifiedNamesByKey = new string[] {
		};

		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (NotAutomaticallyNotifiedNamesByKey != null)
			{
				if (System.Linq.Enumerable.Contains(NotAutomaticallyNotifiedNamesByKey, key))
				{
					return false;
				}
			}
			// These keys opt out because their setters send their own Will/DidChangeValue calls,
			// so observers are notified only by those calls.
			if (key == "iD" || key == "password" || key == "promptForPassword" || key == "safePassword" || key == "waitTime" || key == "connectionType")
			{
				return false;
			}

			return true;
		}

		NSArray __connectionType_CustomValues;

		[Export("connectionType")]
		public CustomEnumValueModel ConnectionType
		{
			get
			{
				// Built once on first read: every enum value is wrapped in a CustomEnumValueModel
				// and cached in the field.
				__connectionType_CustomValues ??= NSArray.FromNSObjects(UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.TeamViewerConnectionType>().ToManagedArray<EnumValueModel>().Select(m => new CustomEnumValueModel(m)).ToArray());
				// Picks the entry whose Value equals the stored enum's integer, or null if none
				// matches.
				return __connectionType_CustomValues.ToManagedArray<CustomEnumValueModel>().FirstOrDefault(m => m.Value == (int)this.teamViewerConnection.ConnectionType);
			}
			set
			{
				// Unlike the other setters, this one notifies even when the value is unchanged and
				// raises no PropertyChanged.
				this.WillChangeValue("connectionType");
				// A null value or an undefined integer, such as 99, is stored as enum value 0.
				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.TeamViewerConnectionType), value.Value))
				{
					this.teamViewerConnection.ConnectionType = (Daldevel.RemoteDesktopManager.TeamViewerConnectionType)0;
				}
				else
				{
					this.teamViewerConnection.ConnectionType = (Daldevel.RemoteDesktopManager.TeamViewerConnectionType)value.Value;
				}
				this.DidChangeValue("connectionType");
			}
		}
	}
}
