/*
 * Wraps a RemoteTaskIdleSettings object so Cocoa bindings can edit it through key-value coding,
 * and repeats each change to .NET PropertyChanged listeners. The wrapped object stores the idle
 * duration and the wait timeout as strings, but the editor works on a separate integer and
 * unit-of-time pair for each. LoadIntermediateValues splits the stored strings into those pairs
 * before editing, and SaveIntermediateValues joins the pairs back into strings afterwards, so
 * edits to the pairs reach the wrapped object only when a save runs. Both directions use
 * RemoteTaskSettingsModel helpers for the parsing and formatting.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
    /// <summary>
    /// Registered with the Objective-C runtime under its C# class name so bindings can create and
    /// address it; Preserve keeps all members through linking.
    /// </summary>
    [Register(nameof(RemoteTaskIdleSettingsModel)), Preserve(AllMembers = true)]
    public class RemoteTaskIdleSettingsModel : NSObject
    {
        /// <summary>
        /// Backing delegate for the explicit PropertyChanged event; it stays null until a handler
        /// subscribes, which is why OnPropertyChanged invokes it with a null check.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// The wrapped settings object that the string and boolean properties read and write
        /// directly, so edits land in the instance handed to the second constructor.
        /// </summary>
        RemoteTaskIdleSettings m_remoteTaskIdleSettings;
        public RemoteTaskIdleSettings RemoteTaskIdleSettings => m_remoteTaskIdleSettings;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string name) => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        [Export("idleDuration")]
        public string IdleDuration
        {
            get
            {
                // With no wrapped object the getter yields null; with one, a null IdleDuration is
                // reported as an empty string, so bindings see "" rather than nil.
                return this.m_remoteTaskIdleSettings == null
                    ? null
                    : (this.m_remoteTaskIdleSettings.IdleDuration == null ? string.Empty : this.m_remoteTaskIdleSettings.IdleDuration);
            }
            // The comparison dereferences the wrapped object, so a setter call requires one. Only
            // a real change notifies: KVO observers through the Will/Did pair around the write,
            // then PropertyChanged listeners using the C# property name.
            set
            {
                if (this.m_remoteTaskIdleSettings.IdleDuration != value)
                {
                    WillChangeValue("idleDuration");
                    this.m_remoteTaskIdleSettings.IdleDuration = value;
                    DidChangeValue("idleDuration");
                    OnPropertyChanged("IdleDuration");
                }
            }
        }


        [Export("restartOnIdle")]
        public bool RestartOnIdle
        {
            get
            {
                // A false result covers both a missing wrapped object and an unset flag.
                return this.m_remoteTaskIdleSettings == null
                    ? false
                    : (this.m_remoteTaskIdleSettings.RestartOnIdle);
            }
            set
            {
                if (this.m_remoteTaskIdleSettings.RestartOnIdle != value)
                {
                    WillChangeValue("restartOnIdle");
                    this.m_remoteTaskIdleSettings.RestartOnIdle = value;
                    DidChangeValue("restartOnIdle");
                    OnPropertyChanged("RestartOnIdle");
                }
            }
        }


        [Export("stopOnIdleEnd")]
        public bool StopOnIdleEnd
        {
            get
            {
                return this.m_remoteTaskIdleSettings == null
                    ? false
                    : (this.m_remoteTaskIdleSettings.StopOnIdleEnd);
            }
            set
            {
                if (this.m_remoteTaskIdleSettings.StopOnIdleEnd != value)
                {
                    WillChangeValue("stopOnIdleEnd");
                    this.m_remoteTaskIdleSettings.StopOnIdleEnd = value;
                    DidChangeValue("stopOnIdleEnd");
                    OnPropertyChanged("StopOnIdleEnd");
                }
            }
        }

        [Export("waitTimeout")]
        public string WaitTimeout
        {
            get
            {
                return this.m_remoteTaskIdleSettings == null
                    ? null
                    : (this.m_remoteTaskIdleSettings.WaitTimeout == null ? string.Empty : this.m_remoteTaskIdleSettings.WaitTimeout);
            }
            set
            {
                if (this.m_remoteTaskIdleSettings.WaitTimeout != value)
                {
                    WillChangeValue("waitTimeout");
                    this.m_remoteTaskIdleSettings.WaitTimeout = value;
                    DidChangeValue("waitTimeout");
                    OnPropertyChanged("WaitTimeout");
                }
            }
        }

        /// <summary>
        /// Queried by the Objective-C runtime for each key. Returning false for the four exported
        /// settings keys turns off automatic KVO for them, because their setters already send
        /// WillChangeValue and DidChangeValue themselves and only when the value differs. Every
        /// other key, including the intermediate value and unit keys, keeps automatic notification.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            var keysNotTriggeredAutomatically = new string[] { };
            if (keysNotTriggeredAutomatically != null)
            {
                if (keysNotTriggeredAutomatically.Contains(key))
                {
                    return false;
                }
            }
            if (key == "idleDuration" || key == "restartOnIdle" || key == "stopOnIdleEnd" || key == "waitTimeout")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cached list of unit-of-time choices, built from TaskTriggerUnitOfTime on first read and
        /// reused afterwards.
        /// </summary>
        NSArray _availableUnitsOfTime;
        [Export("availableUnitsOfTime")]
        public NSArray AvailableUnitsOfTime
        {
            get
            {
                if (_availableUnitsOfTime == null)
                {
                    _availableUnitsOfTime = UIHelper
                        .GetEnumValues<TaskTriggerUnitOfTime>();
                }
                return _availableUnitsOfTime;
            }
        }

        /// <summary>
        /// The unit paired with IdleDurationValue; it starts at Minute and is written only through
        /// SetIdleDurationUnitOfTime.
        /// </summary>
        private TaskTriggerUnitOfTime m_idleDurationUnitOfTime = TaskTriggerUnitOfTime.Minute;

        /// <summary>
        /// Write-only binding target: a selection coming from the UI sets the idle unit. A null
        /// selection, or one whose Value is not a defined TaskTriggerUnitOfTime member, such as an
        /// integer outside the enum, falls back to Minute.
        /// </summary>
        [Export("idleDurationUnitOfTime")]
        public EnumValueModel IdleDurationUnitOfTime
        {
            set
            {
                if (value == null || !Enum.IsDefined(typeof(TaskTriggerUnitOfTime), (TaskTriggerUnitOfTime)value.Value))
                {
                    SetIdleDurationUnitOfTime(TaskTriggerUnitOfTime.Minute);
                }
                else
                {
                    SetIdleDurationUnitOfTime((TaskTriggerUnitOfTime)value.Value);
                }
            }
        }

        /// <summary>
        /// Changes the idle unit through a private path that still raises KVO notifications; both
        /// the bound setter and LoadIntermediateValues use it.
        /// </summary>
        private void SetIdleDurationUnitOfTime(TaskTriggerUnitOfTime unitOfTime)
        {
            WillChangeValue("idleDurationUnitOfTime");
            this.m_idleDurationUnitOfTime = unitOfTime;
            DidChangeValue("idleDurationUnitOfTime");
        }

        /// <summary>
        /// True when an option's integer Value equals the current idle unit cast to int.
        /// </summary>
        bool IsSelectedIdleDuration(EnumValueModel evm) => evm.Value == (int)m_idleDurationUnitOfTime;

        /// <summary>
        /// Numeric part of the idle duration while editing; it is 0 until LoadIntermediateValues
        /// fills it.
        /// </summary>
        private int _idleDurationValue = 0;
        [Export("idleDurationValue")]
        public int IdleDurationValue { get => _idleDurationValue; set { WillChangeValue("idleDurationValue"); _idleDurationValue = value; DidChangeValue("idleDurationValue"); } }

        /// <summary>
        /// Numeric part of the wait timeout while editing; the default of 1 means an empty timeout
        /// is saved as 1 of the Minute unit when runOnlyIfIdle is set.
        /// </summary>
        private int _waitTimeoutValue = 1;
        [Export("waitTimeoutValue")]
        public int WaitTimeoutValue { get => _waitTimeoutValue; set { WillChangeValue("waitTimeoutValue"); _waitTimeoutValue  = value; DidChangeValue("waitTimeoutValue"); } }

        private TaskTriggerUnitOfTime m_waitTimeoutValueUnitOfTime = TaskTriggerUnitOfTime.Minute;

        [Export("waitTimeoutValueUnitOfTime")]
        public EnumValueModel WaitTimeoutValueUnitOfTime
        {
            set
            {
                if (value == null || !Enum.IsDefined(typeof(TaskTriggerUnitOfTime), (TaskTriggerUnitOfTime)value.Value))
                {
                    SetWaitTimeoutValueUnitOfTime(TaskTriggerUnitOfTime.Minute);
                }
                else
                {
                    SetWaitTimeoutValueUnitOfTime((TaskTriggerUnitOfTime)value.Value);
                }
            }
        }

        private void SetWaitTimeoutValueUnitOfTime(TaskTriggerUnitOfTime unitOfTime)
        {
            WillChangeValue("waitTimeoutValueUnitOfTime");
            this.m_waitTimeoutValueUnitOfTime = unitOfTime;
            DidChangeValue("waitTimeoutValueUnitOfTime");
        }

        bool IsSelectedWaitTimeoutValue(EnumValueModel evm) => evm.Value == (int)m_waitTimeoutValueUnitOfTime;

        /// <summary>
        /// Constructor used when the object is created from a native handle; it supplies a fresh
        /// settings object so the setters have something to write to.
        /// </summary>
        public RemoteTaskIdleSettingsModel(IntPtr handle) : base(handle)
        {
            this.m_remoteTaskIdleSettings = new RemoteTaskIdleSettings();
        }

        /// <summary>
        /// Keeps a reference to the given settings rather than a copy, so edits write straight into
        /// it.
        /// </summary>
        public RemoteTaskIdleSettingsModel(Daldevel.RemoteDesktopManager.Business.RemoteTaskIdleSettings remoteTaskIdleSettings)
        {
            this.m_remoteTaskIdleSettings = remoteTaskIdleSettings;
        }

        /// <summary>
        /// Builds the editing pairs from the stored strings; call it before the editor is shown.
        /// Parsing goes through RemoteTaskSettingsModel with the full int range as bounds.
        /// </summary>
        public void LoadIntermediateValues(bool runOnlyIfIdle)
        {
            // When the task does not run only on idle, the stored idle duration is ignored and the
            // pair resets to 0 Minute.
            if (runOnlyIfIdle)
            {
                IdleDurationValue = RemoteTaskSettingsModel.GetTimeValue(IdleDuration, int.MinValue, int.MaxValue, true);
                SetIdleDurationUnitOfTime(RemoteTaskSettingsModel.GetUnitOfTime(IdleDuration));
            }
            else
            {
                IdleDurationValue = 0;
                SetIdleDurationUnitOfTime(TaskTriggerUnitOfTime.Minute);
            }

            // The wait timeout is parsed whatever runOnlyIfIdle is, and an empty or null string
            // gives 1 Minute. For example, after a save with runOnlyIfIdle false both strings are
            // empty, so the next load yields idle 0 Minute and wait 1 Minute.
            if (!string.IsNullOrEmpty(WaitTimeout))
            {
                WaitTimeoutValue = RemoteTaskSettingsModel.GetTimeValue(WaitTimeout, int.MinValue, int.MaxValue, true);
                SetWaitTimeoutValueUnitOfTime(RemoteTaskSettingsModel.GetUnitOfTime(WaitTimeout));
            }
            else
            {
                WaitTimeoutValue = 1;
                SetWaitTimeoutValueUnitOfTime(TaskTriggerUnitOfTime.Minute);
            }
        }

        /// <summary>
        /// Writes the pairs back as strings through the notifying setters, so observers see the
        /// result; call it after editing.
        /// </summary>
        public void SaveIntermediateValues(bool runOnlyIfIdle)
        {
            if (runOnlyIfIdle)
            {
                IdleDuration = RemoteTaskSettingsModel.GetPeriodOfTime(IdleDurationValue, m_idleDurationUnitOfTime);
                WaitTimeout = RemoteTaskSettingsModel.GetPeriodOfTime(WaitTimeoutValue, m_waitTimeoutValueUnitOfTime);
            }
            else
            {
                // Both strings are cleared, not only the idle duration, when the task is not tied
                // to idle.
                IdleDuration = string.Empty;
                WaitTimeout = string.Empty;
            }
        }
    }
}
