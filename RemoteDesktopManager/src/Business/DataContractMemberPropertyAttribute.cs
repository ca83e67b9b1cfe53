using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Names a property of an entry's settings for the add-on settings exchange.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DataContractMemberPropertyAttribute : Attribute
    {
        public DataContractMemberPropertyAttribute(string name, string key)
        {
            Name = name;
            Key = key;
        }

        public string Name { get; }

        public string Key { get; }

        public string AddOnName { get; set; }

        public ConnectionPropertyType Type { get; set; }
    }
}
