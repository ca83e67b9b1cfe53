/*
 * Wraps a XenServerVirtualMachine in an NSObject so Cocoa bindings can read and edit it through
 * exported key names. The five editable string and bool properties return null or false when no
 * machine is wrapped, and an empty string for null values. Their setters act only on a change and
 * announce it both through manual key-value observing calls and the PropertyChanged event.
 * AutomaticallyNotifiesObserversForKey turns off automatic notification for those keys, so each
 * change is reported once. The read-only state, uptime and operation flags are computed from the
 * wrapped machine on every read.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business.XenServer;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	public class XenServerVirtualMachineModel : NSObject
	{
		private XenServerVirtualMachine _xenServerVirtualMachine;

		[Export("description")]
		public string XenServerVirtualMachineDescription
		{
			get
			{
				if (_xenServerVirtualMachine == null)
				{
					return null;
				}

				return _xenServerVirtualMachine.Description ?? "";
			}
			set
			{
				// Comparing first keeps an unchanged value from raising notifications.
				// WillChangeValue must run before the write and DidChangeValue after it, so
				// observers see the old and new values around the assignment.
				if (_xenServerVirtualMachine.Description != value)
				{
					WillChangeValue("description");
					_xenServerVirtualMachine.Description = value;
					DidChangeValue("description");
					OnPropertyChanged(nameof(XenServerVirtualMachineDescription));
				}
			}
		}

		[Export("isTemplate")]
		public bool IsTemplate
		{
			get
			{
				if (_xenServerVirtualMachine == null)
				{
					return false;
				}

				return _xenServerVirtualMachine.IsTemplate;
			}
			set
			{
				if (_xenServerVirtualMachine.IsTemplate != value)
				{
					WillChangeValue("isTemplate");
					_xenServerVirtualMachine.IsTemplate = value;
					DidChangeValue("isTemplate");
					OnPropertyChanged(nameof(IsTemplate));
				}
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{
				if (_xenServerVirtualMachine == null)
				{
					return null;
				}

				return _xenServerVirtualMachine.Name ?? "";
			}
			set
			{
				if (_xenServerVirtualMachine.Name != value)
				{
					WillChangeValue("name");
					_xenServerVirtualMachine.Name = value;
					DidChangeValue("name");
					OnPropertyChanged(nameof(Name));
				}
			}
		}

		[Export("osVersion")]
		public string OsVersion
		{
			get
			{
				if (_xenServerVirtualMachine == null)
				{
					return null;
				}

				return _xenServerVirtualMachine.OsVersion ?? "";
			}
			set
			{
				if (_xenServerVirtualMachine.OsVersion != value)
				{
					WillChangeValue("osVersion");
					_xenServerVirtualMachine.OsVersion = value;
					DidChangeValue("osVersion");
					OnPropertyChanged(nameof(OsVersion));
				}
			}
		}

        [Export("tags")]
        public string Tags
        {
            get
            {
				if (_xenServerVirtualMachine == null)
				{
					return null;
				}

                return _xenServerVirtualMachine.Tags ?? "";
            }
            set
            {
				if (_xenServerVirtualMachine.Tags != value)
				{
					WillChangeValue("tags");
					_xenServerVirtualMachine.Tags = value;
					DidChangeValue("tags");
					OnPropertyChanged(nameof(Tags));
				}
            }
        }

		[Export("powerState")]
		public string PowerState
		{
			get
			{
				return _xenServerVirtualMachine.PowerState.ToString();
			}
		}

		[Export("uptime")]
		public string Uptime
		{
			get
			{
				// DateTime.MinValue is treated as a machine with no recorded start, which is shown
				// as an empty string rather than a formatted date.
				if(XenServerVirtualMachine.StartTime == DateTime.MinValue)
				{
					return string.Empty;
				}

                return FormatManager.FormatDateTime(_xenServerVirtualMachine.StartTime);
			}
		}

		[Export("canCleanReboot")]
		public bool CanCleanReboot
		{
			get
			{
				// Each can* flag is true only while the matching operation is in the machine's
				// allowed operations, so it follows whatever list the wrapped machine currently
				// holds.
				return _xenServerVirtualMachine.AllowedOperations.Contains(XenAPI.vm_operations.clean_reboot);
			}
		}

		[Export("canCleanShutdown")]
		public bool CanCleanShutdown
		{
			get
			{
				return _xenServerVirtualMachine.AllowedOperations.Contains(XenAPI.vm_operations.clean_shutdown);
			}
		}

		[Export("canHardReboot")]
		public bool CanHardReboot
		{
			get
			{
				return _xenServerVirtualMachine.AllowedOperations.Contains(XenAPI.vm_operations.hard_reboot);
			}
		}

		[Export("canHardShutdown")]
		public bool CanHardShutdown
		{
			get
			{
				return _xenServerVirtualMachine.AllowedOperations.Contains(XenAPI.vm_operations.hard_shutdown);
			}
		}

		[Export("canPause")]
		public bool CanPause
		{
			get
			{
				return _xenServerVirtualMachine.AllowedOperations.Contains(XenAPI.vm_operations.pause);
			}
		}

		[Export("canResume")]
		public bool CanResume
		{
			get
			{
				return _xenServerVirtualMachine.AllowedOperations.Contains(XenAPI.vm_operations.resume);
			}
		}

		[Export("canStart")]
		public bool CanStart
		{
			get
			{
				return _xenServerVirtualMachine.AllowedOperations.Contains(XenAPI.vm_operations.start);
			}
		}

		/// <summary>
		/// Lists the exported keys whose setters already call WillChangeValue and DidChangeValue
		/// themselves.
		/// </summary>
		private readonly static string[] _excludedKeyNotify = new string[] { "description", "isTemplate", "name", "osVersion", "tags" };

		/// <summary>
		/// Returning false for those keys stops the runtime from sending a second, automatic
		/// notification when a setter runs; every other key returns true.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			if (_excludedKeyNotify != null)
			{
				if (_excludedKeyNotify.Contains(key))
				{
					return false;
				}
			}
			
			if (key == nameof(Description) || key == nameof(IsTemplate) || key == nameof(Name) || key == nameof(OsVersion) || key == nameof(Tags))
			{
				return false;
			}

			return true;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local means the instance checked for null is the one
			// invoked, even if a handler is removed in between.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Used when the Objective-C runtime creates the object from a native handle; an empty
		/// machine is created so the getters have something to read.
		/// </summary>
		public XenServerVirtualMachineModel(IntPtr handle)
			: base(handle)
		{
			_xenServerVirtualMachine = new XenServerVirtualMachine();
		}

        public XenServerVirtualMachineModel(XenServerVirtualMachine xenServerVirtualMachine)
        {
			_xenServerVirtualMachine = xenServerVirtualMachine;
        }

		public XenServerVirtualMachine XenServerVirtualMachine
		{
			get
			{
				return _xenServerVirtualMachine;
			}
		}
	}
}
