/*
 * Wraps a TemplateConnection so its settings can be bound through Foundation key-value coding
 * under the exported lower-case keys. Each setter writes through to the wrapped object only when
 * the value differs, brackets the write with WillChangeValue/DidChangeValue, and then raises the
 * .NET PropertyChanged event with the C# property name. Automatic KVO notification is turned off
 * for these keys so observers are told only by the manual calls. Port source selection maps an
 * enum value model onto the wrapped PortSource.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;

namespace Client.Scaffolds
{
	public class TemplateConnectionModel : NSObject
	{
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local keeps a subscriber that unsubscribes between the
			// null check and the call from causing a null invocation.
			var handler = PropertyChanged;

			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
		
		TemplateConnection templateConnection;

		/// <summary>
		/// Used when the native side creates the instance; it starts from a new TemplateConnection
		/// instead of a supplied one.
		/// </summary>
		public TemplateConnectionModel(IntPtr handle) : base(handle) {
			templateConnection = new TemplateConnection();
		}

		public TemplateConnectionModel(TemplateConnection templateConnection)
		{
			this.templateConnection = templateConnection;
		}

		[Export("description")]
		public string TemplateConnectionDescription
		{
			get
			{
				// A null wrapped object yields null, while a null Description yields an empty
				// string, so callers can tell the two apart.
				if (this.templateConnection == null)
					return null;
				else
					return this.templateConnection.Description ?? string.Empty;
			}
			set
			{
				if (this.templateConnection.Description != value)
				{
					// The manual Will/Did pair is needed because automatic notification for this
					// key is turned off further down.
					this.WillChangeValue("description");
					this.templateConnection.Description = value;
					this.DidChangeValue("description");
					// PropertyChanged uses the C# property name, while KVO uses the exported key.
					this.OnPropertyChanged("TemplateConnectionDescription");
				}
			}
		}

		[Export("folder")]
		public string Folder
		{
			get
			{
				if (this.templateConnection == null)
					return null;
				else
					return this.templateConnection.Folder ?? string.Empty;
			}
			set
			{
				if (this.templateConnection.Folder != value)
				{
					this.WillChangeValue("folder");
					this.templateConnection.Folder = value;
					this.DidChangeValue("folder");
					this.OnPropertyChanged("Folder");
				}
			}
		}

		[Export("isEmpty")]
		public bool IsEmpty
		{
			get
			{
				// Boolean getters report false when there is no wrapped object.
				if (this.templateConnection == null)
					return false;
				else
					return this.templateConnection.IsEmpty;
			}
		}

		[Export("keepTemplateNameOnUse")]
		public bool KeepTemplateNameOnUse
		{
			get
			{
				if (this.templateConnection == null)
					return false;
				else
					return this.templateConnection.KeepTemplateNameOnUse;
			}
			set
			{
				if (this.templateConnection.KeepTemplateNameOnUse != value)
				{
					this.WillChangeValue("keepTemplateNameOnUse");
					this.templateConnection.KeepTemplateNameOnUse = value;
					this.DidChangeValue("keepTemplateNameOnUse");
					this.OnPropertyChanged("KeepTemplateNameOnUse");
				}
			}
		}

		[Export("useCredentialsFromTemplate")]
		public bool UseCredentialsFromTemplate
		{
			get
			{
				if (this.templateConnection == null)
					return false;
				else
					return this.templateConnection.UseCredentialsFromTemplate;
			}
			set
			{
				if (this.templateConnection.UseCredentialsFromTemplate != value)
				{
					this.WillChangeValue("useCredentialsFromTemplate");
					this.templateConnection.UseCredentialsFromTemplate = value;
					this.DidChangeValue("useCredentialsFromTemplate");
					this.OnPropertyChanged("UseCredentialsFromTemplate");
				}
			}
		}

		[Export("useInAdd")]
		public bool UseInAdd
		{
			get
			{
				if (this.templateConnection == null)
					return false;
				else
					return this.templateConnection.UseInAdd;
			}
			set
			{
				if (this.templateConnection.UseInAdd != value)
				{
					this.WillChangeValue("useInAdd");
					this.templateConnection.UseInAdd = value;
					this.DidChangeValue("useInAdd");
					this.OnPropertyChanged("UseInAdd");
				}
			}
		}

		[Export("useInHostEntry")]
		public bool UseInHostEntry
		{
			get
			{
				if (this.templateConnection == null)
					return false;
				else
					return this.templateConnection.UseInHostEntry;
			}
			set
			{
				if (this.templateConnection.UseInHostEntry != value)
				{
					this.WillChangeValue("useInHostEntry");
					this.templateConnection.UseInHostEntry = value;
					this.DidChangeValue("useInHostEntry");
					this.OnPropertyChanged("UseInHostEntry");
				}
			}
		}

		[Export("useInQuickConnect")]
		public bool UseInQuickConnect
		{
			get
			{
				if (this.templateConnection == null)
					return false;
				else
					return this.templateConnection.UseInQuickConnect;
			}
			set
			{
				if (this.templateConnection.UseInQuickConnect != value)
				{
					this.WillChangeValue("useInQuickConnect");
					this.templateConnection.UseInQuickConnect = value;
					this.DidChangeValue("useInQuickConnect");
					this.OnPropertyChanged("UseInQuickConnect");
				}
			}
		}

		[Export("useInSessionTool")]
		public bool UseInSessionTool
		{
			get
			{
				if (this.templateConnection == null)
					return false;
				else
					return this.templateConnection.UseInSessionTool;
			}
			set
			{
				if (this.templateConnection.UseInSessionTool != value)
				{
					this.WillChangeValue("useInSessionTool");
					this.templateConnection.UseInSessionTool = value;
					this.DidChangeValue("useInSessionTool");
					this.OnPropertyChanged("UseInSessionTool");
				}
			}
		}

		static readonly string[] KeyNames;

		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// When KeyNames is null this check is skipped and only the switch decides.
			if (KeyNames != null && KeyNames.Contains(key))
				return false;

			// Each key whose setter sends its own Will/Did notifications returns false here; with
			// automatic notification left on, observers would be notified twice per change.
			switch (key)
			{
				case "description":
				case "folder":
				case "keepTemplateNameOnUse":
				case "useCredentialsFromTemplate":
				case "useInAdd":
				case "useInHostEntry":
				case "useInQuickConnect":
				case "useInSessionTool":
				case "selectedPortSource":
					return false;

				default:
					// Keys not listed, such as availablePortSources, keep the default automatic
					// behaviour.
					return true;
			}
		}

		#region Port Source

		/// <summary>
		/// Cached after the first read, so the enum list is built once per instance.
		/// </summary>
		NSArray availablePortSources;

		[Export("availablePortSources")]
		public NSArray AvailablePortSources
		{
			get
			{
				if (this.availablePortSources == null)
					this.availablePortSources = UIHelper.GetEnumValues<TemplatePortSource>(null);

				return this.availablePortSources;
			}
		}

		[Export("selectedPortSource")]
		EnumValueModel SelectedPortSource
		{
			// This setter notifies even when the value is unchanged and does not raise
			// PropertyChanged.
			set
			{
				this.WillChangeValue("selectedPortSource");
				
				// A null model or an integer that is not a defined TemplatePortSource member falls
				// back to the enum's default, so PortSource always holds a defined-or-default
				// value.
				if (value == null || !Enum.IsDefined(typeof(TemplatePortSource), value.Value))
				{
					this.templateConnection.PortSource = default(TemplatePortSource);
				}
				else
				{
					this.templateConnection.PortSource = (TemplatePortSource)value.Value;
				}
				
				this.DidChangeValue("selectedPortSource");
			}
		}

		bool IsPortSourceEquals(EnumValueModel arg)
		{
			// Compares the model's integer against the current PortSource converted to int, so it
			// matches exactly the entry for the stored port source.
			return arg.Value == (int)this.templateConnection.PortSource;
		}

		#endregion
	}
}
