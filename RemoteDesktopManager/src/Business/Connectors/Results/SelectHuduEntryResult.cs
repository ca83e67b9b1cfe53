namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results
{
    /// <summary>
    /// The Hudu password chosen in the picker at connect time: its name, company and ID (the resolver
    /// fetches the user name and password). The other values are only meaningful when Cancel is false.
    /// </summary>
    public class SelectHuduEntryResult
    {
        public bool Cancel { get; set; }

        public string CompanyID { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }
    }
}
