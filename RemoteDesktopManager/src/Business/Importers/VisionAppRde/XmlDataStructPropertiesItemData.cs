namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// One property block of a node; XmlData is the block's XML as Base64 text. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class XmlDataStructPropertiesItemData
    {
        public string ItemId { get; set; }
        public string XmlData { get; set; }
    }
}
