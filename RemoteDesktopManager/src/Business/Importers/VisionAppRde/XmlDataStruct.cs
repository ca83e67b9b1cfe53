namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// The item list carried in SettingsData.Data: the folder, session and credential nodes, and their property blocks. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class XmlDataStruct
    {
        public XmlDataStructBaseItem[] BaseItems { get; set; }
        public XmlDataStructPropertiesItemData[] Properties { get; set; }
    }
}
