/*
 * Holds an inventory report connection: target host, domain and credentials, a password kept
 * encrypted in SafePassword, and flags choosing which report sections appear. A parent connection
 * of type InventoryReport can push a user name, password or argument in through the OnUpdate
 * overrides, and each override returns whether it applied the value. The constructor sets each
 * Show flag and PromptForOptions to match its DefaultValue attribute.
 */
using System;
using System.Xml.Serialization;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class InventoryReportConnection : BaseConnection
    {
        /// <summary>
        /// Strings start empty rather than null. XmlSerializer leaves out members equal to their
        /// DefaultValue when writing, so on reading an omitted element keeps the value set here,
        /// and these values must keep matching the attributes.
        /// </summary>
        public InventoryReportConnection()
        {
            Password = string.Empty;
            UserName = string.Empty;
            Host = string.Empty;
            Domain = string.Empty;

            ShowSystemInformations = true;
            ShowLogicalDrives = true;
            ShowNetworkAdapters = true;
            ShowLocalAccounts = true;
            ShowProducts = false;
            ShowWindowsHotFixs = false;
            ShowPrinters = false;
            ShowShares = false;
            ShowStartUp = false;
            ShowServices = false;
            PromptForOptions = false;

            ParentConnectionID = string.Empty;
        }
        [System.ComponentModel.DefaultValue("")]
        public string Domain { get; set; }
        [System.ComponentModel.DefaultValue("")]
        public string Host { get; set; }
        [System.ComponentModel.DefaultValue("")]
        public string ParentConnectionID { get; set; }
        /// <summary>
        /// Not serialized itself. The getter decrypts SafePassword and the setter encrypts into it
        /// with this class's Key, so only the encrypted text reaches XML. An empty SafePassword
        /// reads back as empty without decrypting.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, Key);
            }
            set
            {
                SafePassword = value == string.Empty ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Key);
            }
        }

        [System.ComponentModel.DefaultValue(TriStateBoolean.Default)]
        public TriStateBoolean PingBeforeInventory { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool PromptForOptions { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SafePassword { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool ShowLocalAccounts { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool ShowLogicalDrives { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool ShowNetworkAdapters { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowPrinters { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowProducts { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowServices { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowShares { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowStartUp { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool ShowSystemInformations { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowWindowsHotFixs { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy; the members declared here are strings, bools and
        /// enums, so the clone can change them without affecting the original.
        /// </summary>
        public InventoryReportConnection Clone()
        {
            var ret = MemberwiseClone() as InventoryReportConnection;

            return ret;
        }

        /// <summary>
        /// Only a parent of type InventoryReport applies; its argument value is written into
        /// Domain, and null is refused with false so the current Domain stays.
        /// </summary>
        protected internal override bool OnUpdateArgument(Connection parent, ConnectionType parentType, string name, string value)
        {
            if (parentType != ConnectionType.InventoryReport)
                return false;

            if (value == null)
                return false;

            Domain = value;
            return true;
        }

        /// <summary>
        /// Same gating as OnUpdateArgument; an accepted value goes through the Password setter and
        /// is stored encrypted.
        /// </summary>
        protected internal override bool OnUpdatePassword(Connection parent, ConnectionType parentType, string name,
            string value)
        {
            if (parentType != ConnectionType.InventoryReport)
                return false;

            if (value == null)
                return false;

            Password = value;
            return true;
        }

        /// <summary>
        /// Accepts any non-null user name from an InventoryReport parent, including an empty one,
        /// which clears it.
        /// </summary>
        protected internal override bool OnUpdateUserName(Connection parent, ConnectionType parentType, string name,
            string value)
        {
            if (parentType != ConnectionType.InventoryReport)
                return false;

            if (value == null)
                return false;

            UserName = value;
            return true;
        }

        /// <summary>
        /// Key for EncryptBasic and DecryptBasic on SafePassword; changing it would stop passwords
        /// saved under the old key from decrypting to their original text.
        /// </summary>
        private static string Key
        {
            get { return "8A7E12A4-0C15-47FB-874E-39FDD673B261"; }
        }

        /// <summary>
        /// Does not call the base method; it resets only the three credential fields and leaves
        /// Host and the Show flags as they are.
        /// </summary>
        public override void OnClearArguments()
        {
            UserName = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
        }

        public override void OnClearPassword()
        {
            base.OnClearPassword();
            Password = string.Empty;
        }
    }
}
