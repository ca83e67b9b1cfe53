namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The web connection block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class HttpConnectionProperties
    {
        public string BrowserType { get; set; }
    }
}
