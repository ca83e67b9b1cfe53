/*
 * Declares two small serializable records: an Otp wrapper holding one code string, and a password
 * summary that formats itself as its name followed by its ID.
 */
using System;
using System.Security;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class Otp
    {
        public string OTP { get; set; }
    }

    [Serializable]
    public class RDMPassword
    {
        public const string NAME_FORMAT = "{0} ({1})";

        public string Description { get; set; }
        [XmlElement("Title")]
        public string Name { get; set; }
        public int PasswordID { get; set; }
        public string Username { get; set; }


        public override string ToString()
        {
            // For Name "Server" and PasswordID 42 this returns "Server (42)"; a null Name gives "
            // (42)".
            return string.Format(NAME_FORMAT, Name, PasswordID);
        }
    }
}
