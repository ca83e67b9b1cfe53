/*
 * Wraps a RemoteTaskSettings object so AppKit views can bind to it through key-value coding, using
 * the exported Objective-C key names. Simple properties read and write the wrapped settings
 * directly, and each setter sends both KVO and PropertyChanged notifications. The settings store
 * durations as ISO 8601 strings, while the UI edits separate number, unit and checkbox fields that
 * live only in this class. LoadIntermediateValues splits the stored strings into those fields and
 * must run before editing; SaveIntermediateValues writes them back afterwards, using the static
 * GetPeriodOfTime, GetTimeValue and GetUnitOfTime conversions. Idle options go through a
 * RemoteTaskIdleSettingsModel that is created on first use and loaded and saved in the same two
 * passes.
 */
using System;
using System.ComponentModel;
using System.Linq;

using CoreFoundation;
using Foundation;
using AppKit;
using ObjCRuntime;
using SceneKit;
using SpriteKit;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	// @interface RemoteTaskSettingsModel : NSObject
	public partial class RemoteTaskSettingsModel : NSObject
	{
		// Fields

		private RemoteTaskSettings _remoteTaskSettings;
		/// <summary>
		/// Both lookup arrays start null and are filled on first read of AvailableInstancePolicies
		/// or AvailableUnitsOfTime, then reused.
		/// </summary>
		private NSArray _availableInstancePolicies;
		private NSArray _availableUnitsOfTime;
		private bool _deleteExpiredTask;
		private bool _deleteExpiredTaskImmediately;
		/// <summary>
		/// This flag and the other flag fields are not part of RemoteTaskSettings; they hold the UI
		/// state until SaveIntermediateValues turns them into duration strings.
		/// </summary>
		private bool _hasExecutionTimeLimit;
		private RemoteTaskIdleSettingsModel _idleSettings;
		private bool _restartOnFail;
		/// <summary>
		/// A count of 1 and the unit HOURS match the values LoadIntermediateValues restores when no
		/// stored duration exists, so a fresh model already shows those defaults.
		/// </summary>
		private int _deleteExpiredTaskAfterValue = 1;
		private TaskTriggerUnitOfTime _executionTimeLimitUnitOfTime = TaskTriggerUnitOfTime.HOURS;
		private int _executionTimeLimitValue = 1;
		private TaskTriggerUnitOfTime _restartIntervalUnitOfTime = TaskTriggerUnitOfTime.HOURS;
		private int _restartIntervalValue = 1;

		// Events

		public event PropertyChangedEventHandler PropertyChanged;

		// Constructors

        public RemoteTaskSettingsModel(IntPtr handle) : base(handle)
        {
            // Called when an instance is created from a native handle; a new empty settings object
            // gives the forwarding setters something to write to.
            _remoteTaskSettings = new RemoteTaskSettings();
        }

        public RemoteTaskSettingsModel(RemoteTaskSettings remoteTaskSettings)
        {
            // Keeps the caller's object itself, not a copy, so every setter change shows up in
            // that object. Getters tolerate a null argument, but setters do not check for null.
            _remoteTaskSettings = remoteTaskSettings;
        }

        // Methods

        protected void OnPropertyChanged(string name)
        {
            // Raises the event only when a handler is attached; otherwise the change notifies KVO
            // observers alone.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        // Properties

        [Export("allowDemandStart")]
		public bool AllowDemandStart
        {
            // Returns false when no settings object is wrapped; the boolean getters below work the
            // same way.
            get => _remoteTaskSettings?.AllowDemandStart ?? false;
            set
            {
                // Skips all notifications when the value is unchanged. WillChangeValue must come
                // before the write and DidChangeValue after it, so KVO observers can see the old
                // and new values.
                if (_remoteTaskSettings.AllowDemandStart != value)
                {
                    WillChangeValue("allowDemandStart");
                    _remoteTaskSettings.AllowDemandStart = value;
                    DidChangeValue("allowDemandStart");
                    OnPropertyChanged("AllowDemandStart");
                }
            }
        }
        [Export("allowHardTerminate")]
		public bool AllowHardTerminate
        {
            get => _remoteTaskSettings?.AllowHardTerminate ?? false;
            set
            {
                if (_remoteTaskSettings.AllowHardTerminate != value)
                {
                    WillChangeValue("allowHardTerminate");
                    _remoteTaskSettings.AllowHardTerminate = value;
                    DidChangeValue("allowHardTerminate");
                    OnPropertyChanged("AllowHardTerminate");
                }
            }
        }
        [Export("deleteExpiredTaskAfter")]
		public string DeleteExpiredTaskAfter
        {
            // Returns null only when no settings are wrapped; a wrapped object with a null string
            // gives an empty string, so a bound text field shows nothing instead of a nil value.
            get => _remoteTaskSettings != null ? _remoteTaskSettings.DeleteExpiredTaskAfter ?? string.Empty : null;
            set
            {
                if (_remoteTaskSettings.DeleteExpiredTaskAfter != value)
                {
                    WillChangeValue("deleteExpiredTaskAfter");
                    _remoteTaskSettings.DeleteExpiredTaskAfter = value;
                    DidChangeValue("deleteExpiredTaskAfter");
                    OnPropertyChanged("DeleteExpiredTaskAfter");
                }
            }
        }
        [Export("disallowStartIfOnBatteries")]
		public bool DisallowStartIfOnBatteries
        {
            get => _remoteTaskSettings?.DisallowStartIfOnBatteries ?? false;
            set
            {
                if (_remoteTaskSettings.DisallowStartIfOnBatteries != value)
                {
                    WillChangeValue("disallowStartIfOnBatteries");
                    _remoteTaskSettings.DisallowStartIfOnBatteries = value;
                    DidChangeValue("disallowStartIfOnBatteries");
                    OnPropertyChanged("DisallowStartIfOnBatteries");
                }
            }
        }
        [Export("enabled")]
		public bool Enabled
        {
            get => _remoteTaskSettings?.Enabled ?? false;
            set
            {
                if (_remoteTaskSettings.Enabled != value)
                {
                    WillChangeValue("enabled");
                    _remoteTaskSettings.Enabled = value;
                    DidChangeValue("enabled");
                    OnPropertyChanged("Enabled");
                }
            }
        }
        [Export("executionTimeLimit")]
		public string ExecutionTimeLimit
        {
            // Holds the stored ISO 8601 limit string, where "PT0S" means no limit;
            // LoadIntermediateValues and SaveIntermediateValues convert it to and from the
            // separate fields.
            get => _remoteTaskSettings != null ? _remoteTaskSettings.ExecutionTimeLimit ?? string.Empty : null;
            set
            {
                if (_remoteTaskSettings.ExecutionTimeLimit != value)
                {
                    WillChangeValue("executionTimeLimit");
                    _remoteTaskSettings.ExecutionTimeLimit = value;
                    DidChangeValue("executionTimeLimit");
                    OnPropertyChanged("ExecutionTimeLimit");
                }
            }
        }
        [Export("hidden")]
		public bool Hidden
        {
            get => _remoteTaskSettings?.Hidden ?? false;
            set
            {
                if (_remoteTaskSettings.Hidden != value)
                {
                    WillChangeValue("hidden");
                    _remoteTaskSettings.Hidden = value;
                    DidChangeValue("hidden");
                    OnPropertyChanged("Hidden");
                }
            }
        }
        [Export("restartCount")]
		public int RestartCount
        {
            // Gives 0 when no settings are wrapped.
            get => _remoteTaskSettings?.RestartCount ?? 0;
            set
            {
                if (_remoteTaskSettings.RestartCount != value)
                {
                    WillChangeValue("restartCount");
                    _remoteTaskSettings.RestartCount = value;
                    DidChangeValue("restartCount");
                    OnPropertyChanged("RestartCount");
                }
            }
        }
        [Export("restartInterval")]
		public string RestartInterval
        {
            // Holds the stored retry interval; an empty string means the task is not restarted on
            // failure.
            get => _remoteTaskSettings != null ? _remoteTaskSettings.RestartInterval ?? string.Empty : null;
            set
            {
                if (_remoteTaskSettings.RestartInterval != value)
                {
                    WillChangeValue("restartInterval");
                    _remoteTaskSettings.RestartInterval = value;
                    DidChangeValue("restartInterval");
                    OnPropertyChanged("RestartInterval");
                }
            }
        }
        [Export("runOnlyIfIdle")]
		public bool RunOnlyIfIdle
        {
            get => _remoteTaskSettings?.RunOnlyIfIdle ?? false;
            set
            {
                if (_remoteTaskSettings.RunOnlyIfIdle != value)
                {
                    WillChangeValue("runOnlyIfIdle");
                    _remoteTaskSettings.RunOnlyIfIdle = value;
                    DidChangeValue("runOnlyIfIdle");
                    OnPropertyChanged("RunOnlyIfIdle");
                }
            }
        }
        [Export("runOnlyIfNetworkAvailable")]
		public bool RunOnlyIfNetworkAvailable
        {
            get => _remoteTaskSettings?.RunOnlyIfNetworkAvailable ?? false;
            set
            {
                if (_remoteTaskSettings.RunOnlyIfNetworkAvailable != value)
                {
                    WillChangeValue("runOnlyIfNetworkAvailable");
                    _remoteTaskSettings.RunOnlyIfNetworkAvailable = value;
                    DidChangeValue("runOnlyIfNetworkAvailable");
                    OnPropertyChanged("RunOnlyIfNetworkAvailable");
                }
            }
        }
        [Export("startWhenAvailable")]
		public bool StartWhenAvailable
        {
            get => _remoteTaskSettings?.StartWhenAvailable ?? false;
            set
            {
                if (_remoteTaskSettings.StartWhenAvailable != value)
                {
                    WillChangeValue("startWhenAvailable");
                    _remoteTaskSettings.StartWhenAvailable = value;
                    DidChangeValue("startWhenAvailable");
                    OnPropertyChanged("StartWhenAvailable");
                }
            }
        }
        [Export("stopIfGoingOnBatteries")]
		public bool StopIfGoingOnBatteries
        {
            get => _remoteTaskSettings?.StopIfGoingOnBatteries ?? false;
            set
            {
                if (_remoteTaskSettings.StopIfGoingOnBatteries != value)
                {
                    WillChangeValue("stopIfGoingOnBatteries");
                    _remoteTaskSettings.StopIfGoingOnBatteries = value;
                    DidChangeValue("stopIfGoingOnBatteries");
                    OnPropertyChanged("StopIfGoingOnBatteries");
                }
            }
        }
        [Export("wakeToRun")]
		public bool WakeToRun
        {
            get => _remoteTaskSettings?.WakeToRun ?? false;
            set
            {
                if (_remoteTaskSettings.WakeToRun != value)
                {
                    WillChangeValue("wakeToRun");
                    _remoteTaskSettings.WakeToRun = value;
                    DidChangeValue("wakeToRun");
                    OnPropertyChanged("WakeToRun");
                }
            }
        }

        /// <summary>
        /// KVO calls this to decide whether to send change notices for a key on its own. The listed
        /// keys return false because their setters already call WillChangeValue and DidChangeValue
        /// by hand, so observers get one notice per real change.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            var keys = new string[]{
                "allowDemandStart",
                "allowHardTerminate",
                "deleteExpiredTaskAfter",
                "disallowStartIfOnBatteries",
                "enabled",
                "executionTimeLimit",
                "hidden",
                "restartCount",
                "restartInterval",
                "runOnlyIfIdle",
                "runOnlyIfNetworkAvailable",
                "startWhenAvailable",
                "stopIfGoingOnBatteries",
                "wakeToRun",
            };

            // Linq Contains uses ordinary case-sensitive string equality, so only the exact
            // camel-case key names match; every other key returns true.
            if (keys.Contains(key))
                return false;

            return true;
        }

        [Export("availableInstancePolicies")]
        public NSArray AvailableInstancePolicies
        {
            get
            {
                if (_availableInstancePolicies == null)
                {
                    // The enum list is built once and cached, so later reads return the same
                    // NSArray instance.
                    _availableInstancePolicies = UIHelper.GetEnumValues<RemoteTaskInstancesPolicy>();
                }

                return _availableInstancePolicies;
            }
        }

        [Export("availableUnitsOfTime")]
        public NSArray AvailableUnitsOfTime
        {
            get
            {
                if (_availableUnitsOfTime == null)
                {
                    // Shared by both unit pickers; ExecutionTimeLimitUnitOfTime and
                    // RestartIntervalUnitOfTime look up their current entry in this one array.
                    _availableUnitsOfTime = UIHelper.GetEnumValues<TaskTriggerUnitOfTime>();
                }

                return _availableUnitsOfTime;
            }    
        }

        [Export("executionTimeLimitUnitOfTime")]
        public EnumValueModel ExecutionTimeLimitUnitOfTime
        {
            // Finds the entry whose Value equals the stored execution-limit unit, so the popup
            // shows an item from its own content array. Returns null if there is no match, and
            // builds a new managed array on every read.
            get => NSArray.FromArray<EnumValueModel>(AvailableUnitsOfTime).FirstOrDefault(IsExecutionTimeLimitUnitOfTime);
            set
            {
                // A null selection, or a Value not defined in TaskTriggerUnitOfTime, falls back to
                // HOURS instead of storing an unknown unit.
                if (value == null || !Enum.IsDefined(typeof(TaskTriggerUnitOfTime), value.Value))
                {
                    SetExecutionTimeLimitUnitOfTime(TaskTriggerUnitOfTime.HOURS);
                }
                else
                {
                    SetExecutionTimeLimitUnitOfTime((TaskTriggerUnitOfTime)value.Value);
                }
            }
        }

        [Export("executionTimeLimitValue")]
        public int ExecutionTimeLimitValue
        {
            set
            {
                // Sends notices on every set, even when the number is unchanged; the value stays
                // in this model until SaveIntermediateValues.
                WillChangeValue("executionTimeLimitValue");
                _executionTimeLimitValue = value;
                DidChangeValue("executionTimeLimitValue");
            }
            get => _executionTimeLimitValue;
        }

        [Export("hasExecutionTimeLimit")]
        public bool HasExecutionTimeLimit
        {
            set
            {
                // Enables the execution-limit fields in the UI; SaveIntermediateValues writes
                // "PT0S" when this is false.
                WillChangeValue("hasExecutionTimeLimit");
                _hasExecutionTimeLimit = value;
                DidChangeValue("hasExecutionTimeLimit");
            }
            get => _hasExecutionTimeLimit;
        }

        [Export("idleSettings")]
        public RemoteTaskIdleSettingsModel IdleSettings
        {
            get
            {
                if (_idleSettings == null)
                {
                    // Built on first read from the wrapped settings' IdleSettings, so
                    // LoadIntermediateValues and SaveIntermediateValues always work on the same
                    // child model.
                    _idleSettings = new RemoteTaskIdleSettingsModel(_remoteTaskSettings.IdleSettings);
                }

                return _idleSettings;
            }
        }

        [Export("instancePolicy")]
        public EnumValueModel InstancePolicy
        {
            set
            {
                // Writes straight into MultipleInstances. A null or undefined selection stores the
                // enum's default, the member with value 0.
                WillChangeValue("instancePolicy");

                if (value == null || !Enum.IsDefined(typeof(RemoteTaskInstancesPolicy), value.Value))
                {
                    _remoteTaskSettings.MultipleInstances = default(RemoteTaskInstancesPolicy);
                }
                else
                {
                    _remoteTaskSettings.MultipleInstances = (RemoteTaskInstancesPolicy)value.Value;
                }

                DidChangeValue("instancePolicy");
            }
        }

        /// <summary>
        /// Gives callers the wrapped settings object after SaveIntermediateValues has copied the
        /// edited fields into it. It is not exported to Objective-C.
        /// </summary>
        public RemoteTaskSettings RemoteTaskSettings
        {
            get => _remoteTaskSettings;
        }

        [Export("restartIntervalUnitOfTime")]
        public EnumValueModel RestartIntervalUnitOfTime
        {
            // Works like ExecutionTimeLimitUnitOfTime but matches against the restart-interval
            // unit field.
            get => NSArray.FromArray<EnumValueModel>(AvailableUnitsOfTime).FirstOrDefault(IsRestartIntervalUnitOfTime);
            set
            {
                // The fallback is HOURS, the same unit LoadIntermediateValues uses when no
                // interval is stored.
                if (value == null || !Enum.IsDefined(typeof(TaskTriggerUnitOfTime), value.Value))
                {
                    SetRestartIntervalUnitOfTime(TaskTriggerUnitOfTime.HOURS);
                }
                else
                {
                    SetRestartIntervalUnitOfTime((TaskTriggerUnitOfTime)value.Value);
                }
            }
        }

        [Export("restartIntervalValue")]
        public int RestartIntervalValue
        {
            set
            {
                WillChangeValue("restartIntervalValue");
                // A value of 0 saved here makes GetPeriodOfTime return an empty string, which
                // clears the stored interval.
                _restartIntervalValue = value;
                DidChangeValue("restartIntervalValue");
            }
            get => _restartIntervalValue;
        }

        [Export("restartOnFail")]
        public bool RestartOnFail
        {
            set
            {
                // Set by LoadIntermediateValues from whether RestartInterval is non-empty; when
                // false, SaveIntermediateValues clears the interval and sets RestartCount to 0.
                WillChangeValue("restartOnFail");
                _restartOnFail = value;
                DidChangeValue("restartOnFail");
            }
            get => _restartOnFail;
        }

        /// <summary>
        /// Export makes this key reachable from bindings even though the C# property is not public.
        /// </summary>
        [Export("deleteExpiredTask")]
        bool DeleteExpiredTask
        {
            set
            {
                WillChangeValue("deleteExpiredTask");
                _deleteExpiredTask = value;
                DidChangeValue("deleteExpiredTask");
            }
            get => _deleteExpiredTask;
        }

        /// <summary>
        /// Counts days; SaveIntermediateValues always writes it with a "D" suffix.
        /// </summary>
        [Export("deleteExpiredTaskAfterValue")]
        int DeleteExpiredTaskAfterValue
        {
            set
            {
                WillChangeValue("deleteExpiredTaskAfterValue");
                _deleteExpiredTaskAfterValue = value;
                DidChangeValue("deleteExpiredTaskAfterValue");
            }
            get => _deleteExpiredTaskAfterValue;
        }

        /// <summary>
        /// When true, SaveIntermediateValues writes "PT0S" and ignores DeleteExpiredTaskAfterValue.
        /// </summary>
        [Export("deleteExpiredTaskImmediately")]
        bool DeleteExpiredTaskImmediately
        {
            set
            {
                WillChangeValue("deleteExpiredTaskImmediately");
                _deleteExpiredTaskImmediately = value;
                DidChangeValue("deleteExpiredTaskImmediately");
            }
            get => _deleteExpiredTaskImmediately;
        }

        /// <summary>
        /// Builds an ISO 8601 duration string: 30 with MINUTES gives "PT30M", and 2 with DAYS gives
        /// "P2D". A value of 0, or a unit not covered by the switch, gives an empty string.
        /// Negative numbers are written as they are, so -5 with HOURS gives "PT-5H".
        /// </summary>
        public static string GetPeriodOfTime(int value, TaskTriggerUnitOfTime unit)
        {
            if (value == 0)
            {
                return string.Empty;
            }

            switch (unit)
            {
                case TaskTriggerUnitOfTime.SECONDS:
                    return $"PT{value}S";
                case TaskTriggerUnitOfTime.MINUTES:
                    return $"PT{value}M";
                case TaskTriggerUnitOfTime.HOURS:
                    return $"PT{value}H";
                case TaskTriggerUnitOfTime.DAYS:
                    return $"P{value}D";
            }

            return string.Empty;
        }

        /// <summary>
        /// Joins every digit in the string and ignores all other characters, so "PT30M" gives 30
        /// and "P1DT2H" gives 12. The result is then clamped to the given range. An empty input
        /// gives 1, and so does "PT0S" while ignoreZero is true.
        /// </summary>
        public static int GetTimeValue(string periodOfTime, int minimum = int.MinValue, int maximum = int.MaxValue, bool ignoreZero = true)
        {
            if (string.IsNullOrEmpty(periodOfTime) || (ignoreZero && periodOfTime == "PT0S"))
            {
                // Returning 1 here lets the numeric field start at one unit instead of zero.
                return 1;
            }

            var timeValue = string.Empty;

            foreach (var c in periodOfTime)
            {
                if (c == 'P' || c == 'T')
                {
                    continue;
                }

                if (char.IsDigit(c))
                {
                    timeValue += c;
                }
            }

            // int.Parse throws FormatException when the string has no digits, and
            // OverflowException when the digits exceed int range; the clamping below never sees
            // those cases.
            var time = int.Parse(timeValue);
            
            if (time < minimum)
            {
                time = minimum;
            }

            if (time > maximum)
            {
                time = maximum;
            }

            return time;
        }

        /// <summary>
        /// Reads the unit from the letters after skipping 'P' and 'T', and the last recognised
        /// letter wins, so "P1DT2H" gives HOURS. 'M' always maps to MINUTES, wherever it appears.
        /// Empty strings, "PT0S" and strings with no D, H, M or S all give HOURS.
        /// </summary>
        public static TaskTriggerUnitOfTime GetUnitOfTime(string periodOfTime)
        {
            var unit = TaskTriggerUnitOfTime.HOURS;

            if (string.IsNullOrEmpty(periodOfTime) || periodOfTime == "PT0S")
            {
                return unit;
            }

            foreach (var c in periodOfTime)
            {
                if (c == 'P' || c == 'T')
                {
                    continue;
                }

                if (!char.IsDigit(c))
                {
                    switch (c)
                    {
                        case 'D':
                            unit = TaskTriggerUnitOfTime.DAYS;
                            continue;

                        case 'H':
                            unit = TaskTriggerUnitOfTime.HOURS;
                            continue;

                        case 'M':
                            unit = TaskTriggerUnitOfTime.MINUTES;
                            continue;

                        case 'S':
                            unit = TaskTriggerUnitOfTime.SECONDS;
                            continue;
                    }
                }
            }

            return unit;
        }

        /// <summary>
        /// Must run before the UI edits the intermediate fields. It splits each stored duration
        /// string into a flag, a number and a unit; the property setters used here send KVO notices
        /// so bound controls refresh.
        /// </summary>
        public void LoadIntermediateValues()
        {
            if (!string.IsNullOrEmpty(RestartInterval))
            {
                RestartOnFail = true;
                RestartIntervalValue = GetTimeValue(RestartInterval);
                SetRestartIntervalUnitOfTime(GetUnitOfTime(RestartInterval));
            }
            else
            {
                // With no interval, this writes RestartCount = 1 into the wrapped settings through
                // the forwarding setter, not just into a UI field.
                RestartOnFail = false;
                RestartIntervalValue = 1;
                SetRestartIntervalUnitOfTime(TaskTriggerUnitOfTime.HOURS);
                RestartCount = 1;
            }

            // Only the exact string "PT0S" means no limit. An empty string counts as having a
            // limit and becomes 1 HOURS through the defaults in GetTimeValue and GetUnitOfTime.
            if (ExecutionTimeLimit != "PT0S")
            {
                HasExecutionTimeLimit = true;
                ExecutionTimeLimitValue = GetTimeValue(ExecutionTimeLimit);
                SetExecutionTimeLimitUnitOfTime(GetUnitOfTime(ExecutionTimeLimit));
            }
            else
            {
                HasExecutionTimeLimit = false;
                ExecutionTimeLimitValue = 1;
                SetExecutionTimeLimitUnitOfTime(TaskTriggerUnitOfTime.HOURS);
            }

            if (!string.IsNullOrEmpty(DeleteExpiredTaskAfter))
            {
                DeleteExpiredTask = true;

                // Passing ignoreZero false lets "PT0S" come back as 0, which marks immediate
                // deletion; "P3D" gives 3. The unit letter is not read, only the digits.
                var value = GetTimeValue(DeleteExpiredTaskAfter, int.MinValue, int.MaxValue, false);

                if (value == 0)
                {
                    DeleteExpiredTaskImmediately = true;
                    DeleteExpiredTaskAfterValue = 1;
                }
                else
                {
                    DeleteExpiredTaskImmediately = false;
                    DeleteExpiredTaskAfterValue = value;
                }
            }
            else
            {
                DeleteExpiredTask = false;
                DeleteExpiredTaskImmediately = false;
                DeleteExpiredTaskAfterValue = 1;
            }

            // The idle child model reads its own intermediate values, using RunOnlyIfIdle to
            // decide its state.
            IdleSettings.LoadIntermediateValues(RunOnlyIfIdle);
        }

        /// <summary>
        /// Reverses LoadIntermediateValues, turning the flags, numbers and units back into duration
        /// strings on the wrapped settings. It should run before RemoteTaskSettings is read for
        /// saving.
        /// </summary>
        public void SaveIntermediateValues()
        {
            if (RestartOnFail)
            {
                // Uses the backing unit field, not the EnumValueModel property, so no array lookup
                // is needed; for example 10 with MINUTES gives "PT10M".
                RestartInterval = GetPeriodOfTime(RestartIntervalValue, _restartIntervalUnitOfTime);
            }
            else
            {
                RestartInterval = string.Empty;
                // Clears the retry count as well as the interval, so a task that does not restart
                // keeps no retry count.
                RestartCount = 0;
            }

            if (HasExecutionTimeLimit)
            {
                ExecutionTimeLimit = GetPeriodOfTime(ExecutionTimeLimitValue, _executionTimeLimitUnitOfTime);
            }
            else
            {
                // "PT0S" is the exact marker that LoadIntermediateValues treats as having no
                // limit.
                ExecutionTimeLimit = "PT0S";
            }

            if (DeleteExpiredTask)
            {
                if (DeleteExpiredTaskImmediately)
                {
                    // "PT0S" reads back as 0 in LoadIntermediateValues because it calls
                    // GetTimeValue with ignoreZero false, which turns immediate deletion back on.
                    DeleteExpiredTaskAfter = "PT0S";
                }
                else
                {
                    // The expiry delay is always written in days, so a value of 3 gives "P3D".
                    DeleteExpiredTaskAfter = $"P{DeleteExpiredTaskAfterValue}D";
                }
            }
            else
            {
                DeleteExpiredTaskAfter = string.Empty;
            }

            // The idle child model writes its fields back under the same RunOnlyIfIdle flag it
            // used when loading.
            IdleSettings.SaveIntermediateValues(RunOnlyIfIdle);
        }

        /// <summary>
        /// Changes the unit under the exported executionTimeLimitUnitOfTime key, so bound popups
        /// read its getter again and select the matching array entry.
        /// </summary>
        private void SetExecutionTimeLimitUnitOfTime(TaskTriggerUnitOfTime unit)
        {
            WillChangeValue("executionTimeLimitUnitOfTime");
            _executionTimeLimitUnitOfTime = unit;
            DidChangeValue("executionTimeLimitUnitOfTime");
        }

        /// <summary>
        /// Used by LoadIntermediateValues and by the RestartIntervalUnitOfTime setter, so both
        /// paths send the same notice.
        /// </summary>
        private void SetRestartIntervalUnitOfTime(TaskTriggerUnitOfTime unit)
        {
            WillChangeValue("restartIntervalUnitOfTime");
            _restartIntervalUnitOfTime = unit;
            DidChangeValue("restartIntervalUnitOfTime");
        }

        private bool IsExecutionTimeLimitUnitOfTime(EnumValueModel enumValue)
        {
            // Compares the entry's integer Value with the enum's underlying integer, for use as a
            // FirstOrDefault predicate.
            return enumValue.Value == (int)_executionTimeLimitUnitOfTime;
        }

        private bool IsInstancePolicy(EnumValueModel enumValue)
        {
            // Matches the entry whose Value equals the wrapped settings' MultipleInstances, using
            // the same integer comparison.
            return enumValue.Value == (int)_remoteTaskSettings.MultipleInstances;
        }

        private bool IsRestartIntervalUnitOfTime(EnumValueModel enumValue)
        {
            // Predicate for the RestartIntervalUnitOfTime getter, matching on the restart unit
            // field.
            return enumValue.Value == (int)_restartIntervalUnitOfTime;
        }
	}
}
