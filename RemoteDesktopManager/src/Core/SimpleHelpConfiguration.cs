/*
 * Holds SimpleHelp connection settings and turns them into XML and back. The password is kept only
 * in encrypted form in SafePassword, which is the member that gets serialized, while Password
 * encrypts or decrypts with a fixed key each time it is set or read. FromXml loads through
 * SerializationManager, and ToXml writes with a shared XmlSerializer.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;


namespace Core
{
    public class SimpleHelpConfiguration
    {
        public SimpleHelpConfiguration()
        {
            TechnicianLink = String.Empty;
            // Goes through the Password setter, so SafePassword starts out holding the encrypted
            // form of an empty string rather than null.
            Password = String.Empty;
            Username = String.Empty;
        }

        [DefaultValue(false)]
        public bool IsUsingWindowsAuthentication { get; set; }

        [DefaultValue("")]
        [XmlIgnore]
        public string Password { get { return AddOnService.Decrypt(SafePassword, Key()); } set { SafePassword = AddOnService.Encrypt(value, Key()); } }

        [DefaultValue("")]
        public string SafePassword { get; set; }
        
        [DefaultValue("")]
        public string TechnicianLink { get; set; }

        [DefaultValue("")]
        public string Username { get; set; }

        private static XmlSerializer serializer;

        /// <summary>
        /// Created on first use and reused for every later ToXml call.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(SimpleHelpConfiguration));
                }
                return serializer;
            }
        }

        /// <summary>
        /// Get SimpleHelp configuration from xml
        /// </summary>
        public static SimpleHelpConfiguration FromXml(string parameters)
        {
            return Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<SimpleHelpConfiguration>(parameters, true);
        }

        /// <summary>
        /// Generate an xml string containing the configuration
        /// </summary>
        public string ToXml()
        {
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, this);
                // The stream's bytes are decoded as UTF-8 to build the returned string.
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static string Key()
        {
            return "{3679BF98-CA60-4ABB-9F6F-105F24AAD501}";
        }
    }
}
