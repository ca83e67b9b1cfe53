using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// A KeePass 2 XML export as KeePassXmlImporter reads it: the Meta section (its Base64, gzip-compressed
    /// binaries) and the Root group tree with each entry's strings and binary references.
    /// </summary>
    [XmlRoot("KeePassFile")]
    public class KeePassFile
    {
        [XmlElement("Meta", typeof(KeePassFileMeta))]
        [XmlElement("Root", typeof(KeePassFileRoot))]
        public object[] Items { get; set; }
    }

    public class KeePassFileMeta
    {
        [XmlArrayItem("Binary")]
        public KeePassFileMetaBinary[] Binaries { get; set; }
    }

    public class KeePassFileMetaBinary
    {
        [XmlAttribute]
        public string ID { get; set; }

        [XmlText]
        public string Binary { get; set; }
    }

    public class KeePassFileRoot
    {
        [XmlElement("Group")]
        public Group[] Group { get; set; }
    }

    public class Group
    {
        public string UUID { get; set; }

        public string Name { get; set; }

        [XmlElement("Entry")]
        public GroupEntry[] Entry { get; set; }

        [XmlElement("Group")]
        public Group[] Group1 { get; set; }
    }

    public class GroupEntry
    {
        public string UUID { get; set; }

        [XmlElement("String")]
        public GroupEntryString[] String { get; set; } = [];

        [XmlElement("Binary")]
        public GroupEntryBinary[] Binaries { get; set; }
    }

    public class GroupEntryString
    {
        public string Key { get; set; }

        [XmlElement("Value")]
        public GroupEntryStringValue[] Value { get; set; } = [];
    }

    public class GroupEntryStringValue
    {
        [XmlAttribute]
        public bool Protected { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class GroupEntryBinary
    {
        public string Key { get; set; }

        public GroupEntryBinaryValue Value { get; set; }
    }

    public class GroupEntryBinaryValue
    {
        [XmlAttribute]
        public string Ref { get; set; }
    }
}
