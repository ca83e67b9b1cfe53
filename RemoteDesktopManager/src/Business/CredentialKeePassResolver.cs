/*
 * Resolves a connection's user name, password, domain and one-time-password data from a KeePass
 * database, choosing the database and its unlock secrets either from the user's account settings
 * or from the connection itself. Execute opens the vault where needed, checks that the files
 * exist, and may let the user pick an entry from a list. It then narrows the entries by an
 * optional name filter and reads the chosen entry through ResolveKeePassItemDirect and
 * GetKeePassEntry. GetKeePassEntry passes each field through KeePassResolveREF, which fills in
 * {TOTP} and {REF:...} placeholders and uses GetKeePassItem to read referenced fields from the
 * same vault. Results go to the base class's UserName, Password, Domain and OTPInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using PasswordManagerAccess.Kdbx;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Credential resolver for the KeePass source; every failure either returns false or throws
    /// UserCancelConnectionException, depending on the KeePassListPromptBehavior option.
    /// </summary>
    public class CredentialKeePassResolver : CredentialResolver
    {
        /// <summary>
        /// Field selectors passed to GetKeePassItem: 1 reads the password, 0 (and any value other
        /// than 1 or 2) reads the user name, and 2 reads the custom "Domain" field.
        /// </summary>
        private const int PasswordID = 1;
        private const int UserNameID = 0;
        /// <summary>
        /// Set once in the constructor; the SSO checks in Execute and the Mode handed to
        /// KeePassSettings read this field, while the vault-opening check reads the connection's
        /// own KeePassMode.
        /// </summary>
        private readonly KeePassMode keePassMode;

        /// <summary>
        /// Always starts in automatic retrieval mode; the resolve mode decides later whether a
        /// missing cached password may lead to a prompt.
        /// </summary>
        public CredentialKeePassResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.AutomaticCredentialRetrieval)
        {
            keePassMode = 0;
        }

        /// <summary>
        /// Turns off prompting and resets the KeePass method to 0 on the given connection; a null
        /// connection is ignored.
        /// </summary>
        public override void ClearPromptParameters(CredentialsConnection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            credentialConnection.PromptForCredential = false;
            credentialConnection.KeePassMethod = 0;
        }

        /// <summary>
        /// Returns true once UserName and Password are filled, false on a soft failure, and throws
        /// UserCancelConnectionException when the user cancels or the options ask for cancellation.
        /// Any other exception raised inside is turned into false by the outer catch.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            try
            {
                if (CredentialResolveMode == CredentialResolveMode.DisableResolution)
                {
                    return false;
                }

                // The base call runs before the credentials are read.
                base.Execute(credConnection, owner, destination, engine, resolveParameters);
                var credentials = credConnection.Credentials;

                string dbPath;
                string password;
                string keyFile;
                string serverUsername;
                string serverPassword;
                bool openFromUrl;

                Vault Kdbx = null;

                // Account settings are used only when the resolver is in SSO mode, the connection
                // asks for them and policy does not disable them; otherwise the connection's own
                // stored values are used.
                if (keePassMode == KeePassMode.SSO && credentials.KeePassUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
                {
                    DataSourceUserSettings myAccountSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.KeePassSaveLocation, engine);
                    if (string.IsNullOrEmpty(myAccountSettings.KeePassFilename))
                    {
                        // A false result from the settings dialog cancels the connection, and
                        // otherwise the settings are read again.
                        if (!Kernel.UIService.ShowMyAccountSettings(MyAccountSettingsType.KeePassSSO, engine))
                        {
                            throw new UserCancelConnectionException();
                        }

                        myAccountSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.KeePassSaveLocation, engine);
                    }

                    dbPath = VariableManager.ExpandVariables(myAccountSettings.KeePassFilename);
                    keyFile = VariableManager.ExpandVariables(myAccountSettings.KeePassKeyfile);
                    password = myAccountSettings.KeePassPassword;

                    openFromUrl = myAccountSettings.KeePassOpenFromUrl;
                    serverUsername = myAccountSettings.KeePassServerUsername;
                    serverPassword = myAccountSettings.KeePassServerPassword;
                }
                else
                {
                    // Variables in the database and key file paths are expanded, so a path may
                    // include environment-style tokens.
                    dbPath = VariableManager.ExpandVariables(credentials.KeepassDatabase);
                    keyFile = VariableManager.ExpandVariables(credentials.KeepassKeyfile);

                    password = credentials.KeePassPassword;

                    openFromUrl = credentials.KeepassOpenFromUrl;
                    serverUsername = credentials.KeepassServerUsername;
                    serverPassword = credentials.KeepassServerPassword;

                    if (keePassMode == KeePassMode.SSO && credentials.KeePassAlwaysAskPassword)
                    {
                        // The cache is keyed by the expanded database path; a hit is decrypted and
                        // tried first, so the user is only asked again when the cached password no
                        // longer opens the vault.
                        if (KeePassManager.PasswordCache.ContainsKey(dbPath))
                        {
                            password = Encoding.UTF8.GetString(Managed.DecryptWithKey(KeePassManager.PasswordCache[dbPath], Encoding.UTF8.GetBytes("KEEPASS_PASSWORD_CACHE_KEY")));
                            try
                            {
                                // A failed open is swallowed on purpose; it leaves Kdbx null,
                                // which sends control to the password prompt below.
                                Kdbx = openFromUrl ? KeePassManager.OpenVaultFromUrl(dbPath, password, keyFile, serverUsername, serverPassword) : Vault.Open(dbPath, password, keyFile);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (Kdbx == null)
                        {
                            // In modes other than automatic retrieval the call returns false
                            // before the user is prompted.
                            if (CredentialResolveMode != CredentialResolveMode.AutomaticCredentialRetrieval)
                            {
                                return false;
                            }
                            // An empty or null result from the login dialog counts as
                            // cancellation.
                            string newPassword = Kernel.UIService.ShowLoginPassword(BusinessResources.CredentialResolverConnectionType_KeePass, ImageResources.GetSvgLargeImage(SvgNames.Keepass, ImagePaletteType.OutlineColor), null, null, true);

                            if (string.IsNullOrEmpty(newPassword))
                            {
                                throw new UserCancelConnectionException();
                            }

                            password = newPassword;
                        }
                    }
                }

                // Opens the vault with whatever path and secrets were gathered above, unless the
                // cached-password path already opened it. A failed open here returns false rather
                // than prompting.
                if (credentials.KeePassMode == KeePassMode.SSO && Kdbx == null)
                {
                    try
                    {
                        Kdbx = openFromUrl ? KeePassManager.OpenVaultFromUrl(dbPath, password, keyFile, serverUsername, serverPassword) : Vault.Open(dbPath, password, keyFile);
                    }
                    catch (Exception)
                    {
                    }

                    if (Kdbx == null)
                    {
                        return false;
                    }
                }

                // The existence check runs unless the option is set to Disable, and only for local
                // files. dbPath may hold several paths joined by ';', and any one missing triggers
                // the error.
                if (OptionManager.Options.KeePassFileChecking != TriStateBoolean.Disable && !string.IsNullOrEmpty(dbPath))
                {
                    bool existFile = false;
                    if (!openFromUrl)
                    {
                        foreach (var s in dbPath.Split(';'))
                        {
                            if (!File.Exists(s))
                            {
                                // Despite its name, existFile becomes true when a listed path is
                                // missing.
                                existFile = true;
                                break;
                            }
                        }
                    }
                    if (existFile)
                    {
                        ShowErrorMessage(MsgResources.UnableToFindKeePassDatabase);
                        if (OptionManager.Options.KeePassListPromptBehavior == KeePassListPromptBehavior.ReturnFalse)
                        {
                            return false;
                        }
                        throw new UserCancelConnectionException();
                    }
                }

                // Plugin mode is rejected with an error and cancels the connection.
                if (credentials.KeePassMode == KeePassMode.Plugin)
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.KeePassPluginUnavailableOnMacOs);
                    throw new UserCancelConnectionException();
                }

                // Starts from the UUID stored on the connection; a prompt selection or a single
                // filter match below replaces it.
                string keePassUuid = credentials.KeepassUuid;

                // Collects everything the entry list and the lookup need, so that
                // SelectKeePassCredential and GetEntriesDirect see the same database and secrets
                // as the opened vault.
                var keePassSettings = new KeePassSettings()
                {
                    Mode = keePassMode,
                    Database = dbPath,
                    Password = password,
                    Keyfile = keyFile,
                    ServerUsername = serverUsername,
                    ServerPassword = serverPassword,
                    OpenFromUrl = openFromUrl,
                    AllowCustomCredentials = OptionManager.Options.KeePassUseCustomCredentials
                };

                // In Prompt mode the user picks an entry from the database; a null result means
                // the dialog was dismissed.
                if (credentials.KeePassMethod == KeePassMethod.Prompt)
                {
                    Core.ISelectKeePassEntry selectionResult = KeePassManager.SelectKeePassCredential(keePassSettings);

                    if (selectionResult == null)
                    {
                        if (OptionManager.Options.KeePassListPromptBehavior == KeePassListPromptBehavior.ReturnFalse)
                        {
                            return false;
                        }
                        throw new UserCancelConnectionException();
                    }

                    // Custom credentials typed into the picker are used as-is and skip the vault
                    // lookup, so no OTP data is set on this path.
                    if (selectionResult.IsCustomCredentials)
                    {
                        UserName = selectionResult.CustomCredentials.UserName;
                        Domain = selectionResult.CustomCredentials.Domain;
                        Password = selectionResult.CustomCredentials.Password;
                        return true;
                    }

                    // A selection without an account yields a null UUID and is treated like a
                    // cancelled dialog.
                    keePassUuid = selectionResult.KeePassAccount?.ID;

                    if (keePassUuid == null)
                    {
                        if (OptionManager.Options.KeePassListPromptBehavior == KeePassListPromptBehavior.ReturnFalse)
                        {
                            return false;
                        }

                        throw new UserCancelConnectionException();
                    }
                }

                // The name filter runs even after a prompt selection, so a single match replaces
                // the UUID chosen above.
                if (!string.IsNullOrEmpty(credentials.KeepassFilter))
                {
                    // This rewrite is stored back on the connection's credentials, and the
                    // rewritten filter is what the comparisons below use.
                    credentials.KeepassFilter = credentials.KeepassFilter.Replace("\\", "@@||@@");
                    KeePassAccount[] accountList = KeePassManager.GetEntriesDirect(keePassSettings);
                    List<KeePassAccount> filteredAccountList = new List<KeePassAccount>();
                    foreach (KeePassAccount account in accountList)
                    {
                        // Only the last backslash-separated segment is compared; for example
                        // "Servers\Prod\admin" is matched as "admin".
                        string[] nameParts = account.Name.Split('\\');
                        string accountName = nameParts[nameParts.Length - 1];
                        KeePassNameFilteringMode keePassNameFilteringMode = credentials.KeePassNameFilteringMode;
                        DefaultBoolean defaultBoolean = credentials.KeePassNameFilteringCaseSensitive;
                        // A Default mode or case setting on the connection falls back to the
                        // global option of the same name.
                        if (keePassNameFilteringMode == KeePassNameFilteringMode.Default)
                        {
                            keePassNameFilteringMode = OptionManager.Options.KeePassNameFilteringMode;
                        }
                        if (defaultBoolean == DefaultBoolean.Default)
                        {
                            defaultBoolean = OptionManager.Options.KeePassNameFilteringCaseSensitive;
                        }
                        // Any mode other than Contains or Identical, and any case setting other
                        // than True or False, adds no account.
                        switch (keePassNameFilteringMode)
                        {
                            case KeePassNameFilteringMode.Contains:
                                switch (defaultBoolean)
                                {
                                    case DefaultBoolean.True:
                                        // Variables are expanded before lowercasing in the
                                        // case-insensitive branch, so expanded values are
                                        // lowercased there too.
                                        if (!accountName.Contains(VariableManager.ExpandVariables(credentials.KeepassFilter)))
                                        {
                                            continue;
                                        }
                                        filteredAccountList.Add(account);
                                        break;
                                    case DefaultBoolean.False:
                                        if (!accountName.ToLower().Contains(VariableManager.ExpandVariables(credentials.KeepassFilter).ToLower()))
                                        {
                                            continue;
                                        }
                                        filteredAccountList.Add(account);
                                        break;
                                }
                                break;
                            case KeePassNameFilteringMode.Identical:
                                switch (defaultBoolean)
                                {
                                    case DefaultBoolean.True:
                                        if (accountName != VariableManager.ExpandVariables(credentials.KeepassFilter))
                                        {
                                            continue;
                                        }
                                        filteredAccountList.Add(account);
                                        break;
                                    case DefaultBoolean.False:
                                        // Identical without case sensitivity uses an ordinal
                                        // ignore-case comparison rather than lowercasing both
                                        // sides.
                                        if (string.Equals(accountName, VariableManager.ExpandVariables(credentials.KeepassFilter), StringComparison.OrdinalIgnoreCase))
                                        {
                                            filteredAccountList.Add(account);
                                        }
                                        break;
                                }
                                break;
                        }
                    }

                    // No match shows an error, then either returns false or cancels, depending on
                    // the list-prompt option.
                    if (filteredAccountList.Count <= 0)
                    {
                        ShowErrorMessage(MsgResources.CannotFindAnyMatchingCredentials);
                        if (OptionManager.Options.KeePassListPromptBehavior == KeePassListPromptBehavior.ReturnFalse)
                        {
                            return false;
                        }
                        else throw new UserCancelConnectionException();
                    }

                    // Exactly one match is used directly without showing a list.
                    if (filteredAccountList.Count == 1)
                    {
                        keePassUuid = filteredAccountList[0].ID;
                    }

                    // Two or more matches open the picker restricted to the filtered entries, with
                    // the same handling of a dismissed dialog, custom credentials and a null
                    // account as in Prompt mode.
                    if (filteredAccountList.Count >= 2)
                    {
                        keePassSettings.Filter = credentials.KeepassFilter;
                        keePassSettings.FilteredAccountList = filteredAccountList.ToArray();
                        Core.ISelectKeePassEntry selectionResult = KeePassManager.SelectKeePassCredential(keePassSettings);

                        if (selectionResult == null)
                        {
                            if (OptionManager.Options.KeePassListPromptBehavior == KeePassListPromptBehavior.ReturnFalse)
                            {
                                return false;
                            }
                            throw new UserCancelConnectionException();
                        }

                        if (selectionResult.IsCustomCredentials)
                        {
                            UserName = selectionResult.CustomCredentials.UserName;
                            Domain = selectionResult.CustomCredentials.Domain;
                            Password = selectionResult.CustomCredentials.Password;
                            return true;
                        }

                        keePassUuid = selectionResult.KeePassAccount?.ID;

                        if (keePassUuid == null)
                        {
                            if (OptionManager.Options.KeePassListPromptBehavior == KeePassListPromptBehavior.ReturnFalse)
                            {
                                return false;
                            }

                            throw new UserCancelConnectionException();
                        }
                    }
                }

                // Reads the entry from the vault opened earlier; a vault that was never opened, or
                // a database path that is empty, yields null.
                KeePassAccount keePassAccount = ResolveKeePassItemDirect(keePassSettings, keePassUuid, Kdbx);

                if (keePassAccount == null)
                {
                    UIManager.ShowWarningMessage(MsgResources.UnableToFindTheKeePassEntry);
                    if (OptionManager.Options.KeePassListPromptBehavior == KeePassListPromptBehavior.ReturnFalse)
                    {
                        return false;
                    }
                    throw new UserCancelConnectionException();
                }

                // The entry's password arrives as a SecureString and is turned back into a plain
                // string for the base class.
                UserName = keePassAccount.Username;
                Password = keePassAccount.Password.FromSecureString();
                Domain = keePassAccount.Domain;
                // OTPInfo is assigned only when the entry has OTP data that is not empty, so an
                // earlier value is kept otherwise.
                if (keePassAccount.OTPInfo?.IsEmpty() == false)
                {
                    OTPInfo = keePassAccount.OTPInfo;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Cancellation is passed on to the caller, while every other error becomes a plain
                // false.
                if (ErrorManager.IsException<UserCancelConnectionException>(ex))
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// A connection that already has a dynamic value never prompts; otherwise a prompt is
        /// needed when the resolver's own credentials connection has a KeePass method other than 0.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            if (!String.IsNullOrEmpty(connection.CredentialDynamicValue))
            {
                return false;
            }
            return credentialsConnection.KeePassMethod != 0;
        }

        /// <summary>
        /// Uses the owner's dynamic value as a fixed entry UUID and turns off prompting, so a later
        /// Execute looks up that entry directly. It returns false when an argument is null, the
        /// credential type does not support dynamic values, or there is no value.
        /// </summary>
        public override bool InjectDynamicValue(Connection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (owner == null || credentialConnection == null || !CredentialTypeManager.SupportCredentialDynamicValue(credentialConnection))
            {
                return false;
            }

            string dynamicValue = GetCredentialDynamicValue(owner, destination);
            if (string.IsNullOrEmpty(dynamicValue))
            {
                return false;
            }
            credentialConnection.Credentials.KeepassUuid = dynamicValue;
            credentialConnection.Credentials.PromptForCredential = false;
            credentialConnection.Credentials.KeePassMethod = 0;
            return true;
        }

        #region Static Methods

        /// <summary>
        /// Finds the entry whose Id matches keepassUuid, ignoring case, and returns one field
        /// chosen by itemID. It returns an empty string when the database path is empty, the vault
        /// or its accounts are null, the settings mode is not 0, no entry matches, or the field is
        /// empty.
        /// </summary>
        private static string GetKeePassItem(KeePassSettings settings, string keepassUuid, int itemID, Vault vault = null)
        {
            if (settings.Mode == 0)
            {
                if (string.IsNullOrEmpty(settings.Database) || vault?.Accounts == null)
                {
                    return string.Empty;
                }

                string item = string.Empty;
                switch (itemID)
                {
                    case CredentialKeePassResolver.PasswordID:
                        item = vault.Accounts.FirstOrDefault(x => string.Equals(x.Id, keepassUuid, StringComparison.OrdinalIgnoreCase))?.Password;
                        break;
                    case 2:
                        // TryGetValue writes into item only when the entry and its Fields exist,
                        // and otherwise item keeps its empty starting value.
                        vault.Accounts.FirstOrDefault(x => string.Equals(x.Id, keepassUuid, StringComparison.OrdinalIgnoreCase))?.Fields?.TryGetValue("Domain", out item);
                        break;
                    default:
                        item = vault.Accounts.FirstOrDefault(x => string.Equals(x.Id, keepassUuid, StringComparison.OrdinalIgnoreCase))?.Username;
                        break;
                }

                if (string.IsNullOrEmpty(item))
                {
                    return string.Empty;
                }

                return item;
            }

            return string.Empty;
        }

        /// <summary>
        /// Replaces {TOTP} and KeePass field references in a field value. For example, "{REF:U@I:"
        /// followed by a 32-character UUID and "}" becomes that entry's user name. It returns an
        /// empty string for null input, for an unsupported reference or for a SystemException.
        /// </summary>
        private static string KeePassResolveREF(KeePassSettings settings, string keepassWithRef, CredentialResolveMode credentialResolveMode = CredentialResolveMode.AutomaticCredentialRetrieval, Vault vault = null, OTPInfo otpInfo = null)
        {
            if (keepassWithRef == null)
            {
                return String.Empty;
            }

            try
            {
                if (keepassWithRef.Contains("{TOTP}"))
                {
                    // The code is substituted only when generation succeeds; otherwise the {TOTP}
                    // placeholder is left in the text.
                    OtpResult otpResult = OtpHelper.Generate(otpInfo);
                    if (otpResult?.Status == OTPResultStatus.Success)
                    {
                        keepassWithRef = keepassWithRef.Replace("{TOTP}", otpResult.Code);
                    }
                }

                if (!keepassWithRef.Contains("{REF:"))
                {
                    return keepassWithRef;
                }

                List<String> referenceList = new List<String>();
                string tmp = keepassWithRef;

                // Each pass takes the text from the first "{" to the first "}" as one reference
                // and removes every copy of it from the working copy, so a repeated reference is
                // listed once.
                while (tmp.Contains("{REF:"))
                {
                    int start = tmp.IndexOf("{", StringComparison.Ordinal);
                    int end = tmp.IndexOf("}", StringComparison.Ordinal);
                    string reference = tmp.Substring(start, end - start + 1);

                    referenceList.Add(reference);
                    tmp = tmp.Replace(reference, String.Empty);
                }


                // Kept to detect whether any substitution happened, which decides whether to
                // recurse.
                string textBeforePass = keepassWithRef;
                foreach (var reference in referenceList)
                {
                    // Internal refs
                    if (reference.Contains("@I:"))
                    {
                        int targetID;

                        // Only the user name (U) and password (P) fields can be referenced by
                        // UUID; any other field shows an error and the whole value resolves to
                        // empty.
                        if (reference.Contains(":U@"))
                        {
                            targetID = CredentialKeePassResolver.UserNameID;
                        }
                        else if (reference.Contains(":P@"))
                        {
                            targetID = CredentialKeePassResolver.PasswordID;
                        }
                        else
                        {
                            UIManager.ShowErrorMessage(MsgResources.OnlyUserNameAndPasswordFieldReferenceAreSupported);
                            return String.Empty;
                        }

                        // gets the UUID
                        string keepassUuid = reference.Substring(reference.IndexOf("@I:", StringComparison.Ordinal) + 3, 32);

                        string item = GetKeePassItem(settings, keepassUuid, targetID, vault);

                        // A reference whose entry or field comes back empty stays in the text as
                        // written.
                        if (!String.IsNullOrEmpty(item))
                        {
                            keepassWithRef = keepassWithRef.Replace(reference, item);
                        }
                    }
                    else
                    {
                        // A reference that is not by UUID always empties the value; the error is
                        // shown only outside automatic retrieval.
                        if (credentialResolveMode != CredentialResolveMode.AutomaticCredentialRetrieval)
                        {
                            UIManager.ShowErrorMessage(MsgResources.OnlyUUIDFieldReferenceIsSupported, null);
                        }

                        return String.Empty;
                    }
                }

                //recursive call to resolve nested references
                if (keepassWithRef.Contains("{REF:") && keepassWithRef != textBeforePass)
                {
                    // Recursing only when the text changed stops the loop once the remaining
                    // references can no longer be resolved.
                    return KeePassResolveREF(settings, keepassWithRef, credentialResolveMode, vault, otpInfo);
                }

                return keepassWithRef;
            }
            catch (SystemException)
            {
            }

            return String.Empty;
        }

        #endregion

        #region private

        /// <summary>
        /// Builds an account from the vault entry with the given UUID, matched ignoring case, with
        /// each field passed through KeePassResolveREF. A missing entry still yields an account
        /// with empty fields, while a null vault, a null account list, a settings mode other than
        /// 0, or a SystemException yields null.
        /// </summary>
        private KeePassAccount GetKeePassEntry(KeePassSettings settings, string keepassUuid, Vault vault = null)
        {
            try
            {
                if (settings.Mode == 0)
                {
                    if (vault?.Accounts == null)
                    {
                        return null;
                    }

                    string domain = String.Empty;
                    // The optional "Domain" custom field is read first so that it can have its
                    // references resolved like the standard fields.
                    vault.Accounts.FirstOrDefault(x => string.Equals(x.Id, keepassUuid, StringComparison.OrdinalIgnoreCase))?.Fields?.TryGetValue("Domain", out domain);

                    OTPInfo otpInfo = null;
                    // An "otp" field is parsed into OTPInfo before the fields are resolved, so
                    // {TOTP} placeholders in them can be filled with a current code.
                    if (vault.Accounts.FirstOrDefault(x => string.Equals(x.Id, keepassUuid, StringComparison.OrdinalIgnoreCase))?.Fields?.TryGetValue("otp", out string otp) == true)
                    {
                        otpInfo = OtpHelper.ParseOTPString(otp);
                    }

                    return new KeePassAccount()
                    {
                        Username = KeePassResolveREF(settings,
                            vault.Accounts.FirstOrDefault(x => string.Equals(x.Id, keepassUuid, StringComparison.OrdinalIgnoreCase))?.Username,
                            CredentialResolveMode, vault, otpInfo),
                        Password = KeePassResolveREF(settings,
                            vault.Accounts.FirstOrDefault(x => string.Equals(x.Id, keepassUuid, StringComparison.OrdinalIgnoreCase))?.Password,
                            CredentialResolveMode, vault, otpInfo).ToSecureString(),

                        Domain = KeePassResolveREF(settings,
                            domain,
                            CredentialResolveMode, vault, otpInfo),

                        OTPInfo = otpInfo
                    };
                }
            }
            catch (SystemException)
            {
            }

            return null;
        }

        /// <summary>
        /// Checks the database path and the vault before delegating to GetKeePassEntry; either one
        /// being missing returns null, which Execute reports as an entry it cannot find.
        /// </summary>
        private KeePassAccount ResolveKeePassItemDirect(KeePassSettings settings, string keepassUuid, Vault vault)
        {
            if (string.IsNullOrEmpty(settings.Database))
            {
                return null;
            }

            if (vault?.Accounts == null)
            {
                return null;
            }

            return GetKeePassEntry(settings, keepassUuid, vault);
        }

        #endregion
    }
}
