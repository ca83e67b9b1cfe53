/*
 * Reads one credential setting from an XML stream and stores it on a CredentialsConnection, as one
 * part of the static ConnectionLoaderManager class. The single method takes the current element's
 * name as the setting key and its text as the value. It then walks a chain of exact,
 * case-sensitive string tests, each mapping one key to the property with the same spelling. A
 * match copies the string unchanged and returns at once. An element whose name matches nothing is
 * still read and consumed but leaves the connection untouched, and the reader ends up just past
 * the element either way.
 */
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using Daldevel.Analytics.Sdk;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Being private, this is reachable only from other parts of this partial class. The reader
        /// must sit on an element start node: otherwise ReadElementContentAsString throws
        /// InvalidOperationException, and an element with child elements makes it throw
        /// XmlException. Neither is caught here, so the exception reaches the caller and no
        /// property is set. connection is touched only when a key matches, so a null connection
        /// fails with NullReferenceException only on a recognised key.
        /// </summary>
        private static void LoadAttribute(CredentialsConnection connection, XmlReader reader)
        {
            // The name must be captured before the content is read. ReadElementContentAsString
            // consumes the end tag and moves the reader to the following node, so reading Name
            // afterwards would return the next node's name and pair each value with the wrong key.
            // Name is the qualified name, so a prefixed element such as x:Domain yields "x:Domain"
            // and matches no branch below.
            string key = reader.Name;
            // The value is kept exactly as written, with no trimming, parsing or decoding here. An
            // empty element such as <Domain/> yields an empty string, not null. The reader is left
            // on the node after this element, so a loop calling this method must not call Read
            // again before the next element, or it will skip a sibling.
            string value = reader.ReadElementContentAsString();

            // Each test uses ==, which compares strings ordinally and case-sensitively: "Domain"
            // matches, but "domain" or "DOMAIN" does not. Every branch returns after its
            // assignment, so one call sets at most one property. No two keys in the chain are
            // equal, so the order of the tests never changes which property gets set.
            if (key == "AuthAnvilPasswordServerCertificatePath")
            {
                // In every branch the key text and the property name are spelled the same, so the
                // XML element name is the persisted field name. Renaming a property without
                // keeping its key string would make existing files silently stop filling it.
                connection.AuthAnvilPasswordServerCertificatePath = value;
                // Returning here stops the remaining tests from running. Later keys cannot equal
                // this one, so without the return the same property would still be set, but every
                // matched element would pay for the whole chain of comparisons.
                return;
            }

            if (key == "AuthAnvilPasswordServerCertificatePathMac")
            {
                connection.AuthAnvilPasswordServerCertificatePathMac = value;
                return;
            }

            if (key == "AuthAnvilPasswordServerCredentialName")
            {
                connection.AuthAnvilPasswordServerCredentialName = value;
                return;
            }

            if (key == "AuthAnvilPasswordServerPasswordGuid")
            {
                connection.AuthAnvilPasswordServerPasswordGuid = value;
                return;
            }

            if (key == "AuthAnvilPasswordServerUsername")
            {
                connection.AuthAnvilPasswordServerUsername = value;
                return;
            }

            if (key == "AuthAnvilPasswordServerWebUrl")
            {
                connection.AuthAnvilPasswordServerWebUrl = value;
                return;
            }

            // Keys are grouped by a shared prefix, followed by the fields that group needs, such
            // as account, name, URL or username. Nothing here clears properties or checks that
            // keys belong to one group, so a file carrying keys from several groups sets all of
            // them.
            if (key == "BitwardenAccountId")
            {
                connection.BitwardenAccountId = value;
                return;
            }

            if (key == "BitwardenAccountName")
            {
                connection.BitwardenAccountName = value;
                return;
            }

            if (key == "BitwardenCustomUrl")
            {
                connection.BitwardenCustomUrl = value;
                return;
            }

            if (key == "BitwardenEmail")
            {
                connection.BitwardenEmail = value;
                return;
            }

            // ClearTextConnectionString and SafeConnectionString, further down, are separate
            // properties filled independently. Neither is derived from the other here, so a file
            // holding both sets both.
            if (key == "ClearTextConnectionString")
            {
                connection.ClearTextConnectionString = value;
                return;
            }

            // ConnectionSubType is stored as raw text and is not checked against any list of known
            // values here. Any string, including an empty one, is accepted.
            if (key == "ConnectionSubType")
            {
                connection.ConnectionSubType = value;
                return;
            }

            if (key == "CredentialManagerEntry")
            {
                connection.CredentialManagerEntry = value;
                return;
            }

            if (key == "CustomCredentialLinkID")
            {
                connection.CustomCredentialLinkID = value;
                return;
            }

            if (key == "CustomScript")
            {
                connection.CustomScript = value;
                return;
            }

            // The five script parameter keys are numbered 1 to 5, and each fills its own property.
            // An element such as CustomScriptParameter6 matches no branch, so its content is read
            // and dropped.
            if (key == "CustomScriptParameter1")
            {
                connection.CustomScriptParameter1 = value;
                return;
            }

            if (key == "CustomScriptParameter2")
            {
                connection.CustomScriptParameter2 = value;
                return;
            }

            if (key == "CustomScriptParameter3")
            {
                connection.CustomScriptParameter3 = value;
                return;
            }

            if (key == "CustomScriptParameter4")
            {
                connection.CustomScriptParameter4 = value;
                return;
            }

            if (key == "CustomScriptParameter5")
            {
                connection.CustomScriptParameter5 = value;
                return;
            }

            if (key == "CyberArkAimFolder")
            {
                connection.CyberArkAimFolder = value;
                return;
            }

            if (key == "CyberArkAimObject")
            {
                connection.CyberArkAimObject = value;
                return;
            }

            if (key == "CyberArkAimSafeApplicationId")
            {
                connection.CyberArkAimSafeApplicationId = value;
                return;
            }

            if (key == "CyberArkAimSafeName")
            {
                connection.CyberArkAimSafeName = value;
                return;
            }

            if (key == "CyberArkAimUrl")
            {
                connection.CyberArkAimUrl = value;
                return;
            }

            if (key == "CyberArkAimUsername")
            {
                connection.CyberArkAimUsername = value;
                return;
            }

            if (key == "CyberArkAimWebServiceUrl")
            {
                connection.CyberArkAimWebServiceUrl = value;
                return;
            }

            if (key == "CyberArkDomainCustomField")
            {
                connection.CyberArkDomainCustomField = value;
                return;
            }

            if (key == "CyberArkKeywords")
            {
                connection.CyberArkKeywords = value;
                return;
            }

            if (key == "CyberArkSafeName")
            {
                connection.CyberArkSafeName = value;
                return;
            }

            if (key == "CyberArkSafePassword")
            {
                connection.CyberArkSafePassword = value;
                return;
            }

            if (key == "CyberArkUrl")
            {
                connection.CyberArkUrl = value;
                return;
            }

            if (key == "CyberArkUsername")
            {
                connection.CyberArkUsername = value;
                return;
            }

            if (key == "CyberArkVirtualDirectoryName")
            {
                connection.CyberArkVirtualDirectoryName = value;
                return;
            }

            // Some keys end in "ID" and others in "Id", and matching is exact, so each element
            // must use the spelling of its own branch. A new branch copied from a neighbour must
            // keep the casing of the property it targets.
            if (key == "DashlaneAccountID")
            {
                connection.DashlaneAccountID = value;
                return;
            }

            if (key == "DashlaneAccountName")
            {
                connection.DashlaneAccountName = value;
                return;
            }

            if (key == "DashlaneUsername")
            {
                connection.DashlaneUsername = value;
                return;
            }

            // The tests are not in strict alphabetical order, so search for the exact string
            // rather than judging by position. If a key were ever listed twice, only the first
            // branch would run, because it returns.
            if (key == "DaldevelHubEntryID")
            {
                connection.DaldevelHubEntryID = value;
                return;
            }

            if (key == "DaldevelHubEntryName")
            {
                connection.DaldevelHubEntryName = value;
                return;
            }

            if (key == "DaldevelHubSafeMasterKey")
            {
                connection.DaldevelHubSafeMasterKey = value;
                return;
            }

            if (key == "DaldevelHubServer")
            {
                connection.DaldevelHubServer = value;
                return;
            }

            if (key == "DaldevelHubVaultID")
            {
                connection.DaldevelHubVaultID = value;
                return;
            }

            if (key == "DaldevelHubVaultName")
            {
                connection.DaldevelHubVaultName = value;
                return;
            }

            // For <Domain>CORP</Domain>, key is "Domain" and value is "CORP". The 43 tests above
            // fail, this 44th test matches, Domain becomes "CORP", and the method returns without
            // checking the rest.
            if (key == "Domain")
            {
                connection.Domain = value;
                return;
            }

            // Keys in this stretch differ from one another in prefix casing as well as suffix
            // casing. Each must appear in the XML exactly as spelled here, or the element falls
            // through every test and is ignored.
            if (key == "DPSCredentialId")
            {
                connection.DPSCredentialId = value;
                return;
            }

            if (key == "DPSCredentialName")
            {
                connection.DPSCredentialName = value;
                return;
            }

            if (key == "DpsPamCredentialID")
            {
                connection.DpsPamCredentialID = value;
                return;
            }

            if (key == "DpsPamCredentialName")
            {
                connection.DpsPamCredentialName = value;
                return;
            }

            if (key == "DpsPamServer")
            {
                connection.DpsPamServer = value;
                return;
            }

            if (key == "DPSRepositoryID")
            {
                connection.DPSRepositoryID = value;
                return;
            }

            if (key == "DPSRepositoryName")
            {
                connection.DPSRepositoryName = value;
                return;
            }

            if (key == "DPSSafePassword")
            {
                connection.DPSSafePassword = value;
                return;
            }

            if (key == "DPSServer")
            {
                connection.DPSServer = value;
                return;
            }

            if (key == "DPSUsername")
            {
                connection.DPSUsername = value;
                return;
            }

            // If the same element appears twice for one connection, each occurrence runs its
            // branch again and the later value overwrites the earlier one. The last occurrence in
            // document order therefore wins.
            if (key == "KeepassDatabase")
            {
                connection.KeepassDatabase = value;
                return;
            }

            if (key == "KeepassFilter")
            {
                connection.KeepassFilter = value;
                return;
            }

            if (key == "KeepassName")
            {
                connection.KeepassName = value;
                return;
            }

            if (key == "KeepassUuid")
            {
                connection.KeepassUuid = value;
                return;
            }

            if (key == "KeeperAccountId")
            {
                connection.KeeperAccountId = value;
                return;
            }

            if (key == "KeeperAccountName")
            {
                connection.KeeperAccountName = value;
                return;
            }

            if (key == "KeeperUsername")
            {
                connection.KeeperUsername = value;
                return;
            }

            if (key == "LastPassAccountName")
            {
                connection.LastPassAccountName = value;
                return;
            }

            if (key == "LastPassName")
            {
                connection.LastPassName = value;
                return;
            }

            if (key == "LastPassSafePassword")
            {
                connection.LastPassSafePassword = value;
                return;
            }

            if (key == "LastPassUuid")
            {
                connection.LastPassUuid = value;
                return;
            }

            if (key == "MatesoPasswordSafeDatabase")
            {
                connection.MatesoPasswordSafeDatabase = value;
                return;
            }

            if (key == "MatesoPasswordSafeHost")
            {
                connection.MatesoPasswordSafeHost = value;
                return;
            }

            // Two keys that differ only by a trailing "ID" are whole-string matches, not prefix
            // matches. The shorter key never captures the longer one, so each fills its own
            // property.
            if (key == "MatesoPasswordSafeSelectedPassword")
            {
                connection.MatesoPasswordSafeSelectedPassword = value;
                return;
            }

            if (key == "MatesoPasswordSafeSelectedPasswordID")
            {
                connection.MatesoPasswordSafeSelectedPasswordID = value;
                return;
            }

            if (key == "MatesoPasswordSafeUsername")
            {
                connection.MatesoPasswordSafeUsername = value;
                return;
            }

            if (key == "MnemonicPassword")
            {
                connection.MnemonicPassword = value;
                return;
            }

            if (key == "OnePasswordAccountId")
            {
                connection.OnePasswordAccountId = value;
                return;
            }

            if (key == "OnePasswordAccountName")
            {
                connection.OnePasswordAccountName = value;
                return;
            }

            if (key == "OnePasswordDatabase")
            {
                connection.OnePasswordDatabase = value;
                return;
            }

            if (key == "OnePasswordDatabaseSafePassword")
            {
                connection.OnePasswordDatabaseSafePassword = value;
                return;
            }

            if (key == "OnePasswordName")
            {
                connection.OnePasswordName = value;
                return;
            }

            if (key == "OnePasswordSafeSecretKey")
            {
                connection.OnePasswordSafeSecretKey = value;
                return;
            }

            if (key == "OnePasswordUsername")
            {
                connection.OnePasswordUsername = value;
                return;
            }

            if (key == "OnePasswordUuid")
            {
                connection.OnePasswordUuid = value;
                return;
            }

            if (key == "OnePasswordWebDomainField")
            {
                connection.OnePasswordWebDomainField = value;
                return;
            }

            if (key == "OnePasswordWebUrl")
            {
                connection.OnePasswordWebUrl = value;
                return;
            }

            // The OTPQRCode keys hold descriptive names only. The OTP key itself arrives under
            // SafeOTPKey, which has its own branch later in the chain.
            if (key == "OTPQRCodeAccountName")
            {
                connection.OTPQRCodeAccountName = value;
                return;
            }

            if (key == "OTPQRCodeApplicationName")
            {
                connection.OTPQRCodeApplicationName = value;
                return;
            }

            if (key == "PassPortalEndPoint")
            {
                connection.PassPortalEndPoint = value;
                return;
            }

            if (key == "PassPortalPasswordClientName")
            {
                connection.PassPortalPasswordClientName = value;
                return;
            }

            if (key == "PassPortalPasswordCredentialName")
            {
                connection.PassPortalPasswordCredentialName = value;
                return;
            }

            if (key == "PassPortalPasswordDescription")
            {
                connection.PassPortalPasswordDescription = value;
                return;
            }

            if (key == "PassPortalPasswordUserName")
            {
                connection.PassPortalPasswordUserName = value;
                return;
            }

            if (key == "PassPortalUrl")
            {
                connection.PassPortalUrl = value;
                return;
            }

            if (key == "PassPortalUsername")
            {
                connection.PassPortalUsername = value;
                return;
            }

            if (key == "PasswordBoxAccountName")
            {
                connection.PasswordBoxAccountName = value;
                return;
            }

            if (key == "PasswordBoxName")
            {
                connection.PasswordBoxName = value;
                return;
            }

            if (key == "PasswordBoxSafePassword")
            {
                connection.PasswordBoxSafePassword = value;
                return;
            }

            if (key == "PasswordBoxUuid")
            {
                connection.PasswordBoxUuid = value;
                return;
            }

            if (key == "PasswordListItemId")
            {
                connection.PasswordListItemId = value;
                return;
            }

            if (key == "PasswordSafeDatabase")
            {
                connection.PasswordSafeDatabase = value;
                return;
            }

            if (key == "PasswordSafeGroup")
            {
                connection.PasswordSafeGroup = value;
                return;
            }

            if (key == "PasswordSafeTitle")
            {
                connection.PasswordSafeTitle = value;
                return;
            }

            if (key == "PasswordSafeUuid")
            {
                connection.PasswordSafeUuid = value;
                return;
            }

            if (key == "PasswordstateDomain")
            {
                connection.PasswordstateDomain = value;
                return;
            }

            if (key == "PasswordstatePasswordListCustomImage")
            {
                connection.PasswordstatePasswordListCustomImage = value;
                return;
            }

            if (key == "PasswordstatePasswordListName")
            {
                connection.PasswordstatePasswordListName = value;
                return;
            }

            if (key == "PasswordstatePasswordName")
            {
                connection.PasswordstatePasswordName = value;
                return;
            }

            if (key == "PasswordstateUsername")
            {
                connection.PasswordstateUsername = value;
                return;
            }

            if (key == "PasswordstateWebUrl")
            {
                connection.PasswordstateWebUrl = value;
                return;
            }

            if (key == "PasswordVaultManagerName")
            {
                connection.PasswordVaultManagerName = value;
                return;
            }

            if (key == "PasswordVaultManagerUuid")
            {
                connection.PasswordVaultManagerUuid = value;
                return;
            }

            if (key == "PleasantPasswordServerCredentialID")
            {
                connection.PleasantPasswordServerCredentialID = value;
                return;
            }

            if (key == "PleasantPasswordServerCredentialName")
            {
                connection.PleasantPasswordServerCredentialName = value;
                return;
            }

            if (key == "PleasantPasswordServerUserName")
            {
                connection.PleasantPasswordServerUserName = value;
                return;
            }

            if (key == "PleasantPasswordServerWebUrl")
            {
                connection.PleasantPasswordServerWebUrl = value;
                return;
            }

            if (key == "PMProAccountID")
            {
                connection.PMProAccountID = value;
                return;
            }

            if (key == "PMProAccountName")
            {
                connection.PMProAccountName = value;
                return;
            }

            // A token is stored as the plain string read from the file. Its format and expiry are
            // not checked here.
            if (key == "PMProAuthToken")
            {
                connection.PMProAuthToken = value;
                return;
            }

            if (key == "PMProDomainOverride")
            {
                connection.PMProDomainOverride = value;
                return;
            }

            if (key == "PMProResourceID")
            {
                connection.PMProResourceID = value;
                return;
            }

            if (key == "PMProResourceName")
            {
                connection.PMProResourceName = value;
                return;
            }

            if (key == "PMProWebUrl")
            {
                connection.PMProWebUrl = value;
                return;
            }

            // Only the file name string is recorded. No file is opened or tested for existence
            // here, so a path to a file that is not there still loads without error.
            if (key == "PrivateKeyFileName")
            {
                connection.PrivateKeyFileName = value;
                return;
            }

            if (key == "PrivateKeyOverrideUsername")
            {
                connection.PrivateKeyOverrideUsername = value;
                return;
            }

            if (key == "RoboFormAccountName")
            {
                connection.RoboFormAccountName = value;
                return;
            }

            if (key == "RoboFormDomainKey")
            {
                connection.RoboFormDomainKey = value;
                return;
            }

            if (key == "RoboFormEmail")
            {
                connection.RoboFormEmail = value;
                return;
            }

            if (key == "RoboFormPasswordKey")
            {
                connection.RoboFormPasswordKey = value;
                return;
            }

            if (key == "RoboFormUsernameKey")
            {
                connection.RoboFormUsernameKey = value;
                return;
            }

            // Keys beginning with Safe are handled exactly like the others. The method only copies
            // the string, so whatever form the text has in the file is the form the property
            // receives.
            if (key == "SafeAuthAnvilPasswordServerPassword")
            {
                connection.SafeAuthAnvilPasswordServerPassword = value;
                return;
            }

            if (key == "SafeAuthAnvilPasswordServerPrivateVaultKey")
            {
                connection.SafeAuthAnvilPasswordServerPrivateVaultKey = value;
                return;
            }

            if (key == "SafeBitwardenPassword")
            {
                connection.SafeBitwardenPassword = value;
                return;
            }

            if (key == "SafeConnectionString")
            {
                connection.SafeConnectionString = value;
                return;
            }

            if (key == "SafeDashlanePassword")
            {
                connection.SafeDashlanePassword = value;
                return;
            }

            if (key == "SafeDashlaneUKI")
            {
                connection.SafeDashlaneUKI = value;
                return;
            }

            if (key == "SafeKeeperPassword")
            {
                connection.SafeKeeperPassword = value;
                return;
            }

            if (key == "SafeMatesoPasswordSafePassword")
            {
                connection.SafeMatesoPasswordSafePassword = value;
                return;
            }

            if (key == "SafeOTPKey")
            {
                connection.SafeOTPKey = value;
                return;
            }

            if (key == "SafePassPortalOrganizationPassphrase")
            {
                connection.SafePassPortalOrganizationPassphrase = value;
                return;
            }

            if (key == "SafePassPortalPassword")
            {
                connection.SafePassPortalPassword = value;
                return;
            }

            // SafePassword, together with Domain above and UserName below, belongs to no prefix
            // group, but it is matched and assigned by the same exact rule as every other key.
            if (key == "SafePassword")
            {
                connection.SafePassword = value;
                return;
            }

            if (key == "SafePasswordstateAPIKey")
            {
                connection.SafePasswordstateAPIKey = value;
                return;
            }

            if (key == "SafePasswordstatePassword")
            {
                connection.SafePasswordstatePassword = value;
                return;
            }

            if (key == "SafePleasantPasswordServerPassword")
            {
                connection.SafePleasantPasswordServerPassword = value;
                return;
            }

            if (key == "SafePrivateKeyData")
            {
                connection.SafePrivateKeyData = value;
                return;
            }

            if (key == "SafePrivateKeyOverridePassword")
            {
                connection.SafePrivateKeyOverridePassword = value;
                return;
            }

            if (key == "SafePrivateKeyPassPhrase")
            {
                connection.SafePrivateKeyPassPhrase = value;
                return;
            }

            if (key == "SafeRoboFormPassword")
            {
                connection.SafeRoboFormPassword = value;
                return;
            }

            if (key == "SafeSecretServerPrivateKeyModePassword")
            {
                connection.SafeSecretServerPrivateKeyModePassword = value;
                return;
            }

            if (key == "SafeStickyPasswordPassword")
            {
                connection.SafeStickyPasswordPassword = value;
                return;
            }

            if (key == "SafeTrueKeyPassword")
            {
                connection.SafeTrueKeyPassword = value;
                return;
            }

            if (key == "SafeZohoVaultPassphrase")
            {
                connection.SafeZohoVaultPassphrase = value;
                return;
            }

            if (key == "SafeZohoVaultPassword")
            {
                connection.SafeZohoVaultPassword = value;
                return;
            }

            if (key == "SecretServerDomain")
            {
                connection.SecretServerDomain = value;
                return;
            }

            if (key == "SecretServerDomainField")
            {
                connection.SecretServerDomainField = value;
                return;
            }

            if (key == "SecretServerFilter")
            {
                connection.SecretServerFilter = value;
                return;
            }

            if (key == "SecretServerName")
            {
                connection.SecretServerName = value;
                return;
            }

            if (key == "SecretServerOrganization")
            {
                connection.SecretServerOrganization = value;
                return;
            }

            if (key == "SecretServerPasswordField")
            {
                connection.SecretServerPasswordField = value;
                return;
            }

            if (key == "SecretServerPrivateKeyModeDomain")
            {
                connection.SecretServerPrivateKeyModeDomain = value;
                return;
            }

            if (key == "SecretServerPrivateKeyModeUsername")
            {
                connection.SecretServerPrivateKeyModeUsername = value;
                return;
            }

            if (key == "SecretServerSecretId")
            {
                connection.SecretServerSecretId = value;
                return;
            }

            if (key == "SecretServerTemplate")
            {
                connection.SecretServerTemplate = value;
                return;
            }

            if (key == "SecretServerUsername")
            {
                connection.SecretServerUsername = value;
                return;
            }

            if (key == "SecretServerUsernameField")
            {
                connection.SecretServerUsernameField = value;
                return;
            }

            if (key == "SecretServerWebUrl")
            {
                connection.SecretServerWebUrl = value;
                return;
            }

            if (key == "StickyPasswordAccountName")
            {
                connection.StickyPasswordAccountName = value;
                return;
            }

            // This group has two distinct username keys, and they fill different properties. A
            // file that supplies only one leaves the other at whatever value the connection
            // already held, because nothing here resets properties.
            if (key == "StickyPasswordCredentialUsername")
            {
                connection.StickyPasswordCredentialUsername = value;
                return;
            }

            if (key == "StickyPasswordUsername")
            {
                connection.StickyPasswordUsername = value;
                return;
            }

            // The account key and the account-ID key below are separate whole-string matches. The
            // shorter name does not absorb the longer, and each sets its own property.
            if (key == "TeamPassAccount")
            {
                connection.TeamPassAccount = value;
                return;
            }

            if (key == "TeamPassAccountID")
            {
                connection.TeamPassAccountID = value;
                return;
            }

            if (key == "TeamPassApiKey")
            {
                connection.TeamPassApiKey = value;
                return;
            }

            if (key == "TeamPassHost")
            {
                connection.TeamPassHost = value;
                return;
            }

            if (key == "TeamPassUsername")
            {
                connection.TeamPassUsername = value;
                return;
            }

            if (key == "TrueKeyAccountID")
            {
                connection.TrueKeyAccountID = value;
                return;
            }

            if (key == "TrueKeyAccountTitle")
            {
                connection.TrueKeyAccountTitle = value;
                return;
            }

            if (key == "TrueKeyEmail")
            {
                connection.TrueKeyEmail = value;
                return;
            }

            // UserName has a capital N. An element named Username or username fails this test and,
            // if nothing else matches, is discarded.
            if (key == "UserName")
            {
                connection.UserName = value;
                return;
            }

            if (key == "ZohoVaultAccountID")
            {
                connection.ZohoVaultAccountID = value;
                return;
            }

            if (key == "ZohoVaultAccountName")
            {
                connection.ZohoVaultAccountName = value;
                return;
            }

            // This is the final test, the 177th, so it needs no return. An element that gets past
            // it, for example <Username>x</Username>, has failed all 177 comparisons: its value is
            // dropped with no exception or logging, and loading continues with the next element.
            if (key == "ZohoVaultUsername")
            {
                connection.ZohoVaultUsername = value;
            }
        }
    }
}
