using System.Runtime.Serialization;

namespace Daldevel.Hub.Interoperability.Common.Attributes
{
    /// <summary>
    /// There are no explicit numbers, so reordering changes the integers. The EnumMember strings
    /// are the serialized names, so they must stay the same, including the mixed-case "brarovanSDK".
    /// </summary>
    public enum ConfigurationType
    {
        [EnumMember(Value = "brarovan")]
        Brarovan,
        [EnumMember(Value = "cloud")]
        Cloud,
        [EnumMember(Value = "crm")]
        Crm,
        [EnumMember(Value = "store")]
        Store,
        [EnumMember(Value = "hub")]
        Hub,
        [EnumMember(Value = "dodb")]
        Dodb,
        [EnumMember(Value = "brarovanSDK")]
        BrarovanSDK
    }
}
