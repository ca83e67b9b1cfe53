namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The block linking a session to a stored credential. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class AssignedCredentialsProperties
    {
        public string CredentialsId { get; set; }
        public bool SSO { get; set; }
    }
}
