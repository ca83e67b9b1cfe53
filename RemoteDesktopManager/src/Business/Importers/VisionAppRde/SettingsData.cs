namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The outer document of an exported session list; Data holds the item list as escaped XML text. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class SettingsData
    {
        public string Data { get; set; }
    }
}
