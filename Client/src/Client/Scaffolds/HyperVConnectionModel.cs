/*
 * Wraps a business HyperVConnection so that Cocoa bindings and .NET listeners can read and edit
 * its fields through one object. Each exported property reads from the wrapped connection and
 * writes back to it. A change raises Cocoa key-value notifications under a camelCase key and then
 * PropertyChanged under the C# property name. AutomaticallyNotifiesObserversForKey turns off
 * Cocoa's own notifications for those keys, so each change is reported only by the setters' manual
 * calls.
 */
namespace Client.Scaffolds
{
	using global::Daldevel.RemoteDesktopManager.Business;
	using global::System;
	using global::System.Linq;
	using global::System.ComponentModel;
	using global::Foundation;

public class HyperVConnectionModel : NSObject
{
	/// <summary>
	/// Backing delegate for the explicit PropertyChanged accessors; OnPropertyChanged invokes it,
	/// and it stays null until a handler subscribes.
	/// </summary>
	private PropertyChangedEventHandler _propertyChanged;
	/// <summary>
	/// The wrapped connection that every property reads and writes; edits go straight into this
	/// shared instance rather than into a copy.
	/// </summary>
	private global::Daldevel.RemoteDesktopManager.Business.HyperVConnection _hyperVConnection;
	private static readonly string[] _manualNotifKeys;

	public event PropertyChangedEventHandler PropertyChanged
	{
		add { _propertyChanged += value; }
		remove { _propertyChanged -= value; }
	}

	protected void OnPropertyChanged(string name)
	{
		// Raising is skipped when nobody has subscribed.
		if (_propertyChanged != null) _propertyChanged(this, new PropertyChangedEventArgs(name));
	}

	/// <summary>
	/// Used when the native side creates the object from a handle; it starts with a fresh, empty
	/// connection so the properties have something to read and write.
	/// </summary>
	public HyperVConnectionModel(IntPtr handle) : base(handle)
	{
		_hyperVConnection = new global::Daldevel.RemoteDesktopManager.Business.HyperVConnection();
	}

	public HyperVConnectionModel(global::Daldevel.RemoteDesktopManager.Business.HyperVConnection hyperVConnection)
	{
		// The reference is stored as given, and the getters treat null by returning null, 0 or
		// false.
		_hyperVConnection = hyperVConnection;
	}

	[Export("domain")]
	public string Domain
	{
		// With no wrapped connection this returns null, but a null Domain on an existing
		// connection comes back as an empty string; for example, a new connection with Domain
		// unset reads as "".
		get => _hyperVConnection == null ? (string)null : _hyperVConnection.Domain ?? string.Empty;
		set
		{
			// Assigning the current value does nothing, so observers hear only of real changes.
			if (_hyperVConnection.Domain != value)
			{
				// WillChangeValue must come before the assignment and DidChangeValue after it, so
				// Cocoa observers see the old and new values; the key matches the Export name,
				// while PropertyChanged uses the C# name.
				WillChangeValue("domain");
				_hyperVConnection.Domain = value;
				DidChangeValue("domain");
				OnPropertyChanged("Domain");
			}
		}
	}

	[Export("host")]
	public string Host
	{
		get => _hyperVConnection == null ? (string)null : _hyperVConnection.Host ?? string.Empty;
		set
		{
			if (_hyperVConnection.Host != value)
			{
				WillChangeValue("host");
				_hyperVConnection.Host = value;
				DidChangeValue("host");
				OnPropertyChanged("Host");
			}
		}
	}

	[Export("instanceCount")]
	public int InstanceCount
	{
		// Value-type properties fall back to their default, 0 here and false for the flags, when
		// there is no wrapped connection.
		get => _hyperVConnection == null ? (int)0 : _hyperVConnection.InstanceCount;
		set
		{
			if (_hyperVConnection.InstanceCount != value)
			{
				WillChangeValue("instanceCount");
				_hyperVConnection.InstanceCount = value;
				DidChangeValue("instanceCount");
				OnPropertyChanged("InstanceCount");
			}
		}
	}

	[Export("machineID")]
	public string MachineID
	{
		get => _hyperVConnection == null ? (string)null : _hyperVConnection.MachineID ?? string.Empty;
		set
		{
			if (_hyperVConnection.MachineID != value)
			{
				WillChangeValue("machineID");
				_hyperVConnection.MachineID = value;
				DidChangeValue("machineID");
				OnPropertyChanged("MachineID");
			}
		}
	}

