/*
 * Holds one password-list entry that XmlSerializer reads and writes. The plain-text Password is
 * never written: its setter encrypts into SafePassword, and its getter decrypts from it, with the
 * same static key for every item. The expiration date is stored as a string element. The
 * *Specified and ShouldSerialize* members leave that element out unless Expire is set, and leave
 * Roles out when it is empty.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;

using Daldevel.Cryptography;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class PasswordListItem
    {
        /// <summary>
        /// XmlSerializer checks this flag before writing ExpirationDateTimeString. The empty setter
        /// lets the serializer assign the flag without changing any state.
        /// </summary>
        [XmlIgnore]
        public bool ExpirationDateTimeStringSpecified { get { return this.ShouldSerializeExpirationDateTimeString(); } set { } }

        [XmlIgnore]
        public bool RolesSpecified { get { return this.ShouldSerializeRoles(); } set { } }

        // Keep public properties in alphabetical order!
        public PasswordListCustomValue[] CustomProperties { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        // don't serialize. 
        [XmlIgnore]
        public DateTime? ExpirationDateTime
        {
            // Only converts to and from ExpirationDateTimeString, so setting either property
            // changes the other.
            get { return ExpirationDateTimeString.ToNullableDateTime(); }
            set { ExpirationDateTimeString = value.ToStringNullable(); }
        }

        /// <summary>
        /// Keeps the element name ExpirationDateTime in the XML even though the string property is
        /// the one serialized.
        /// </summary>
        [XmlElement("ExpirationDateTime")]
        public string ExpirationDateTimeString { get; set; }

        [DefaultValue(false)]
        public bool Expire { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue("")]
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>The one-time password settings of the item.</summary>
        public OTPCodeSize OTPCodeSize { get; set; }

        public OTPHashAlgorithm OTPHashAlgorithm { get; set; }

        public string OTPKey { get; set; }

        public string OTPQRCodeAccountName { get; set; }

        public string OTPQRCodeApplicationName { get; set; }

        public RecoveryCodeItem[] OTPRecoveryCodes { get; set; }

        public int OTPTimeStep { get; set; }

        /// <summary>
        /// Password in plain text.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                // An empty or null SafePassword yields an empty string without calling the
                // decryptor.
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafePassword, Key());
            }

            set
            {
                // Null or empty input stores an empty SafePassword instead of an encrypted empty
                // value.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        public string[] Roles { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(0)]
        public int SortPriority { get; set; }

        [DefaultValue("")]
        public string User { get; set; }
        public PasswordListItem()
        {
            // Each new item gets a fresh GUID. A deserialized item keeps this GUID only when its
            // XML has no Id element.
            Id = Guid.NewGuid().ToString();
            Host = string.Empty;
            User = string.Empty;
            Domain = string.Empty;
            // Goes through the Password setter, so SafePassword starts empty.
            Password = string.Empty;
            Expire = false;
            ExpirationDateTimeString = string.Empty;
            Roles = new string[] { };
            Description = string.Empty;
            SortPriority = 0;
        }

        public PasswordListItem Copy()
        {
            // The copy is shallow: CustomProperties, Roles and OTPRecoveryCodes arrays are shared
            // with the original.
            return MemberwiseClone() as PasswordListItem;
        }

        public bool ShouldSerializeExpirationDateTimeString()
        {
            // When Expire is false, the expiration string is not written, even if it holds a date.
            return Expire;
        }

        public bool ShouldSerializeRoles()
        {
            // Both a null array and an empty array leave the Roles element out.
            return (Roles != null && Roles.Length > 0);
        }

        private static string Key()
        {
            return "vm*!ER241MK!IvI3I++/+~";
        }
    }
}
