using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Attributes;

namespace Daldevel.Hub.Interoperability.Entities.Entries
{
    /// <summary>
    /// Represents the Email Account entry type.
    /// </summary>
    [EntryDefinitionKey(EntryDefinitionKey = "!EmailAccount")]
    public class EmailAccountEntry : HubEntry
    {

        /// <summary>
        /// Email Address associated with the credential.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!EmailAddress")]
        public string EmailAddress { get; set; } = "";

        /// <summary>
        /// The account name associated with the email address.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!AccountName")]
        public string AccountName { get; set; }

        /// <summary>
        /// Indicates whether S/MIME certificate should be used for encrypted and signed email messages.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMIME")]
        public bool SMIME { get; set; }

        /// <summary>
        /// Host name of the POP3 server for incoming emails.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!POP3HostName")]
        public string POP3HostName { get; set; }

        /// <summary>
        /// Port of the POP3 server for incoming emails.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!POP3Port")]
        public long POP3Port { get; set; }

        /// <summary>
        /// Username to authenticate to the POP3 server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!POP3Username")]
        public string POP3Username { get; set; }

        /// <summary>
        /// Password to authenticate to the POP3 server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!POP3Password")]
        public string POP3Password { get; set; }

        /// <summary>
        /// Indicates whether to use implicit SSL or TLS for the POP3 server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!POP3SSL3")]
        public bool POP3SSL3 { get; set; }

        /// <summary>
        /// Indicates whether mail agent support AUTH command according to <see href="https://datatracker.ietf.org/doc/html/rfc1734">RFC 1734</see>
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!POP3Auth")]
        public long POP3Auth { get; set; }

        /// <summary>
        /// Hostname of the IMAP server for incoming emails.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!IMAPHostName")]
        public string IMAPHostName { get; set; }

        /// <summary>
        /// Port of the IMAP server for incoming emails.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!IMAPPort")]
        public long IMAPPort { get; set; }

        /// <summary>
        /// Username to authenticate to the IMAP server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!IMAPUsername")]
        public string IMAPUsername { get; set; }

        /// <summary>
        /// Password to authenticate to the IMAP server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!IMAPPassword")]
        public string IMAPPassword { get; set; }

        /// <summary>
        /// Indicates whether to use implicit SSL or TLS for the IMAP server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!IMAPSSL3")]
        public bool IMAPSSL3 { get; set; }

        /// <summary>
        /// Indicates whether the IMAP mail agent supports AUTH command according to <see href="https://datatracker.ietf.org/doc/html/rfc1734">RFC 1734</see>.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!IMAPAuth")]
        public long IMAPAuth { get; set; }

        /// <summary>
        /// Hostname of the SMTP server for outgoing emails.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMTPHostName")]
        public string SMTPHostName { get; set; }

        /// <summary>
        /// Port of the SMTP server for outgoing emails.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMTPPPort")]
        public long SMTPPPort { get; set; }

        /// <summary>
        /// Username to authenticate the email to the SMTP server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMTPUsername")]
        public string SMTPUsername { get; set; }

        /// <summary>
        /// Password to authenticate to the SMTP server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMTPPassword")]
        public string SMTPPassword { get; set; }

        /// <summary>
        /// Indicates whether to use implicit SSL or TLS for the SMTP server.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMTPSSL3")]
        public bool SMTPSSL3 { get; set; }

        /// <summary>
        /// Indicates whether the SMTP mail agent supports AUTH command according to <see href="https://datatracker.ietf.org/doc/html/rfc1734">RFC 1734</see>.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMTPAuth")]
        public long SMTPAuth { get; set; }

        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMTPReqAuth")]
        public bool SMTPReqAuth { get; set; }

        /// <summary>
        /// Indicates whether to use the same setting for the POP3 and SMTP servers.
        /// </summary>
        [PropertyDefinitionKey(PropertyDefinitionKey = "!SMTPSameSetting")]
        public bool SMTPSameSetting { get; set; }

        /// <inheritdoc />
        public override string GetEntryTypeName() {
            return "Email Account";
        }

        /// <summary>
        /// Initializes a new instance with the entry definition key of its type.
        /// </summary>
        public EmailAccountEntry() {
            // Reads the key from the class's own EntryDefinitionKey attribute, so the key stored
            // on the entry always matches the type; removing the attribute makes this constructor
            // throw.
            EntryDefinitionKey = this.GetType().GetCustomAttribute<EntryDefinitionKeyAttribute>().EntryDefinitionKey;
        }


        /// <summary>
        /// Builds the entry from a summary only; none of the typed mail settings are filled in, so
        /// they keep their defaults.
        /// </summary>
        public EmailAccountEntry(AssetEntrySummary assetEntrySummary) : base(assetEntrySummary)
        {
        }

