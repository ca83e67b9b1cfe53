namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The RDP start program block of a session. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class RDPStartProgramProperties
    {
        public bool StartProgram { get; set; }
        public string ExecutablePath { get; set; }
        public string StartFolder { get; set; }
    }
}
