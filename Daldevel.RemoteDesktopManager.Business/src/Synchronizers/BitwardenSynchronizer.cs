/*
 * Turns items fetched from a Bitwarden vault into credential entries and keeps existing entries in
 * step with them. CreateConnections selects accounts and SSH keys by the configured item type,
 * folders and collections. It clones the sync template for each item, places the clone under
 * groups built from organization, collection and folder names, and fills its fields; group entries
 * are appended afterwards unless virtual groups are used. UpdateFields copies changed values from
 * a freshly built entry onto a matching existing one. AlreadyExistsInternal compares two entries
 * by group and credentials, and one BitwardenManager serves the authentication, the fetches and
 * the collection and organization lookups.
 */
using CsvHelper;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.Bitwarden;
using Daldevel.Utils;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

public class BitwardenSynchronizer : SynchronizerBase
{
    /// <summary>
    /// The same object given to the base class, held under its Bitwarden-specific interface so that
    /// tag creation can call AddTag on it.
    /// </summary>
    private readonly IBitwardenSynchronizerExecutionContext bitwardenSynchronizerExecutionContext;

    public BitwardenSynchronizer(IBitwardenSynchronizerExecutionContext bitwardenSynchronizerExecutionContext)
        : base(bitwardenSynchronizerExecutionContext, SyncConnectionType.Bitwarden)
    {
        this.bitwardenSynchronizerExecutionContext = bitwardenSynchronizerExecutionContext;
        // One manager lives as long as the synchronizer, so the authentication done in
        // ValidatePreSyncParameters and the later fetches and lookups all go through the same
        // instance.
        BitwardenManager = new BitwardenManager(this.bitwardenSynchronizerExecutionContext);
    }

    public BitwardenManager BitwardenManager { get; init; }

