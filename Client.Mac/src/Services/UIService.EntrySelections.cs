/*
 * Defines private holders that carry a user's pick from a credential source, a repository, a
 * template or a similar list, each exposed through its own result interface. Because they are
 * nested and private inside UIService, only UIService code can create them. Each is a plain
 * mutable bag: every property reads and writes its own field with no check, conversion or side
 * effect, and no state is shared between classes. All but TemplateSelection pair a Canceled flag
 * with the chosen values, and nothing enforces an order in which those values are set.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        #region Dialogs

        /// <summary>
        /// Holds a single record next to the cancel flag, and nothing links the two: setting
        /// Canceled does not clear SelectedEntry, so a reader has to test Canceled before trusting
        /// the record.
        /// </summary>
        private class KeeperEntrySelection : Core.ISelectKeeperEntry
        {
            /// <summary>
            /// Starts false by C# field defaults, so a holder returned without ever being touched
            /// reads as not canceled with a null SelectedEntry.
            /// </summary>
            private bool canceled;
            private IKeeperRecord selectedEntry;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public IKeeperRecord SelectedEntry
            {
                get
                {
                    return selectedEntry;
                }
                set
                {
                    selectedEntry = value;
                }
            }
        }

        /// <summary>
        /// Keeps ids and display names in separate fields; setting AccountID does not update
        /// AccountName, nor ResourceID ResourceName, so a pair can disagree if only one half is
        /// assigned.
        /// </summary>
        private class PMProEntrySelection : ISelectPMProEntry
        {
            private string accountId;
            private bool canceled;
            private string resourceId;
            private string accountName;
            private string resourceName;

            /// <summary>
            /// Stored as given, including null or empty; no format check is made here.
            /// </summary>
            public string AccountID
            {
                get
                {
                    return accountId;
                }
                set
                {
                    accountId = value;
                }
            }

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public string ResourceID
            {
                get
                {
                    return resourceId;
                }
                set
                {
                    resourceId = value;
                }
            }

            public string AccountName
            {
                get
                {
                    return accountName;
                }
                set
                {
                    accountName = value;
                }
            }

            public string ResourceName
            {
                get
                {
                    return resourceName;
                }
                set
                {
                    resourceName = value;
                }
            }
        }

        /// <summary>
        /// Seven independent fields make up one result, and none is filled from another; for
        /// example, assigning ClientID leaves ClientName null until it is set itself.
        /// </summary>
        private class PassPortalEntrySelection : Core.ISelectPassPortalEntryResult
        {
            private bool canceled;
            private string clientId;
            private string username;
            private string id;
            private string description;
            private string credentialName;
            private string clientName;

            /// <summary>
            /// Defaults to false, and the string fields default to null, until a caller assigns
            /// them.
            /// </summary>
            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public string ClientID
            {
                get
                {
                    return clientId;
                }
                set
                {
                    clientId = value;
                }
            }

            public string Username
            {
                get
                {
                    return username;
                }
                set
                {
                    username = value;
                }
            }

            public string ID
            {
                get
                {
                    return id;
                }
                set
                {
                    id = value;
                }
            }

            public string Description
            {
                get
                {
                    return description;
                }
                set
                {
                    description = value;
                }
            }

            public string CredentialName
            {
                get
                {
                    return credentialName;
                }
                set
                {
                    credentialName = value;
                }
            }

            public string ClientName
            {
                get
                {
                    return clientName;
                }
                set
                {
                    clientName = value;
                }
            }
        }

        /// <summary>
        /// Keeps the library's account object itself rather than copies of its fields.
        /// </summary>
        private class BitwardenEntrySelection : ISelectBitwardenPasswordEntryResult
        {
            private PasswordManagerAccess.Bitwarden.Account selectedAccount;
            private bool canceled;

            /// <summary>
            /// The setter stores the reference it is given, so later changes made through that same
            /// object are visible when this property is read.
            /// </summary>
            public PasswordManagerAccess.Bitwarden.Account SelectedAccount
            {
                get
                {
                    return selectedAccount;
                }
                set
                {
                    selectedAccount = value;
                }
            }

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }
        }

        /// <summary>
        /// Pairs the cancel flag with a RepositoryEntity reference, which stays null until set.
        /// </summary>
        private class RepositorySelection : ISelectRepositoryResult
        {
            private bool canceled;
            private RepositoryEntity repository;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public RepositoryEntity Repository
            {
                get
                {
                    return repository;
                }
                set
                {
                    repository = value;
                }
            }
        }

        /// <summary>
        /// Stores the whole vault account object by reference, in the same shape as the Bitwarden
        /// holder.
        /// </summary>
        private class ZohoVaultEntrySelection : Core.ISelectedZohoVaultEntry
        {
            private bool canceled;
            private PasswordManagerAccess.ZohoVault.Account account;

            public PasswordManagerAccess.ZohoVault.Account Account
            {
                get
                {
                    return account;
                }
                set
                {
                    account = value;
                }
            }

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }
        }

        /// <summary>
        /// Holds the credentials as ordinary strings for as long as the holder is reachable, since
        /// no member here clears or overwrites them.
        /// </summary>
        private class ScreenConnectLoginResult : IScreenConnectLoginResult
        {
            private bool canceled;
            private string oneTimePassword;
            private string password;
            private string username;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            /// <summary>
            /// Kept apart from Password, so filling one leaves the other unchanged.
            /// </summary>
            public string OneTimePassword
            {
                get
                {
                    return oneTimePassword;
                }
                set
                {
                    oneTimePassword = value;
                }
            }

            public string Password
            {
                get
                {
                    return password;
                }
                set
                {
                    password = value;
                }
            }

            public string Username
            {
                get
                {
                    return username;
                }
                set
                {
                    username = value;
                }
            }
        }

        /// <summary>
        /// Carries both a browse result object and separate username and password strings; the
        /// setters do not derive one from the other, so each must be assigned on its own.
        /// </summary>
        private class PasswordSafeEntrySelection : Core.ISelectPasswordSafeEntryResult
        {
            private bool canceled;
            /// <summary>
            /// Stays null unless set, even when Username and Password are filled.
            /// </summary>
            private CredentialDynamicParameterBrowseResult credentialDynamicParameter;
            private string password;
            private string username;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public CredentialDynamicParameterBrowseResult CredentialDynamicParameter
            {
                get
                {
                    return credentialDynamicParameter;
                }
                set
                {
                    credentialDynamicParameter = value;
                }
            }

            public string Password
            {
                get
                {
                    return password;
                }
                set
                {
                    password = value;
                }
            }

            public string Username
            {
                get
                {
                    return username;
                }
                set
                {
                    username = value;
                }
            }
        }

        /// <summary>
        /// Returns one string as the result, plus a Remember flag beside the cancel flag; both
        /// bools default to false.
        /// </summary>
        private class RoboFormEntrySelection : Core.ISelectRoboFormPasswordEntryResult
        {
            private string result;
            private bool remember;
            private bool canceled;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public bool Remember
            {
                get
                {
                    return remember;
                }
                set
                {
                    remember = value;
                }
            }

            public string Result
            {
                get
                {
                    return result;
                }
                set
                {
                    result = value;
                }
            }
        }

        /// <summary>
        /// Names a chosen item by a display name and an identifier string, the same shape
        /// OnePasswordEntrySelection has, but behind a different interface.
        /// </summary>
        private class LastPassSelection : Core.ISelectLastPassResult
        {
            private string name;
            private string uuId;
            private bool canceled;

            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    name = value;
                }
            }

            /// <summary>
            /// Stored as given; nothing checks that it is non-empty or that it matches Name.
            /// </summary>
            public string UuId
            {
                get
                {
                    return uuId;
                }
                set
                {
                    uuId = value;
                }
            }

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }
        }

        /// <summary>
        /// Same fields as LastPassSelection, kept as a separate type because it implements a
        /// different result interface.
        /// </summary>
        private class OnePasswordEntrySelection : Core.ISelectOnePasswordEntryResult
        {
            private bool canceled;
            private string name;
            private string uuId;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    name = value;
                }
            }

            public string UuId
            {
                get
                {
                    return uuId;
                }
                set
                {
                    uuId = value;
                }
            }
        }

        /// <summary>
        /// Holds a vault identifier string apart from the account object; nothing here checks that
        /// the account belongs to that vault.
        /// </summary>
        private class OnePasswordWebEntrySelection : Core.ISelectOnePasswordWebEntryResult
        {
            private bool canceled;
            private string vaultId;
            private PasswordManagerAccess.OnePassword.Account account;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public string VaultID
            {
                get
                {
                    return vaultId;
                }
                set
                {
                    vaultId = value;
                }
            }

            /// <summary>
            /// Stores the library account reference as given, without copying it.
            /// </summary>
            public PasswordManagerAccess.OnePassword.Account Account
            {
                get
                {
                    return account;
                }
                set
                {
                    account = value;
                }
            }
        }

        /// <summary>
        /// Returns the chosen entry as an id and a name, both null until assigned.
        /// </summary>
        private class PleasantPasswordServerEntrySelection : Core.ISelectPleasantPasswordServerEntry
        {
            private bool canceled;
            private string id;
            private string name;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public string ID
            {
                get
                {
                    return id;
                }
                set
                {
                    id = value;
                }
            }

            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    name = value;
                }
            }
        }

        /// <summary>
        /// Keeps the secret's properties and the client that listed them together.
        /// </summary>
        private class AzureKeyVaultSelection : ISelectAzureKeyVaultResult
        {
            private bool canceled;
            /// <summary>
            /// In the Azure Key Vault SDK, SecretProperties holds a secret's metadata, such as its
            /// name, but not its value, so reading the value still needs a SecretClient.
            /// </summary>
            private Azure.Security.KeyVault.Secrets.SecretProperties selectedItem;
            /// <summary>
            /// Kept next to SelectedItem so the consumer can ask the same vault for the secret's
            /// value; both stay null until set.
            /// </summary>
            private Azure.Security.KeyVault.Secrets.SecretClient client;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public Azure.Security.KeyVault.Secrets.SecretProperties SelectedItem
            {
                get
                {
                    return selectedItem;
                }
                set
                {
                    selectedItem = value;
                }
            }

            public Azure.Security.KeyVault.Secrets.SecretClient Client
            {
                get
                {
                    return client;
                }
                set
                {
                    client = value;
                }
            }
        }

        /// <summary>
        /// Carries an entry id, an entry name and a repository id, each set separately.
        /// </summary>
        private class PamEntrySelection : Core.ISelectPamEntry
        {
            private string entryId;
            private bool canceled;
            private string entryName;

            public string EntryID
            {
                get
                {
                    return entryId;
                }
                set
                {
                    entryId = value;
                }
            }

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            public string EntryName
            {
                get
                {
                    return entryName;
                }
                set
                {
                    entryName = value;
                }
            }

            /// <summary>
            /// An auto-property, unlike the other members, yet it acts the same: a plain get and
            /// set over a hidden field that starts null.
            /// </summary>
            public string RepositoryID { get; set; }
        }

        private partial class TemplateSelection : Core.ISelectTemplateResult
        {
            /// <summary>
            /// Uses a WinForms DialogResult in place of a Canceled flag; left unset it is
            /// DialogResult.None, the enum's zero value, not OK or Cancel.
            /// </summary>
            private DialogResult result;
            private string templateId;
            /// <summary>
            /// The setter keeps the array reference it is handed, so changes made later to that
            /// same array through another reference show up here.
            /// </summary>
            private Guid[] templateIds;
            /// <summary>
            /// Backs UseCredentialsFromTemplate despite its field name, and defaults to false.
            /// </summary>
            private bool templateOption;

            public DialogResult Result
            {
                get
                {
                    return result;
                }
                set
                {
                    result = value;
                }
            }

            /// <summary>
            /// Holds one id as a string, while TemplateIds holds Guids; the two are stored
            /// independently and nothing keeps them in step.
            /// </summary>
            public string TemplateId
            {
                get
                {
                    return templateId;
                }
                set
                {
                    templateId = value;
                }
            }

            public Guid[] TemplateIds
            {
                get
                {
                    return templateIds;
                }
                set
                {
                    templateIds = value;
                }
            }

            /// <summary>
            /// Reads and writes the templateOption field, so a search for a field with this
            /// property's name will not find it.
            /// </summary>
            public bool UseCredentialsFromTemplate
            {
                get
                {
                    return templateOption;
                }
                set
                {
                    templateOption = value;
                }
            }
        }
        
        /// <summary>
        /// Pairs the cancel flag with a Connection reference, in the same shape as the Keeper
        /// holder.
        /// </summary>
        private class HubEntrySelection : ISelectDaldevelHubEntry
        {
            private bool canceled;
            private Connection selectedEntry;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            /// <summary>
            /// Returns whatever reference was last set, or null if none was.
            /// </summary>
            public Connection SelectedEntry
            {
                get
                {
                    return selectedEntry;
                }
                set
                {
                    selectedEntry = value;
                }
            }
        }

        /// <summary>
        /// Returns the chosen PasswordListItem as Result, next to the cancel flag.
        /// </summary>
        private class PasswordListEntrySelection : Core.ISelectPasswordListEntryResult
        {
            private bool canceled;
            private PasswordListItem result;

            public bool Canceled
            {
                get
                {
                    return canceled;
                }
                set
                {
                    canceled = value;
                }
            }

            /// <summary>
            /// Holds the item by reference and is null until assigned; setting Canceled leaves it
            /// unchanged.
            /// </summary>
            public PasswordListItem Result
            {
                get
                {
                    return result;
                }
                set
                {
                    result = value;
                }
            }
        }

        #endregion
    }
}
