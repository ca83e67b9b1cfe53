namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The display block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class DisplayProperties
    {
        public bool ShowInTab { get; set; }
        public int Monitor { get; set; }
        public double ResolutionX { get; set; }
        public double ResolutionY { get; set; }
    }
}
