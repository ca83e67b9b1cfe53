/*
 * Defines three plain data holders: a credential with an organization ID, user name, password,
 * list mode and private vault key; an entry naming a password by vault, name, private flag and
 * GUID; and a resolved entry with domain, user name, password, GUID and name. Each constructor
 * assigns every argument through its property setter. Every property is a bare get/set over a
 * backing field, with no checks and no derived values. The two entry types share the PasswordGuid
 * and PasswordName fields.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.CredentialResolverTypeDescriptors.Resolvers
{
    public class AuthAnvilPasswordServerCredential
    {
        private Daldevel.RemoteDesktopManager.AuthAnvilPasswordServerListMode _listMode;

        private int _organizationID;

        private string _password;

        private string _privateVaultKey;

        private string _userName;

        /// <summary>
        /// Nothing is checked here, so null strings are stored as null and any int, including zero
        /// or a negative number, becomes OrganizationID. Username, password and privateVaultKey are
        /// all strings, so a positional caller that swaps them still compiles.
        /// </summary>
        public AuthAnvilPasswordServerCredential(int organizationID, string username, string password, Daldevel.RemoteDesktopManager.AuthAnvilPasswordServerListMode listMode, string privateVaultKey)
        {
            this.OrganizationID = organizationID;
            this.UserName = username;
            this.Password = password;
            this.ListMode = listMode;
            this.PrivateVaultKey = privateVaultKey;
        }

        /// <summary>
        /// Always set by the constructor, so no value is left over from the enum's default unless a
        /// caller passes that default.
        /// </summary>
        public Daldevel.RemoteDesktopManager.AuthAnvilPasswordServerListMode ListMode
        {
            get
            {
                return this._listMode;
            }
            set
            {
                this._listMode = value;
            }
        }

        public int OrganizationID
        {
            get
            {
                return this._organizationID;
            }
            set
            {
                this._organizationID = value;
            }
        }

        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                this._password = value;
            }
        }

        /// <summary>
        /// Held as a plain string next to Password and returned as given, possibly null.
        /// </summary>
        public string PrivateVaultKey
        {
            get
            {
                return this._privateVaultKey;
            }
            set
            {
                this._privateVaultKey = value;
            }
        }

        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                this._userName = value;
            }
        }
    }

    /// <summary>
    /// Constructor arguments run vaultName, passwordName, privatePassword, passwordGuid, an order
    /// that differs from how the properties are declared.
    /// </summary>
    public class AuthAnvilPasswordServerEntry
    {
        private Guid _passwordGuid;

        private string _passwordName;

        private bool _privatePassword;

        private string _vaultName;

        /// <summary>
        /// Guid is a value type, so PasswordGuid is never null; a caller that passes Guid.Empty
        /// gets Guid.Empty stored.
        /// </summary>
        public AuthAnvilPasswordServerEntry(string vaultName, string passwordName, bool privatePassword, Guid passwordGuid)
        {
            this.VaultName = vaultName;
            this.PasswordName = passwordName;
            this.PrivatePassword = privatePassword;
            this.PasswordGuid = passwordGuid;
        }

        public Guid PasswordGuid
        {
            get
            {
                return this._passwordGuid;
            }
            set
            {
                this._passwordGuid = value;
            }
        }

        public string PasswordName
        {
            get
            {
                return this._passwordName;
            }
            set
            {
                this._passwordName = value;
            }
        }

        /// <summary>
        /// The flag is only carried here; nothing in this class acts on it.
        /// </summary>
        public bool PrivatePassword
        {
            get
            {
                return this._privatePassword;
            }
            set
            {
                this._privatePassword = value;
            }
        }

        public string VaultName
        {
            get
            {
                return this._vaultName;
            }
            set
            {
                this._vaultName = value;
            }
        }
    }

    /// <summary>
    /// Unlike AuthAnvilPasswordServerEntry, this type carries Domain, UserName and Password but no
    /// vault name or private flag.
    /// </summary>
    public class AuthAnvilPasswordServerResolvedEntry
    {
        private string _domain;

        private string _password;

        private Guid _passwordGuid;

        private string _passwordName;

        private string _userName;

        /// <summary>
        /// The first three arguments are strings in the order domain, password, userName, so a
        /// positional caller that mixes them up compiles but stores the values in the wrong fields.
        /// </summary>
        public AuthAnvilPasswordServerResolvedEntry(string domain, string password, string userName, Guid passwordGuid, string passwordName)
        {
            this.Domain = domain;
            this.Password = password;
            this.UserName = userName;
            this.PasswordGuid = passwordGuid;
            this.PasswordName = passwordName;
        }

        /// <summary>
        /// Domain is kept apart from UserName and never joined to it here.
        /// </summary>
        public string Domain
        {
            get
            {
                return this._domain;
            }
            set
            {
                this._domain = value;
            }
        }

        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                this._password = value;
            }
        }

        public Guid PasswordGuid
        {
            get
            {
                return this._passwordGuid;
            }
            set
            {
                this._passwordGuid = value;
            }
        }

        public string PasswordName
        {
            get
            {
                return this._passwordName;
            }
            set
            {
                this._passwordName = value;
            }
        }

        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                this._userName = value;
            }
        }
    }
}
