/*
 * Plain holder for one registry value: its name, its data and its value type.
 */
namespace Client
{
    public class UIRegistryKeyValue
    {
        public object Data { get; set; }
        public string Name { get; set; }

        public Daldevel.RemoteDesktopManager.RemoteRegistryKeyValueType Type { get; set; }
    }
}
