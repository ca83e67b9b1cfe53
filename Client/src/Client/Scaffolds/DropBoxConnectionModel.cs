/*
 * Adapts a business connection object to Cocoa key-value coding so that AppKit bindings can read
 * and edit it. Each exported property reads from and writes to the single wrapped connection. Each
 * setter raises Cocoa key-value observing notifications by hand and then a .NET PropertyChanged
 * event. The static override turns off automatic observing notifications for every exported key,
 * so a change is reported only by those manual calls.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Foundation;
using AppKit;

namespace Client.Scaffolds
{
	public class DropBoxConnectionModel : NSObject
	{
		/// <summary>
		/// Raised after the new value is stored, with the C# property name (for example "Email"),
		/// while Cocoa observers get the camel-case export key ("email").
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged ;
 		protected void OnPropertyChanged(string name) { 
  			// With no subscribers the call does nothing.
  			if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(name)); 
			} 
		}
		
		/// <summary>
		/// Every exported property reads and writes this one object, and it is the only state the
		/// model holds.
		/// </summary>
		private Daldevel.RemoteDesktopManager.Business.DropBoxConnection _dropBoxConnection;
		
		
		/// <summary>
		/// Constructor used when the native side creates the object from a handle; it starts with a
		/// new, empty connection.
		/// </summary>
		public DropBoxConnectionModel(IntPtr handle) : base (handle)
        {
            _dropBoxConnection = new Daldevel.RemoteDesktopManager.Business.DropBoxConnection ();
        }
        
        /// <summary>
        /// Keeps the instance it is given, so edits made through bindings change the caller's
        /// connection object directly.
        /// </summary>
        public DropBoxConnectionModel (Daldevel.RemoteDesktopManager.Business.DropBoxConnection dropBoxConnection)
        {
            _dropBoxConnection = dropBoxConnection;
        }
		
		[Export("defaultDirectory")]
		public string DefaultDirectory
		{
			get
			{
				// With no wrapped connection the getter returns null, but a wrapped connection
				// whose field is null yields "" instead, so bound text fields show an empty value.
				if (_dropBoxConnection == null)
					return null;
				return _dropBoxConnection.DefaultDirectory ?? string.Empty ;
			}
			set
			{
				// Assigning a value equal to the current one (strings are compared by content)
				// raises no notifications.
				if (_dropBoxConnection.DefaultDirectory != value) {
			   		// The order matters: WillChangeValue must run before the assignment and
			   		// DidChangeValue after it, so that observers see the old value and then the
			   		// new one.
			   		WillChangeValue ("defaultDirectory");
			   		_dropBoxConnection.DefaultDirectory = value;
			   		DidChangeValue ("defaultDirectory");
				 	OnPropertyChanged ("DefaultDirectory");
					}
			}
		}
		
		[Export("email")]
		public string Email
		{
			get
			{
				if (_dropBoxConnection == null)
					return null;
				return _dropBoxConnection.Email ?? string.Empty ;
			}
			set
			{
				if (_dropBoxConnection.Email != value) {
			   		WillChangeValue ("email");
			   		_dropBoxConnection.Email = value;
			   		DidChangeValue ("email");
				 	OnPropertyChanged ("Email");
					}
			}
		}
		
		[Export("forceSsl3")]
		public bool ForceSsl3
		{
			get
			{
				// Boolean getters report false when there is no wrapped connection.
				if (_dropBoxConnection == null)
					return false;
				return _dropBoxConnection.ForceSsl3;
			}
			set
			{
				if (_dropBoxConnection.ForceSsl3 != value) {
			   		WillChangeValue ("forceSsl3");
			   		_dropBoxConnection.ForceSsl3 = value;
			   		DidChangeValue ("forceSsl3");
				 	OnPropertyChanged ("ForceSsl3");
					}
			}
		}
		
		[Export("localPath")]
		public string LocalPath
		{
			get
			{
				if (_dropBoxConnection == null)
					return null;
				return _dropBoxConnection.LocalPath ?? string.Empty ;
			}
			set
			{
				if (_dropBoxConnection.LocalPath != value) {
			   		WillChangeValue ("localPath");
			   		_dropBoxConnection.LocalPath = value;
			   		DidChangeValue ("localPath");
				 	OnPropertyChanged ("LocalPath");
					}
			}
		}
		
		[Export("manualAuthentication")]
		public bool ManualAuthentication
		{
			get
			{
				if (_dropBoxConnection == null)
					return false;
				return _dropBoxConnection.ManualAuthentication;
			}
			set
			{
				if (_dropBoxConnection.ManualAuthentication != value) {
			   		WillChangeValue ("manualAuthentication");
			   		_dropBoxConnection.ManualAuthentication = value;
			   		DidChangeValue ("manualAuthentication");
				 	OnPropertyChanged ("ManualAuthentication");
					}
			}
		}
		
		/// <summary>
		/// Same pattern as the other string properties: null from the connection is shown as "" and
		/// nothing is raised on an unchanged value.
		/// </summary>
		[Export("safeUserSecret")]
		public string SafeUserSecret
		{
			get
			{
				if (_dropBoxConnection == null)
					return null;
				return _dropBoxConnection.SafeUserSecret ?? string.Empty ;
			}
			set
			{
				if (_dropBoxConnection.SafeUserSecret != value) {
			   		WillChangeValue ("safeUserSecret");
			   		_dropBoxConnection.SafeUserSecret = value;
			   		DidChangeValue ("safeUserSecret");
				 	OnPropertyChanged ("SafeUserSecret");
					}
			}
		}
		
		[Export("safeUserToken")]
		public string SafeUserToken
		{
			get
			{
				if (_dropBoxConnection == null)
					return null;
				return _dropBoxConnection.SafeUserToken ?? string.Empty ;
			}
			set
			{
				if (_dropBoxConnection.SafeUserToken != value) {
			   		WillChangeValue ("safeUserToken");
			   		_dropBoxConnection.SafeUserToken = value;
			   		DidChangeValue ("safeUserToken");
				 	OnPropertyChanged ("SafeUserToken");
					}
			}
		}
		
		[Export("showFilesInTreeView")]
		public bool ShowFilesInTreeView
		{
			get
			{
				if (_dropBoxConnection == null)
					return false;
				return _dropBoxConnection.ShowFilesInTreeView;
			}
			set
			{
				if (_dropBoxConnection.ShowFilesInTreeView != value) {
			   		WillChangeValue ("showFilesInTreeView");
			   		_dropBoxConnection.ShowFilesInTreeView = value;
			   		DidChangeValue ("showFilesInTreeView");
				 	OnPropertyChanged ("ShowFilesInTreeView");
					}
			}
		}
		
		[Export("showLocalFiles")]
		public bool ShowLocalFiles
		{
			get
			{
				if (_dropBoxConnection == null)
					return false;
				return _dropBoxConnection.ShowLocalFiles;
			}
			set
			{
				if (_dropBoxConnection.ShowLocalFiles != value) {
			   		WillChangeValue ("showLocalFiles");
			   		_dropBoxConnection.ShowLocalFiles = value;
			   		DidChangeValue ("showLocalFiles");
				 	OnPropertyChanged ("ShowLocalFiles");
					}
			}
		}
		
		[Export("useCurrentDropBoxSession")]
		public bool UseCurrentDropBoxSession
		{
			get
			{
				if (_dropBoxConnection == null)
					return false;
				return _dropBoxConnection.UseCurrentDropBoxSession;
			}
			set
			{
				if (_dropBoxConnection.UseCurrentDropBoxSession != value) {
			   		WillChangeValue ("useCurrentDropBoxSession");
			   		_dropBoxConnection.UseCurrentDropBoxSession = value;
			   		DidChangeValue ("useCurrentDropBoxSession");
				 	OnPropertyChanged ("UseCurrentDropBoxSession");
					}
			}
		}
		
		/// <summary>
		/// Follows the same pattern as the other Boolean properties: it defaults to false without a
		/// wrapped connection and notifies only when the value changes.
		/// </summary>
		[Export("useExpect100Continue")]
		public bool UseExpect100Continue
		{
			get
			{
				if (_dropBoxConnection == null)
					return false;
				return _dropBoxConnection.UseExpect100Continue;
			}
			set
			{
				if (_dropBoxConnection.UseExpect100Continue != value) {
			   		WillChangeValue ("useExpect100Continue");
			   		_dropBoxConnection.UseExpect100Continue = value;
			   		DidChangeValue ("useExpect100Continue");
				 	OnPropertyChanged ("UseExpect100Continue");
					}
			}
		}
		
		[Export("userSecret")]
		public string UserSecret
		{
			get
			{
				if (_dropBoxConnection == null)
					return null;
				return _dropBoxConnection.UserSecret ?? string.Empty ;
			}
			set
			{
				if (_dropBoxConnection.UserSecret != value) {
			   		WillChangeValue ("userSecret");
			   		_dropBoxConnection.UserSecret = value;
			   		DidChangeValue ("userSecret");
				 	OnPropertyChanged ("UserSecret");
					}
			}
		}
		
		[Export("userToken")]
		public string UserToken
		{
			get
			{
				if (_dropBoxConnection == null)
					return null;
				return _dropBoxConnection.UserToken ?? string.Empty ;
			}
			set
			{
				if (_dropBoxConnection.UserToken != value) {
			   		WillChangeValue ("userToken");
			   		_dropBoxConnection.UserToken = value;
			   		DidChangeValue ("userToken");
				 	OnPropertyChanged ("UserToken");
					}
			}
		}
		
		static readonly string[] _propertiesAutomaticallyNotifyingObservers ;
		
		/// <summary>
		/// Cocoa calls this once for each observed key. Returning false stops the runtime from
		/// adding its own notifications around the setter, so the manual Will/Did pair in each
		/// setter is the only report. If it returned true for these keys, observers could receive
		/// every change twice.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
		if(_propertiesAutomaticallyNotifyingObservers != null)
 			if (_propertiesAutomaticallyNotifyingObservers.Contains(key))
 				return false;
			// This list must match the Export names above exactly. A new exported property that
			// calls WillChangeValue/DidChangeValue must also be added here. Otherwise it falls to
			// the default branch and may get duplicate notifications.
			switch (key)
            {
                case "defaultDirectory":
                case "email":
                case "forceSsl3":
                case "localPath":
                case "manualAuthentication":
                case "safeUserSecret":
                case "safeUserToken":
                case "showFilesInTreeView":
                case "showLocalFiles":
                case "useCurrentDropBoxSession":
                case "useExpect100Continue":
                case "userSecret":
                case "userToken":
                    return false;
                // Keys not listed here, such as ones the base class handles, keep automatic
                // notification.
                default:
                    return true;
            }
		}
	}
}
