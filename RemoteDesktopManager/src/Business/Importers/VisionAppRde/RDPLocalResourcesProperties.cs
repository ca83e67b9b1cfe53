namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The RDP local resources block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class RDPLocalResourcesProperties
    {
        public bool ClipBoard { get; set; }
        public bool LocalDrives { get; set; }
        public bool Printer { get; set; }
        public bool Serial { get; set; }
        public bool PlugAndPlayDevices { get; set; }
        public bool SmartCard { get; set; }
        public string KeyboardMode { get; set; }
        public string RemoteAudioRecording { get; set; }
        public string RemoteAudioPlayback { get; set; }
    }
}
