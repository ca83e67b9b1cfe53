/*
 * Describes one password record read from XML. The plain password text arrives through
 * PasswordString and is passed to ToSecureString, and the result is stored in SecurePassword.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class Password
    {
        public int AccountTypeID { get; set; }
        public bool AllowExport { get; set; }
        public string Description { get; set; }
        public string ExpiryDate { get; set; }
        public string GenericField1 { get; set; }
        public string GenericField10 { get; set; }
        public string GenericField2 { get; set; }
        public string GenericField3 { get; set; }
        public string GenericField4 { get; set; }
        public string GenericField5 { get; set; }
        public string GenericField6 { get; set; }
        public string GenericField7 { get; set; }
        public string GenericField8 { get; set; }
        public string GenericField9 { get; set; }
        /// <summary>
        /// The XML element is named Title, so incoming Title values fill Name.
        /// </summary>
        [XmlElement("Title")]
        public string Name { get; set; }
        public string Notes { get; set; }
        public int PasswordID { get; set; }
        [XmlElement("Password")]
        public string PasswordString
        {
            // Reading always yields null, so XmlSerializer writes no Password element when the
            // object is serialized back out.
            get => null;
            // Each assignment replaces the previous SecurePassword with a newly converted value.
            set => SecurePassword  = value.ToSecureString();
        }
        /// <summary>
        /// Excluded from XML; its setter is private, so it can only be filled through
        /// PasswordString.
        /// </summary>
        [XmlIgnore]
        public System.Security.SecureString SecurePassword { get; private set; }
        public string URL { get; set; }
        public string Username { get; set; }
    }
}
