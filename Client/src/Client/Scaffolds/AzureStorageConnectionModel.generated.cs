/*
 * Exposes the fields of a business AzureStorageConnection object to Cocoa key-value coding through
 * Export-ed properties, so native bindings can read and edit them. Each getter reads the wrapped
 * object, and each setter writes through to it. Every setter brackets its write with
 * WillChangeValue and DidChangeValue, then raises the .NET PropertyChanged event.
 * AutomaticallyNotifiesObserversForKey opts every exported key out of automatic notification,
 * because the setters send their notifications by hand.
 */
#pragma warning disable 1591

namespace Client.Scaffolds
{
	[Foundation.Register("AzureStorageConnectionModel")]
	public class AzureStorageConnectionModel : Foundation.NSObject
	{
		/// <summary>
		/// Backing object that every property reads and writes; after construction nothing
		/// reassigns it, so edits made through this model land directly on it.
		/// </summary>
		private Daldevel.RemoteDesktopManager.Business.AzureStorageConnection azureStorageConnection;

		/// <summary>
		/// Used when the Objective-C runtime creates the instance from a native handle; a fresh
		/// empty connection gives the setters, which do no null check, an object to write into.
		/// </summary>
		public AzureStorageConnectionModel (System.IntPtr handle) : base (handle)
		{
			azureStorageConnection = new Daldevel.RemoteDesktopManager.Business.AzureStorageConnection();
		}

		/// <summary>
		/// Wraps the caller's connection as given, so edits show up in that object; with null,
		/// getters return null or false, and setters need a non-null object.
		/// </summary>
		public AzureStorageConnectionModel(Daldevel.RemoteDesktopManager.Business.AzureStorageConnection azureStorageConnection)
		{
			this.azureStorageConnection = azureStorageConnection;
		}
		
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// The delegate is copied to a local before the null check, so a subscriber removed between
		/// the check and the call cannot leave a null to invoke.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		[Foundation.Export("accountName")]
		public string AccountName
		{
			get
			{
				// Two null cases differ: no wrapped object yields null, while a wrapped object
				// with a null value yields an empty string, and the other string getters follow
				// the same pattern.
				if (azureStorageConnection == null)
					return default(string);
				
				if (azureStorageConnection.AccountName == null)
					return string.Empty;

				return azureStorageConnection.AccountName;
			}
			set
			{
				// The setter compares against the raw stored value, not the getter's output: with
				// a stored null, writing an empty string still counts as a change, so it is stored
				// and notified.
				if (azureStorageConnection.AccountName != value)
				{
					// Will must precede the assignment and Did follow it, so key-value observers
					// see the old and then the new value; PropertyChanged comes last, for .NET
					// listeners.
					WillChangeValue("accountName");		
					azureStorageConnection.AccountName = value;
					DidChangeValue("accountName");
					OnPropertyChanged("AccountName");
				}
			}
		}

		[Foundation.Export("accountSharedKey")]
		public string AccountSharedKey
		{
			get
			{
				if (azureStorageConnection == null)
					return default(string);
				
				if (azureStorageConnection.AccountSharedKey == null)
					return string.Empty;

				return azureStorageConnection.AccountSharedKey;
			}
			set
			{
				if (azureStorageConnection.AccountSharedKey != value)
				{
					WillChangeValue("accountSharedKey");		
					azureStorageConnection.AccountSharedKey = value;
					DidChangeValue("accountSharedKey");
					OnPropertyChanged("AccountSharedKey");
				}
			}
		}

		[Foundation.Export("container")]
		public string Container
		{
			get
			{
				if (azureStorageConnection == null)
					return default(string);
				
				if (azureStorageConnection.Container == null)
					return string.Empty;

				return azureStorageConnection.Container;
			}
			set
			{
				if (azureStorageConnection.Container != value)
				{
					WillChangeValue("container");		
					azureStorageConnection.Container = value;
					DidChangeValue("container");
					OnPropertyChanged("Container");
				}
			}
		}

		[Foundation.Export("forceNodeRefresh")]
		public bool ForceNodeRefresh
		{
			get
			{
				// Bool properties have no empty-string case; a missing wrapped object reads as
				// false.
				if (azureStorageConnection == null)
					return default(bool);
				
				return azureStorageConnection.ForceNodeRefresh;
			}
			set
			{
				if (azureStorageConnection.ForceNodeRefresh != value)
				{
					WillChangeValue("forceNodeRefresh");		
					azureStorageConnection.ForceNodeRefresh = value;
					DidChangeValue("forceNodeRefresh");
					OnPropertyChanged("ForceNodeRefresh");
				}
			}
		}

