using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Marks the classes and members that the maker's model and serializer generators pick up; Includes
    /// lists the targets (as numbers) they are generated for. The program itself reads none of them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class JsonPartialAttribute : Attribute
    {
        public int[] Includes { get; set; } = Array.Empty<int>();
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class RuleSetableAttribute : Attribute
    {
        public int[] Includes { get; set; } = Array.Empty<int>();
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class DataFieldAttribute : Attribute
    {
        public int[] Includes { get; set; } = Array.Empty<int>();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InventoryEntityAttribute : Attribute
    {
        public int[] Includes { get; set; } = Array.Empty<int>();
    }

    /// <summary>The database tables a class is stored in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
        public int[] Includes { get; set; } = Array.Empty<int>();
    }

    /// <summary>Marks a class stored in a database table; Includes lists the entity classes whose columns it shares.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataTableAttribute : Attribute
    {
        public Type[] Includes { get; set; } = Type.EmptyTypes;
    }

    public enum Tables
    {
        InventoryGenericEntity,
        Incident,
    }

    /// <summary>Where a class's records are kept.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataBaseLocationAttribute : Attribute
    {
        public DataBaseLocationType[] Includes { get; set; } = Array.Empty<DataBaseLocationType>();
    }

    public enum DataBaseLocationType
    {
        SERVERPRIVATE,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class IncludeInCloudSynchronizationAttribute : Attribute
    {
    }

    /// <summary>Marks a class whose texts are localized through its property names.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SmartLocalizeAttribute : Attribute
    {
    }

    /// <summary>Marks a class whose XML serialization is checked by the serializer generator.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ValidateSerializationAttribute : Attribute
    {
    }

    /// <summary>The VPN kind (and sub-kind) an opener handles.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class VPNOpenerAttribute : Attribute
    {
        public VPNOpenerAttribute(VPNApplication application, VPNApplicationSubType subType)
        {
            Application = application;
            SubType = subType;
        }

        public VPNApplication Application { get; }

        public VPNApplicationSubType SubType { get; }
    }

    public enum VPNApplicationSubType
    {
        Apple,
        ExistingGateway,
        ExistingSSHSession,
        SSHNative,
        SonicWallVPNSSLApp,
    }
}

namespace Daldevel
{
    /// <summary>Marks a class serialized with XmlSerializer; Includes lists the extra types it may hold.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XmlSerializerFormatAttribute : Attribute
    {
        public Type[] Includes { get; set; } = Type.EmptyTypes;
    }
}
