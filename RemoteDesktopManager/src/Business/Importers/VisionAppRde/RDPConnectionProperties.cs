namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The RDP connection block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class RDPConnectionProperties
    {
        public double Port { get; set; }
    }
}
