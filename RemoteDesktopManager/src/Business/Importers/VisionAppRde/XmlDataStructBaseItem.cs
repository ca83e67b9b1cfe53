namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// One node of the item list: a folder, a session or a stored credential. Read by VisionAppRdeImporter through the XmlSerializer; the element names are the property names.
    /// </summary>
    public class XmlDataStructBaseItem
    {
        public string ItemId { get; set; }
        public string ParentItemId { get; set; }
        public string NodeTypeId { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
