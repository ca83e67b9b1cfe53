/*
 * Holds one directory user account found by an inventory scan as plain settable values. The
 * constructor puts an empty string in every text field and a new Guid in ID, so a fresh instance
 * has no null text; ScanID stays Guid.Empty until a caller assigns it.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities.Database;
using System.ComponentModel;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class InventoryADUserEntity
    {
        /// <summary>
        /// Disabled, IsLocked and MustChangePasswordAtNextLogon are left at false, matching their
        /// DefaultValue attributes.
        /// </summary>
        public InventoryADUserEntity()
        {
            AccountName = string.Empty;
            CommonName = string.Empty;
            Description = string.Empty;
            DisplayName = string.Empty;
            DistinguishedName = string.Empty;
            Email = string.Empty;
            ID = Guid.NewGuid();
            LastLogon = string.Empty;
        }

        [DefaultValue("")]
        public string AccountName { get; set; }

        [DefaultValue("")]
        public string CommonName { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        [DefaultValue(false)]
        public bool Disabled { get; set; }

        [DefaultValue("")]
        public string DisplayName { get; set; }

        [DefaultValue("")]
        public string DistinguishedName { get; set; }

        [DefaultValue("")]
        public string Email { get; set; }

        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsLocked { get; set; }

        /// <summary>
        /// Kept as text, so no date parsing or time-zone handling happens here.
        /// </summary>
        [DefaultValue("")]
        public string LastLogon { get; set; }

        [DefaultValue(false)]
        public bool MustChangePasswordAtNextLogon { get; set; }

        public Guid ScanID { get; set; }
    }
}
