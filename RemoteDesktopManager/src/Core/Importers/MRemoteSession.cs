/*
 * Models an imported session as a name plus a list of name/data pairs for XML, each pair an
 * element "s" with attributes "n" and "d".
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Core.Importers
{
    public class MRemoteSession
    {
        public MRemoteSession()
        {
            // Starts empty so a new session can take pairs without a null check.
            ListKeys = new List<MRemoteSessionData>();
        }

        public List<MRemoteSessionData> ListKeys { get; set; }

        [XmlAttribute("n")]
        public string Name { get; set; }
    }

    [XmlType("s")]
    public class MRemoteSessionData
    {
        [XmlAttribute("n")]
        public string Name { get; set; }
        [XmlAttribute("d")]
        public string Data { get; set; }
    }
}
