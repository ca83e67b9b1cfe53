/*
 * Turns an entry's one-time password settings into a time-based code, a QR image or an error
 * status. GetOTPInfo is the hub. It reads a key stored on a credential or web entry, or asks the
 * credential resolver. For other entries it finds the entry whose OTP settings apply through
 * GetInheritedOTPConnection and lets TryResolveConnectionOTPInfo fetch the info from a linked
 * credential, the private vault, a context credential or the entry's own fields, which can show
 * pickers and yes/no questions. Generate(Connection) feeds that info to the OTPInfo overload,
 * which may resolve a protected key, and then to the key overload, which checks the key as Base32
 * or Base64 and runs Totp. Failures come back as OTPResultStatus values rather than exceptions,
 * and the other helpers parse otpauth URIs, map sizes and hash names, walk group inheritance and
 * report whether an entry uses OTP.
 */
using Core;
using Daldevel.Otp;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using QRCoder;
using static QRCoder.PayloadGenerator;
using RemoteDesktopManager.AddOn;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using static RemoteDesktopManager.AddOn.CredentialInfo;

namespace Daldevel.RemoteDesktopManager.Business
{
    // More user-friendly interface to the underlying
    // Hotp and Totp classes
    public static class OtpHelper
    {
        /// <summary>
        /// Reads only the settings stored directly on the entry, with no inheritance, lookup or
        /// prompt. A credential entry of the plain Credential type uses its Credentials OTP fields.
        /// Every other entry, including credential entries of other credential types, uses
        /// connection.OTP. Recovery codes come from MetaInformation in both cases.
        /// </summary>
        public static OTPInfo? GetConfiguredOTPInfo(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            // Both tests must hold. A credential entry whose credential type is, for example,
            // PasswordList skips this block and is read from connection.OTP below.
            if (connection.ConnectionType == ConnectionType.Credential &&
                connection.Credentials.CredentialType == CredentialResolverConnectionType.Credential)
            {
                // An empty key means no OTP is configured, so the method returns null instead of
                // an OTPInfo with a blank key.
                if (string.IsNullOrEmpty(connection.Credentials.OTPKey))
                {
                    return null;
                }

                return new OTPInfo()
                {
                    Key = connection.Credentials.OTPKey,
                    TimeStep = connection.Credentials.OTPTimeStep,
                    HashAlgorithm = connection.Credentials.OTPHashAlgorithm,
                    CodeSize = connection.Credentials.OTPCodeSize,
                    QRCodeAccountName = connection.Credentials.OTPQRCodeAccountName,
                    QRCodeApplicationName = connection.Credentials.OTPQRCodeApplicationName,
                    RecoveryCodes = connection.MetaInformation.OTPRecoveryCodes
                };
            }

            // Fallback for non-credential entries and for credential entries of other credential
            // types. An empty key is treated as "not configured" here too.
            if (string.IsNullOrEmpty(connection.OTP.Key))
            {
                return null;
            }

            return new OTPInfo()
            {
                Key = connection.OTP.Key,
                TimeStep = connection.OTP.TimeStep,
                HashAlgorithm = connection.OTP.HashAlgorithm,
                CodeSize = connection.OTP.CodeSize,
                QRCodeAccountName = connection.OTP.QRCodeAccountName,
                QRCodeApplicationName = connection.OTP.QRCodeApplicationName,
                RecoveryCodes = connection.MetaInformation.OTPRecoveryCodes
            };
        }

        /// <summary>
        /// Maps a status to localized text. Only InvalidKey, Error, UnableToFindOTPStatus,
        /// ParseDataFailed and NoPassphraseAccess get a message. Any other status, such as Success
        /// or PromptCanceledByUser, returns an empty string, so a caller can treat an empty message
        /// as nothing to show.
        /// </summary>
        public static string GetErrorMessage(OTPResultStatus status)
        {
            string message = string.Empty;

            switch (status)
            {
                case OTPResultStatus.InvalidKey:
                    message = MsgResources.TheKeyIsEitherEmptyOrContainsInvalidCharacters;
                    break;
                case OTPResultStatus.Error:
                    message = MsgResources.ThereWasAnErrorGeneratingTheCode;
                    break;
                case OTPResultStatus.UnableToFindOTPStatus:
                    message = MsgResources.TheOTPAttachedToThisRecordCouldNotBeFound;
                    break;
                case OTPResultStatus.ParseDataFailed:
                    message = MsgResources.ThereWasAnErrorParsingTheOTPData;
                    break;
                case OTPResultStatus.NoPassphraseAccess:
                    // The name of the execute right is formatted into the message so the user
                    // knows which permission is missing.
                    message = string.Format(MsgResources.UnableToResolveTheOTPMakeSureYouHaveTheXPermission, BusinessResources.SecurityRoleRight_Execute);
                    break;
            }

            return message;
        }

        /// <summary>
        /// Returns the combine mode that applies to the entry. A non-Inherit value on the entry
        /// itself wins at once. Otherwise the inherited group array is scanned from its last
        /// element toward index 0, and the first element with an explicit mode decides. A null
        /// entry, an empty chain or a chain that is Inherit throughout yields Off.
        /// </summary>
        public static OTPCombineMode GetInheritedOTPCombineMode(Connection connection, bool isNewEntry = false)
        {
            if (connection == null)
            {
                return OTPCombineMode.Off;
            }

            if (connection.OTP.CombineMode == OTPCombineMode.Inherit)
            {
                // Uses the default overload, without the engine that the source-mode walks further
                // down pass in.
                Connection[] inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection);
                int count = inheritedGroups.Length;

                // For an existing group entry the last array element is left out of the scan.
                // Example: with three groups, count becomes 2 and only indices 1 and 0 are
                // checked. For a new entry the full array is scanned. On an empty array count
                // becomes -1 and the loop does not run.
                if (connection.ConnectionType == ConnectionType.Group && !isNewEntry)
                {
                    count--;
                }

                for (int i = count - 1; i > -1; i--)
                {
                    Connection currentConnection = inheritedGroups[i];

                    // Null elements are skipped rather than ending the search, so a gap in the
                    // chain does not stop the walk.
                    if (currentConnection != null && currentConnection.OTP.CombineMode != OTPCombineMode.Inherit)
                    {
                        return currentConnection.OTP.CombineMode;
                    }
                }
            }
            else
            {
                return connection.OTP.CombineMode;
            }

            return OTPCombineMode.Off;
        }

        /// <summary>
        /// Uses the same walk as GetInheritedOTPCombineMode but returns the CombineString of the
        /// entry that decided the mode. The test is on CombineMode, not on the string, so an
        /// ancestor with an explicit mode and an empty string returns that empty string and stops
        /// the search.
        /// </summary>
        public static string GetInheritedOTPCombineString(Connection connection, bool isNewEntry = false)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            if (connection.OTP.CombineMode == OTPCombineMode.Inherit)
            {
                Connection[] inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection);
                int count = inheritedGroups.Length;

                if (connection.ConnectionType == ConnectionType.Group && !isNewEntry)
                {
                    count--;
                }

