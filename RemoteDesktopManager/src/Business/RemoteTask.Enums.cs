/*
 * Enums for remote scheduled tasks: the kind of action, the policy for a new instance, the state,
 * and the kind of trigger. Each enum is Serializable and names a pregenerated serializer assembly.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// XmlSerializer looks in this named assembly for a precompiled serializer, and all four enums
    /// name the same one.
    /// </summary>
    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
    public enum RemoteTaskActionType
    {
        ComHandler,
        Exec,
        SendEmail,
        ShowMessage,
        Executable,
    }

    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable]
    public enum RemoteTaskInstancesPolicy
    {
        IgnoreNew,
        Parallel,
        Queue,
        StopExisting,
    }

    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
    public enum RemoteTaskState
    {
        /// <summary>
        /// These values are explicit, so reordering the members keeps the stored numbers, unlike
        /// the implicit 0-based enums here.
        /// </summary>
        Unknown = 0,
        Disabled = 1,
        Queued = 2,
        Ready = 3,
        Running = 4
    }

    [XmlSerializerAssembly("Daldevel.RemoteManagement.XmlSerializers")]
    [Serializable()]
    public enum RemoteTaskTriggerType
    {
        Event,
        Time,
        Daily,
        Weekly,
        Monthly,
        MonthlyDow,
        Idle,
        Registration,
        Boot,
        Logon,
        SessionStateChange,
        CustomTrigger01,
    }
}
