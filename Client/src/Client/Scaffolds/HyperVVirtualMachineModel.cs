/*
 * Wraps a HyperVVirtualMachine business object in an NSObject so Cocoa bindings can read and edit
 * it through key-value coding, with each property exported under a camelCase key. Getters forward
 * to the wrapped object. A missing object becomes null, 0 or false, and a missing string field
 * becomes an empty string. A few getters instead build formatted text or permission flags from the
 * enabled state. Setters write to the object only when the value differs, bracket the write with
 * WillChangeValue and DidChangeValue for the exported key, then raise PropertyChanged under the C#
 * name. AutomaticallyNotifiesObserversForKey switches off Cocoa's automatic notices for the keys
 * these setters announce themselves.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
    /// <summary>
    /// Apart from the three cached enum arrays, the class keeps no values of its own; every other
    /// exported property reads or writes through the hyperVVirtualMachine field.
    /// </summary>
    public class HyperVVirtualMachineModel : NSObject
    {
        #region Properties

		[Export("assignedMemory")]
		public string AssignedMemory
		{
			get
			{
				// The two empty cases give different results: a null wrapped object gives null,
				// while a null AssignedMemory field gives an empty string. Every string getter
				// below follows the same rule.
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.AssignedMemory ?? string.Empty;
			}
			set
			{
				// An unchanged value returns early, so writing the same text again neither touches
				// the object nor sends any notice. C# string inequality compares contents, not
				// references.
				if (hyperVVirtualMachine.AssignedMemory != value)
				{
					// WillChangeValue comes before the assignment and DidChangeValue after it, so
					// Cocoa observers see the old value first and the new value second.
					// PropertyChanged fires last, once the KVO pair is closed.
					this.WillChangeValue("assignedMemory");
					hyperVVirtualMachine.AssignedMemory = value;
					this.DidChangeValue("assignedMemory");
					OnPropertyChanged("AssignedMemory");
				}
			}
		}

		[Export("availableEnabledStates")]
		public NSArray AvailableEnabledStates
		{
			get
			{
				// The array is built on the first read and kept. Later reads return the same
				// NSArray, and nothing else in the class assigns this field, so the list is never
				// rebuilt or announced.
				if (availableEnabledStates == null)
				{
					// UIHelper.GetEnumValues turns the enum type into the NSArray. The
					// health-state and operational-status lists below are built and cached the
					// same way.
					availableEnabledStates = UIHelper.GetEnumValues<HyperVEnabledState>();
				}
				return availableEnabledStates;
			}
		}

		[Export("availableHealthStates")]
		public NSArray AvailableHealthStates
		{
			get
			{
				if (availableHealthStates == null)
				{
					availableHealthStates = UIHelper.GetEnumValues<HyperVHealthState>();
				}
				return availableHealthStates;
			}
		}

		[Export("availableOperationalStatuses")]
		public NSArray AvailableOperationalStatuses
		{
			get
			{
				if (availableOperationalStatuses == null)
				{
					availableOperationalStatuses = UIHelper.GetEnumValues<HyperVOperationalStatus>();
				}
				return availableOperationalStatuses;
			}
		}

		[Export("caption")]
		public string Caption
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.Caption ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.Caption != value)
				{
					this.WillChangeValue("caption");
					hyperVVirtualMachine.Caption = value;
					this.DidChangeValue("caption");
					OnPropertyChanged("Caption");
				}
			}
		}

		[Export("cPUUsage")]
		public string CPUUsage
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.CPUUsage ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.CPUUsage != value)
				{
					this.WillChangeValue("cPUUsage");
					hyperVVirtualMachine.CPUUsage = value;
					this.DidChangeValue("cPUUsage");
					OnPropertyChanged("CPUUsage");
				}
			}
		}

		[Export("canConnect")]
		public bool CanConnect
		{
			// True in five states: the four that CanStart accepts, plus Enabled. For example,
			// Paused passes through CanStart, Enabled passes through the second test, and Unknown
			// fails both.
			get { return CanStart || hyperVVirtualMachine.EnabledState == HyperVEnabledState.Enabled; }
		}

		[Export("canRestoreSnapshot")]
		public bool CanRestoreSnapshot
		{
			// True only for Disabled and EnabledButOffline, both of which CanStart also accepts.
			get { return hyperVVirtualMachine.EnabledState == HyperVEnabledState.Disabled || hyperVVirtualMachine.EnabledState == HyperVEnabledState.EnabledButOffline; }
		}

		[Export("canStart")]
		public bool CanStart
		{
			// Suspended, Paused, Disabled and EnabledButOffline count as startable. Enabled and
			// any other state, Unknown included, do not.
			get { return hyperVVirtualMachine.EnabledState == HyperVEnabledState.Suspended || hyperVVirtualMachine.EnabledState == HyperVEnabledState.Paused || hyperVVirtualMachine.EnabledState == HyperVEnabledState.Disabled || hyperVVirtualMachine.EnabledState == HyperVEnabledState.EnabledButOffline; }
		}

		[Export("creationClassName")]
		public string CreationClassName
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.CreationClassName ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.CreationClassName != value)
				{
					this.WillChangeValue("creationClassName");
					hyperVVirtualMachine.CreationClassName = value;
					this.DidChangeValue("creationClassName");
					OnPropertyChanged("CreationClassName");
				}
			}
		}

		[Export("dedicated")]
		public ushort Dedicated
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				// Numeric getters give 0 when there is no wrapped object, so 0 can mean either no
				// machine or a stored 0.
				return hyperVVirtualMachine.Dedicated;
			}
			set
			{
				if (hyperVVirtualMachine.Dedicated != value)
				{
					this.WillChangeValue("dedicated");
					hyperVVirtualMachine.Dedicated = value;
					this.DidChangeValue("dedicated");
					OnPropertyChanged("Dedicated");
				}
			}
		}

		[Export("description")]
		public string HyperVVirtualMachineDescription
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.Description ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.Description != value)
				{
					this.WillChangeValue("description");
					hyperVVirtualMachine.Description = value;
					this.DidChangeValue("description");
					// This setter raises PropertyChanged under "HyperVVirtualMachineDescription", so .NET
					// listeners must subscribe to that name.
					OnPropertyChanged("HyperVVirtualMachineDescription");
				}
			}
		}

		[Export("elementName")]
		public string ElementName
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.ElementName ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.ElementName != value)
				{
					this.WillChangeValue("elementName");
					hyperVVirtualMachine.ElementName = value;
					this.DidChangeValue("elementName");
					OnPropertyChanged("ElementName");
				}
			}
		}

		[Export("enabledDefault")]
		public ushort EnabledDefault
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				return hyperVVirtualMachine.EnabledDefault;
			}
			set
			{
				if (hyperVVirtualMachine.EnabledDefault != value)
				{
					this.WillChangeValue("enabledDefault");
					hyperVVirtualMachine.EnabledDefault = value;
					this.DidChangeValue("enabledDefault");
					OnPropertyChanged("EnabledDefault");
				}
			}
		}

		[Export("enabledState")]
		public EnumValueModel EnabledStateValue
		{
			// Setting the state changes what several derived keys report, so those keys are
			// bracketed along with enabledState. That way observers re-read CanStart, VMEnabled
			// and the rest after the new state is in place.
			set
			{
				this.WillChangeValue("enabledState");
				this.WillChangeValue("EnabledStateTextColor");
				this.WillChangeValue("VMEnabled");
				this.WillChangeValue("VMDisabled");
				this.WillChangeValue("CanStart");
				this.WillChangeValue("CanConnect");
				this.WillChangeValue("CanRestoreSnapshot");

				// A null model and a number that is not a member of HyperVEnabledState both fall
				// back to Unknown, so this setter only ever stores a defined member.
				if (value == null || !Enum.IsDefined(typeof(HyperVEnabledState), value.Value))
				{
					hyperVVirtualMachine.EnabledState = HyperVEnabledState.Unknown;
				}
				else
				{
					hyperVVirtualMachine.EnabledState = (HyperVEnabledState)value.Value;
				}

				// The DidChangeValue calls run in the reverse order of the WillChangeValue calls,
				// so each pair closes inside the pair opened before it.
				this.DidChangeValue("CanRestoreSnapshot");
				this.DidChangeValue("CanConnect");
				this.DidChangeValue("CanStart");
				this.DidChangeValue("VMDisabled");
				this.DidChangeValue("VMEnabled");
				this.DidChangeValue("EnabledStateTextColor");
				// Only Cocoa observers hear about this change; this setter raises no
				// PropertyChanged event. The key is write-only in this class because the property
				// has no getter.
				this.DidChangeValue("enabledState");
			}
		}

		[Export("enabledStateAsInt32")]
        public int EnabledStateAsInt32
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				return hyperVVirtualMachine.EnabledStateAsInt32;
			}
			set
			{
				if (hyperVVirtualMachine.EnabledStateAsInt32 != value)
				{
					this.WillChangeValue("enabledStateAsInt32");
					hyperVVirtualMachine.EnabledStateAsInt32 = value;
					this.DidChangeValue("enabledStateAsInt32");
					OnPropertyChanged("EnabledStateAsInt32");
				}
			}
		}

		[Export("healthStates")]
		public EnumValueModel HealthStatesValue
		{
			set
			{
				// This setter has no equality check, and neither has the enabled-state setter, so
				// every assignment sends its notices even when the value is the same.
				this.WillChangeValue("healthStates");
				// A null model or an undefined number falls back to OK here, whereas the
				// enabled-state setter falls back to Unknown.
				if (value == null || !Enum.IsDefined(typeof(HyperVHealthState), value.Value))
				{
					hyperVVirtualMachine.HealthState = HyperVHealthState.OK;
				}
				else
				{
					hyperVVirtualMachine.HealthState = (HyperVHealthState)value.Value;
				}
				this.DidChangeValue("healthStates");
			}
		}

		[Export("healthStateAsInt32")]
        public int HealthStateAsInt32
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				return hyperVVirtualMachine.HealthStateAsInt32;
			}
			set
			{
				if (hyperVVirtualMachine.HealthStateAsInt32 != value)
				{
					this.WillChangeValue("healthStateAsInt32");
					hyperVVirtualMachine.HealthStateAsInt32 = value;
					this.DidChangeValue("healthStateAsInt32");
					OnPropertyChanged("HealthStateAsInt32");
				}
			}
		}

		/// <summary>
		/// Gives .NET code the wrapped object. There is no Export attribute, so key-value coding
		/// cannot reach it by key.
		/// </summary>
		public HyperVVirtualMachine HyperVVirtualMachine
		{
			get { return hyperVVirtualMachine; }
		}

		[Export("identifyingDescriptions")]
		public string IdentifyingDescriptions
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.IdentifyingDescriptions ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.IdentifyingDescriptions != value)
				{
					this.WillChangeValue("identifyingDescriptions");
					hyperVVirtualMachine.IdentifyingDescriptions = value;
					this.DidChangeValue("identifyingDescriptions");
					OnPropertyChanged("IdentifyingDescriptions");
				}
			}
		}

		[Export("installDate")]
		public string InstallDate
		{
			get
			{
				// Formatted on every read with FormatManager's date-only format. The property is
				// read-only and sends no change notice of its own.
				DateTime installDate = hyperVVirtualMachine.InstallDate;
				return installDate.ToString(FormatManager.GetDateFormat());
			}
		}

		[Export("isVirtual")]
		public bool IsVirtual
		{
			get
			{
				// A missing machine reads as not virtual.
				if (hyperVVirtualMachine == null)
				{
					return false;
				}
				return hyperVVirtualMachine.IsVirtual;
			}
		}

		[Export("memoryDemand")]
		public string MemoryDemand
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.MemoryDemand ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.MemoryDemand != value)
				{
					this.WillChangeValue("memoryDemand");
					hyperVVirtualMachine.MemoryDemand = value;
					this.DidChangeValue("memoryDemand");
					OnPropertyChanged("MemoryDemand");
				}
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.Name ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.Name != value)
				{
					this.WillChangeValue("name");
					hyperVVirtualMachine.Name = value;
					this.DidChangeValue("name");
					OnPropertyChanged("Name");
				}
			}
		}

		[Export("nameFormat")]
		public string NameFormat
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.NameFormat ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.NameFormat != value)
				{
					this.WillChangeValue("nameFormat");
					hyperVVirtualMachine.NameFormat = value;
					this.DidChangeValue("nameFormat");
					OnPropertyChanged("NameFormat");
				}
			}
		}

		[Export("onTimeInMilliseconds")]
		public ulong OnTimeInMilliseconds
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				// UptimeFormatted reads this value, and a value of 0 makes that property blank.
				return hyperVVirtualMachine.OnTimeInMilliseconds;
			}
			set
			{
				if (hyperVVirtualMachine.OnTimeInMilliseconds != value)
				{
					this.WillChangeValue("onTimeInMilliseconds");
					hyperVVirtualMachine.OnTimeInMilliseconds = value;
					this.DidChangeValue("onTimeInMilliseconds");
					OnPropertyChanged("OnTimeInMilliseconds");
				}
			}
		}

		[Export("otherDedicatedDescriptions")]
		public string OtherDedicatedDescriptions
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.OtherDedicatedDescriptions ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.OtherDedicatedDescriptions != value)
				{
					this.WillChangeValue("otherDedicatedDescriptions");
					hyperVVirtualMachine.OtherDedicatedDescriptions = value;
					this.DidChangeValue("otherDedicatedDescriptions");
					OnPropertyChanged("OtherDedicatedDescriptions");
				}
			}
		}

		[Export("otherEnabledState")]
		public string OtherEnabledState
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.OtherEnabledState ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.OtherEnabledState != value)
				{
					this.WillChangeValue("otherEnabledState");
					hyperVVirtualMachine.OtherEnabledState = value;
					this.DidChangeValue("otherEnabledState");
					OnPropertyChanged("OtherEnabledState");
				}
			}
		}

		[Export("otherIdentifyingInfo")]
		public string OtherIdentifyingInfo
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.OtherIdentifyingInfo ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.OtherIdentifyingInfo != value)
				{
					this.WillChangeValue("otherIdentifyingInfo");
					hyperVVirtualMachine.OtherIdentifyingInfo = value;
					this.DidChangeValue("otherIdentifyingInfo");
					OnPropertyChanged("OtherIdentifyingInfo");
				}
			}
		}

		[Export("powerManagementCapabilities")]
        public ushort PowerManagementCapabilities
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				return hyperVVirtualMachine.PowerManagementCapabilities;
			}
			set
			{
				if (hyperVVirtualMachine.PowerManagementCapabilities != value)
				{
					this.WillChangeValue("powerManagementCapabilities");
					hyperVVirtualMachine.PowerManagementCapabilities = value;
					this.DidChangeValue("powerManagementCapabilities");
					OnPropertyChanged("PowerManagementCapabilities");
				}
			}
		}

		[Export("primaryOwnerContact")]
        public string PrimaryOwnerContact
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.PrimaryOwnerContact ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.PrimaryOwnerContact != value)
				{
					this.WillChangeValue("primaryOwnerContact");
					hyperVVirtualMachine.PrimaryOwnerContact = value;
					this.DidChangeValue("primaryOwnerContact");
					OnPropertyChanged("PrimaryOwnerContact");
				}
			}
		}

		[Export("primaryOwnerName")]
		public string PrimaryOwnerName
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.PrimaryOwnerName ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.PrimaryOwnerName != value)
				{
					this.WillChangeValue("primaryOwnerName");
					hyperVVirtualMachine.PrimaryOwnerName = value;
					this.DidChangeValue("primaryOwnerName");
					OnPropertyChanged("PrimaryOwnerName");
				}
			}
		}

		[Export("processIDFormatted")]
		public string ProcessIDFormatted
		{
			get
			{
				// A ProcessID of 4120 shows as "4120". A value of 0, whether stored or caused by a
				// missing machine, shows as an empty string.
				if (ProcessID == 0)
				{
					return string.Empty;
				}
				return ProcessID.ToString();
			}
		}

		[Export("processID")]
		public uint ProcessID
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				return hyperVVirtualMachine.ProcessID;
			}
			set
			{
				if (hyperVVirtualMachine.ProcessID != value)
				{
					this.WillChangeValue("processID");
					hyperVVirtualMachine.ProcessID = value;
					this.DidChangeValue("processID");
					OnPropertyChanged("ProcessID");
				}
			}
		}

		[Export("requestedStateAsInt32")]
        public int RequestedStateAsInt32
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				return hyperVVirtualMachine.RequestedStateAsInt32;
			}
			set
			{
				if (hyperVVirtualMachine.RequestedStateAsInt32 != value)
				{
					this.WillChangeValue("requestedStateAsInt32");
					hyperVVirtualMachine.RequestedStateAsInt32 = value;
					this.DidChangeValue("requestedStateAsInt32");
					OnPropertyChanged("RequestedStateAsInt32");
				}
			}
		}

		[Export("resetCapability")]
		public ushort ResetCapability
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return 0;
				}
				return hyperVVirtualMachine.ResetCapability;
			}
			set
			{
				if (hyperVVirtualMachine.ResetCapability != value)
				{
					this.WillChangeValue("resetCapability");
					hyperVVirtualMachine.ResetCapability = value;
					this.DidChangeValue("resetCapability");
					OnPropertyChanged("ResetCapability");
				}
			}
		}

		[Export("resolvedIp")]
		public string ResolvedIp
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.ResolvedIp ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.ResolvedIp != value)
				{
					this.WillChangeValue("resolvedIp");
					hyperVVirtualMachine.ResolvedIp = value;
					this.DidChangeValue("resolvedIp");
					OnPropertyChanged("ResolvedIp");
				}
			}
		}

		[Export("roles")]
		public string Roles
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.Roles ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.Roles != value)
				{
					this.WillChangeValue("roles");
					hyperVVirtualMachine.Roles = value;
					this.DidChangeValue("roles");
					OnPropertyChanged("Roles");
				}
			}
		}

		[Export("status")]
		public string Status
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.Status ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.Status != value)
				{
					this.WillChangeValue("status");
					hyperVVirtualMachine.Status = value;
					this.DidChangeValue("status");
					OnPropertyChanged("Status");
				}
			}
		}

		[Export("statusDescriptions")]
		public string StatusDescriptions
		{
			get
			{
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.StatusDescriptions ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.StatusDescriptions != value)
				{
					this.WillChangeValue("statusDescriptions");
					hyperVVirtualMachine.StatusDescriptions = value;
					this.DidChangeValue("statusDescriptions");
					OnPropertyChanged("StatusDescriptions");
				}
			}
		}

        [Export("timeOfLastStateChange")]
        public string TimeOfLastStateChange
		{
			get
			{
				// Uses FormatManager's date-and-time format, unlike InstallDate, which uses the
				// date-only format.
				DateTime timeOfLastStateChange = hyperVVirtualMachine.TimeOfLastStateChange;
				return timeOfLastStateChange.ToString(FormatManager.GetDateTimeFormat());
			}
		}

		/// <summary>
		/// Bindings reach this property through the exported key timeOfLastConfigurationChange,
		/// while .NET code uses the C# name TimerOfLastConfigurationChange.
		/// </summary>
		[Export("timeOfLastConfigurationChange")]
		public string TimerOfLastConfigurationChange
		{
			get
			{
				DateTime timeOfLastConfigurationChange = hyperVVirtualMachine.TimeOfLastConfigurationChange;
				return timeOfLastConfigurationChange.ToString(FormatManager.GetDateTimeFormat());
			}
		}

		[Export("uptime")]
		public string Uptime
		{
			get
			{
				// Read-only. The text comes straight from the wrapped object and is not computed
				// from OnTimeInMilliseconds.
				if (hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.Uptime ?? string.Empty;
			}
		}

		[Export("uptimeFormatted")]
		public string UptimeFormatted
        {
			get
			{
				// Only the on-time decides whether anything shows; the text itself still comes
				// from Uptime. An on-time of 0, or no machine, gives an empty string, and an
				// on-time of 90000 returns whatever Uptime holds.
				if (OnTimeInMilliseconds == 0)
				{
					return string.Empty;
				}
				return Uptime;
			}
		}

		[Export("vCPUUsage")]
		public string VCPUUsage
		{
			get
			{
				if(hyperVVirtualMachine == null)
				{
					return null;
				}
				return hyperVVirtualMachine.VCPUUsage ?? string.Empty;
			}
			set
			{
				if (hyperVVirtualMachine.VCPUUsage != value)
				{
					this.WillChangeValue("vCPUUsage");
					hyperVVirtualMachine.VCPUUsage = value;
					this.DidChangeValue("vCPUUsage");
					OnPropertyChanged("VCPUUsage");
				}
			}
		}

		[Export("vmEnabled")]
		public bool VMEnabled
		{
			// True for Enabled alone, so EnabledButOffline gives false here even though CanStart
			// accepts it.
			get { return hyperVVirtualMachine.EnabledState == HyperVEnabledState.Enabled; }
        }

        #endregion

        #region Methods

        public HyperVVirtualMachineModel(IntPtr handle) : base(handle)
        {
            // The runtime uses this form when it wraps an existing native instance. A fresh
            // HyperVVirtualMachine is created here so that the setters and derived flags have an
            // object to forward to.
            hyperVVirtualMachine = new HyperVVirtualMachine();
        }

        public HyperVVirtualMachineModel(HyperVVirtualMachine hyperVVirtualMachine)
        {
            // Stores the given object as the backing store. If it is null, the plain getters
            // return their null, 0 or false defaults.
            this.hyperVVirtualMachine = hyperVVirtualMachine;
        }

        #endregion

        #region Variables

        /// <summary>
        /// Raised with the C# property name rather than the exported key, for example "CPUUsage"
        /// rather than "cPUUsage".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The single backing object for every forwarded property. It is assigned only in the
        /// constructors.
        /// </summary>
        HyperVVirtualMachine hyperVVirtualMachine;

        /// <summary>
        /// Each of these three cache fields stays null until its Available… getter first runs.
        /// </summary>
        NSArray availableEnabledStates;

        NSArray availableHealthStates;

        NSArray availableOperationalStatuses;

        /// <summary>
        /// AutomaticallyNotifiesObserversForKey checks this list first, and a match turns off
        /// automatic notices. The entries are C# names, so an exported key such as "name" is not
        /// found here and goes on to the switch.
        /// </summary>
        static readonly string[] NonAttributeKeys = new[]
	    {
            // Group
            "AvailableEnabledStates",
            "AvailableHealthStates",
            "AvailableOperationalStatuses",
            // Computed Properties
            "AssignedMemory",
            "CanConnect",
            "CanRestoreSnapshot",
            "CanStart",
            "Caption",
            "CreationClassName",
            "CPUUsage",
            "Dedicated",
            "HyperVVirtualMachineDescription",
            "EnabledDefault",
            "EnabledState",
            "EnabledStateAsInt32",
            "ElementName",
            "HealthState",
            "HealthStateAsInt32",
            "IdentifyingDescriptions",
            "InstallDate",
            "IsVirtual",
            "MemoryDemand",
			"Name",
            "NameFormat",
            "OnTimeInMilliseconds",
            "OperationalStatus",
            "OtherDedicatedDescriptions",
            "OtherEnabledState",
            "OtherIdentifyingInfo",
            "PowerManagementCapabilities",
            "PrimaryOwnerContact",
            "PrimaryOwnerName",
            "ProcessID",
            "ProcessIDFormatted",
            "RequestedStateAsInt32",
            "ResetCapability",
            "ResolvedIp",
          	"Roles",
            "Status",
            "StatusDescriptions",
            "TimeOfLastStateChange",
            "TimerOfLastConfigurationChange",
            "Uptime",
            "UptimeFormatted",
            "VCPUUsage",
            "VMEnabled"
	    };

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means an unsubscribe between the null check
            // and the call cannot leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Cocoa asks this for each key to decide whether to send change notices by itself.
        /// Returning false for keys whose setters already call WillChangeValue and DidChangeValue
        /// means each change is reported once, not twice.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Any key in NonAttributeKeys opts out at once. "Description" and "description" are not
            // in that list and are caught by the switch below. Any key in neither place is announced
            // automatically.
            if (NonAttributeKeys != null && NonAttributeKeys.Contains(key))
            {
                return false;
            }

            // For example, "roles" is not in NonAttributeKeys but returns false here, while
            // "canStart", "vmEnabled" and "processIDFormatted" appear in neither place and return
            // true.
            switch (key)
            {
                case "AssignedMemory":
                case "Caption":
                case "CPUUsage":
                case "CreationClassName":
                case "Dedicated":
                case "Description":
                case "ElementName":
                case "EnabledDefault":
                case "EnabledStateAsInt32":
                case "HealthStateAsInt32":
                case "IdentifyingDescriptions":
                case "MemoryDemand":
                case "Name":
                case "NameFormat":
                case "OnTimeInMilliseconds":
                case "OtherDedicatedDescriptions":
                case "OtherEnabledState":
                case "OtherIdentifyingInfo":
                case "PowerManagementCapabilities":
                case "PrimaryOwnerContact":
                case "PrimaryOwnerName":
                case "ProcessID":
                case "RequestedStateAsInt32":
                case "ResetCapability":
                case "ResolvedIp":
                case "Roles":
                case "Status":
                case "StatusDescriptions":
                case "VCPUUsage":
                // The camelCase entries match the Export names, which are the keys Cocoa passes
                // for bound properties.
                case "assignedMemory":
                case "caption":
                case "cPUUsage":
                case "creationClassName":
                case "dedicated":
                case "description":
                case "elementName":
                case "enabledDefault":
                case "enabledStateAsInt32":
                case "healthStateAsInt32":
                case "identifyingDescriptions":
                case "memoryDemand":
                case "name":
                case "nameFormat":
                case "onTimeInMilliseconds":
                case "otherDedicatedDescriptions":
                case "otherEnabledState":
                case "otherIdentifyingInfo":
                case "powerManagementCapabilities":
                case "primaryOwnerContact":
                case "primaryOwnerName":
                case "processID":
                case "requestedStateAsInt32":
                case "resetCapability":
                case "resolvedIp":
                case "roles":
                case "status":
                case "statusDescriptions":
                case "vCPUUsage":
                // Listed because its setter brackets the change by hand, along with the derived
                // keys it affects.
                case "enabledState":
                    return false;
            }

            // Keys not named above keep the default automatic notifications.
            return true;
        }
        #endregion
    }
}
