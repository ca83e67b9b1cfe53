/*
 * Wraps a RemoteService record so Cocoa bindings and .NET listeners can both observe its fields.
 * Each exported property reads straight through to the wrapped object. When a property is written
 * with a different value, it updates the wrapped object between WillChangeValue and DidChangeValue
 * and then raises PropertyChanged. Automatic key-value notifications are switched off for every
 * exported key, so the setters' manual calls are the only change signals Cocoa observers receive.
 * String getters turn a missing field into an empty string and a missing wrapped object into null,
 * while numeric getters give 0 in that case.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
    /// <summary>
    /// The wrapped RemoteService is the only state this object keeps; it holds no copy of the field
    /// values, so every getter reflects the wrapped object's current fields.
    /// </summary>
    public class RemoteServiceModel : NSObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after the Cocoa notifications and carries the .NET property name. That name
        /// differs from the exported key in case (AcceptPause against acceptPause) and, for
        /// RemoteServiceDescription, in spelling.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke means that with no subscribers a setter still completes, and
        /// only the Cocoa notifications go out.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

		/// <summary>
		/// Set once by a constructor and never replaced. Getters check it for null but setters
		/// dereference it directly, so a model built around a null service can be read, while
		/// writes need a non-null service.
		/// </summary>
		RemoteService remoteService;

		/// <summary>
		/// Used when the native runtime creates the managed object from a handle; it gets a newly
		/// constructed RemoteService so the setters have an object to write to.
		/// </summary>
		public RemoteServiceModel(IntPtr handle) : base(handle)
        {
            remoteService = new RemoteService();
        }

        /// <summary>
        /// Wraps an existing service by reference, so edits made through this model change the
        /// caller's object and the caller sees them; no null check is made here.
        /// </summary>
        public RemoteServiceModel(RemoteService remoteService)
        {
            this.remoteService = remoteService;
        }

		/// <summary>
		/// Exposes the wrapped object itself. Changes made directly on it skip WillChangeValue,
		/// DidChangeValue and PropertyChanged, so bound views will not refresh; go through the
		/// model's setters to keep observers current.
		/// </summary>
		public RemoteService RemoteService
		{
            get
            {
                return remoteService;
            }
		}

		/// <summary>
		/// Same pattern as every string property below: Cocoa reads and writes it through the
		/// exported key, and the getter coalesces a null field to an empty string.
		/// </summary>
		[Export("acceptPause")]
		public string AcceptPause
		{
            get
            {
                if (remoteService != null)
                    return remoteService.AcceptPause ?? string.Empty;
                // Null here means there is no wrapped object at all, as opposed to the empty
                // string returned for a wrapped object whose field is unset, so bindings can tell
                // the two cases apart.
                return null; 
            }
			set
            {
                // Compares with the raw field, not the coalesced getter value. If the field is
                // null and the view writes an empty string, null != "" holds, so the field becomes
                // "" and observers are notified even though the getter returned "" before and
                // after.
                if (this.remoteService.AcceptPause != value)
                {
                    // Will must come before the assignment and Did after it, so KVO observers
                    // asking for the old value get the value from before the change; swapping them
                    // would report the new value as the old one.
                    WillChangeValue("acceptPause");
                    this.remoteService.AcceptPause = value;
                    DidChangeValue("acceptPause");
                    // Raised last, once the field already holds the new value, so .NET handlers
                    // that read the property back see the update.
                    OnPropertyChanged("AcceptPause");
                }
            }
		}

		[Export("acceptStop")]
		public string AcceptStop
		{
            get
            {
                if (remoteService != null)
                    return remoteService.AcceptStop ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.AcceptStop != value)
                {
                    WillChangeValue("acceptStop");
                    this.remoteService.AcceptStop = value;
                    DidChangeValue("acceptStop");
                    OnPropertyChanged("AcceptStop");
                }
            }
		}

		[Export("caption")]
		public string Caption
		{
            get
            {
                if (remoteService != null)
                    return remoteService.Caption ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.Caption != value)
                {
                    WillChangeValue("caption");
                    this.remoteService.Caption = value;
                    DidChangeValue("caption");
                    OnPropertyChanged("Caption");
                }
            }
		}

		/// <summary>
		/// Numeric properties follow the same pattern, but a missing wrapped object reads as 0,
		/// which a caller cannot tell apart from a stored 0.
		/// </summary>
		[Export("checkPoint")]
		public UInt32 CheckPoint
		{
            get
            {
                if (remoteService != null)
                    return remoteService.CheckPoint; 
                return 0; 
            }
			set
            {
                // Plain integer comparison: writing 5 over 5 does nothing, while writing 5 over 4
                // stores the value and notifies once through each channel.
                if (this.remoteService.CheckPoint != value)
                {
                    WillChangeValue("checkPoint");
                    this.remoteService.CheckPoint = value;
                    DidChangeValue("checkPoint");
                    OnPropertyChanged("CheckPoint");
                }
            }
		}

		[Export("creationClassName")]
		public string CreationClassName
		{
            get
            {
                if (remoteService != null)
                    return remoteService.CreationClassName ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.CreationClassName != value)
                {
                    WillChangeValue("creationClassName");
                    this.remoteService.CreationClassName = value;
                    DidChangeValue("creationClassName");
                    OnPropertyChanged("CreationClassName");
                }
            }
		}

		/// <summary>
		/// Exported under the key description but named RemoteServiceDescription in .NET. Cocoa
		/// bindings must use description, while PropertyChanged handlers must match
		/// RemoteServiceDescription.
		/// </summary>
		[Export("description")]
		public string RemoteServiceDescription
		{
            get
            {
                if (remoteService != null)
                    return remoteService.Description ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.Description != value)
                {
                    WillChangeValue("description");
                    this.remoteService.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged("RemoteServiceDescription");
                }
            }
		}

		[Export("desktopInteract")]
		public string DesktopInteract
		{
            get
            {
                if (remoteService != null)
                    return remoteService.DesktopInteract ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.DesktopInteract != value)
                {
                    WillChangeValue("desktopInteract");
                    this.remoteService.DesktopInteract = value;
                    DidChangeValue("desktopInteract");
                    OnPropertyChanged("DesktopInteract");
                }
            }
		}

		[Export("displayName")]
		public string DisplayName
		{
            get
            {
                if (remoteService != null)
                    return remoteService.DisplayName ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.DisplayName != value)
                {
                    WillChangeValue("displayName");
                    this.remoteService.DisplayName = value;
                    DidChangeValue("displayName");
                    OnPropertyChanged("DisplayName");
                }
            }
		}

		[Export("errorControl")]
		public string ErrorControl
		{
            get
            {
                if (remoteService != null)
                    return remoteService.ErrorControl ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.ErrorControl != value)
                {
                    WillChangeValue("errorControl");
                    this.remoteService.ErrorControl = value;
                    DidChangeValue("errorControl");
                    OnPropertyChanged("ErrorControl");
                }
            }
		}

		[Export("exitCode")]
		public UInt32 ExitCode
		{
            get
            {
                if (remoteService != null)
                    return remoteService.ExitCode; 
                return 0; 
            }
			set
            {
                if (this.remoteService.ExitCode != value)
                {
                    WillChangeValue("exitCode");
                    this.remoteService.ExitCode = value;
                    DidChangeValue("exitCode");
                    OnPropertyChanged("ExitCode");
                }
            }
		}

		/// <summary>
		/// Kept as text; the getter passes it through unparsed, so any formatting or date handling
		/// is left to the view or the wrapped object.
		/// </summary>
		[Export("installDate")]
		public string InstallDate
		{
            get
            {
                if (remoteService != null)
                    return remoteService.InstallDate ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.InstallDate != value)
                {
                    WillChangeValue("installDate");
                    this.remoteService.InstallDate = value;
                    DidChangeValue("installDate");
                    OnPropertyChanged("InstallDate");
                }
            }
		}

		/// <summary>
		/// The key name is one of the 25 entries in AutomaticallyNotifiesObserversForKey. A new
		/// exported property needs its key added there too, or Cocoa may send a second, automatic
		/// notification for key-value writes.
		/// </summary>
		[Export("name")]
		public string Name
		{
            get
            {
                if (remoteService != null)
                    return remoteService.Name ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.Name != value)
                {
                    WillChangeValue("name");
                    this.remoteService.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged("Name");
                }
            }
		}

		[Export("pathName")]
		public string PathName
		{
            get
            {
                if (remoteService != null)
                    return remoteService.PathName ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.PathName != value)
                {
                    WillChangeValue("pathName");
                    this.remoteService.PathName = value;
                    DidChangeValue("pathName");
                    OnPropertyChanged("PathName");
                }
            }
		}

		/// <summary>
		/// The model never refreshes this from the remote side itself; it shows whatever was last
		/// stored in the wrapped object, through this setter or directly.
		/// </summary>
		[Export("processId")]
		public UInt32 ProcessId
		{
            get
            {
                if (remoteService != null)
                    return remoteService.ProcessId; 
                return 0; 
            }
			set
            {
                if (this.remoteService.ProcessId != value)
                {
                    WillChangeValue("processId");
                    this.remoteService.ProcessId = value;
                    DidChangeValue("processId");
                    OnPropertyChanged("ProcessId");
                }
            }
		}

		[Export("serviceSpecificExitCode")]
		public UInt32 ServiceSpecificExitCode
		{
            get
            {
                if (remoteService != null)
                    return remoteService.ServiceSpecificExitCode; 
                return 0; 
            }
			set
            {
                if (this.remoteService.ServiceSpecificExitCode != value)
                {
                    WillChangeValue("serviceSpecificExitCode");
                    this.remoteService.ServiceSpecificExitCode = value;
                    DidChangeValue("serviceSpecificExitCode");
                    OnPropertyChanged("ServiceSpecificExitCode");
                }
            }
		}

		[Export("serviceType")]
		public string ServiceType
		{
            get
            {
                if (remoteService != null)
                    return remoteService.ServiceType ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.ServiceType != value)
                {
                    WillChangeValue("serviceType");
                    this.remoteService.ServiceType = value;
                    DidChangeValue("serviceType");
                    OnPropertyChanged("ServiceType");
                }
            }
		}

		/// <summary>
		/// Started, State and Status are all free-form strings here; the model stores and returns
		/// whatever text it is given without validation or mapping.
		/// </summary>
		[Export("started")]
		public string Started
		{
            get
            {
                if (remoteService != null)
                    return remoteService.Started ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.Started != value)
                {
                    WillChangeValue("started");
                    this.remoteService.Started = value;
                    DidChangeValue("started");
                    OnPropertyChanged("Started");
                }
            }
		}

		[Export("startMode")]
		public string StartMode
		{
            get
            {
                if (remoteService != null)
                    return remoteService.StartMode ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.StartMode != value)
                {
                    WillChangeValue("startMode");
                    this.remoteService.StartMode = value;
                    DidChangeValue("startMode");
                    OnPropertyChanged("StartMode");
                }
            }
		}

		[Export("startName")]
		public string StartName
		{
            get
            {
                if (remoteService != null)
                    return remoteService.StartName ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.StartName != value)
                {
                    WillChangeValue("startName");
                    this.remoteService.StartName = value;
                    DidChangeValue("startName");
                    OnPropertyChanged("StartName");
                }
            }
		}

		[Export("state")]
		public string State
		{
            get
            {
                if (remoteService != null)
                    return remoteService.State ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.State != value)
                {
                    WillChangeValue("state");
                    this.remoteService.State = value;
                    DidChangeValue("state");
                    OnPropertyChanged("State");
                }
            }
		}

		[Export("status")]
		public string Status
		{
            get
            {
                if (remoteService != null)
                    return remoteService.Status ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.Status != value)
                {
                    WillChangeValue("status");
                    this.remoteService.Status = value;
                    DidChangeValue("status");
                    OnPropertyChanged("Status");
                }
            }
		}

		[Export("systemCreationClassName")]
		public string SystemCreationClassName
		{
            get
            {
                if (remoteService != null)
                    return remoteService.SystemCreationClassName ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.SystemCreationClassName != value)
                {
                    WillChangeValue("systemCreationClassName");
                    this.remoteService.SystemCreationClassName = value;
                    DidChangeValue("systemCreationClassName");
                    OnPropertyChanged("SystemCreationClassName");
                }
            }
		}

		[Export("systemName")]
		public string SystemName
		{
            get
            {
                if (remoteService != null)
                    return remoteService.SystemName ?? string.Empty;
                return null; 
            }
			set
            {
                if (this.remoteService.SystemName != value)
                {
                    WillChangeValue("systemName");
                    this.remoteService.SystemName = value;
                    DidChangeValue("systemName");
                    OnPropertyChanged("SystemName");
                }
            }
		}

		[Export("tagId")]
		public UInt32 TagId
		{
            get
            {
                if (remoteService != null)
                    return remoteService.TagId; 
                return 0; 
            }
			set
            {
                if (this.remoteService.TagId != value)
                {
                    WillChangeValue("tagId");
                    this.remoteService.TagId = value;
                    DidChangeValue("tagId");
                    OnPropertyChanged("TagId");
                }
            }
		}

		/// <summary>
		/// Like the other UInt32 properties it cannot hold a negative value, so any conversion from
		/// a signed source has to happen before the assignment.
		/// </summary>
		[Export("waitHint")]
		public UInt32 WaitHint
		{
            get
            {
                if (remoteService != null)
                    return remoteService.WaitHint; 
                return 0; 
            }
			set
            {
                if (this.remoteService.WaitHint != value)
                {
                    WillChangeValue("waitHint");
                    this.remoteService.WaitHint = value;
                    DidChangeValue("waitHint");
                    OnPropertyChanged("WaitHint");
                }
            }
		}

		/// <summary>
		/// Cocoa asks this class-level method, per key, whether to wrap a key-value write in its
		/// own notifications. Returning false for the 25 exported keys leaves the setters' manual
		/// Will/Did pair as the only notification. Any other key, such as an inherited NSObject
		/// key, keeps the default answer of true.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Builds the key array on every call and matches with case-sensitive string equality:
            // "name" returns false, while "Name" or an unknown key falls through to true. A key
            // left out of this list would get both automatic and manual notifications.
            if ((new[] { "acceptPause",
				"acceptStop",
				"caption",
				"checkPoint",
				"creationClassName",
				"description",
				"desktopInteract",
				"displayName",
				"errorControl",
				"exitCode",
				"installDate",
				"name",
				"pathName",
				"processId",
				"serviceSpecificExitCode",
				"serviceType",
				"started",
				"startMode",
				"startName",
				"state",
				"status",
				"systemCreationClassName",
				"systemName",
				"tagId",
				"waitHint",
			}).Contains(key))
                return false;

            // Default for keys this class does not manage itself, which keeps Cocoa's automatic
            // behaviour for them.
            return true;
        }
    }
}
