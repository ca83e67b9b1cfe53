/*
 * Carries the details for creating an account as plain settable properties with no validation,
 * serialized to XML through the pregenerated serializer assembly named in the attribute.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOCreateAccountInfo
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; every string stays null and
        /// Newsletter stays false until set.
        /// </summary>
        public RDMOCreateAccountInfo()
        {
            
        }

        public string Address { get; set; }
        public string City { get; set; }
        public string CompanyName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        public string FirstName { get; set; }
        /// <summary>
        /// Kept as its own field beside Email, so the two addresses may differ.
        /// </summary>
        public string GravatarEmail { get; set; }
        public string Language { get; set; }
        public string LastName { get; set; }
        public bool Newsletter { get; set; }
        public string Password { get; set; }
        public string CompanySize { get; set; }
        public string Market { get; set; }
        public string Phone { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
    }
}
