namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The SSH connection block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class SSHConnectionProperties
    {
        public double Port { get; set; }
        public string PuTTYSession { get; set; }
    }
}
