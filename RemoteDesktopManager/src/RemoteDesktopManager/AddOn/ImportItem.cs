namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// One entry offered for import: where it goes, what it is called, its host (or URL), the object
    /// it comes from (Tag) and the existing entries it matches (ExistList).
    /// </summary>
    public class ImportItem
    {
        public ImportItem(string group, string name, string host, object tag, string typeName = null)
        {
            Group = group;
            Name = name;
            Host = host;
            Tag = tag;
            TypeName = typeName;
        }

        public string ExistList { get; set; }

        public string Group { get; set; }

        public string Host { get; set; }

        public string Name { get; set; }

        public object Tag { get; set; }

        public string TypeName { get; set; }
    }
}
