namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The Telnet connection block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class TelnetConnectionProperties
    {
        public double Port { get; set; }
        public string PuTTYSession { get; set; }
    }
}
