/*
 * Holds the settings of a connection entry for the CyberArkPSM and CyberArkJump types. The
 * password is stored encrypted in SafePassword, with Password encrypting and decrypting through a
 * fixed per-class key. ComponentListSpecified lets the XML serializer skip an empty ComponentList.
 * Three field setters accept values only for those two types and route them to Domain, Username
 * and Password.
 */
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class CyberArkPSMConnection : BaseConnection
    {
        /// <summary>
        /// Strings start empty and ComponentList starts as an empty array; assigning Password here
        /// also empties SafePassword through its setter.
        /// </summary>
        public CyberArkPSMConnection() : base()
        {
            this.Host = string.Empty;
            this.Component = string.Empty;
            this.ComponentList = new string[0];
            this.CyberArkJumpConnectionID = string.Empty;
            this.CyberArkServer = string.Empty;
            this.PrivilegedAccount = string.Empty;
            this.TemplateID = string.Empty;
            this.Username = string.Empty;
            this.Domain = string.Empty;
            this.Password = string.Empty;
        }

        #region Properties
        [DefaultValue("")]
        public string Component { get; set; }

        public string[] ComponentList { get; set; }

        /// <summary>
        /// XmlSerializer reads this Specified member to decide whether to write ComponentList, so a
        /// null or empty list is omitted; the setter discards its value because presence is
        /// computed.
        /// </summary>
        [XmlIgnore()]
        public bool ComponentListSpecified
        {
            get
            {
                return this.HasComponentList();
            }
            set
            {
            }
        }

        /// <summary>
        /// When set, the PSM server's password is asked at each connection instead of the one saved in the entry.
        /// </summary>
        [DefaultValue(false)]
        public bool AlwaysAskPassword { get; set; }

        [DefaultValue("")]
        public string CyberArkJumpConnectionID { get; set; }

        [DefaultValue("")]
        public string CyberArkServer { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue("")]
        public string Password
        {
            // An empty SafePassword reads as empty without decrypting; writing null or empty
            // clears SafePassword, and any other value is encrypted into it.
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                    return string.Empty;

                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GetKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafePassword = string.Empty;
                else
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue("")]
        public string PrivilegedAccount { get; set; }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string TemplateID { get; set; }

        [DefaultValue(false)]
        public bool UseMyAccountSettings { get; set; }

        [DefaultValue("")]
        public string Username { get; set; }
        #endregion

        public CyberArkPSMConnection Clone()
        {
            // Shallow copy: clone and original share the same ComponentList array, so changing its
            // elements in one changes both, while reassigning the property does not.
            CyberArkPSMConnection conn = this.MemberwiseClone() as CyberArkPSMConnection;

            return conn;
        }

        public bool HasComponentList()
        {
            // Null and empty arrays both give false.
            return !ArrayUtils.IsNullOrEmpty(this.ComponentList);
        }
        protected internal override bool SetAdditionalDescription(Connection parent, ConnectionType type, string fieldName, string fieldValue)
        {
            // A non-null value for either type goes to Domain whatever fieldName holds; false
            // means nothing was set.
            if ((type != ConnectionType.CyberArkPSM && type != ConnectionType.CyberArkJump) || fieldValue == null)
                return false;

            this.Domain = fieldValue;

            return true;
        }
        protected internal override bool SetConnectionField(Connection parent, ConnectionType type, string fieldName, string fieldValue)
        {
            // Same type check; the value goes to Username.
            if ((type != ConnectionType.CyberArkPSM && type != ConnectionType.CyberArkJump) || fieldValue == null)
                return false;

            this.Username = fieldValue;

            return true;
        }
        protected internal override bool SetEmbeddedViewOptionally(Connection parent, ConnectionType type, string fieldName, string fieldValue)
        {
            // Same type check; the value passes through the Password setter and ends up encrypted
            // in SafePassword.
            if ((type != ConnectionType.CyberArkPSM && type != ConnectionType.CyberArkJump) || fieldValue == null)
                return false;

            this.Password = fieldValue;

            return true;
        }

        private static string GetKey()
        {
            // Changing this key leaves SafePassword values already written undecryptable.
            return "CyberArkPSM_Key_of_BRAROVAN";
        }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string CyberArkAAMConnectionID { get; set; }
    }
}
