/*
 * Copies the text of one XML element into the matching string property of a DataEntryConnection,
 * as one step in rebuilding a saved entry from an XML stream. The caller positions an XmlReader on
 * an element and passes the entry being filled. GenericCredentialEntryFileOASIS_2004_01 then reads
 * the element's name and text content, compares the name against a chain of values returned by
 * C.StringCatalogManager.Localized, and assigns the text to the property tied to the first value
 * that matches. The element is consumed before any comparison runs, so the reader moves on even
 * when no branch matches. The only state carried between calls is workingEntry, which collects
 * values one element at a time.
 */
using System.Xml;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Handles exactly one element per call, so the caller must loop over the child elements
        /// and call it once for each. The reader must sit on an element whose content is text only.
        /// ReadElementContentAsString throws XmlException if the current node is not an element or
        /// if the element has child elements. In that case no property is assigned and workingEntry
        /// keeps whatever earlier calls set.
        /// </summary>
        private static void GenericCredentialEntryFileOASIS_2004_01(DataEntryConnection workingEntry, XmlReader xReader)
        {
            // The name must be captured before the content is read, because
            // ReadElementContentAsString moves the reader past the end tag. For input like
            // <A>x</A><B>y</B>, reading A's content leaves the reader on B, so reading Name
            // afterwards would return "B" and route "x" into the wrong property.
            string nodeName = xReader.Name;
            // An empty element such as <A/> or <A></A> yields an empty string, not null. A
            // matching branch will therefore overwrite any earlier value with "". If the same
            // element name appears twice in the file, the later occurrence wins, because every
            // match is a plain assignment.
            string nodeData = xReader.ReadElementContentAsString();

            // The comparison uses string ==, which is ordinal and case-sensitive, so a name that
            // differs only in letter case matches no branch. Localized is called again for every
            // branch tested. An element that matches near the bottom of the chain first runs the
            // lookup for every branch above it. Only the first branch whose value equals nodeName
            // runs; the rest are skipped.
            if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_2))
            {
                // The four ApplicationSendKey properties take their text verbatim, the password
                // included. No trimming, decoding or format check happens anywhere in this method,
                // so whitespace inside the element survives into the property.
                workingEntry.ApplicationSendKeyPassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_4))
            {
                workingEntry.ApplicationSendKeyPath = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_6))
            {
                workingEntry.ApplicationSendKeyUsername = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_8))
            {
                workingEntry.ApplicationSendKeyWindowTitle = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_00))
            {
                // The bank fields are independent assignments with no dependencies between them.
                // An entry can end up with only some of them set, and properties whose elements
                // are absent keep their prior values. Changing the order of branches does not
                // change any result while the compared values stay distinct.
                workingEntry.BankAccountAddress = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_02))
            {
                workingEntry.BankAccountNumber = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_04))
            {
                workingEntry.BankAccountOwner = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_06))
            {
                workingEntry.BankAccountType = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_08))
            {
                workingEntry.BankBranch = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_10))
            {
                workingEntry.BankContact = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_12))
            {
                workingEntry.BankName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_14))
            {
                workingEntry.BankPhone = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_16))
            {
                workingEntry.BankRoutingNumber = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_18))
            {
                workingEntry.BankSWIFT = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10))
            {
                // ClearTextSecureNote and EncryptedSecureNote, set further down, come from
                // separate elements and are assigned independently. A file holding both leaves
                // both filled. Nothing here checks that they agree or clears one when the other is
                // loaded.
                workingEntry.ClearTextSecureNote = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_03_End_15))
            {
                // CredentialConnectionGroup and CredentialConnectionID are stored as plain text.
                // No lookup of any other connection or group happens during this call, so an ID
                // that names nothing is accepted as is.
                workingEntry.CredentialConnectionGroup = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_12))
            {
                workingEntry.CredentialConnectionID = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_14))
            {
                workingEntry.CredentialDynamicDescription = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_16))
            {
                workingEntry.CredentialDynamicValue = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_20))
            {
                workingEntry.CreditCardCustomerServicePhone = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_18))
            {
                // Expiration month and year stay strings exactly as written. For example, "07"
                // keeps its leading zero and "2031" is not parsed. There is no range check, so
                // "13" is stored just as readily as "12".
                workingEntry.CreditCardExpirationMonth = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_20))
            {
                workingEntry.CreditCardExpirationYear = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_22))
            {
                workingEntry.CreditCardInternationalServicePhone = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_24))
            {
                workingEntry.CreditCardIssuingBank = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_26))
            {
                workingEntry.CreditCardOwner = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_28))
            {
                workingEntry.CreditCardType = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_22))
            {
                workingEntry.CreditCardValidFromMonth = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_24))
            {
                workingEntry.CreditCardValidFromYear = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_30))
            {
                workingEntry.CustomJavaScript = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_32))
            {
                // Domain, DomainControlId and DomainHtmlElementName are three distinct properties
                // fed by three distinct elements. Loading one never fills the others.
                workingEntry.Domain = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_34))
            {
                workingEntry.DomainControlId = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_26))
            {
                workingEntry.DomainHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_03_End_20))
            {
                workingEntry.DownloadUrl = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_36))
            {
                workingEntry.Email = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_28))
            {
                // EmailIMAPEncryptedPassword receives the element text unchanged. This method
                // neither encrypts nor decrypts, so the property holds whatever form the file
                // contains. The same holds for the POP3 and SMTP variants below and for
                // EncryptedSecureNote.
                workingEntry.EmailIMAPEncryptedPassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_38))
            {
                workingEntry.EmailIMAPHostName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_40))
            {
                workingEntry.EmailIMAPUserName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_30))
            {
                workingEntry.EmailPOP3EncryptedPassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_42))
            {
                workingEntry.EmailPOP3HostName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_44))
            {
                workingEntry.EmailPOP3UserName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_32))
            {
                workingEntry.EmailSMTPEncryptedPassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_46))
            {
                workingEntry.EmailSMTPHostName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_48))
            {
                workingEntry.EmailSMTPUserName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_34))
            {
                workingEntry.EmailYourName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_36))
            {
                workingEntry.Employee = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_26))
            {
                workingEntry.EncryptedSecureNote = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_50))
            {
                workingEntry.FormId = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_52))
            {
                workingEntry.Host = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_28))
            {
                // Mapping is kept as one opaque string. Any structure it may have is not parsed or
                // validated at this point.
                workingEntry.Mapping = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_54))
            {
                workingEntry.OTPCredentialId = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_56))
            {
                workingEntry.OTPPrivateVaultSearchString = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_30))
            {
                workingEntry.PassportCountryCode = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_58))
            {
                workingEntry.PassportFirstName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_60))
            {
                workingEntry.PassportLastName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_62))
            {
                workingEntry.PassportMiddleName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_38))
            {
                workingEntry.PasswordHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_64))
            {
                workingEntry.PersonalConnectionID = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_66))
            {
                workingEntry.PrivateVaultSearchString = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_226))
            {
                // RegularExpression is stored as raw text, and no Regex object is built here. A
                // malformed pattern therefore loads without error, and any failure surfaces only
                // where the pattern is later compiled. WebRegularExpression near the end is
                // handled the same way.
                workingEntry.RegularExpression = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_68))
            {
                workingEntry.SafeBankPin = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_70))
            {
                workingEntry.SafeCreditCard = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_32))
            {
                workingEntry.SafeCreditCardPassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_72))
            {
                // SafeCreditCardPin and UnsafeCreditCardPin, assigned near the end, come from
                // different elements and are set independently. Both can hold values at once after
                // loading.
                workingEntry.SafeCreditCardPin = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_74))
            {
                workingEntry.SafeCreditCardSC = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_76))
            {
                workingEntry.SafeCreditCardSecureCode = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_34))
            {
                workingEntry.SafeCreditCardVerifiedBy = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_78))
            {
                workingEntry.SafeDepositAddress = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_80))
            {
                workingEntry.SafeDepositCustomerServiceNumber = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_82))
            {
                workingEntry.SafeDepositInstitution = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_84))
            {
                workingEntry.SafePassportNumber = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_86))
            {
                // SafePassword is one of several password-like properties, alongside
                // SafeWebPassword and the Wifi passwords. Each is bound to its own element name,
                // so an element for one never fills another.
                workingEntry.SafePassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_03_End_68))
            {
                workingEntry.SafeSafeDepositBoxNumber = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_88))
            {
                workingEntry.SafeSafeDepositPasscode = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_36))
            {
                // The five security answers each have their own element. If the file carries
                // answers 1 and 3 only, answers 2, 4 and 5 keep the values they held before this
                // element was read.
                workingEntry.SafeSecurityAnswer1 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_38))
            {
                workingEntry.SafeSecurityAnswer2 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_40))
            {
                workingEntry.SafeSecurityAnswer3 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_42))
            {
                workingEntry.SafeSecurityAnswer4 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_44))
            {
                workingEntry.SafeSecurityAnswer5 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_46))
            {
                workingEntry.SafeWalletDriverLicense = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_90))
            {
                workingEntry.SafeWalletSocialSecurityNumber = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_48))
            {
                workingEntry.SafeWebOTPKey = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_94))
            {
                workingEntry.SafeWebPassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_50))
            {
                workingEntry.SafeWifiAttachedStoragePassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_96))
            {
                workingEntry.SafeWifiBaseStationPassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_98))
            {
                workingEntry.SafeWifiWirelessNetworkPassword = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2002_08_End_00))
            {
                // SecurityQuestion1 to 5 relate to the answer properties above by name only. This
                // method does not require a question and its answer to appear together, so one can
                // load without the other.
                workingEntry.SecurityQuestion1 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2002_08_End_02))
            {
                workingEntry.SecurityQuestion2 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2002_08_End_04))
            {
                workingEntry.SecurityQuestion3 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2002_08_End_06))
            {
                workingEntry.SecurityQuestion4 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2002_08_End_08))
            {
                workingEntry.SecurityQuestion5 = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_03_End_85))
            {
                // The SendKeyCredential and SendKeyPersonalConnectionID properties parallel the
                // Credential and PersonalConnectionID ones above but use separate elements. The
                // two sets can therefore hold different values after loading.
                workingEntry.SendKeyCredentialConnectionGroup = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_03_End_95))
            {
                workingEntry.SendKeyCredentialConnectionID = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10002))
            {
                workingEntry.SendKeyCredentialDynamicDescription = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10004))
            {
                workingEntry.SendKeyCredentialDynamicValue = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_09_End_10))
            {
                workingEntry.SendKeyPersonalConnectionID = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_100))
            {
                // The Software properties are plain strings. SoftwareSerials in particular is
                // stored whole, with no splitting into individual serials here.
                workingEntry.Software = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10006))
            {
                workingEntry.SoftwareBuild = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10008))
            {
                workingEntry.SoftwareEmail = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10010))
            {
                workingEntry.SoftwareLanguage = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10012))
            {
                workingEntry.SoftwareManufacturer = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10014))
            {
                workingEntry.SoftwareSerials = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10016))
            {
                workingEntry.SoftwareSupplier = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10018))
            {
                workingEntry.SoftwareUserName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_10020))
            {
                workingEntry.SoftwareVersion = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_102))
            {
                workingEntry.SubmitControlId = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_40))
            {
                workingEntry.SubmitHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_100))
            {
                workingEntry.UnsafeCreditCardPin = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_104))
            {
                workingEntry.Url = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2002_09_End_00))
            {
                // Url and Urls are separate properties. Urls takes the entire element text as one
                // string; any list it contains is not split at this stage.
                workingEntry.Urls = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_106))
            {
                workingEntry.UserName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_42))
            {
                workingEntry.UsernameHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_10004))
            {
                workingEntry.WalletMembership = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_108))
            {
                workingEntry.WebDomain = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_44))
            {
                // Each HtmlElementName property is matched by its own element name, distinct from
                // the similar Web and non-Web variants. For example, DomainHtmlElementName and
                // WebDomainHtmlElementName never share a value unless the file repeats it.
                workingEntry.WebDomainHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_46))
            {
                workingEntry.WebFormIdHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_48))
            {
                workingEntry.WebOTPHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_50))
            {
                workingEntry.WebPasswordHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_130))
            {
                workingEntry.WebRegularExpression = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_52))
            {
                workingEntry.WebSubmitHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2003_04_End_110))
            {
                workingEntry.WebUserName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_05_End_54))
            {
                workingEntry.WebUsernameHtmlElementName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_132))
            {
                // The Wifi properties are set like every other branch: raw text assigned directly.
                // WifiServerIpAddress is not parsed as an address, so any string is accepted.
                workingEntry.WifiAirPortId = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_134))
            {
                workingEntry.WifiBaseStationName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_136))
            {
                workingEntry.WifiNetworkName = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_138))
            {
                workingEntry.WifiServerIpAddress = nodeData;
            }
            else if (nodeName == C.StringCatalogManager.Localized(C.__NAMESPACE_2006_04_End_140))
            {
                // This is the last branch, and there is no final else. An element whose name
                // matches none of the compared values has already been consumed, and it is dropped
                // without any assignment, message or exception. workingEntry is left unchanged for
                // that element.
                workingEntry.WifiSupportPhoneNumber = nodeData;
            }
        }
    }
}