	[Export("machineName")]
	public string MachineName
	{
		get => _hyperVConnection == null ? (string)null : _hyperVConnection.MachineName ?? string.Empty;
		set
		{
			if (_hyperVConnection.MachineName != value)
			{
				WillChangeValue("machineName");
				_hyperVConnection.MachineName = value;
				DidChangeValue("machineName");
				OnPropertyChanged("MachineName");
			}
		}
	}

	[Export("monitorVMCPUResource")]
	public bool MonitorVMCPUResource
	{
		get => _hyperVConnection == null ? (bool)false : _hyperVConnection.MonitorVMCPUResource;
		set
		{
			if (_hyperVConnection.MonitorVMCPUResource != value)
			{
				WillChangeValue("monitorVMCPUResource");
				_hyperVConnection.MonitorVMCPUResource = value;
				DidChangeValue("monitorVMCPUResource");
				OnPropertyChanged("MonitorVMCPUResource");
			}
		}
	}

	[Export("monitorVMMemoryDemand")]
	public bool MonitorVMMemoryDemand
	{
		get => _hyperVConnection == null ? (bool)false : _hyperVConnection.MonitorVMMemoryDemand;
		set
		{
			if (_hyperVConnection.MonitorVMMemoryDemand != value)
			{
				WillChangeValue("monitorVMMemoryDemand");
				_hyperVConnection.MonitorVMMemoryDemand = value;
				DidChangeValue("monitorVMMemoryDemand");
				OnPropertyChanged("MonitorVMMemoryDemand");
			}
		}
	}

	[Export("password")]
	public string Password
	{
		get => _hyperVConnection == null ? (string)null : _hyperVConnection.Password ?? string.Empty;
		set
		{
			if (_hyperVConnection.Password != value)
			{
				WillChangeValue("password");
				_hyperVConnection.Password = value;
				DidChangeValue("password");
				OnPropertyChanged("Password");
			}
		}
	}

	[Export("safePassword")]
	public string SafePassword
	{
		// SafePassword is passed through and notified like the other fields.
		get => _hyperVConnection == null ? (string)null : _hyperVConnection.SafePassword ?? string.Empty;
		set
		{
			if (_hyperVConnection.SafePassword != value)
			{
				WillChangeValue("safePassword");
				_hyperVConnection.SafePassword = value;
				DidChangeValue("safePassword");
				OnPropertyChanged("SafePassword");
			}
		}
	}

	[Export("templateID")]
	public string TemplateID
	{
		get => _hyperVConnection == null ? (string)null : _hyperVConnection.TemplateID ?? string.Empty;
		set
		{
			if (_hyperVConnection.TemplateID != value)
			{
				WillChangeValue("templateID");
				_hyperVConnection.TemplateID = value;
				DidChangeValue("templateID");
				OnPropertyChanged("TemplateID");
			}
		}
	}

	[Export("userName")]
	public string UserName
	{
		get => _hyperVConnection == null ? (string)null : _hyperVConnection.UserName ?? string.Empty;
		set
		{
			if (_hyperVConnection.UserName != value)
			{
				WillChangeValue("userName");
				_hyperVConnection.UserName = value;
				DidChangeValue("userName");
				OnPropertyChanged("UserName");
			}
		}
	}

	#region Keep notifying observers when setting a new value
	/// <summary>
	/// Controls which property changes should automatically cause observers to be notified instead of needing to use WillChangeValue and DidChangeValue.
	/// </summary>
	/// <param name="key">The value key for which we are adjusting the flag.</param>
	[Export("automaticallyNotifiesObserversForKey:")]
	public static new bool AutomaticallyNotifiesObserversForKey(string key)
	{
		if (_manualNotifKeys != null && _manualNotifKeys.Contains(key)) return false;
		// Every key set by hand in the setters must be listed here; a key left out would also get
		// Cocoa's automatic notification, so observers would be told twice of one change. Keys not
		// listed keep automatic notification.
		var manualNotifKeys = new[] { "domain", "host", "instanceCount", "machineID", "machineName", "monitorVMCPUResource", "monitorVMMemoryDemand", "password", "safePassword", "templateID", "userName" };
		if (manualNotifKeys.Contains(key)) return false;
		return true;
	}
	#endregion

	/// <summary>
	/// Returns the same wrapped instance, so changes made through it skip both kinds of
	/// notification and bound views will not refresh.
	/// </summary>
	public global::Daldevel.RemoteDesktopManager.Business.HyperVConnection HyperVConnection
	{
		get => _hyperVConnection;
	}
}
}
