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
        /// <summary>
        /// The list's own icon, base64-encoded, when it has one.
        /// </summary>
        public string CustomImage { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The list's icon decoded from CustomImage; null without one.
        /// </summary>
        [XmlIgnore]
        public Daldevel.Drawing.Image Image => string.IsNullOrEmpty(CustomImage) ? null : new Daldevel.Drawing.Image(Convert.FromBase64String(CustomImage));

        /// <summary>
        /// The file name of the list's icon, whose bytes CustomImage holds.
        /// </summary>
        public string ImageFileName { get; set; }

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
