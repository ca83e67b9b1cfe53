namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The VNC experience block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class VNCExperienceProperties
    {
        public string ColorDepth { get; set; }
        public bool ViewOnly { get; set; }
        public int CustomJpegQualityValue { get; set; }
        public int CustomCompressionValue { get; set; }
    }
}
