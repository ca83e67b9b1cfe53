/*
 * Holds editable account details as plain settable properties, serialized to XML through the
 * pregenerated serializer assembly; unlike the account-creation data it has no email or password
 * field.
 */
using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOSaveAccountInfo
    {
        /// <summary>
        /// Public parameterless constructor required by XmlSerializer; strings start null and
        /// Newsletter false.
        /// </summary>
        public RDMOSaveAccountInfo()
        {
            
        }

        public string Address { get; set; }
        /// <summary>
        /// Cellphone and Workphone are kept as numbers separate from Phone.
        /// </summary>
        public string Cellphone { get; set; }
        public string City { get; set; }
        public string CompanyName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Fax { get; set; }
        public string FirstName { get; set; }
        public string GravatarEmail { get; set; }
        public string Language { get; set; }
        public string LastName { get; set; }
        public bool Newsletter { get; set; }
        public string Phone { get; set; }
        public string State { get; set; }
        public string Workphone { get; set; }
        public string ZipCode { get; set; }
    }
}