                for (int i = count - 1; i > -1; i--)
                {
                    Connection currentConnection = inheritedGroups[i];

                    if (currentConnection != null && currentConnection.OTP.CombineMode != OTPCombineMode.Inherit)
                    {
                        return currentConnection.OTP.CombineString;
                    }
                }
            }
            else
            {
                return connection.OTP.CombineString;
            }

            return string.Empty;
        }

        /// <summary>
        /// Finds the entry whose OTP settings apply. An entry with its own, non-inherited source
        /// mode is returned as itself. Inherit, or ContextCredential combined with the fixed
        /// credential ID compared below, starts a walk up the groups. Callers can pass a
        /// precomputed group array and engine to skip the lookup. The result is null when no
        /// ancestor qualifies.
        /// </summary>
        public static Connection? GetInheritedOTPConnection(Connection connection, bool isNewEntry = false,
            Connection[]? inheritedGroups = null, Managers.ConnectionEngine? engine = null)
        {
            if (connection == null)
            {
                return null;
            }

            if (engine == null)
            {
                // The engine is used only to fetch the group array, and only when the caller did
                // not supply one.
                engine = EngineCurrencyManager.FromConnection(connection);
            }

            var sourceMode = connection.OTP.SourceMode;
            // ToUpper makes this an uppercase comparison with the fixed ID. An entry in
            // ContextCredential mode pointing at that ID is resolved like Inherit, by searching
            // its groups.
            if (sourceMode == CredentialSourceMode.Inherit
                || (sourceMode == CredentialSourceMode.ContextCredential
                    && string.Equals(connection.CredentialConnectionID.ToUpper(), "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF")))
            {
                if (inheritedGroups == null)
                {
                    inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, engine);
                }

                // The same count rule as the combine-mode walks applies here. Only an existing
                // group entry drops the last element of the array.
                int count = inheritedGroups.Length;

                if (connection.ConnectionType == ConnectionType.Group && !isNewEntry)
                {
                    count--;
                }

                for (int i = count - 1; i > -1; i--)
                {
                    Connection currentConnection = inheritedGroups[i];

                    // The first ancestor, scanning from the end of the array, that does not itself
                    // inherit is a candidate.
                    if (currentConnection != null && currentConnection.OTP.SourceMode != CredentialSourceMode.Inherit)
                    {
                        // When the entry is in ContextCredential mode, which can only mean it
                        // matched the fixed ID above, ancestors that point at the same fixed ID
                        // are passed over and the search continues. The first other one is
                        // returned as a clone with its source mode forced to ContextCredential.
                        // TryResolveConnectionOTPInfo then resolves it through the
                        // context-credential branch without the stored ancestor being altered.
                        if (connection.OTP.SourceMode == CredentialSourceMode.ContextCredential)
                        {

                            // This should be the effectively resolved context credential so we
                            // return a clone because we don't want to edit the original
                            if (!string.Equals(currentConnection.CredentialConnectionID.ToUpper(), "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF"))
                            {
                                Connection changedCurrentConnection = currentConnection.Clone(false, false);
                                changedCurrentConnection.OTP.SourceMode = CredentialSourceMode.ContextCredential;
                                return changedCurrentConnection;
                            }
                        }
                        else
                        {
                            // For plain Inherit the ancestor object is returned as is, not cloned.
                            return currentConnection;
                        }
                    }
                }
            }
            else
            {
                return connection;
            }

            // Reached when the loop ends without a match, for example when every group inherits or
            // the array is empty.
            return null;
        }

        /// <summary>
        /// Does the same ancestor walk as GetInheritedOTPConnection but returns only the source
        /// mode. Unlike that method it has no special case for the fixed context-credential ID, so
        /// such an entry reports ContextCredential directly. An unresolved chain gives Off.
        /// </summary>
        public static CredentialSourceMode GetInheritedOTPCredentialSourceMode(Connection connection, bool isNewEntry = false,
            Managers.ConnectionEngine? engine = null)
        {
            if (connection == null)
            {
                return CredentialSourceMode.Off;
            }

            if (engine == null)
            {
                // This uses EngineOrDefault, whereas GetInheritedOTPConnection uses FromConnection
                // to pick its engine.
                engine = EngineCurrencyManager.EngineOrDefault(connection);
            }

            if (connection.OTP.SourceMode == CredentialSourceMode.Inherit)
            {
                Connection[] inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(connection, true, engine);

                int count = inheritedGroups.Length;

                if (connection.ConnectionType == ConnectionType.Group && !isNewEntry)
                {
                    count--;
                }

                for (int i = count - 1; i > -1; i--)
                {
                    Connection currentConnection = inheritedGroups[i];

                    if (currentConnection != null && currentConnection.OTP.SourceMode != CredentialSourceMode.Inherit)
                    {
                        return currentConnection.OTP.SourceMode;
                    }
                }
            }
            else
            {
                return connection.OTP.SourceMode;
            }

            return CredentialSourceMode.Off;
        }

        /// <summary>
        /// Ultimate_Otp maps to 8 digits and every other size maps to 6. FromOTPCodeSize gives the
        /// same results.
        /// </summary>
        public static int GetIntFromOTPCodeSize(OTPCodeSize codeSize)
        {
            return codeSize == OTPCodeSize.Ultimate_Otp ? 8 : 6;
        }

        // Returns the connection entry linked with the OTP or
        // null if there is no OTP linked entry
        public static Connection? GetLinkedOTPEntry(Connection connection, bool ignorePrompts)
        {
            // This method finds the entry that holds the OTP without building an OTPInfo. With
            // ignorePrompts set, every case that would open a picker returns null instead.
            if (connection == null)
            {
                return null;
            }

            // Default arguments are used, so the group chain and engine are looked up fresh each
            // time.
            Connection? linkedConnection = GetInheritedOTPConnection(connection);

            if (linkedConnection == null)
            {
                // No entry linked with OTP
                return null;
            }

            // Entry links are looked up in the data source engine and UserSession links in the
            // private vault engine. ContextCredential and Specify return the linked entry itself
            // because its own settings carry the OTP. ClientSide has no entry, and any other mode
            // ends at the final null.
            switch (linkedConnection.OTP.SourceMode)
            {
                case CredentialSourceMode.Entry:
                    if (!string.IsNullOrEmpty(linkedConnection.OTP.ConnectionID))
                    {
                        // An ID that converts to the empty GUID names no fixed entry, so the user
                        // picks one from the OTP credentials list. With ignorePrompts set, the
                        // method gives up instead.
                        if (linkedConnection.OTP.ConnectionID.ToGuid() == Guid.Empty)
                        {
                            if (ignorePrompts)
                            {
                                return null;
                            }

                            return SelectCredential(EngineCurrencyManager.DataSourceEngine.OTPCredentials);
                        }
                        else
                        {
                            return EngineCurrencyManager.DataSourceEngine.FindConnection(linkedConnection.OTP.ConnectionID);
                        }
                    }

                    // A source mode of Entry with an empty ConnectionID ends at the null below.
                    break;
                case CredentialSourceMode.UserSession:
                    if (!string.IsNullOrEmpty(linkedConnection.OTP.ConnectionID))
                    {
                        if (linkedConnection.OTP.ConnectionID.ToGuid() == Guid.Empty)
                        {
                            if (ignorePrompts)
                            {
                                return null;
                            }

                            // Same choice as the Entry case, but the list and lookup come from the
                            // private vault engine.
                            return SelectUserVaultCredential(EngineCurrencyManager.PrivateVaultEngine.OTPCredentials);
                        }
                        else
                        {
                            return EngineCurrencyManager.PrivateVaultEngine.FindConnection(linkedConnection.OTP.ConnectionID);
                        }
                    }

                    break;
                case CredentialSourceMode.ContextCredential:
                    return linkedConnection;
                case CredentialSourceMode.PrivateVaultSearch:
                    // The declaration sits outside the braces so the block below can assign it.
                    // The block always returns, so this case does not fall through.
                    Connection? connectionFound = null;
                    {
                        string searchString = linkedConnection.OTP.PrivateVaultSearchString;
                        if (!string.IsNullOrEmpty(searchString))
                        {
                            // Variables in the search string are expanded with the linked entry
                            // before the search, and only Credential entries are searched.
                            searchString = VariableManager.ReplaceVariables(searchString, linkedConnection);
                            var privateSearchStringResult =
                                PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter()
                                {
                                    SearchString = searchString,
                                    ConnectionTypes = new[] { ConnectionType.Credential }
                                });
                            connectionFound = EngineCurrencyManager.PrivateVaultEngine.FindConnection(privateSearchStringResult?.GetConnectionID(false));
                        }

                        // When nothing matches and prompts are allowed, the user is asked whether
                        // to pick another entry. Answering no, or cancelling the picker, returns
                        // null. With ignorePrompts set, the null match is returned without asking.
                        // If the search string was empty, the search is skipped and the question
                        // shows an empty name.
                        if (connectionFound == null && !ignorePrompts)
                        {
                            if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateVaultOTPCredentialEntryXDoYouWantToSelectAnotherOTPCredentialEntry, searchString)) == DialogResult.Yes)
                            {
                                connectionFound = SelectUserVaultCredential(EngineCurrencyManager.PrivateVaultEngine.OTPCredentials);

                                if (connectionFound == null)
                                {
                                    // Cancel connection
                                    return null;
                                }
                            }
                            else
                            {
                                // Cancel connection
                                return null;
                            }
                        }

                        return connectionFound;
                    }
                case CredentialSourceMode.Specify:
                    return linkedConnection;
                case CredentialSourceMode.ClientSide:
                    // No entry linked with OTP
                    return null;
            }

            return null;
        }

        /// <summary>
        /// The entry's own OTP information, the resolution's status coming out (null on success).
        /// </summary>
        public static OTPInfo? GetOTPInfo(Connection connection, out OTPResultStatus? resolveConfirmOTPResult)
        {
            // Passes no owner and uses the defaults for the session-specific flag and the resolver
            // parameters.
            return GetOTPInfo(connection, null, out resolveConfirmOTPResult);
        }

        // Returns the OTPInfo or null if it could not be resolved
        public static OTPInfo? GetOTPInfo(Connection connection, Connection? owner, out OTPResultStatus? status,
            bool requiresSessionSpecific = false, CredentialResolveParameters? resolveParameters = null)
        {
            // A null status means success, so callers test for a non-null status other than
            // Success. Resolution order: a credential entry's own key or its resolved host
            // credential, then a web-style entry's web OTP settings, then the linked OTP found
            // through group inheritance.
            status = null;

            // Every branch for credential entries returns, so they never reach the linked-OTP
            // lookup further down.
            if (connection.ConnectionType == ConnectionType.Credential)
            {
                if (!string.IsNullOrEmpty(connection.Credentials.OTPKey))
                {
                    // A key stored on the credential wins over any resolver. Recovery codes are
                    // added afterwards because the private helper does not copy them.
                    var info = GetOTPInfo(connection.Credentials);
                    info.RecoveryCodes = connection.MetaInformation.OTPRecoveryCodes;
                    return info;
                }

                // These credential types, and entries flagged AllowOTPRetrieval, get the OTP from
                // the resolved host credential rather than from stored fields.
                if (connection.Credentials.CredentialType == CredentialResolverConnectionType.BrarovanGlobalPassword
                    || connection.Credentials.CredentialType == CredentialResolverConnectionType.ExternalPasswordProvider
                    || connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList
                    || connection.Credentials.AllowOTPRetrieval)
                {
                    CredentialInfo? credentialInfo;
                    try
                    {
                        // The viewer's right to see the password is passed along. A prompt raised
                        // during resolution that the user cancels surfaces as
                        // UserCancelConnectionException and becomes PromptCanceledByUser.
                        credentialInfo = ConnectionTypeManager.GetHostCredentialInfo(connection, owner, CredentialRepositoryDestination.OTP,
                            EngineCurrencyManager.EngineOrDefault(connection).Security.CanViewPassword(connection), resolveParameters: resolveParameters);
                    }
                    catch (UserCancelConnectionException)
                    {
                        status = OTPResultStatus.PromptCanceledByUser;
                        return null;
                    }

                    // The resolved credential must carry at least a key or a ready-made code. When
                    // only a code comes back, the OTPInfo below has Code set, and Generate then
                    // returns that code instead of computing one.
                    if (credentialInfo == null
                      || (string.IsNullOrEmpty(credentialInfo.OTPKey)
                          && string.IsNullOrEmpty(credentialInfo.OTPCode)))
                    {
                        // No OTP key
                        status = OTPResultStatus.InvalidKey;
                        return null;
                    }

                    // Even with a key present, a credential the user cannot view yields InvalidKey
                    // rather than OTP data.
                    if (credentialInfo.CanViewPassword)
                    {
                        return new OTPInfo()
                        {
                            Key = credentialInfo.OTPKey,
                            TimeStep = credentialInfo.OTPTimeStep,
                            HashAlgorithm = ToOTPHashAlgorithm(credentialInfo.OTPHashAlgorithm),
                            CodeSize = ToOTPCodeSize(credentialInfo.OTPCodeSize),
                            QRCodeAccountName = credentialInfo.OTPAccountName,
                            QRCodeApplicationName = credentialInfo.OTPApplicationName,
                            Code = credentialInfo.OTPCode
                        };
                    }
                    else
                    {
                        status = OTPResultStatus.InvalidKey;
                        return null;
                    }
                }
                else
                {
                    // No OTP key
                    status = OTPResultStatus.InvalidKey;
                    return null;
                }
            }
            else if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.HasType(DataEntryConnectionType.OTP)
                || connection.ConnectionType == ConnectionType.WebBrowser
                     || connection.ConnectionType == ConnectionType.IDrac
                     || connection.ConnectionType == ConnectionType.ILO)
            {
                // IDrac and ILO entries expose their own web connection objects, and the other
                // types are viewed through AsWebConnection.
                IWebConnection webConnection;

                if (connection.ConnectionType == ConnectionType.IDrac)
                {
                    webConnection = connection.IDrac;
                }
                else if (connection.ConnectionType == ConnectionType.ILO)
                {
                    webConnection = connection.ILO;
                }
                else
                {
                    webConnection = connection.AsWebConnection();
                }

                OTPInfo? info;
                try
                {
                    // A cancelled prompt becomes PromptCanceledByUser and any other exception
                    // becomes InvalidKey. Either way no linked lookup is tried.
                    info = GetWebOTPInfo(webConnection);
                }
                catch (Exception ex)
                {
                    if (ex is UserCancelConnectionException)
                    {
                        status = OTPResultStatus.PromptCanceledByUser;
                    }
                    else
                    {
                        status = OTPResultStatus.InvalidKey;
                    }

                    return null;
                }

                // A null result is not an error. The entry then falls through to the inherited or
                // linked OTP below.
                if (info != null)
                {
                    return info;
                }
            }

            // Reached by non-credential entries that have no web OTP of their own.
            Connection? linkedConnection = GetInheritedOTPConnection(connection);

            // A linked entry whose source mode is Off counts as having no OTP and ends with
            // InvalidKey.
            if (linkedConnection != null && linkedConnection.OTP.SourceMode != CredentialSourceMode.Off)
            {
                // With requiresSessionSpecific set, only a Session combine mode is allowed to
                // resolve. Any other mode returns InvalidKey so that no prompt or lookup runs.
                if (requiresSessionSpecific && linkedConnection.OTP.CombineMode != OTPCombineMode.Session)
                {
                    // If the session is not specific (i.e. host, port) and the combine mode
                    // is not session, then we return, because there is no otp token yet
                    // (i.e. moving mouse, adding characters, etc).
                    status = OTPResultStatus.InvalidKey;
                    return null;
                }

                // The entry's own cached ResolvedOTPInfo is passed in. When it is set,
                // TryResolveConnectionOTPInfo returns it directly and skips the lookup and the
                // permission checks.
                if (!TryResolveConnectionOTPInfo(linkedConnection,
                    out var otpInfo, out var resolveStatus,
                    connection.OTP.ResolvedOTPInfo, resolveParameters))
                {
                    // Only a cancel or a missing right is passed on as is. Every other failure,
                    // including a false return with status still Success, is reported as
                    // UnableToFindOTPStatus.
                    if (resolveStatus == OTPResultStatus.PromptCanceledByUser
                        || resolveStatus == OTPResultStatus.NoPassphraseAccess)
                    {
                        status = resolveStatus;
                        return null;
                    }

                    status = OTPResultStatus.UnableToFindOTPStatus;
                    return null;
                }

                // The try method can succeed with no info, for example when a linked Entry ID is
                // set but the entry is not found, so this is logged and reported separately.
                if (otpInfo == null)
                {
                    // Could not find the OTP credential entry
                    BusinessManager.LogService.LogDebug(MsgResources.CouldntFindOTPCredentialEntry, DebugLevel.Error);

                    // No OTP key
                    status = OTPResultStatus.UnableToFindOTPStatus;
                    return null;
                }

                return otpInfo;
            }

            // No OTP key
            status = OTPResultStatus.InvalidKey;
            return null;
        }

        // Default OTP Info returned when an error occurs
        public static OTPInfo GetDefaultOTPInfo()
        {
            // The empty key makes Generate return InvalidKey with code "0" for this info. TimeStep
            // 0 and the other defaults only fill the fields.
            return new OTPInfo()
            {
                Key = string.Empty,
                TimeStep = 0,
                CodeSize = OTPCodeSize.Otp,
                HashAlgorithm = OTPHashAlgorithm.Sha1,
                QRCodeAccountName = string.Empty,
                QRCodeApplicationName = string.Empty
            };
        }

        /// <summary>
        /// Reverses ToOTPHashAlgorithm for the three known values, so "SHA256" and Sha256
        /// round-trip. Any other enum value becomes "SHA1". FromOTPHashAlgorithm returns the same
        /// strings.
        /// </summary>
        public static string GetStringFromOTPHashAlgorithm(OTPHashAlgorithm hashAlgorithm)
        {
            return hashAlgorithm switch
            {
                OTPHashAlgorithm.Sha256 => "SHA256",
                OTPHashAlgorithm.Sha512 => "SHA512",
                _ => "SHA1"
            };
        }

        // Parses an otpauth?://topt URI scheme as defined
        // in the Key Uri Format from Google Authenticator.
        // https://code.google.com/p/google-authenticator/wiki/KeyUriFormat
        public static OTPInfo ParseOTPString(string otp)
        {
            Uri uri;
            NameValueCollection col;
            try
            {
                // A string that is not an absolute URI, or whose query cannot be parsed, yields
                // the default info with an empty key rather than an exception.
                uri = new Uri(otp);
                col = WebHelper.ParseQueryString(uri.Query);
            }
            catch (Exception)
            {
                return GetDefaultOTPInfo();
            }

            // A URI without a secret parameter also yields the default info.
            if (col["secret"] == null)
            {
                return GetDefaultOTPInfo();
            }

            string accountName = string.Empty;
            int labelIndex = uri.AbsolutePath.IndexOf(':');

            if (labelIndex > -1)
            {
                accountName = uri.AbsolutePath.Substring(labelIndex + 1);
            }

            string applicationName = string.Empty;

            if (col["issuer"] != null)
            {
                applicationName = col["issuer"];
            }

            int digits = 6;

            // Missing or non-numeric digits keep 6. Any parsed number goes through ToOTPCodeSize,
            // so only 8 gives the 8-digit size, and 7 or 10 become 6.
            if (Int32.TryParse(col["digits"], out var digitsValue))
            {
                digits = digitsValue;
            }

            int period = 30;

            // Any integer that parses is taken as the period, including 0 or negative values. Only
            // a missing or non-numeric value keeps 30.
            if (Int32.TryParse(col["period"], out var periodValue))
            {
                period = periodValue;
            }

            string algorithm = "SHA1";

            if (col["algorithm"] != null)
            {
                // The name is matched case-sensitively later by ToOTPHashAlgorithm, so "sha256" or
                // "SHA-256" end up as Sha1.
                algorithm = col["algorithm"];
            }

            string? secret = null;
            if (col["secret"] != null)
            {
                secret = col["secret"];
                // The secret is URL-decoded only when it contains a percent sign, and otherwise it
                // is kept exactly as parsed.
                if (secret!.Contains('%'))
                {
                    secret = HtmlUtils.UrlDecode(secret);
                }
            }

            return new OTPInfo()
            {
                Key = secret,
                CodeSize = ToOTPCodeSize(digits),
                TimeStep = period,
                HashAlgorithm = ToOTPHashAlgorithm(algorithm),
                QRCodeAccountName = accountName,
                QRCodeApplicationName = applicationName
            };
        }

        // Prompts the user for the One-time Password, returns the value
        // entered if successfull, otherwise returns null
        private static string? PromptForOneTimePassword()
        {
            // Opens the login-password dialog labelled for a one-time password. Generate treats a
            // null or empty reply as a cancel.
            return Kernel.UIService.ShowLoginPassword(UIResources.lblOneTimePassword, null, null, null, true);
        }

        private static Connection? SelectCredential(Connection[]? credentials)
        {
            // The candidate list goes into the first list slot of the shared credential picker.
            // Callers treat a null return as the user cancelling.
            return Kernel.UIService.SelectCredential(credentials, null, null, false, false, false, true, true, false, false);
        }

        private static Connection? SelectUserVaultCredential(Connection[]? credentials)
        {
            // The list goes into the second list slot with a different set of flags than
            // SelectCredential. A null return again means the user cancelled.
            return Kernel.UIService.SelectCredential(null, credentials, null, true, true, false, true, true, true, false);
        }

        // Converts an OTPCodeSize enum to an int
        public static int FromOTPCodeSize(OTPCodeSize codeSize)
        {
            // Gives the same mapping as GetIntFromOTPCodeSize: 8 for Ultimate_Otp and 6 otherwise.
            return codeSize == OTPCodeSize.Ultimate_Otp ? 8 : 6;
        }

        // Converts an OTPHashAlgorithm enum to a string
        public static string FromOTPHashAlgorithm(OTPHashAlgorithm hashAlgorithm)
        {
            // Returns the same strings as GetStringFromOTPHashAlgorithm.
            return hashAlgorithm switch
            {
                OTPHashAlgorithm.Sha256 => "SHA256",
                OTPHashAlgorithm.Sha512 => "SHA512",
                _ => "SHA1"
            };
        }

        // Convenience method.  Generates a one-time password from various
        // parameters.
        public static OtpResult Generate(OTPInfo? otpInfo, Connection? connection = null,
            Managers.ConnectionEngine? engine = null)
        {
            // A missing info is reported as Error with code "0" and no OTPInfo attached.
            if (otpInfo == null)
            {
                return GetDefaultOtpResult(OTPResultStatus.Error);
            }

            // A code that was already resolved, for example by a credential resolver, is returned
            // as is with the full info. RemainingSeconds keeps its default because no time step is
            // known.
            if (!string.IsNullOrEmpty(otpInfo.Code))
            {
                return new OtpResult()
                {
                    Code = otpInfo.Code,
                    Status = OTPResultStatus.Success,
                    OTPInfo = otpInfo
                };
            }

            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }

            // The resolved key is written back into the passed OTPInfo, so the caller's object
            // holds the resolved key afterwards.
            if (engine.DataSource.MustResolveSensitiveProperties)
            {
                otpInfo.Key = engine.DataSource.ResolvePassword(otpInfo.Key);
            }

            // The connection is passed on so that variables in the account and application names
            // can be expanded.
            return Generate(otpInfo.Key, otpInfo.TimeStep, otpInfo.HashAlgorithm, otpInfo.CodeSize, otpInfo.QRCodeAccountName, otpInfo.QRCodeApplicationName, connection);
        }

        // Convenience method.  Generates a one-time password from the given
        // Connection.
        public static OtpResult Generate(Connection connection, bool promptIfNeeded = true,
            bool requiresSessionSpecific = false,
            Managers.ConnectionEngine? engine = null)
        {
            // Resolves without an owner. Any status other than success is turned into a default
            // result carrying that status and code "0".
            var otpInfo = GetOTPInfo(connection, null, out var status, requiresSessionSpecific);

            if (status != null && status != OTPResultStatus.Success)
            {
                return GetDefaultOtpResult(status.Value);
            }

            // Covers a null info together with a null status, which GetOTPInfo does not appear to
            // produce.
            if (otpInfo == null)
            {
                // This should never occur due to the check above
                return GetDefaultOtpResult(OTPResultStatus.UnableToFindOTPStatus);
            }

            // Client-side OTP, where TryResolveConnectionOTPInfo set NeedsPrompt, asks the user to
            // type the code. The typed code is returned with 0 remaining seconds and no OTPInfo.
            // An empty answer counts as a cancel.
            if (otpInfo.NeedsPrompt && promptIfNeeded)
            {
                var passcode = PromptForOneTimePassword();

                if (!string.IsNullOrEmpty(passcode))
                {
                    return new OtpResult()
                    {
                        Code = passcode,
                        RemainingSeconds = 0,
                        Status = OTPResultStatus.Success
                    };
                }
                else
                {
                    return GetDefaultOtpResult(OTPResultStatus.PromptCanceledByUser);
                }
            }

            // When prompting is disabled and the info carries only a code, the result's OTPInfo
            // holds just that code. The OTPInfo overload, by contrast, keeps the full info.
            if (!string.IsNullOrEmpty(otpInfo.Code))
            {
                return new OtpResult()
                {
                    Code = otpInfo.Code,
                    Status = OTPResultStatus.Success,
                    OTPInfo = new OTPInfo()
                    {
                        Code = otpInfo.Code
                    }
                };
            }

            // Passes the caller's engine on, so a protected key is resolved against it, or against
            // the current UI engine when it is null.
            return Generate(otpInfo, connection, engine);
        }

        /// <summary>
        /// The code alone: no account or application name for a QR code.
        /// </summary>
        public static OtpResult Generate(string? key, int step, OTPHashAlgorithm hashMode, OTPCodeSize codeSize)
            => Generate(key, step, hashMode, codeSize, string.Empty, string.Empty);

        // Main method to generate a one-time password.
        public static OtpResult Generate(string? key, int step, OTPHashAlgorithm hashMode,
            OTPCodeSize codeSize, string accountName, string applicationName, Connection? connection = null)
        {
            // Variables in the names are expanded only when an entry is given, and the flags match
            // those used by ResolveOTPVariables.
            if (connection != null)
            {
                accountName = VariableManager.ReplaceVariables(accountName, false, true, connection);
                applicationName = VariableManager.ReplaceVariables(applicationName, false, true, connection);
            }

            // The OTPInfo is attached before validation, so even a failed result carries the key
            // and names the caller supplied.
            OtpResult otp = new OtpResult()
            {
                OTPInfo = new OTPInfo()
                {
                    Key = key,
                    TimeStep = step,
                    HashAlgorithm = hashMode,
                    CodeSize = codeSize,
                    QRCodeAccountName = accountName,
                    QRCodeApplicationName = applicationName
                },
            };

            // If somebody passed in a null key, don't wig.
            if (string.IsNullOrEmpty(key))
            {
                otp.Code = "0";
                otp.RemainingSeconds = 0;
                otp.Status = OTPResultStatus.InvalidKey;
                return otp;
            }

            try
            {
                // Enum values other than the three listed keep Sha1.
                OtpHashMode mode = OtpHashMode.Sha1;
                switch (hashMode)
                {
                    case OTPHashAlgorithm.Sha1:
                        mode = OtpHashMode.Sha1;
                        break;
                    case OTPHashAlgorithm.Sha256:
                        mode = OtpHashMode.Sha256;
                        break;
                    case OTPHashAlgorithm.Sha512:
                        mode = OtpHashMode.Sha512;
                        break;
                }

                // Any code size other than the two listed keeps 6 digits.
                int size = 6;
                switch (codeSize)
                {
                    case OTPCodeSize.Otp:
                        size = 6;
                        break;
                    case OTPCodeSize.Ultimate_Otp:
                        size = 8;
                        break;
                }

                Totp? tot = null;

                // Keys may be Base32 or Base64.
                if (ValidateBase32(key!))
                {
                    tot = new Totp(Base32Encoder.Decode(key!.ToUpperInvariant()), step, mode, size);
                }
                else if (ValidateBase64(key!))
                {
                    tot = new Totp(Convert.FromBase64String(key!), step, mode, size);
                }

                // A key that is neither Base32 nor Base64 gets the same "0"/InvalidKey result as
                // an empty key.
                if (tot == null)
                {
                    otp.Code = "0";
                    otp.RemainingSeconds = 0;
                    otp.Status = OTPResultStatus.InvalidKey;
                    return otp;
                }

                // Totp computes the code for the current time. RemainingSeconds tells the caller
                // how long the code stays valid within the step.
                otp.Code = tot.ComputeTotp();
                otp.RemainingSeconds = tot.RemainingSeconds();
                otp.Status = OTPResultStatus.Success;
                return otp;

            }
            catch (Exception ex)
            {
                // Decoding or hashing errors are logged rather than thrown. The method then falls
                // through to return Error, with Code not set to "0" on this path.
                BusinessManager.LogService.LogDebug($"OtpHelper.Generate, Exception = {ex.Message}", DebugLevel.Error);
            }

            otp.Status = OTPResultStatus.Error;
            return otp;
        }

        public static byte[]? GetQRCodeImage(string? applicationName, string? identity, string? secret)
        {
            try
            {
                identity = ScrubAccountName(identity);
                QRCodeGenerator qrGenerator = new QRCodeGenerator();
                // Only the secret, issuer and label are set, so the payload's other fields, such
                // as digits, period and algorithm, keep the generator's defaults rather than the
                // entry's settings.
                OneTimePassword generator = new OneTimePassword()
                {
                    Secret = secret,
                    Issuer = applicationName,
                    Label = identity
                };

                string payloadString = generator.ToString();
                // The payload string is encoded with medium error correction, and GetGraphic(4)
                // draws each module 4 pixels wide into bitmap bytes.
                QRCodeData qrCodeData = qrGenerator.CreateQrCode(payloadString, QRCodeGenerator.ECCLevel.M);
                BitmapByteQRCode qrCode = new BitmapByteQRCode(qrCodeData);
                Byte[] qrCodeImage = qrCode.GetGraphic(4);
                return qrCodeImage;
            }
            catch (Exception ex)
            {
                // Errors that may occur while generating the QR Code are not
                // important so we log but don't throw or display the error to
                // the user.
                BusinessManager.LogService.LogSilentError(ex);
            }

            return null;
        }

        // QR Codes cannot contain the domain name of the user... 
        // Google Authenticator will not recognize it correctly
        private static string? ScrubAccountName(string? identity)
        {
            // A null identity stays null and the QR payload gets no label.
            if (identity == null)
            {
                return null;
            }

            // Keeps the text after the last backslash. For example, "CORP\alice" becomes "alice",
            // a name without a backslash is unchanged, and a trailing backslash leaves an empty
            // string.
            int lastSlashIndex = identity!.LastIndexOf('\\');
            if (lastSlashIndex >= 0 && lastSlashIndex < identity.Length)
            {
                identity = identity.Substring(lastSlashIndex + 1);
            }

            return identity;
        }

        /// <summary>
        /// Sets the username and the OTP info from the selected OTP if we are using a client side login.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="username"></param>
        /// <param name="engine"></param>
        public static void SetOTPInfo(Connection connection, ref string? username, Managers.ConnectionEngine engine)
        {
            // Only password-list credentials are handled. For any other credential type the entry
            // and the username are left untouched.
            if (connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
            {
                var dataSource = engine.DataSource;

                // Stored passwords are resolved first when the data source requires it, so the
                // picker works on usable values.
                if (dataSource.MustResolveSensitiveProperties)
                {
                    //Resolve password List password
                    dataSource.ResolvePasswords(connection);
                }

                // Admins and vault owners see every item. Other users see only items with no roles
                // or with a role they hold.
                PasswordListItem[] passwordList = dataSource.Engine.IsAdminOrVaultOwner ? connection.Credentials.PasswordList : connection.Credentials.PasswordList.Where(x => x.Roles == null || x.Roles.Length == 0 || dataSource.Context.Role.UserHasRole(x.Roles, dataSource.Context.UserInfoID, dataSource.Context.User.CurrentLoggedUserName)).ToArray();

                var result = Kernel.UIService.ShowSelectPasswordListEntry(passwordList, connection, connection);

                // Cancelling the picker aborts the connection with an exception instead of a
                // status value.
                if (result.Canceled)
                {
                    throw new UserCancelConnectionException();
                }

                PasswordListItem selectedIListItem = result.Result;

                // The chosen item's OTP settings overwrite those on the entry's Credentials, and
                // its user becomes the username through ref. Recovery codes are not copied.
                connection.Credentials.OTPKey = selectedIListItem.OTPKey;
                connection.Credentials.OTPCodeSize = selectedIListItem.OTPCodeSize;
                connection.Credentials.OTPHashAlgorithm = selectedIListItem.OTPHashAlgorithm;
                connection.Credentials.OTPQRCodeAccountName = selectedIListItem.OTPQRCodeAccountName;
                connection.Credentials.OTPQRCodeApplicationName = selectedIListItem.OTPQRCodeApplicationName;
                connection.Credentials.OTPTimeStep = selectedIListItem.OTPTimeStep;
                username = selectedIListItem.User;
            }
        }

        /// <summary>
        /// Only exactly 8 gives the 8-digit size. 6, 7, 10 and 0 all give the 6-digit size.
        /// </summary>
        public static OTPCodeSize ToOTPCodeSize(int codeSize)
        {
            return codeSize == 8 ? OTPCodeSize.Ultimate_Otp : OTPCodeSize.Otp;
        }

        public static OTPHashAlgorithm ToOTPHashAlgorithm(string? hashAlgorithm)
        {
            // Null or empty means Sha1.
            if (string.IsNullOrEmpty(hashAlgorithm))
            {
                return OTPHashAlgorithm.Sha1;
            }

            // The match is exact and case-sensitive, so "sha512" or "SHA-512" fall back to Sha1.
            return hashAlgorithm switch
            {
                "SHA256" => OTPHashAlgorithm.Sha256,
                "SHA512" => OTPHashAlgorithm.Sha512,
                _ => OTPHashAlgorithm.Sha1
            };
        }

        /// <summary>
        /// Tries to resolve the OTP info for a specified connection.
        /// The returned OTPInfo could be null if the OTPInfo is not required for the connection.
        /// </summary>
        /// <param name="connection">The connection to retrieve the OTP info from.</param>
        /// <param name="otpInfo">The retrieved OTP Info or null if the OTPInfo is not required.</param>
        /// <param name="status">The retrieval status.</param>
        /// <param name="resolvedOtpInfo">The OTP info resolved by the credential connection.</param>
        /// <param name="resolveParameters">Parameters used by the credential resolver.</param>
        /// <returns>True if the processes is successful, otherwise false.</returns>
        public static bool TryResolveConnectionOTPInfo(Connection connection, out OTPInfo? otpInfo, out OTPResultStatus status,
            OTPInfo? resolvedOtpInfo, CredentialResolveParameters? resolveParameters = null)
        {
            // Both outputs are reset first. A false return can still leave status as Success, for
            // example when the entry is null, nothing is linked, a credential does not resolve or
            // the source mode is not handled. GetOTPInfo turns that case into
            // UnableToFindOTPStatus.
            otpInfo = null;
            status = OTPResultStatus.Success;

            if (connection == null)
            {
                return false;
            }

            // An OTPInfo that is already resolved short-circuits the lookup, including the
            // copy-OTP permission checks below.
            if (resolvedOtpInfo != null)
            {
                otpInfo = resolvedOtpInfo;
                return true;
            }

            Managers.ConnectionEngine engine = EngineCurrencyManager.EngineOrDefault(connection);

            Managers.ConnectionEngine userVaultEngine = engine.UserVaultEngine;

            // The passed entry is run through GetInheritedOTPConnection again. An entry with its
            // own source mode comes back as itself, so a caller may pass either the original entry
            // or an already-linked one.
            Connection? outLinkedConnection = GetInheritedOTPConnection(connection, false, null, engine);

            if (outLinkedConnection == null)
            {
                return false;
            }

            switch (outLinkedConnection.OTP.SourceMode)
            {
                // Entry mode: an ID that converts to the empty GUID opens a picker over the
                // engine's OTP credentials, and cancelling gives PromptCanceledByUser. An ID that
                // is set but not found, or an empty ConnectionID, leaves otpInfo null and still
                // returns true.
                case CredentialSourceMode.Entry:
                    if (!string.IsNullOrEmpty(outLinkedConnection.OTP.ConnectionID))
                    {
                        Connection? credentials;

                        if (outLinkedConnection.OTP.ConnectionID.ToGuid() == Guid.Empty)
                        {
                            credentials = SelectCredential(engine.OTPCredentials);

                            // User canceled
                            if (credentials == null)
                            {
                                status = OTPResultStatus.PromptCanceledByUser;
                                return false;
                            }
                        }
                        else
                        {
                            credentials = engine.FindConnection(outLinkedConnection.OTP.ConnectionID);
                        }

                        if (credentials != null)
                        {
                            // Clone the OTP because the cloned entry is temporary and the cloned OTP info might be modified,
                            // and we won't be able to retrieve it afterward.
                            credentials = credentials.Clone(true, false);

                            // The right to copy the OTP is checked on the credential through its
                            // own engine. Without it no OTP data is read.
                            if (!EngineCurrencyManager.EngineOrDefault(credentials).Security.CanCopyOTP(credentials))
                            {
                                // No Rights to resolve passphrase
                                status = OTPResultStatus.NoPassphraseAccess;
                                return false;
                            }

                            // The linked entry is resolved with the calling entry as owner. For a
                            // credential entry this takes GetOTPInfo's credential branch, and its
                            // failure status is passed on.
                            otpInfo = GetOTPInfo(credentials, connection, out var otpStatus, resolveParameters: resolveParameters);

                            if (otpStatus != null && otpStatus != OTPResultStatus.Success)
                            {
                                status = otpStatus.Value;
                                return false;
                            }
                        }
                    }

                    break;
                // UserSession mode follows the same steps as Entry mode, but the picker and the
                // lookup use the user vault engine.
                case CredentialSourceMode.UserSession:
                    if (!string.IsNullOrEmpty(outLinkedConnection.OTP.ConnectionID))
                    {
                        Connection credentials;

                        // If the guid is empty, then we let the user pick the credential entry to use
                        if (outLinkedConnection.OTP.ConnectionID.ToGuid() == Guid.Empty)
                        {
                            credentials = SelectUserVaultCredential(userVaultEngine.OTPCredentials)!;

                            // User canceled
                            if (credentials == null)
                            {
                                status = OTPResultStatus.PromptCanceledByUser;
                                return false;
                            }
                        }
                        else
                        {
                            credentials = userVaultEngine.FindConnection(outLinkedConnection.OTP.ConnectionID);
                        }

                        if (credentials != null)
                        {
                            // Clone the OTP because the cloned entry is temporary and the cloned OTP info might be modified,
                            // and we won't be able to retrieve it afterward.
                            credentials = credentials.Clone(true, false);

                            if (!EngineCurrencyManager.EngineOrDefault(credentials).Security.CanCopyOTP(credentials))
                            {
                                // No Rights to resolve passphrase
                                status = OTPResultStatus.NoPassphraseAccess;
                                return false;
                            }

                            otpInfo = GetOTPInfo(credentials, connection, out var otpStatus, resolveParameters: resolveParameters);

                            if (otpStatus != null && otpStatus != OTPResultStatus.Success)
                            {
                                status = otpStatus.Value;
                                return false;
                            }
                        }
                    }
                    break;
                case CredentialSourceMode.ContextCredential:
                    // For this fixed credential ID the real credential is first found by a private
                    // vault search on the entry's search string, with variables expanded. A null
                    // search result fails with status Success. A result that yields no ID is
                    // treated as a user cancel.
                    if (outLinkedConnection.CredentialConnectionID == "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC")
                    {
                        string searchString = outLinkedConnection.CredentialPrivateVaultSearchString;
                        searchString = VariableManager.ReplaceVariables(searchString, outLinkedConnection);
                        var privateSearchStringResult =
                            PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter()
                            {
                                SearchString = searchString,
                                ConnectionTypes = new[] { ConnectionType.Credential }
                            });
                        var guid = privateSearchStringResult?.GetConnectionID(true, false, false);
                        if (guid == null)
                        {
                            if (privateSearchStringResult == null)
                            {
                                LogManager.LogDebug("OTPHelper:TryResolveConnectionOTPInfo: searchStringResult is null", DebugLevel.Error);
                                return false;
                            }
                            else
                            {
                                status = OTPResultStatus.PromptCanceledByUser;
                                return false;
                            }
                        }

                        // The found ID is written onto the linked entry. That entry is a clone
                        // only when GetInheritedOTPConnection reached it through the inherited
                        // context-credential path, and otherwise it is the stored entry itself.
                        outLinkedConnection.PersonalConnectionID = guid;
                    }


                    try
                    {
                        // The credential is resolved in ResolveNoUI mode. A cancel exception still
                        // maps to PromptCanceledByUser, and a null credential returns false with
                        // status Success.
                        var credentials = CredentialTypeManager.GetCredentialResolved(outLinkedConnection,
                            outLinkedConnection.CredentialConnectionID, CredentialRepositoryDestination.Credential, CredentialResolveMode.ResolveNoUI,
                            resolveParameters);

                        if (credentials == null)
                        {
                            return false;
                        }

                        // Code is copied along with the key, so a resolver that returns only a
                        // ready-made code still works, and recovery codes come from the resolved
                        // credential.
                        otpInfo = new OTPInfo()
                        {
                            Code = credentials.OTPCode,
                            Key = credentials.OTPKey,
                            TimeStep = credentials.OTPTimeStep,
                            HashAlgorithm = ToOTPHashAlgorithm(credentials.OTPHashAlgorithm),
                            CodeSize = ToOTPCodeSize(credentials.OTPCodeSize),
                            QRCodeAccountName = credentials.OTPAccountName,
                            QRCodeApplicationName = credentials.OTPApplicationName,
                            RecoveryCodes = credentials.OTPRecoveryCodes
                        };
                    }
                    catch (UserCancelConnectionException)
                    {
                        status = OTPResultStatus.PromptCanceledByUser;
                        return false;
                    }

                    break;
                case CredentialSourceMode.PrivateVaultSearch:
                    // The declaration sits outside the braces so the block below can assign it.
                    Connection? privateVaultCredential = null;
                    {
                        string searchString = outLinkedConnection.OTP.PrivateVaultSearchString;
                        if (!string.IsNullOrEmpty(searchString))
                        {  
                            // Variables in the search string are expanded with the linked entry,
                            // and only Credential entries are searched. The matching ID is then
                            // looked up in the user vault.
                            searchString = VariableManager.ReplaceVariables(searchString, outLinkedConnection);
                            var privateSearchStringResult = 
                                PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter()
                                {
                                    SearchString = searchString,
                                    ConnectionTypes = new[] { ConnectionType.Credential }
                                });
                            privateVaultCredential = userVaultEngine.FindConnection(privateSearchStringResult?.GetConnectionID(false));
                        }

                        // We don't call the full GetOTPInfo, because we don't want
                        // to prompt for credentials when none are found, and we want
                        // to retrieve the saved OTP info
                        if (privateVaultCredential == null)
                        {
                            // With no match the user is always asked, since this method has no
                            // flag to suppress prompts. Answering no, or cancelling the picker,
                            // fails with PromptCanceledByUser.
                            if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateVaultOTPCredentialEntryXDoYouWantToSelectAnotherOTPCredentialEntry, searchString)) == DialogResult.Yes)
                            {
                                privateVaultCredential = SelectUserVaultCredential(userVaultEngine.OTPCredentials);

                                if (privateVaultCredential == null)
                                {
                                    // Cancel connection
                                    status = OTPResultStatus.PromptCanceledByUser;
                                    return false;
                                }
                            }
                            else
                            {
                                // Cancel connection
                                status = OTPResultStatus.PromptCanceledByUser;
                                return false;
                            }
                        }

                        // The found credential is resolved with no owner and without the caller's
                        // resolver parameters.
                        otpInfo = GetOTPInfo(privateVaultCredential, null, out var otpStatus);

                        if (otpStatus != null && otpStatus != OTPResultStatus.Success)
                        {
                            status = otpStatus.Value;
                            return false;
                        }
                    }

                    break;
                case CredentialSourceMode.Specify:
                    // Specify mode: the settings stored on the linked entry are used as they are,
                    // with no permission check. An empty key only fails later, in Generate.
                    otpInfo = new OTPInfo()
                    {
                        Key = outLinkedConnection.OTP.Key,
                        TimeStep = outLinkedConnection.OTP.TimeStep,
                        HashAlgorithm = outLinkedConnection.OTP.HashAlgorithm,
                        CodeSize = outLinkedConnection.OTP.CodeSize,
                        QRCodeAccountName = outLinkedConnection.OTP.QRCodeAccountName,
                        QRCodeApplicationName = outLinkedConnection.OTP.QRCodeApplicationName,
                        RecoveryCodes = outLinkedConnection.MetaInformation.OTPRecoveryCodes
                    };

                    break;

                case CredentialSourceMode.ClientSide:
                    // Client side OTP (need cursor clicks, enter key presses, etc)
                    otpInfo = new OTPInfo()
                    {
                        NeedsPrompt = (outLinkedConnection.OTP.CombineMode != OTPCombineMode.Push)
                    };

                    break;
                // Off and any unhandled mode return false with status still Success.
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns whether a connection uses an OTP token or not if configured.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="linkable"></param>
        /// <param name="engine"></param>
        /// <returns>True or False</returns> 
        public static bool UsesOTP(Connection connection, bool linkable = false, Managers.ConnectionEngine? engine = null)
        {
            // Answers from the configuration alone, without resolving keys or prompting. With
            // linkable set, a credential entry counts only when an OTP key is actually stored on
            // it or on one of its password-list items.
            if (connection!.ConnectionType == ConnectionType.Credential)
            {
                var credentialType = connection.Credentials.CredentialType;

                // Unlike GetOTPInfo, PasswordList is not in this set, so password lists are
                // decided by their items below.
                var isCredentialMode = credentialType is 
                    CredentialResolverConnectionType.BrarovanGlobalPassword or CredentialResolverConnectionType.ExternalPasswordProvider;

                // For example, an ExternalPasswordProvider credential with no stored key returns
                // true when linkable is false and false when linkable is true.
                if (isCredentialMode || connection.Credentials.AllowOTPRetrieval)
                {
                    if (!linkable)
                    {
                        return true;
                    }
                }

                if (connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    if (connection.Credentials.PasswordList == null)
                    {
                        return false;
                    }

                    // A password list uses OTP when at least one item has a key. A null list means
                    // no OTP.
                    return connection.Credentials.PasswordList.Any(passwordListItem => !string.IsNullOrEmpty(passwordListItem.OTPKey));
                }
                else
                {
                    return !string.IsNullOrEmpty(connection.Credentials.OTPKey);
                }
            }

            // Detect if the protocol supports it.
            // It will be either a Regular DataEntry OTP, SSO OTP
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                // A DataEntry with the OTP type uses OTP when any of its three web OTP fields is
                // set. Otherwise it falls through to the source-mode check.
                if (connection.DataEntry.ConnectionTypes.Count(ct => ct.DataEntryConnectionType == DataEntryConnectionType.OTP) > 0)
                {
                    if (!string.IsNullOrEmpty(connection.DataEntry.WebOTPCredentialId) ||
                        !string.IsNullOrEmpty(connection.DataEntry.WebOTPPrivateVaultSearchString) ||
                        !string.IsNullOrEmpty(connection.DataEntry.WebOTPKey))
                    {
                        return true;
                    }
                }
            }

            if (connection.ConnectionType == ConnectionType.WebBrowser)
            {
                // Web browser entries are checked on their Web settings, and without any of them
                // they also fall through.
                if (!string.IsNullOrEmpty(connection.Web.OTPCredentialId) ||
                    !string.IsNullOrEmpty(connection.Web.OTPPrivateVaultSearchString) ||
                    !string.IsNullOrEmpty(connection.Web.OTPKey))
                {
                    return true;
                }
            }

            // All other entries are decided by their OTP source mode, IDrac and ILO included.
            var sourceMode = connection.OTP.SourceMode;
            if (sourceMode == CredentialSourceMode.Inherit)
            {
                // An inherited mode is resolved through the groups as an existing entry. Only a
                // chain ending in Off, or one with no explicit mode, counts as no OTP.
                return (GetInheritedOTPCredentialSourceMode(connection, false, engine) != CredentialSourceMode.Off);
            }

            if (sourceMode != CredentialSourceMode.Off)
            {
                return true;
            }

            return false;
        }

        // One-time passwords must be either Base32 or Base64 encoded.

        public const string DefaultPushCombineString = ",push";

        /// <summary>
        /// The standard Base32 alphabet: upper-case letters A to Z and the digits 2 to 7. The
        /// digits 0, 1, 8 and 9 are not in it.
        /// </summary>
        private const string BASE32_ENCODING_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        /// <summary>
        /// The Base32 padding character.
        /// </summary>
        private const char BASE32_PADDING_CHARACTER = '=';

        /// <summary>
        /// Validate the given base32 string.  If invalid characters in the given base32 string,
        /// returns false. Trailing padding characters are ignored.
        /// </summary>
        /// <param name="base32String">The base32 string</param>
        /// <returns>true if valid, false otherwise</returns>
        public static bool ValidateBase32(string base32String)
        {
            // Uppercasing lets lowercase keys pass, and only trailing '=' is removed. Any space or
            // inner '=' fails. For example, "jbsw y3dp" fails on the space, while an empty or
            // all-padding string passes.
            string upper = base32String.ToUpperInvariant().TrimEnd(BASE32_PADDING_CHARACTER);
            for (int i = 0; i < upper.Length; i++)
            {
                char c = upper[i];
                if (BASE32_ENCODING_CHARS.IndexOf(c) < 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validate a base64 string
        /// </summary>
        /// <param name="base64String">The base64 string</param>
        /// <returns>true if valid</returns>
        public static bool ValidateBase64(string base64String)
        {
            try
            {
                // The decoded bytes are thrown away because this is only a test. Any exception,
                // such as a length that is not a multiple of four or a character outside the
                // alphabet, means invalid.
                Convert.FromBase64String(base64String);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static OtpResult GetDefaultOtpResult(OTPResultStatus status)
        {
            // This is the shared failure shape: code "0", 0 seconds, the given status and no
            // OTPInfo.
            return new OtpResult()
            {
                Code = "0",
                RemainingSeconds = 0,
                Status = status
            };
        }

        private static OTPInfo GetOTPInfo(CredentialsConnection credentialsConnection)
        {
            // Copies the stored credential OTP fields but not the recovery codes, which the caller
            // adds from the entry's metadata.
            return new OTPInfo()
            {
                Key = credentialsConnection.OTPKey,
                TimeStep = credentialsConnection.OTPTimeStep,
                HashAlgorithm = credentialsConnection.OTPHashAlgorithm,
                CodeSize = credentialsConnection.OTPCodeSize,
                QRCodeAccountName = credentialsConnection.OTPQRCodeAccountName,
                QRCodeApplicationName = credentialsConnection.OTPQRCodeApplicationName
            };
        }

        private static OTPInfo? GetWebOTPInfo(IWebConnection webConnection)
        {
            // Only the first configured source is used, in this order: linked credential ID,
            // private vault search, inline key. A linked ID that is set but not found returns null
            // without trying the other two.
            if (webConnection == null)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(webConnection.OTPCredentialId))
            {
                // The linked credential is looked up in the data source engine, and its stored OTP
                // fields are copied even if its key is empty.
                Connection? connection = EngineCurrencyManager.DataSourceEngine.FindConnection(webConnection.OTPCredentialId);

                if (connection == null)
                {
                    return null;
                }

                return new OTPInfo()
                {
                    Key = connection.Credentials.OTPKey,
                    TimeStep = connection.Credentials.OTPTimeStep,
                    HashAlgorithm = connection.Credentials.OTPHashAlgorithm,
                    CodeSize = connection.Credentials.OTPCodeSize,
                    QRCodeAccountName = connection.Credentials.OTPQRCodeAccountName,
                    QRCodeApplicationName = connection.Credentials.OTPQRCodeApplicationName
                };
            }

            if (!string.IsNullOrEmpty(webConnection.OTPPrivateVaultSearchString))
            {
                // The search itself is left to WebBrowserManager, and a miss returns null.
                Connection? connection = WebBrowserManager.FindOTPPrivateVaultSearch(webConnection);

                if (connection == null)
                {
                    return null;
                }

                return new OTPInfo()
                {
                    Key = connection.Credentials.OTPKey,
                    TimeStep = connection.Credentials.OTPTimeStep,
                    HashAlgorithm = connection.Credentials.OTPHashAlgorithm,
                    CodeSize = connection.Credentials.OTPCodeSize,
                    QRCodeAccountName = connection.Credentials.OTPQRCodeAccountName,
                    QRCodeApplicationName = connection.Credentials.OTPQRCodeApplicationName
                };
            }

            // The inline key and its settings are taken from the web entry's own fields.
            if (!string.IsNullOrEmpty(webConnection.OTPKey))
            {
                return new OTPInfo()
                {
                    Key = webConnection.OTPKey,
                    TimeStep = webConnection.OTPTimeStep,
                    HashAlgorithm = webConnection.OTPHashAlgorithm,
                    CodeSize = webConnection.OTPCodeSize,
                    QRCodeAccountName = webConnection.OTPAccount,
                    QRCodeApplicationName = webConnection.OTPApplication
                };
            }

            // No web OTP source is configured, so GetOTPInfo goes on to the inherited or linked
            // OTP.
            return null;
        }

        public static void ResolveOTPVariables(Connection connection, Managers.ConnectionEngine engine)
        {
            // Variables in the QR account and application names are expanded in place on the
            // entry's Credentials, using the given engine. The key and the other OTP fields are
            // left as they are.
            connection.Credentials.OTPQRCodeAccountName = VariableManager.ReplaceVariables(connection.Credentials.OTPQRCodeAccountName
                , false, true, connection, engine: engine);
            connection.Credentials.OTPQRCodeApplicationName = VariableManager.ReplaceVariables(connection.Credentials.OTPQRCodeApplicationName
                , false, true, connection, engine: engine);
        }
    }
}
