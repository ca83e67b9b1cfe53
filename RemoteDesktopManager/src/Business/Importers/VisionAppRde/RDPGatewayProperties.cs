namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The RDP gateway block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class RDPGatewayProperties
    {
        public string CredentialsId { get; set; }
        public string Servername { get; set; }
        public string LogonType { get; set; }
        public string UsageType { get; set; }
        public bool BypassRDG { get; set; }
    }
}
