namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The VNC connection block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class VNCConnectionProperties
    {
        public double Port { get; set; }
        public string Encoding { get; set; }
        public string AuthenticationMode { get; set; }
        public string ProxyIP { get; set; }
        public string ProxyPort { get; set; }
    }
}
