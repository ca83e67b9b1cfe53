namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// One named setting a user shares with the data source's other users; the value is stored as text.
    /// </summary>
    public class SharedSetting
    {
        public SharedSetting()
        {
        }

        public SharedSetting(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