        /// <summary>
        /// Builds the entry from a full asset, copying each known key into its typed property and
        /// ignoring keys not listed.
        /// </summary>
        public EmailAccountEntry(AssetEntry assetEntry) : base(assetEntry)
        {
            // All is used only to walk every property; the lambda always returns true, so the walk
            // never stops early and the result is discarded.
            var e = assetEntry.Properties.All(p => {
                // Each case takes only the first value of its array; First throws when that array
                // is empty, which aborts construction. If a key appears twice, the later property
                // wins.
                switch (p.PropertyDefinitionKey) {
                    case "!AccountName":
                        this.AccountName = p.StringValues.First();
                        break;
                    case "!EmailAddress":
                        this.EmailAddress = p.StringValues.First();
                        break;
                    case "!SMIME":
                        this.SMIME = p.BooleanValues.First();
                        break;
                    case "!POP3HostName":
                        this.POP3HostName = p.StringValues.First();
                        break;
                    case "!POP3Port":
                        // Integer values are read as long, matching the long port and auth
                        // properties, so no narrowing happens here.
                        this.POP3Port = p.IntegerValues.First();
                        break;
                    case "!POP3Username":
                        this.POP3Username = p.StringValues.First();
                        break;
                    case "!POP3Password":
                        this.POP3Password = p.StringValues.First();
                        break;
                    case "!POP3SSL3":
                        this.POP3SSL3 = p.BooleanValues.First();
                        break;
                    case "!POP3Auth":
                        this.POP3Auth = p.IntegerValues.First();
                        break;
                    case "!IMAPHostName":
                        this.IMAPHostName = p.StringValues.First();
                        break;
                    case "!IMAPPort":
                        this.IMAPPort = p.IntegerValues.First();
                        break;
                    case "!IMAPUsername":
                        this.IMAPUsername = p.StringValues.First();
                        break;
                    case "!IMAPPassword":
                        this.IMAPPassword = p.StringValues.First();
                        break;
                    case "!IMAPSSL3":
                        this.IMAPSSL3 = p.BooleanValues.First();
                        break;
                    case "!IMAPAuth":
                        this.IMAPAuth = p.IntegerValues.First();
                        break;
                    case "!SMTPHostName":
                        this.SMTPHostName = p.StringValues.First();
                        break;
                    // The key is spelled with three P's; it must match the key written in ToAsset
                    // and the attribute exactly, or the port is silently dropped on the next read.
                    case "!SMTPPPort":
                        this.SMTPPPort = p.IntegerValues.First();
                        break;
                    case "!SMTPUsername":
                        this.SMTPUsername = p.StringValues.First();
                        break;
                    case "!SMTPPassword":
                        this.SMTPPassword = p.StringValues.First();
                        break;
                    case "!SMTPSSL3":
                        this.SMTPSSL3 = p.BooleanValues.First();
                        break;
                    case "!SMTPAuth":
                        this.SMTPAuth = p.IntegerValues.First();
                        break;
                    case "!SMTPReqAuth":
                        this.SMTPReqAuth = p.BooleanValues.First();
                        break;
                    case "!SMTPSameSetting":
                        this.SMTPSameSetting = p.BooleanValues.First();
                        break;
                }
                return true;
            });
        }

        /// <inheritdoc />
        public override AssetEntry ToAsset() {
            AssetEntry asset = base.ToAsset();

            // Every property is always written, including nulls and zero ports, so a round trip
            // keeps the full key set regardless of which fields were set. The order here does not
            // matter to the constructor, which matches by key.
            var properties = new List<AssetProperty>()
            {
                new AssetProperty("!AccountName", AssetPropertyType.String, new string[] { AccountName }),
                new AssetProperty("!EmailAddress", AssetPropertyType.String, new string[] { EmailAddress }),
                new AssetProperty("!SMIME", AssetPropertyType.String, new bool[] { SMIME }),
                new AssetProperty("!POP3HostName", AssetPropertyType.String, new string[] { POP3HostName }),
                new AssetProperty("!POP3Port", AssetPropertyType.Integer, new long[] { POP3Port }),
                new AssetProperty("!POP3Username", AssetPropertyType.String, new string[] { POP3Username }),
                new AssetProperty("!POP3Password", AssetPropertyType.Sensitive, new string[] { POP3Password }),
                new AssetProperty("!POP3SSL3", AssetPropertyType.Boolean, new bool[] { POP3SSL3 }),
                new AssetProperty("!POP3Auth", AssetPropertyType.Integer, new long[] { POP3Auth }),
                new AssetProperty("!IMAPHostName", AssetPropertyType.String, new string[] { IMAPHostName }),
                new AssetProperty("!IMAPPort", AssetPropertyType.Integer, new long[] { IMAPPort }),
                new AssetProperty("!IMAPUsername", AssetPropertyType.String, new string[] { IMAPUsername }),
                new AssetProperty("!IMAPPassword", AssetPropertyType.Sensitive, new string[] { IMAPPassword }),
                new AssetProperty("!IMAPSSL3", AssetPropertyType.Boolean, new bool[] { IMAPSSL3 }),
                new AssetProperty("!IMAPAuth", AssetPropertyType.Integer, new long[] { IMAPAuth }),
                new AssetProperty("!SMTPHostName", AssetPropertyType.String, new string[] { SMTPHostName }),
                new AssetProperty("!SMTPPPort", AssetPropertyType.Boolean, new long[] { SMTPPPort }),
                new AssetProperty("!SMTPUsername", AssetPropertyType.String, new string[] { SMTPUsername }),
                new AssetProperty("!SMTPPassword", AssetPropertyType.Sensitive, new string[] { SMTPPassword }),
                new AssetProperty("!SMTPSSL3", AssetPropertyType.Boolean, new bool[] { SMTPSSL3 }),
                new AssetProperty("!SMTPAuth", AssetPropertyType.Integer, new long[] { SMTPAuth }),
                new AssetProperty("!SMTPReqAuth", AssetPropertyType.Boolean, new bool[] { SMTPReqAuth }),
                new AssetProperty("!SMTPSameSetting", AssetPropertyType.Boolean, new bool[] { SMTPSameSetting }),
            };
            // Replaces whatever properties the base asset carried with this full list.
            asset.Properties = properties.ToArray();

            return asset;
        }

        /// <inheritdoc />
        public override string UpdateDescription()
        {
            // The description is the e-mail address as is, unmasked; it starts as an empty string
            // rather than null because EmailAddress is initialised to "".
            return Description = EmailAddress;
        }
    }
}
