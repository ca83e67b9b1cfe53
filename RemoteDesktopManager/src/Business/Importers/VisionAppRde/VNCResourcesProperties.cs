namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The VNC resources block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class VNCResourcesProperties
    {
        public bool Clipboard { get; set; }
        public string CursorType { get; set; }
        public bool SwapMouseButtons { get; set; }
        public bool MouseButtonEmulation { get; set; }
    }
}
