namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The ICA connection block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class ICAConnectionProperties
    {
        public double Port { get; set; }
        public bool Compression { get; set; }
        public string ColorDepth { get; set; }
        public string Encryption { get; set; }
    }
}