		[Foundation.Export("localPath")]
		public string LocalPath
		{
			get
			{
				if (azureStorageConnection == null)
					return default(string);
				
				if (azureStorageConnection.LocalPath == null)
					return string.Empty;

				return azureStorageConnection.LocalPath;
			}
			set
			{
				if (azureStorageConnection.LocalPath != value)
				{
					WillChangeValue("localPath");		
					azureStorageConnection.LocalPath = value;
					DidChangeValue("localPath");
					OnPropertyChanged("LocalPath");
				}
			}
		}

		[Foundation.Export("safeAccountSharedKey")]
		public string SafeAccountSharedKey
		{
			get
			{
				if (azureStorageConnection == null)
					return default(string);
				
				if (azureStorageConnection.SafeAccountSharedKey == null)
					return string.Empty;

				return azureStorageConnection.SafeAccountSharedKey;
			}
			set
			{
				if (azureStorageConnection.SafeAccountSharedKey != value)
				{
					WillChangeValue("safeAccountSharedKey");		
					azureStorageConnection.SafeAccountSharedKey = value;
					DidChangeValue("safeAccountSharedKey");
					OnPropertyChanged("SafeAccountSharedKey");
				}
			}
		}

		[Foundation.Export("showFilesInTreeView")]
		public bool ShowFilesInTreeView
		{
			get
			{
				if (azureStorageConnection == null)
					return default(bool);
				
				return azureStorageConnection.ShowFilesInTreeView;
			}
			set
			{
				if (azureStorageConnection.ShowFilesInTreeView != value)
				{
					WillChangeValue("showFilesInTreeView");		
					azureStorageConnection.ShowFilesInTreeView = value;
					DidChangeValue("showFilesInTreeView");
					OnPropertyChanged("ShowFilesInTreeView");
				}
			}
		}

		[Foundation.Export("showLocalFiles")]
		public bool ShowLocalFiles
		{
			get
			{
				if (azureStorageConnection == null)
					return default(bool);
				
				return azureStorageConnection.ShowLocalFiles;
			}
			set
			{
				if (azureStorageConnection.ShowLocalFiles != value)
				{
					WillChangeValue("showLocalFiles");		
					azureStorageConnection.ShowLocalFiles = value;
					DidChangeValue("showLocalFiles");
					OnPropertyChanged("ShowLocalFiles");
				}
			}
		}

		[Foundation.Export("useDevelopmentStorage")]
		public bool UseDevelopmentStorage
		{
			get
			{
				if (azureStorageConnection == null)
					return default(bool);
				
				return azureStorageConnection.UseDevelopmentStorage;
			}
			set
			{
				if (azureStorageConnection.UseDevelopmentStorage != value)
				{
					WillChangeValue("useDevelopmentStorage");		
					azureStorageConnection.UseDevelopmentStorage = value;
					DidChangeValue("useDevelopmentStorage");
					OnPropertyChanged("UseDevelopmentStorage");
				}
			}
		}

		[Foundation.Export("useSSL")]
		public bool UseSSL
		{
			get
			{
				if (azureStorageConnection == null)
					return default(bool);
				
				return azureStorageConnection.UseSSL;
			}
			set
			{
				if (azureStorageConnection.UseSSL != value)
				{
					WillChangeValue("useSSL");		
					azureStorageConnection.UseSSL = value;
					DidChangeValue("useSSL");
					OnPropertyChanged("UseSSL");
				}
			}
		}
		/// <summary>
		/// Extra keys to opt out of automatic notification; when the array is set, any key in it
		/// also returns false below.
		/// </summary>
		static readonly string[] automaticalKeys;

		[Foundation.Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			if (automaticalKeys != null && System.Linq.Enumerable.Contains (automaticalKeys, key))
				return false;
			
			// Each exported key returns false because its setter already calls WillChangeValue and
			// DidChangeValue itself, so observers hear of changes only through those calls; any
			// other key keeps the default of true.
			switch (key)
			{
				case "accountName":
				case "accountSharedKey":
				case "container":
				case "forceNodeRefresh":
				case "localPath":
				case "safeAccountSharedKey":
				case "showFilesInTreeView":
				case "showLocalFiles":
				case "useDevelopmentStorage":
				case "useSSL":
					return false;
			}
			return true;
		}
	}
}
#pragma warning restore 1591
