/*
 * Holds the settings for a Hyper-V virtual machine connection: host, machine identifiers, instance
 * count, monitoring switches, template and credentials. The password lives encrypted in
 * SafePassword. Password is the unserialized view: it encrypts and decrypts with a per-class salt
 * and maps empty to empty without encryption. The policy overrides blank the credentials after the
 * base class runs, and the _set overrides accept new values only for the HyperV type.
 */
using System;
using Daldevel.Utils;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class HyperVConnection : BaseConnection
    {
        /// <summary>
        /// These values match the [DefaultValue] attributes, so an untouched object serializes
        /// without these members. SafePassword is set directly, bypassing the Password setter.
        /// </summary>
        public HyperVConnection()
        {
            InstanceCount = 1;
            SafePassword = string.Empty;
            Host = string.Empty;
            Domain = string.Empty;
            UserName = string.Empty;
            MachineID = string.Empty;
            MachineName = string.Empty;
            TemplateID = String.Empty;
        }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        [DefaultValue(1)]
        public int InstanceCount { get; set; }

        [DefaultValue("")]
        public string MachineID { get; set; }

        [DefaultValue("")]
        public string MachineName { get; set; }

        [DefaultValue(false)]
        public bool MonitorVMCPUResource { get; set; }

        [DefaultValue(false)]
        public bool MonitorVMMemoryDemand { get; set; }

        /// <summary>
        /// An empty SafePassword reads back as an empty string without decryption, and assigning
        /// null or empty stores an empty SafePassword.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword)) { return string.Empty; };
                return Managers.EncryptionManager.DecryptBasic(SafePassword, salt());
            }
            set
            {
                if (string.IsNullOrEmpty(value)) { SafePassword = string.Empty; return; }
                SafePassword = Managers.EncryptionManager.EncryptBasic(value, salt());
            }
        }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string TemplateID { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// The base clearing runs first, then UserName and Domain are blanked; the password is left
        /// to ClearPasswordOnPolicy.
        /// </summary>
        public override void ClearUserNameOnPolicy()
        {
            base.ClearUserNameOnPolicy();
            UserName = string.Empty;
            Domain = string.Empty;
        }

        public override void ClearPasswordOnPolicy()
        {
            base.ClearPasswordOnPolicy();
            Password = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The members added here are strings, ints and
        /// bools, so nothing else needs duplicating at this level.
        /// </summary>
        public HyperVConnection Clone()
        {
            HyperVConnection clone = MemberwiseClone() as HyperVConnection;
            return clone;
        }

        /// <summary>
        /// It returns false unless type is HyperV and domain is non-null. Empty strings are
        /// accepted and clear the field, and _setPassword and _setUserName follow the same rule.
        /// </summary>
        protected internal override bool _setDomain(Connection connection, ConnectionType type, string password, string domain)
        {
            if (type != ConnectionType.HyperV || domain == null)
                return false;
            Domain = domain;
            return true;
        }

        /// <summary>
        /// A new password goes through the Password setter, so SafePassword receives the encrypted
        /// form, or empty for an empty string.
        /// </summary>
        protected internal override bool _setPassword(Connection connection, ConnectionType type, string password, string newPassword)
        {
            if (type != ConnectionType.HyperV || newPassword == null)
                return false;
            Password = newPassword;
            return true;
        }

        protected internal override bool _setUserName(Connection connection, ConnectionType type, string password, string userName)
        {
            if (type != ConnectionType.HyperV || userName == null)
                return false;
            UserName = userName;
            return true;
        }

        /// <summary>
        /// This salt is passed to both EncryptBasic and DecryptBasic, so reads use the same value
        /// as writes.
        /// </summary>
        private static readonly System.Security.SecureString _p95 = StringUtils.ToSecureString("95");

        private static string salt() { return StringUtils.UnSecureStringToString(_p95); }
    }
}
