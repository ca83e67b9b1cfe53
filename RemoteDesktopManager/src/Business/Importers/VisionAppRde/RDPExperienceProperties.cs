namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The RDP experience block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class RDPExperienceProperties
    {
        public bool SmartSizing { get; set; }
        public bool DesktopComposition { get; set; }
        public bool FontSmoothing { get; set; }
        public bool BitmapCaching { get; set; }
        public bool DesktopBackground { get; set; }
        public bool ShowContentsWhileDraging { get; set; }
        public bool VisualStyles { get; set; }
        public string ColorDepth { get; set; }
    }
}
