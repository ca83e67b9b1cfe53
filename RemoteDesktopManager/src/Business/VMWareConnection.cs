/*
 * Holds the settings of one VMWare connection entry: which application opens it, the file or
 * server, console mode, extra parameters and a credential, all serialized to XML through the
 * public properties. The password is stored only as SafePassword. The Password property encrypts
 * on write and decrypts on read with the key from GetEncryptionKey, and is itself left out of the
 * XML. The clear and set-credential overrides let the base class act first or check the entry
 * type, then update this entry's user, domain and password.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public class VMWareConnection : BaseConnection
    {
        /// <summary>
        /// Each string starts as "" to match its DefaultValue attribute. The serializer omits a
        /// member equal to that value when writing, so after reading, the value comes from here.
        /// </summary>
        public VMWareConnection()
        {
            FileName = string.Empty;
            SafePassword = string.Empty;
            Server = string.Empty;
            OtherParams = string.Empty;
            UserName = string.Empty;
            Domain = string.Empty;
            AlwaysAskForPassword = false;
        }

        [DefaultValue(false)]
        public bool AlwaysAskForPassword { get; set; }

        [DefaultValue(VMWareApplication.VMPlayer)]
        public VMWareApplication Application { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue("")]
        public string FileName { get; set; }

        [DefaultValue(false)]
        public bool Fullscreen { get; set; }

        [DefaultValue("")]
        public string OtherParams { get; set; }

        /// <summary>
        /// Not serialized; SafePassword carries it. Null or empty input gives an empty
        /// SafePassword, and an empty SafePassword reads back as "" without calling DecryptBasic.
        /// </summary>
        [XmlIgnoreAttribute]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafePassword, GetEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetEncryptionKey());
                }
            }
        }
        /// <summary>
        /// The getter and setter of Password both call this, so a value stored in SafePassword can
        /// only be read back with the key returned at that time.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }

        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue("")]
        public string Server { get; set; }

        [DefaultValue(false)]
        public bool UseWindowsCredential { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue(VMWareConsoleType.Default)]
        public VMWareConsoleType VMWareRemoteConsoleMode { get; set; }

        /// <summary>How the console opens: embedded, external, or one of the remote console kinds.</summary>
        [DefaultValue(VMWareConsoleCategory.Embedded)]
        public VMWareConsoleCategory VMWareCategory { get; set; }

        /// <summary>
        /// Clears only the user and domain here after the base class's clearing; Server and
        /// FileName stay.
        /// </summary>
        public override void ClearCredententialAndPersonalInformation()
        {
            base.ClearCredententialAndPersonalInformation();

            UserName = string.Empty;
            Domain = string.Empty;
        }

        /// <summary>
        /// Setting Password to empty empties SafePassword through the setter.
        /// </summary>
        public override void ClearCredentential()
        {
            base.ClearCredentential();
            Password = string.Empty;
        }

        /// <summary>
        /// Shallow copy of the same runtime type, so the cast does not give null; strings and enums
        /// need no deeper copy.
        /// </summary>
        public VMWareConnection Clone()
        {
            VMWareConnection clone = this.MemberwiseClone() as VMWareConnection;
            return clone;
        }

        /// <summary>
        /// Acts only for a VMWare entry type and non-null input; otherwise returns false and leaves
        /// the password as it was. An empty string is accepted and clears SafePassword.
        /// </summary>
        protected internal override bool SetCredential(Connection connection, ConnectionType entryType, string sourcePassword, string newPassword)
        {
            if (entryType != ConnectionType.VMWare || newPassword == null)
                return false;
            this.Password = newPassword;
            return true;
        }

        /// <summary>
        /// Same rule as SetCredential: wrong entry type or null input returns false without
        /// touching UserName.
        /// </summary>
        protected internal override bool SetCredentialUser(Connection connection, ConnectionType entryType, string sourcePassword, string newUserName)
        {
            if (entryType != ConnectionType.VMWare || newUserName == null)
                return false;
            UserName = newUserName;
            return true;
        }

    }



}
