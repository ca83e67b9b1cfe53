namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An IT Glue organization, as the organization picker lists it.
    /// </summary>
    public class ITGlueOrganization
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }
}
