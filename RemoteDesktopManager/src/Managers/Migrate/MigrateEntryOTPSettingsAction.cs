/*
 * Moves legacy one-time-password settings stored on a web connection, a data entry or a VPN add-on
 * into the connection's shared OTP block. Only connections whose OTP source is still
 * InheritFromEntry are considered. Every branch that succeeds replaces that source mode, so
 * running the migration again on the same connection returns false. Within each connection type,
 * the first populated source wins. The shared block gets that source plus the BeforePassword
 * combine mode, and the matching ClearOTPSettings overload then resets the old fields to blanks
 * and defaults.
 */
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers.Migrate
{
    public class MigrateEntryOTPSettingsAction : MigrateConnectionAction
    {
        public override bool Migrate(Business.Connection connection)
        {
            // This guard makes the migration one-shot: with any other source mode the shared OTP
            // block is left untouched.
            if (connection.OTP.SourceMode != CredentialSourceMode.InheritFromEntry)
            {
                return false;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.WebBrowser:
                    // For web connections the precedence is credential ID, then private vault
                    // search string, then an inline key. For example, an entry that has both a
                    // credential ID and a key becomes Entry-sourced, and its key is cleared along
                    // with the other fields.
                    if (!string.IsNullOrEmpty(connection.Web.OTPCredentialId))
                    {
                        // A private connection is pointed at the user's own credential entry and a
                        // shared one at a regular entry; the same stored ID is used in both cases.
                        connection.OTP.SourceMode = connection.IsPrivate
                            ? CredentialSourceMode.MyCredentialEntry
                            : CredentialSourceMode.Entry;
                        connection.OTP.ConnectionID = connection.Web.OTPCredentialId;
                        connection.OTP.CombineMode = OTPCombineMode.BeforePassword;
                        ClearOTPSettings(connection.Web);
                        return true;
                    }

                    if (!string.IsNullOrEmpty(connection.Web.OTPPrivateVaultSearchString))
                    {
                        connection.OTP.SourceMode = CredentialSourceMode.PrivateVaultEntry;
                        connection.OTP.PrivateVaultSearchString = connection.Web.OTPPrivateVaultSearchString;
                        connection.OTP.CombineMode = OTPCombineMode.BeforePassword;
                        ClearOTPSettings(connection.Web);
                        return true;
                    }

                    if (!string.IsNullOrEmpty(connection.Web.OTPKey))
                    {
                        // Manual mode carries the secret and all generator parameters across. The
                        // key, time step, algorithm, code size and QR account and application
                        // labels are copied before the source fields are reset.
                        connection.OTP.SourceMode = CredentialSourceMode.Manual;
                        connection.OTP.Key = connection.Web.OTPKey;
                        connection.OTP.TimeStep = connection.Web.OTPTimeStep;
                        connection.OTP.HashAlgorithm = connection.Web.OTPHashAlgorithm;
                        connection.OTP.CodeSize = connection.Web.OTPCodeSize;
                        connection.OTP.QRCodeAccountName = connection.Web.OTPAccount;
                        connection.OTP.QRCodeApplicationName = connection.Web.OTPApplication;
                        connection.OTP.CombineMode = OTPCombineMode.BeforePassword;
                        ClearOTPSettings(connection.Web);
                        return true;
                    }

                    // A web connection with no credential ID, search string or key keeps
                    // InheritFromEntry and ends at the false result.
                    break;
                case ConnectionType.Entry:
                    // A data entry qualifies only when at least one of its connection types is
                    // WebBrowser. The same three-way precedence as the web branch then applies to
                    // the Web-prefixed fields.
                    if (connection.DataEntry.ConnectionTypes.Any(t =>
                        t.DataEntryConnectionType == DataEntryConnectionType.WebBrowser))
                    {
                        if (!string.IsNullOrEmpty(connection.DataEntry.WebOTPCredentialId))
                        {
                            connection.OTP.SourceMode = connection.IsPrivate
                                ? CredentialSourceMode.MyCredentialEntry
                                : CredentialSourceMode.Entry;
                            connection.OTP.ConnectionID = connection.DataEntry.WebOTPCredentialId;
                            connection.OTP.CombineMode = OTPCombineMode.BeforePassword;
                            ClearOTPSettings(connection.DataEntry);
                            return true;
                        }

                        if (!string.IsNullOrEmpty(connection.DataEntry.WebOTPPrivateVaultSearchString))
                        {
                            connection.OTP.SourceMode = CredentialSourceMode.PrivateVaultEntry;
                            connection.OTP.PrivateVaultSearchString = connection.DataEntry.WebOTPPrivateVaultSearchString;
                            connection.OTP.CombineMode = OTPCombineMode.BeforePassword;
                            ClearOTPSettings(connection.DataEntry);
                            return true;
                        }

                        if (!string.IsNullOrEmpty(connection.DataEntry.WebOTPKey))
                        {
                            connection.OTP.SourceMode = CredentialSourceMode.Manual;
                            connection.OTP.Key = connection.DataEntry.WebOTPKey;
                            connection.OTP.TimeStep = connection.DataEntry.WebOTPTimeStep;
                            connection.OTP.HashAlgorithm = connection.DataEntry.WebOTPHashAlgorithm;
                            connection.OTP.CodeSize = connection.DataEntry.WebOTPCodeSize;
                            connection.OTP.QRCodeAccountName = connection.DataEntry.WebOTPAccount;
                            connection.OTP.QRCodeApplicationName = connection.DataEntry.WebOTPApplication;
                            connection.OTP.CombineMode = OTPCombineMode.BeforePassword;
                            ClearOTPSettings(connection.DataEntry);
                            return true;
                        }
                    }

                    break;
                case ConnectionType.VPN:
                    // IsNullOrEmpty covers a missing VPN or add-on, where the null-conditional
                    // chain yields null, as well as an empty string. The later unguarded uses of
                    // connection.VPN.AddOn are therefore reached only when both exist.
                    if (!string.IsNullOrEmpty(connection.VPN?.AddOn?.Properties))
                    {
                        // Variables are expanded for the type check only; the stored text is
                        // parsed as-is so variable references survive re-serialization.
                        var propertiesAsString = VariableManager.ReplaceVariables(connection.VPN?.AddOn?.Properties,
                            connection);
                        // The add-on kind is detected by a substring of the expanded text. Sophos
                        // is tested first and OpenVPN only in the else branch, so at most one of
                        // them handles a connection.
                        if (propertiesAsString.Contains("SophosVPNConfiguration"))
                        {
                            var addOn = global::RemoteDesktopManager.AddOn.SophosVPNConfiguration.FromXml(connection.VPN.AddOn.Properties);
                            // All three conditions are required: OTP as the second factor,
                            // user/password authentication and stored credentials. Otherwise the
                            // add-on is left as it was and the method falls through to false.
                            if (addOn.TwoFactorAuthenticatorType == OpenVPNTwoFactorAuthenticatorType.OTP &&
                                addOn.AuthUserPass && addOn.AuthStoreCredentials)
                            {
                                // Only an Entry OTP source keeps a linked ID; any other add-on
                                // source becomes Prompt. Unlike the web branches, this branch does
                                // not distinguish private connections.
                                if (addOn.OTPSource == OpenVPNOTPSource.Entry)
                                {
                                    connection.OTP.SourceMode = CredentialSourceMode.Entry;
                                    connection.OTP.ConnectionID = addOn.OTPConnectionID;
                                }
                                else
                                {
                                    connection.OTP.SourceMode = CredentialSourceMode.Prompt;
                                }

                                connection.OTP.CombineMode = OTPCombineMode.BeforePassword;
                                // The add-on is re-serialized with OTP turned off and written
                                // back into Properties.
                                ClearOTPSettings(connection, addOn);
                                return true;
                            }
                        }
                        else if (propertiesAsString.Contains("OpenVPNConfiguration"))
                        {
                            var addOn = global::RemoteDesktopManager.AddOn.OpenVPNConfiguration.FromXml(connection.VPN.AddOn.Properties);
                            if (addOn.TwoFactorAuthenticatorType == OpenVPNTwoFactorAuthenticatorType.OTP &&
                                addOn.AuthUserPass && addOn.AuthStoreCredentials)
                            {
                                if (addOn.OTPSource == OpenVPNOTPSource.Entry)
                                {
                                    connection.OTP.SourceMode = CredentialSourceMode.Entry;
                                    connection.OTP.ConnectionID = addOn.OTPConnectionID;
                                }
                                else
                                {
                                    connection.OTP.SourceMode = CredentialSourceMode.Prompt;
                                }

                                connection.OTP.CombineMode = OTPCombineMode.BeforePassword;
                                ClearOTPSettings(connection, addOn);
                                return true;
                            }
                        }
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// Resets every web OTP field to blanks and fixed defaults: a 30-second step, 6-digit codes
        /// and SHA-1. This leaves no legacy OTP value beside the migrated one.
        /// </summary>
        private static void ClearOTPSettings(WebConnection webConnection)
        {
            webConnection.OTPKey = string.Empty;
            webConnection.OTPAccount = string.Empty;
            webConnection.OTPTimeStep = 30;
            webConnection.OTPCodeSize = OTPCodeSize.CodeSize6Digits;
            webConnection.OTPHashAlgorithm = OTPHashAlgorithm.Sha1;
            webConnection.OTPApplication = string.Empty;
            webConnection.OTPCredentialId = string.Empty;
            webConnection.OTPPrivateVaultSearchString = string.Empty;
        }

        /// <summary>
        /// Applies the same reset and defaults as the web overload to the data entry's Web-prefixed
        /// fields.
        /// </summary>
        private static void ClearOTPSettings(DataEntryConnection dataEntry)
        {
            dataEntry.WebOTPKey = string.Empty;
            dataEntry.WebOTPAccount = string.Empty;
            dataEntry.WebOTPTimeStep = 30;
            dataEntry.WebOTPCodeSize = OTPCodeSize.CodeSize6Digits;
            dataEntry.WebOTPHashAlgorithm = OTPHashAlgorithm.Sha1;
            dataEntry.WebOTPApplication = string.Empty;
            dataEntry.WebOTPCredentialId = string.Empty;
            dataEntry.WebOTPPrivateVaultSearchString = string.Empty;
        }

        /// <summary>
        /// Sets the parsed add-on's authenticator type to None and its OTP source to Manual, and
        /// empties its linked connection ID. The whole Properties string is then replaced with that
        /// object's ToXml output.
        /// </summary>
        private static void ClearOTPSettings(Connection connection, global::RemoteDesktopManager.AddOn.SophosVPNConfiguration configuration)
        {
            configuration.TwoFactorAuthenticatorType = OpenVPNTwoFactorAuthenticatorType.None;
            configuration.OTPSource = OpenVPNOTPSource.Manual;
            configuration.OTPConnectionID = string.Empty;
            connection.VPN.AddOn.Properties = configuration.ToXml();
        }

        /// <summary>
        /// Same reset as the Sophos overload; the two differ only in the configuration type they
        /// accept.
        /// </summary>
        private static void ClearOTPSettings(Connection connection, global::RemoteDesktopManager.AddOn.OpenVPNConfiguration configuration)
        {
            configuration.TwoFactorAuthenticatorType = OpenVPNTwoFactorAuthenticatorType.None;
            configuration.OTPSource = OpenVPNOTPSource.Manual;
            configuration.OTPConnectionID = string.Empty;
            connection.VPN.AddOn.Properties = configuration.ToXml();
        }
    }
}
