namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A status an entry or a log can be given: its ID (a GUID string) and its display name.
    /// </summary>
    public class StatusDescriptor
    {
        public StatusDescriptor()
        {
        }

        public StatusDescriptor(string id, string name)
        {
            ID = id;
            Name = name;
        }

        public string ID { get; set; }

        public string Name { get; set; }
    }
}
