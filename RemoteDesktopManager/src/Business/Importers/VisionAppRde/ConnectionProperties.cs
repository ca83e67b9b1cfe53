namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The shared connection block of a session: protocol and address. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class ConnectionProperties
    {
        public string Protocol { get; set; }
        public string Destination { get; set; }
        public string IpAddress { get; set; }
        public string Url { get; set; }
        public string MacAddress { get; set; }
    }
}
