using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A Passwordstate password list, as its API returns it (see RDMPassword).
    /// </summary>
    [Serializable]
    public class RDMPasswordList
    {
        public string Description { get; set; }

        /// <summary>
        /// The XML element is named PasswordList.
        /// </summary>
        [XmlElement("PasswordList")]
        public string Name { get; set; }

        public int PasswordListID { get; set; }

        /// <summary>
        /// The list's place in the server's folder tree, e.g. "\Servers\Web".
        /// </summary>
        public string TreePath { get; set; }

        public override string ToString()
        {
            return string.Format(RDMPassword.NAME_FORMAT, Name, PasswordListID);
        }
    }
}
