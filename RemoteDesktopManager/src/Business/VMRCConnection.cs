/*
 * Holds the settings of one VMRC connection entry: host, port, display modes and a credential,
 * serialized to XML through the public properties. The password is kept only in encrypted form in
 * SafePassword. The Password property decrypts it on read and encrypts on write with the key from
 * GetEncryptionKey, so callers use Password while the serializer sees SafePassword. The overrides
 * of the base class's clear and set-credential methods first let the base class act, then change
 * this entry's own user, domain and password fields.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public partial class VMRCConnection : BaseConnection
    {
        /// <summary>
        /// Strings start empty rather than null to match their DefaultValue of "". XmlSerializer
        /// skips a value equal to its DefaultValue when writing, so the constructor must supply
        /// that same value when reading it back.
        /// </summary>
        public VMRCConnection()
        {
            Host = string.Empty;
            UserName = string.Empty;
            Domain = string.Empty;
            SafePassword = string.Empty;
        }

        [DefaultValue(false)]
        public bool AdministratorMode { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// Marked XmlIgnore so only SafePassword is written. Null or empty input stores an empty
        /// SafePassword without encrypting, and an empty SafePassword reads back as empty without
        /// calling DecryptBasic, so an empty password round-trips unchanged.
        /// </summary>
        [XmlIgnoreAttribute]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                }
                else
                {
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetEncryptionKey());
                }
            }
        }
        /// <summary>
        /// Both the getter and the setter of Password take their key from here, so any stored
        /// SafePassword is decrypted with whatever this returns at read time.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }

        [DefaultValue(0)]
        public int Port { get; set; }

        [DefaultValue(false)]
        public bool ReducedColorsMode { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue(false)]
        public bool ViewOnlyMode { get; set; }

        /// <summary>
        /// Empties the password through Password, whose setter turns an empty value into an empty
        /// SafePassword.
        /// </summary>
        public override void ClearCredentential()
        {
            base.ClearCredentential();
            this.Password = string.Empty;
        }

        public override void ClearCredententialAndPersonalInformation()
        {
            base.ClearCredententialAndPersonalInformation();

            UserName = string.Empty;
            Domain = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone returns a shallow copy of the same runtime type, so the cast does not
        /// give null; string fields are shared, and strings are immutable.
        /// </summary>
        public VMRCConnection Clone()
        {
            VMRCConnection clone = this.MemberwiseClone() as VMRCConnection;
            return clone;
        }


        /// <summary>
        /// Takes the value only for a VMRC entry type and a non-null domain; false tells the caller
        /// nothing was set. An empty string is accepted and clears Domain.
        /// </summary>
        protected internal override bool SetCredentialDomain(Connection connection, ConnectionType entryType, string sourcePassword, string newDomain)
        {
            if (entryType != ConnectionType.VMRC || newDomain == null)
                return false;
            Domain = newDomain;
            return true;
        }
        /// <summary>
        /// Goes through Password so the value is stored encrypted; an empty string leaves
        /// SafePassword empty.
        /// </summary>
        protected internal override bool SetCredential(Connection connection, ConnectionType entryType, string sourcePassword, string newPassword)
        {
            if (entryType != ConnectionType.VMRC || newPassword == null)
                return false;
            this.Password = newPassword;
            return true;
        }
        /// <summary>
        /// Same rule as the domain setter: wrong entry type or null leaves UserName as it was and
        /// returns false.
        /// </summary>
        protected internal override bool SetCredentialUser(Connection connection, ConnectionType entryType, string sourcePassword, string newUserName)
        {
            if (entryType != ConnectionType.VMRC || newUserName == null)
                return false;
            UserName = newUserName;
            return true;
        }

    }
}
