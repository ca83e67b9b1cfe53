/*
 * Models a scheduled task as a tree for XmlSerializer. A task owns a definition; the definition
 * owns registration info, settings, actions and triggers; the settings own idle settings. Each
 * constructor builds its children, so a new tree has no null branches. Each constructor also puts
 * members at their DefaultValue, because the serializer neither writes nor assigns a member
 * holding that value. Copy walks down the tree: each level starts from a shallow MemberwiseClone
 * and replaces its child objects and lists with their own copies. The UnknownProperties arrays
 * stay shared at every level.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	[XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
	public class RemoteTask
	{
		#region Properties

        /// <summary>
        /// The constructor always sets this, and Copy gives the copy its own instance. Edits to a
        /// copied task's definition therefore do not reach the source task.
        /// </summary>
        public RemoteTaskDefinition Definition { get; set; }

        #region Enabled

        [DefaultValue(false)]
        public bool Enabled { get; set; }

        #endregion

        #region Name

        [DefaultValue("")]
        public string Name { get; set; }

        #endregion

        #region NextRunTime

        /// <summary>
        /// No DefaultValue applies here. ShouldSerializeNextRunTime omits the constructor's
        /// DateTime.MinValue instead.
        /// </summary>
        public DateTime NextRunTime { get; set; }

        #endregion

        #region Path

        [DefaultValue("")]
        public string Path { get; set; }

        #endregion

        #region State

        /// <summary>
        /// The DefaultValue matches the constructor's Unknown. An Unknown state is not written and
        /// reads back as Unknown.
        /// </summary>
        [DefaultValue(RemoteTaskState.Unknown)]
        public RemoteTaskState State { get; set; }

        #endregion

		/// <summary>
		/// Keeps XML elements that no property matches and writes them back out.
		/// </summary>
		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#endregion

		public RemoteTask()
        {
            Definition = new RemoteTaskDefinition();
            Enabled = false;
            NextRunTime = DateTime.MinValue;
            Name = string.Empty;
            Path = string.Empty;
            State = RemoteTaskState.Unknown;
        }

        /// <summary>
        /// Starts from a shallow clone, then replaces Definition with its own deep copy; a null
        /// Definition stays null. Strings and enums need no copying.
        /// </summary>
        public RemoteTask Copy()
        {
            RemoteTask copy = this.MemberwiseClone() as RemoteTask;
            if (copy != null)
            {
                copy.Definition = this.Definition == null ? null : this.Definition.Copy();
            }
            return copy;
        }

        /// <summary>
        /// XmlSerializer calls a public ShouldSerialize method named after a property and skips
        /// that property when the method returns false.
        /// </summary>
        public bool ShouldSerializeNextRunTime()
        {
            return NextRunTime != DateTime.MinValue;
        }
	}

	[XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
	[Serializable()]
	public class RemoteTaskAction
    {
        #region Properties

        #region Arguments

        [DefaultValue("")]
        public string Arguments { get; set; }

        #endregion

        #region Id

        [DefaultValue("")]
        public string Id { get; set; }

        #endregion

        #region Path

        [DefaultValue("")]
        public string Path { get; set; }

        #endregion

        #region Type

        /// <summary>
        /// This default equals the constructor's Exec, so an Exec action writes no Type element.
        /// </summary>
        [DefaultValue(RemoteTaskActionType.Exec)]
        public RemoteTaskActionType Type { get; set; }

        #endregion

		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#region WorkingDirectory

		[DefaultValue("")]
        public string WorkingDirectory { get; set; }

        #endregion

        #endregion

        public RemoteTaskAction()
        {
            Arguments = string.Empty;
            Id = string.Empty;
            Path = string.Empty;
            WorkingDirectory = string.Empty;
            Type = RemoteTaskActionType.Exec;
        }

        /// <summary>
        /// Every member is a string or an enum except UnknownProperties, which the copy shares.
        /// </summary>
        public RemoteTaskAction Copy()
        {
            return this.MemberwiseClone() as RemoteTaskAction;
        }
    }

    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
    public class RemoteTaskDefinition
    {
        #region Properties

        #region Actions

        /// <summary>
        /// The constructor creates an empty list, so a definition without actions serializes with
        /// no null list.
        /// </summary>
        public System.Collections.Generic.List<RemoteTaskAction> Actions { get; set; }

        #endregion

        #region Data

        [DefaultValue("")]
        public string Data { get; set; }

        #endregion

        #region RegistrationInfo

        public RemoteTaskRegistrationInfo RegistrationInfo { get; set; }

        #endregion

        #region Settings

        public RemoteTaskSettings Settings { get; set; }

        #endregion

        #region Triggers

        public System.Collections.Generic.List<RemoteTaskTrigger> Triggers { get; set; }

		#endregion

		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#endregion

		/// <summary>
		/// Builds every child, so a new definition can be filled without null checks.
		/// </summary>
		public RemoteTaskDefinition()
        {
            RegistrationInfo = new RemoteTaskRegistrationInfo();
            Settings = new RemoteTaskSettings();
            Actions = new System.Collections.Generic.List<RemoteTaskAction>();
            Triggers = new System.Collections.Generic.List<RemoteTaskTrigger>();
            Data = string.Empty;
        }

        public RemoteTaskDefinition Copy()
        {
            RemoteTaskDefinition copy = this.MemberwiseClone() as RemoteTaskDefinition;
            if (copy != null)
            {
                // Select with ToList builds a new list, copying each action through its own Copy.
                // A null entry stays null through the ?. operator. For example, [a, null] becomes
                // [copy of a, null].
                copy.Actions = this.Actions == null ? null : this.Actions.Select(action => action?.Copy()).ToList();
                copy.RegistrationInfo = this.RegistrationInfo == null ? null : this.RegistrationInfo.Copy();
                copy.Settings = this.Settings == null ? null : this.Settings.Copy();
                // Triggers get the same treatment: a new list in which each element comes from
                // that trigger's Copy.
                copy.Triggers = this.Triggers == null ? null : this.Triggers.Select(trigger => trigger?.Copy()).ToList();
            }
            return copy;
        }
    }

	[XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
	[Serializable()]
	public class RemoteTaskIdleSettings
    {
        #region Properties

        #region IdleDuration

        [DefaultValue("")]
        public string IdleDuration { get; set; }

        #endregion

        #region RestartOnIdle

        [DefaultValue(false)]
        public bool RestartOnIdle { get; set; }

        #endregion

        #region StopOnIdleEnd

        [DefaultValue(false)]
        public bool StopOnIdleEnd { get; set; }

        #endregion

		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#region WaitTimeout

		[DefaultValue("")]
        public string WaitTimeout { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// StopOnIdleEnd is left at bool's default of false, which equals its DefaultValue.
        /// </summary>
        public RemoteTaskIdleSettings()
        {
            IdleDuration = string.Empty;
            RestartOnIdle = false;
            RestartOnIdle = false;
            WaitTimeout = string.Empty;
        }

        public RemoteTaskIdleSettings Copy()
        {
            // All members are strings or bools apart from the shared UnknownProperties.
            return this.MemberwiseClone() as RemoteTaskIdleSettings;
        }
    }

    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
    public class RemoteTaskRegistrationInfo
    {
        #region Properties

        #region Author

        [DefaultValue("")]
        public string Author { get; set; }

        #endregion

        #region Date

        [DefaultValue("")]
        public string Date { get; set; }

        #endregion

        #region Description

        [DefaultValue("")]
        public string Description { get; set; }

        #endregion

		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#endregion

		public RemoteTaskRegistrationInfo()
        {
            Author = string.Empty;
            Date = string.Empty;
            Description = string.Empty;
        }

        public RemoteTaskRegistrationInfo Copy()
        {
            // A shallow clone copies every string by reference, and strings are immutable.
            return this.MemberwiseClone() as RemoteTaskRegistrationInfo;
        }
    }

    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
    public class RemoteTaskSettings
    {
        #region Properties

        #region AllowDemandStart

        [DefaultValue(false)]
        public bool AllowDemandStart { get; set; }

        #endregion

        #region AllowHardTerminate

        [DefaultValue(false)]
        public bool AllowHardTerminate { get; set; }

        #endregion

        #region DeleteExpiredTaskAfter

        [DefaultValue("")]
        public string DeleteExpiredTaskAfter { get; set; }

        #endregion

        #region DisallowStartIfOnBatteries

        [DefaultValue(false)]
        public bool DisallowStartIfOnBatteries { get; set; }

        #endregion

        #region Enabled

        [DefaultValue(false)]
        public bool Enabled { get; set; }

        #endregion

        #region ExecutionTimeLimit

        [DefaultValue("")]
        public string ExecutionTimeLimit { get; set; }

        #endregion

        #region Hidden

        [DefaultValue(false)]
        public bool Hidden { get; set; }

        #endregion

        #region IdleSettings

        /// <summary>
        /// The constructor builds this, and Copy replaces it in the copy with a separate instance.
        /// </summary>
        public RemoteTaskIdleSettings IdleSettings { get; set; }

        #endregion

        #region MultipleInstances

        /// <summary>
        /// IgnoreNew is both the DefaultValue and the constructor value, so it is not written and
        /// reads back unchanged.
        /// </summary>
        [DefaultValue(RemoteTaskInstancesPolicy.IgnoreNew)]
        public RemoteTaskInstancesPolicy MultipleInstances { get; set; }

        #endregion

        #region RestartCount

        [DefaultValue(0)]
        public int RestartCount { get; set; }

        #endregion

        #region RestartInterval

        [DefaultValue("")]
        public string RestartInterval { get; set; }

        #endregion

        #region RunOnlyIfIdle

        [DefaultValue(false)]
        public bool RunOnlyIfIdle { get; set; }

        #endregion

        #region RunOnlyIfNetworkAvailable

        [DefaultValue(false)]
        public bool RunOnlyIfNetworkAvailable { get; set; }

        #endregion

        #region StartWhenAvailable

        [DefaultValue(false)]
        public bool StartWhenAvailable { get; set; }

		#endregion

		#region StopIfGoingOnBatteries

		[DefaultValue(false)]
		public bool StopIfGoingOnBatteries { get; set; }

		#endregion

		[XmlAnyElement()]
		public XmlElement[] UnknownProperties { get; set; }

		#region WakeToRun

		[DefaultValue(false)]
        public bool WakeToRun { get; set; }

        #endregion

		#endregion

		/// <summary>
		/// Each assignment equals the member's DefaultValue, so a fresh settings object serializes
		/// with only IdleSettings and any unknown elements.
		/// </summary>
		public RemoteTaskSettings()
        {
            AllowDemandStart = false;
            AllowHardTerminate = false;
            DeleteExpiredTaskAfter = string.Empty;
            DisallowStartIfOnBatteries = false;
            Enabled = false;
            ExecutionTimeLimit = string.Empty;
            Hidden = false;
            StartWhenAvailable = false;
            RestartInterval = string.Empty;
            RestartCount = 0;
            RunOnlyIfIdle = false;
            StopIfGoingOnBatteries = false;
            WakeToRun = false;
            RunOnlyIfNetworkAvailable = false;
            IdleSettings = new RemoteTaskIdleSettings();
            MultipleInstances = RemoteTaskInstancesPolicy.IgnoreNew;
        }

        public RemoteTaskSettings Copy()
        {
            RemoteTaskSettings copy = this.MemberwiseClone() as RemoteTaskSettings;
            if (copy != null)
            {
                // Gives the copy its own idle settings object, so changes to one task's idle
                // settings do not reach the other.
                copy.IdleSettings = IdleSettings.Copy();
            }
            return copy;
        }
    }
}