    public override SyncField[] FieldsToSynchronize
    {
        get
        {
            // Passphrase is the only field whose first boolean flag is false, and every field uses
            // SyncMatchingField.None.
            return
            [
                new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Name, SyncMatchingField.None, true, false, false),
                new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Url, SyncMatchingField.None, true, false, false),
                new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Username, SyncMatchingField.None, true, false, false),
                new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Password, SyncMatchingField.None, true, false, false),
                new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.SSHKey, SyncMatchingField.None, true, false, false),
                new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.OTP, SyncMatchingField.None, true, false, false),
                new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Passphrase, SyncMatchingField.None, false, false, false),
                new SyncField(SyncConnectionType.Bitwarden, SyncFieldName.Description, SyncMatchingField.None, true, false, false)
            ];
        }
    }


    /// <summary>
    /// SetBasicSettings receives each item's Bitwarden Id when an entry is created.
    /// </summary>
    public override bool SupportIDMatching { get => true; }

    protected override string DebugHeader => "BitwardenSyncDescriptor";

    /// <summary>
    /// Entries count as the same only when they share at least one group and have the same
    /// credential type. SSH keys must then match on both private key data and public key; any other
    /// type must match on both user name and password. All comparisons are ordinal, so they are
    /// case-sensitive. Group values are ';'-separated lists, so "A;B" and "B;C" overlap on B.
    /// </summary>
    public override bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection)
    {
        if (!checkAgainstConnection.GroupMain.Split(';')
            .Any(g1 => connectionToCheck.GroupMain.Split(';')
                .Any(g2 => string.Equals(g1, g2, StringComparison.Ordinal))))
        {
            return false;
        }

        if (checkAgainstConnection.Credentials.CredentialType != connectionToCheck.Credentials.CredentialType)
        {
            return false;
        }
        if (connectionToCheck.Credentials.CredentialType == CredentialResolverConnectionType.SSHKey)
        {
            return
                string.Equals(checkAgainstConnection.Credentials.PrivateKeyData, connectionToCheck.Credentials.PrivateKeyData, StringComparison.Ordinal) &&
                string.Equals(checkAgainstConnection.Credentials.PublicKey, connectionToCheck.Credentials.PublicKey, StringComparison.Ordinal);
        }
        return string.Equals(checkAgainstConnection.HostUserName, connectionToCheck.HostUserName, StringComparison.Ordinal) &&
            string.Equals(checkAgainstConnection.HostPassword, connectionToCheck.HostPassword, StringComparison.Ordinal);
    }

    public override (Connection[], bool) CreateConnections(Connection syncConnection)
    {
        LogDebug("CreateConnections", "Creating connections");

        // Accounts are skipped when the item type is SSHOnly, and SSH keys are skipped when it is
        // AccountsOnly.
        Account[] accounts = syncConnection.Sync.BitwardenItemType == BitwardenSyncType.SSHOnly
            ? []
            : FilterAccounts(syncConnection.Sync);
        SshKey[] sshKeys = syncConnection.Sync.BitwardenItemType == BitwardenSyncType.AccountsOnly
            ? []
            : FilterSshKeys(syncConnection.Sync);
        // When neither list has items, the method returns an empty array at once.
        if (accounts.IsNullOrEmpty() && sshKeys.IsNullOrEmpty())
        {
            return ([], false);
        }

        var result = CreateCredentialConnections(syncConnection, accounts);
        // Credential entries come first, then SSH key entries; group entries built from both are
        // appended last.
        result.AddRange(CreateSSHKeyConnections(syncConnection, sshKeys));

        // Group entries are built here only when the sync does not ask for virtual groups or the
        // context does not allow them.
        if (!syncConnection.Sync.CreateVirtualGroups || !Context.AllowVirtualGroups)
        {
            result.AddRange(CreatePhysicalGroupConnections(syncConnection, result));
        }

        Context.HideProgress();

        // The second tuple value is always false here.
        return (result.ToArray(), false);
    }

    /// <summary>
    /// Acts only when the mismatched source is a group entry. Entries inside that group created by
    /// this sync (CreationSource equal to the sync's IDString) are added to result. For each entry
    /// created by anything else, the group's own CreationSource is cleared and the group is saved.
    /// </summary>
    public override void ExecuteAfterMismatchAction(Connection syncConnection, (Connection Source, Connection Destination) connectionFromCreationSource,
        List<Connection> result)
    {
        if (connectionFromCreationSource.Source.ConnectionType != ConnectionType.Group)
        {
            return;
        }

        foreach (var connectionInGroup in Context.GetConnectionsInGroup(connectionFromCreationSource.Source.Group, false))
        {
            if (connectionInGroup.CreationSource == syncConnection.IDString)
            {
                result.Add(connectionInGroup);
            }
            else
            {
                connectionFromCreationSource.Source.CreationSource = string.Empty;
                Context.SaveConnection(connectionFromCreationSource.Source);
            }
        }
    }

    public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
    {
        // Starts from the base class result and ORs in each Bitwarden field, so the method returns
        // true if any field changed. Values come from createdConnection, the entry freshly built
        // from the vault, and are written to matchingConnection.
        bool updated = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

        if (NeedsUpdate(matchingConnection, SyncFieldName.Name, fieldsToSynchronize, createdConnection.Name))
        {
            SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
            updated = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Username, fieldsToSynchronize, createdConnection.HostUserName))
        {
            SetUsername(matchingConnection, fieldsToSynchronize, createdConnection.HostUserName);
            updated = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Password, fieldsToSynchronize, createdConnection.HostPassword))
        {
            SetPassword(matchingConnection, fieldsToSynchronize, createdConnection.HostPassword);
            updated = true;
        }

        // The key is compared as the pair of private key data and public key, so a change to
        // either rewrites both. The DataPrivateKey overload of SetSSHKey is used because the built
        // entry already holds a private key.
        if (NeedsUpdate(matchingConnection, SyncFieldName.SSHKey, fieldsToSynchronize,
                (createdConnection.Credentials.PrivateKeyData, createdConnection.Credentials.PublicKey)))
        {
            SetSSHKey(matchingConnection, createdConnection.Credentials.ToPrivateKey(), createdConnection.Credentials.PublicKey);
            updated = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Description, fieldsToSynchronize, createdConnection.Description))
        {
            SetDescription(matchingConnection, fieldsToSynchronize, createdConnection.Description);
            updated = true;
        }

        // OTP settings are read back through the context from the built entry and compared as a
        // whole.
        var otpInfo = Context.GetConfiguredOTPInfo(createdConnection);
        if (NeedsUpdate(matchingConnection, SyncFieldName.OTP, fieldsToSynchronize, otpInfo))
        {
            SetOTPInformation(matchingConnection, fieldsToSynchronize, otpInfo);
            updated = true;
        }

        return updated;
    }

    public override bool ValidatePreSyncParameters(Connection connection)
    {
        // Blocks on the authentication task through Result and passes along the sync's IsSilent
        // flag; the authentication outcome is the validation result.
        return BitwardenManager.Authenticate(connection.Sync, connection.Sync.IsSilent).Result;
    }

    protected override IEnumerable<string?> GetConfiguredTemplateIDs(Connection connection)
    {
        // Reports only the sync's single TemplateID, which may be null or empty.
        yield return connection.Sync.TemplateID;
    }

    /// <summary>
    /// Swaps '/' and '\\' character by character and leaves every other character as it is.
    /// "Work/Servers" becomes "Work\\Servers", and "a\\b" becomes "a/b". FilterAccounts and
    /// FilterSshKeys compare the configured BitwardenFolders against this swapped form.
    /// </summary>
    private static string FormatFolder(string folder)
    {
        var sb = new StringBuilder();

        foreach (var c in folder)
        {
            var separatorChar = c switch
            {
                '/' => '\\',
                '\\' => '/',
                _ => c
            };

            sb.Append(separatorChar);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Does nothing unless an SSHKey field is present in fieldsToSynchronize and enabled. The key
    /// is stored as OpenSSH private key data with no passphrase prompt, together with the public
    /// key.
    /// </summary>
    private static void SetSSHKey(Connection connection, SyncField[] fieldsToSynchronize, SshKey sshKey)
    {
        var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.SSHKey);
        if (field == null)
        {
            return;
        }

        if (!field.Enabled)
        {
            return;
        }

        var dpk = new DataPrivateKey { PrivateKeyData = sshKey.PrivateKey, PrivateKeyType = PrivateKeyType.OpenSSH, PrivateKeyPromptForPassPhrase = false };
        SetSSHKey(connection, dpk, sshKey.PublicKey);
    }

    private static void SetSSHKey(Connection connection, DataPrivateKey privateKey, string publicKey)
    {
        connection.Credentials.SetPrivateKey(privateKey);
        connection.Credentials.PublicKey = publicKey;
    }
    
    /// <summary>
    /// True when neither folders nor collections are selected. In that case every fetched item is
    /// taken, and every resolvable collection of an item yields a group.
    /// </summary>
    private static bool SyncAll(SyncConnection syncConnection)
    {
        return syncConnection.BitwardenFolders.IsNullOrEmpty() && syncConnection.BitwardenCollectionIDs.IsNullOrEmpty();
    }

    /// <summary>
    /// Builds one credential entry per account by cloning a template created once for the whole
    /// batch. If CreateTemplate returns null, every account is skipped and the list comes back
    /// empty, though progress is still reported for each account.
    /// </summary>
    private List<Connection> CreateCredentialConnections(Connection syncConnection, Account[] accounts)
    {
        var result = new List<Connection>();
        var templateConnection = CreateTemplate(syncConnection, false, ConnectionType.Credential);
        var total = accounts.Length;
        var i = 0;
        foreach (var account in accounts)
        {
            i++;
            Context.ShowProgress(string.Format(MsgResources.FetchingX, UIResources.lblAccount.ToInlineLower()), i, total);

            var (groups, tags) = GetDestinationGroupsAndTags(syncConnection.Sync, account.CollectionIds, account.Folder);

            if (templateConnection == null)
            {
                continue;
            }

            // Duplicate paths are dropped, and the first group becomes the entry's group. When
            // shortcuts are allowed, the remaining groups are appended with ';', so groups A, B, A
            // give "A;B"; without shortcuts the entry gets just "A".
            groups = groups.Distinct().ToList();
            var connection = templateConnection.Clone(false, true);
            SetBasicSettings(syncConnection, connection, account.Name, account.Id,
                groups.Count < 1 ? string.Empty : groups[0]);

            if (groups.Count > 1 && Context.AllowShortcuts)
            {
                for (int j = 1; j < groups.Count; j++)
                {
                    connection.Group += $";{groups[j]}";
                }
            }

            // Field settings are resolved from the sync's Fields for every account.
            var fieldsToSynchronize = this.GetFieldsToSynchronize(syncConnection.Sync.Fields);

            SetUsername(connection, fieldsToSynchronize, account.Username);
            SetPassword(connection, fieldsToSynchronize, account.Password);
            SetDescription(connection, fieldsToSynchronize, account.Note);

            // OTP is set only when a secret can be extracted from the TOTP value; spaces are
            // stripped from it and a 30-second time step is used.
            var otp = BitwardenManager.ExtractSecret(account.Totp);
            if (!string.IsNullOrEmpty(otp))
            {
                SetOTPInformation(connection, fieldsToSynchronize, new OTPInfo() { Key = otp.Replace(" ", ""), TimeStep = 30 });
            }

            SetUrl(connection, fieldsToSynchronize, account.Url);

            foreach (var tag in tags)
            {
                bitwardenSynchronizerExecutionContext.AddTag(tag, connection);
            }

            result.Add(connection);
        }

        return result;
    }

    /// <summary>
    /// Follows the same flow as CreateCredentialConnections. Each clone is switched to the SSHKey
    /// credential type before basic settings are applied, and only the description and the key are
    /// filled.
    /// </summary>
    private List<Connection> CreateSSHKeyConnections(Connection syncConnection, SshKey[] sshKeys)
    {
        var result = new List<Connection>();
        var templateConnection = CreateTemplate(syncConnection, false, ConnectionType.Credential);
        var total = sshKeys.Length;
        var i = 0;
        foreach (var sshKey in sshKeys)
        {
            i++;
            Context.ShowProgress(string.Format(MsgResources.FetchingX, UIResources.lblSSHKey.ToInlineLower()), i, total);

            if (templateConnection == null)
            {
                continue;
            }

            var (groups, tags) = GetDestinationGroupsAndTags(syncConnection.Sync, sshKey.CollectionIds, sshKey.Folder);

            groups = groups.Distinct().ToList();
            var connection = templateConnection.Clone(false, true);
            connection.Credentials.CredentialType = CredentialResolverConnectionType.SSHKey;
            SetBasicSettings(syncConnection, connection, sshKey.Name, sshKey.Id,
                groups.Count < 1 ? string.Empty : groups[0]);

            if (groups.Count > 1 && Context.AllowShortcuts)
            {
                for (int j = 1; j < groups.Count; j++)
                {
                    connection.Group += $";{groups[j]}";
                }
            }

            var fieldsToSynchronize = this.GetFieldsToSynchronize(syncConnection.Sync.Fields);

            SetDescription(connection, fieldsToSynchronize, sshKey.Note);
            SetSSHKey(connection, fieldsToSynchronize, sshKey);

            foreach (var tag in tags)
            {
                bitwardenSynchronizerExecutionContext.AddTag(tag, connection);
            }

            result.Add(connection);
        }

        return result;
    }

    /// <summary>
    /// Returns every fetched account when SyncAll holds. Otherwise an account is kept if any of its
    /// collections is selected. An account with no collection is also kept if it has no folder and
    /// the "no folder" label is selected, or if its swapped folder name is selected. An account in
    /// collection c1 with c1 selected is kept whatever its folder.
    /// </summary>
    private Account[] FilterAccounts(SyncConnection syncConnection)
    {
        var accounts = BitwardenManager.GetAccounts();
        if (accounts.IsNullOrEmpty())
        {
            return [];
        }

        if (SyncAll(syncConnection))
        {
            return accounts;
        }

        var result = new List<Account>();

        var collectionIDs = new HashSet<string>(syncConnection.BitwardenCollectionIDs);
        foreach (var account in accounts)
        {
            var inMyVault = account.CollectionIds.IsNullOrEmpty() &&
                            ((string.IsNullOrEmpty(account.Folder) &&
                              syncConnection.BitwardenFolders.Contains(UIResources.lblNoFolder)) ||
                             syncConnection.BitwardenFolders.Contains(FormatFolder(account.Folder)));

            var collectionIsSet = account.CollectionIds.Any(collectionIDs.Contains);

            if (inMyVault || collectionIsSet)
            {
                result.Add(account);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Applies the same selection rules as FilterAccounts to the SSH keys fetched from the vault.
    /// </summary>
    private SshKey[] FilterSshKeys(SyncConnection syncConnection)
    {
        var sshKeys = BitwardenManager.GetSshKeys();
        if (sshKeys.IsNullOrEmpty())
        {
            return [];
        }

        if (SyncAll(syncConnection))
        {
            return sshKeys;
        }

        var result = new List<SshKey>();

        var collectionIDs = new HashSet<string>(syncConnection.BitwardenCollectionIDs);
        foreach (var sshKey in sshKeys)
        {
            var inMyVault = sshKey.CollectionIds.IsNullOrEmpty() &&
                            ((string.IsNullOrEmpty(sshKey.Folder) &&
                              syncConnection.BitwardenFolders.Contains(UIResources.lblNoFolder)) ||
                             syncConnection.BitwardenFolders.Contains(FormatFolder(sshKey.Folder)));

            var collectionIsSet = sshKey.CollectionIds.Any(collectionIDs.Contains);

            if (inMyVault || collectionIsSet)
            {
                result.Add(sshKey);
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Computes the group paths for one item and, when tag creation is on, tags with collection and
    /// organization names. An item without collections goes to DestinationGroup\MyVaultName\folder.
    /// Otherwise each collection that resolves, is selected (or SyncAll holds) and whose
    /// organization resolves adds DestinationGroup\Organization\Collection\folder. If no collection
    /// qualifies, the item falls back to DestinationGroup\folder.
    /// </summary>
    private (List<string> Groups, List<string> Tags) GetDestinationGroupsAndTags(SyncConnection syncConnection,
        string[] collectionIds, string folder)
    {
        var groups = new List<string>();
        var tags = new List<string>();

        if (collectionIds.IsNullOrEmpty())
        {
            // Path.Combine leaves out empty segments, and Replace turns any '/' into '\\'. With
            // destination "Vault", vault name "My" and folder "Web", the path is "Vault\\My\\Web";
            // with no folder it is "Vault\\My".
            var group = Path.Combine(syncConnection.DestinationGroup, syncConnection.BitwardenMyVaultName,
                FormatFolder(folder)).Replace('/', '\\');
            groups.Add(group);

            return (groups, tags);
        }

        bool added = false;
        foreach (var id in collectionIds)
        {
            if (BitwardenManager.GetCollection(id) is not { } collection)
            {
                continue;
            }

            if (!SyncAll(syncConnection) && !syncConnection.BitwardenCollectionIDs.Contains(id))
            {
                continue;
            }

            if (BitwardenManager.GetOrganization(collection.OrganizationId) is not { } organization)
            {
                continue;
            }

            added = true;
            var group =
                Path.Combine(syncConnection.DestinationGroup, organization.Name, FormatFolder(collection.Name),
                    FormatFolder(folder)).Replace('/', '\\');
            groups.Add(group);

            if (syncConnection.BitwardenCreateTags)
            {
                tags.Add(collection.Name);
                tags.Add(organization.Name);
            }
        }

        if (!added)
        {
            groups.Add(Path.Combine(syncConnection.DestinationGroup, FormatFolder(folder)).Replace('/', '\\'));
        }

        return (groups, tags);
    }
}
