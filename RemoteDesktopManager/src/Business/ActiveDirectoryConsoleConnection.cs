/*
 * Holds the settings of an Active Directory console entry (target host and domain, credentials,
 * search scope, and a filter mode, extra filter and dashboard flag for each object kind) as plain
 * properties that XML serialization writes and reads. The constructor gives each string and enum
 * the same value its DefaultValue attribute names. XmlSerializer omits a value equal to that
 * default, so an omitted value loads back unchanged. The password is kept only in SafePassword in
 * encrypted form, and Password encrypts or decrypts it with the class's private key on each
 * access. The SetConnection overrides push a domain, user name or password into the entry, and
 * each accepts only the ADConsole type.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Properties;


namespace Daldevel.RemoteDesktopManager.Business
{
    [global::System.Serializable()]
    public class ActiveDirectoryConsoleConnection : BaseConnection
    {
        public ActiveDirectoryConsoleConnection()
            : base()
        {
            this.SafePassword = string.Empty;
            this.Host = string.Empty;
            this.Domain = string.Empty;
            this.UserName = string.Empty;
            this.OrganisationalUnit = string.Empty;
            this.OtherFilterComputer = string.Empty;
            this.OtherFilterGroup = string.Empty;
            this.OtherFilterPrinter = string.Empty;
            this.OtherFilterUser = string.Empty;

            // These enum values repeat the DefaultValue attributes on their properties. If one
            // changes without the other, an entry saved with the old default loads with a
            // different value.
            this.ComputerType = ActiveDirectoryComputerType.All;
            this.DomainControllerSelection = ActiveDirectoryDomainType.Custom;
            this.SearchScope = ActiveDirectorySearchScope.Subtree;
            this.FilterModeUser = ActiveDirectoryFilterMode.Default;
            this.FilterModeComputer = ActiveDirectoryFilterMode.Default;
            this.FilterModeGroup = ActiveDirectoryFilterMode.Default;
            this.FilterModePrinter = ActiveDirectoryFilterMode.Default;
            this.LDAPSCustomPort = 0;
        }

        [DefaultValue(ActiveDirectoryComputerType.All)]
        public ActiveDirectoryComputerType ComputerType
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Domain
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectoryDomainType.Custom)]
        public ActiveDirectoryDomainType DomainControllerSelection
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectoryFilterMode.Default)]
        public ActiveDirectoryFilterMode FilterModeComputer
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectoryFilterMode.Default)]
        public ActiveDirectoryFilterMode FilterModeGroup
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectoryFilterMode.Default)]
        public ActiveDirectoryFilterMode FilterModePrinter
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectoryFilterMode.Default)]
        public ActiveDirectoryFilterMode FilterModeUser
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string Host
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool IsLDAPS
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int LDAPSCustomPort
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string OrganisationalUnit
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string OtherFilterComputer
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string OtherFilterGroup
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string OtherFilterPrinter
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string OtherFilterUser
        {
            get;
            set;
        }

        /// <summary>
        /// Only SafePassword is serialized. Each get calls DecryptBasic again with nothing cached.
        /// An empty or null SafePassword yields an empty string without any decryption. Setting
        /// null or empty clears SafePassword instead of encrypting it.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                    return string.Empty;
                
                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, _PasswordKEY);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    this.SafePassword = string.Empty;
                else
                    this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, _PasswordKEY);
            }
        }

        [DefaultValue(false)]
        public bool ResolveIPAddress
        {
            get;
            set;
        }

        /// <summary>
        /// A direct assignment bypasses encryption, so this must hold text that EncryptBasic
        /// produced with this class's key, or the Password getter cannot read it back.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword
        {
            get;
            set;
        }

        [DefaultValue(ActiveDirectorySearchScope.Subtree)]
        public ActiveDirectorySearchScope SearchScope
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ShowComputersOnDashboard
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ShowGroupsOnDashboard
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ShowPrintersOnDashboard
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ShowUsersOnDashboard
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// UserName and Domain are kept after every load; a missing value is normalised to an empty
        /// string.
        /// </summary>
        public override void AfterDeserialization()
        {
            base.AfterDeserialization();

            if (this.UserName == null) this.UserName = string.Empty;
            if (this.Domain == null) this.Domain = string.Empty;
        }

        /// <summary>
        /// The base clears its own credentials first. Setting Password to empty then stores an
        /// empty SafePassword.
        /// </summary>
        public override void EraseCredential()
        {
            base.EraseCredential();
            this.Password = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone copies every field shallowly and keeps the runtime type, so the cast
        /// does not fail. The properties declared here are strings, enums, ints and bools, so
        /// changing them on the copy leaves the original alone.
        /// </summary>
        public ActiveDirectoryConsoleConnection CloneConnection()
        {
            ActiveDirectoryConsoleConnection retConnection = this.MemberwiseClone() as ActiveDirectoryConsoleConnection;
            return retConnection;
        }

        /// <summary>
        /// Returns false and leaves Domain unchanged when the type is not ADConsole or the value is
        /// null. An empty string is accepted: for ADConsole with "", Domain becomes "" and the
        /// result is true.
        /// </summary>
        protected override internal bool SetConnectionDomain(Connection parConnectionBase, ConnectionType parType, string parSubType, string parDomain)
        {
            if (parType != ConnectionType.ADConsole || parDomain == null) return false;
            this.Domain = parDomain;
            return true;
        }

        /// <summary>
        /// The same type and null rule applies. The value passes through the Password setter, so it
        /// is stored encrypted, and an empty string clears SafePassword.
        /// </summary>
        protected override internal bool SetConnectionPassword(Connection parConnectionBase, ConnectionType parType, string parSubType, string parPassword)
        {
            if (parType != ConnectionType.ADConsole || parPassword == null) return false;
            this.Password = parPassword;
            return true;
        }

        /// <summary>
        /// The same rule applies for UserName: any other type or a null value returns false with no
        /// change.
        /// </summary>
        protected override internal bool SetConnectionUsername(Connection parConnectionBase, ConnectionType parType, string parSubType, string parUsername)
        {
            if (parType != ConnectionType.ADConsole || parUsername == null) return false;
            this.UserName = parUsername;
            return true;
        }

        /// <summary>
        /// SafePassword values are encrypted and decrypted with this key, so it must stay the same
        /// between saving and loading entries.
        /// </summary>
        private static string _PasswordKEY
        {
            get
            {
                return @"xW""D+?\9@5!}P;<o20b>DiFE,;~""{j4.B(He*""VZ2b-tB,/|*Y];7-'e@ip:^XrNM`%Drz;gQn)Aw1Y`K/1\'bcK\%02PQ^b)u#e`7(g';M9q2';AYWZ#78x^Mb{G^+6)}q~""E";
            }
        }
    }
}
