/*
 * One user license record: a new instance gets a fresh Guid ID and the current local time as
 * CreationDate. Name, serial, product details and expiration stay unset until assigned.
 */
using System.Reflection;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Obfuscation]
    public class RDMOUserLicense
    {
        public RDMOUserLicense()
        {
            this.ID = Guid.NewGuid();
            // DateTime.Now is local time, not UTC.
            this.CreationDate = DateTime.Now;
        }

        public DateTime CreationDate { get; set; }

        public string Description { get; set; }

        public Guid ID { get; set; }

        public DateTime? LicenseExpiration { get; set; }

        public string LicenseName { get; set; }
        
        public string LicenseSerial { get; set; }
        
        [System.ComponentModel.DefaultValue(UserLicenseType.Other)]
        public UserLicenseType LicenseType { get; set; }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }
    }
}
