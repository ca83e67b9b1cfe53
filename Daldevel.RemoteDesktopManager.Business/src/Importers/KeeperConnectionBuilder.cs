/*
 * Turns one parsed Keeper record into one or more connection objects. BuildAll picks a connection
 * kind from the record's schema, its key material and its URL or host, while BuildSimple only
 * chooses between a web entry and a credential. Every Create* helper asks the context for a fresh
 * instance, returns null if it gets none, and fills fields from the record's fixed properties or
 * from Lookup, which searches the free-form field dictionary by alias names. Materialize then adds
 * custom fields and produces one copy per group the record belongs to.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public static class KeeperConnectionBuilder
    {
        /// <summary>
        /// Candidate keys that Lookup matches only exactly, never as substrings, because short
        /// words like these occur inside many unrelated field keys. The set ignores case.
        /// </summary>
        private static readonly HashSet<string> GenericLookupKeys = new(StringComparer.OrdinalIgnoreCase)
        {
            "name",
            "number",
            "key"
        };

        /// <summary>
        /// Returns an empty array when context or record is null, or when the schema yields no
        /// connection (file or photo records, or a failed instance creation). Otherwise the array
        /// holds one connection per record group, with at least one.
        /// </summary>
        public static Connection[] BuildAll(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record, string baseGroup)
        {
            if (context == null || record == null)
            {
                return Array.Empty<Connection>();
            }

            var primary = BuildForSchema(context, record);
            if (primary == null)
            {
                return Array.Empty<Connection>();
            }

            return Materialize(primary, record, baseGroup);
        }

        /// <summary>
        /// Ignores Schema, keys and custom field names when choosing the kind: a non-empty Url
        /// gives a web browser entry, anything else gives a credential. Custom fields and groups
        /// are still applied through Materialize.
        /// </summary>
        public static Connection[] BuildSimple(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record, string baseGroup)
        {
            if (context == null || record == null)
            {
                return Array.Empty<Connection>();
            }

            var primary = string.IsNullOrEmpty(record.Url)
                ? CreateCredential(context, record)
                : CreateWebBrowser(context, record);
            if (primary == null)
            {
                return Array.Empty<Connection>();
            }

            return Materialize(primary, record, baseGroup);
        }

        /// <summary>
        /// Fills the five fixed custom field slots in list order, then collects any further fields
        /// into CustomFieldEntities. For example, seven fields fill slots 1 to 5 and produce two
        /// entities. An empty list leaves the connection untouched.
        /// </summary>
        private static void AffectCustomFields(Connection connection, List<KeeperCustomField> fields)
        {
            if (fields.Count == 0)
            {
                return;
            }

            var overflow = new List<CustomFieldEntity>();
            for (var i = 0; i < fields.Count; i++)
            {
                var field = fields[i];
                switch (i)
                {
                    case 0:
                        connection.MetaInformation.CustomField1Hidden = field.Hidden;
                        connection.MetaInformation.CustomField1Title = field.Title;
                        connection.MetaInformation.SetCustomField1ValueOrSensitive(field.Value);
                        break;
                    case 1:
                        connection.MetaInformation.CustomField2Hidden = field.Hidden;
                        connection.MetaInformation.CustomField2Title = field.Title;
                        connection.MetaInformation.SetCustomField2ValueOrSensitive(field.Value);
                        break;
                    case 2:
                        connection.MetaInformation.CustomField3Hidden = field.Hidden;
                        connection.MetaInformation.CustomField3Title = field.Title;
                        connection.MetaInformation.SetCustomField3ValueOrSensitive(field.Value);
                        break;
                    case 3:
                        connection.MetaInformation.CustomField4Hidden = field.Hidden;
                        connection.MetaInformation.CustomField4Title = field.Title;
                        connection.MetaInformation.SetCustomField4ValueOrSensitive(field.Value);
                        break;
                    case 4:
                        connection.MetaInformation.CustomField5Hidden = field.Hidden;
                        connection.MetaInformation.CustomField5Title = field.Title;
                        connection.MetaInformation.SetCustomField5ValueOrSensitive(field.Value);
                        break;
                    default:
                        // A hidden field's value goes into the last constructor argument and the
                        // visible value is empty. A visible field is the reverse, so each value
                        // lands in exactly one of the two slots.
                        overflow.Add(new CustomFieldEntity(field.Hidden, field.Title,
                            field.Hidden ? string.Empty : field.Value, CustomFieldType.Visible,
                            field.Hidden ? field.Value : string.Empty));
                        break;
                }
            }

            // CustomFieldEntities is only replaced when there is overflow, so five or fewer fields
            // leave whatever entities the connection already had.
            if (overflow.Count > 0)
            {
                connection.MetaInformation.CustomFieldEntities = overflow.ToArray();
            }
        }

        /// <summary>
        /// Skips null or empty values so optional fields add no blank lines. A null or empty label
        /// adds the raw value, which is how the notes are appended. For example, label "State" and
        /// value "QC" give "State: QC".
        /// </summary>
        private static void AppendLabeled(List<string> parts, string label, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            parts.Add(string.IsNullOrEmpty(label) ? value : label + ": " + value);
        }

        /// <summary>
        /// The generic key "name" serves as a last first-name alias. Trim removes the trailing
        /// space when there is no last name: first "Ann" and no last gives "Name: Ann". Nothing is
        /// added when both are missing.
        /// </summary>
        private static void AppendName(List<string> parts, KeeperImportRecord record)
        {
            var first = Lookup(record, "firstName", "first_name", "name");
            var last = Lookup(record, "lastName", "last_name");
            if (!string.IsNullOrEmpty(first) || !string.IsNullOrEmpty(last))
            {
                parts.Add(("Name: " + first + " " + last).Trim());
            }
        }

        /// <summary>
        /// An empty secret leaves the OTP settings untouched. Credential entries keep the key in
        /// their credential block. Every other kind stores it in the OTP block and switches its
        /// source mode to Override so the key set here is the one used.
        /// </summary>
        private static void ApplyOtp(Connection connection, string totp)
        {
            var secret = ExtractOtpSecret(totp);
            if (string.IsNullOrEmpty(secret))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                connection.Credentials.OTPKey = secret;
                return;
            }

            connection.OTP.Key = secret;
            connection.OTP.SourceMode = CredentialSourceMode.Override;
        }

        /// <summary>
        /// Checks run in a fixed order. File and photo schemas produce nothing, and any private or
        /// public key makes an SSH credential whatever the schema. Card-like schemas come next,
        /// then the named schemas, then a fallback. Schema is lower-cased first, so all comparisons
        /// ignore case.
        /// </summary>
        private static Connection BuildForSchema(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var schema = record.Schema.ToLowerInvariant();
            if (schema == "file" || schema == "photo")
            {
                return null;
            }

            if (!string.IsNullOrEmpty(record.PrivateKey) || !string.IsNullOrEmpty(record.PublicKey))
            {
                return CreateSshKey(context, record);
            }

            // Any schema other than "ssncard" containing "card" or "payment" is tried as a card
            // first. CreateCreditCard returns null when there is no card number, and the record
            // then falls through to the switch below.
            if (schema != "ssncard" && (schema.Contains("card", StringComparison.Ordinal) || schema.Contains("payment", StringComparison.Ordinal)))
            {
                var card = CreateCreditCard(context, record);
                if (card != null)
                {
                    return card;
                }
            }

            switch (schema)
            {
                case "encryptednotes":
                    // Encrypted notes keep only the notes text as the secure note body. A null
                    // Notes becomes an empty body.
                    return CreateSecureNote(context, record, record.Notes ?? string.Empty);
                case "servercredentials":
                case "databasecredentials":
                    return CreateHost(context, record);
                case "contact":
                    return CreateContact(context, record, addressOnly: false);
                case "address":
                    return CreateContact(context, record, addressOnly: true);
                case "bankaccount":
                    return CreateBankInfo(context, record);
                case "wificredentials":
                    return CreateWifi(context, record);
                case "softwarelicense":
                    return CreateSoftwareLicense(context, record);
                case "membership":
                    return CreateMembership(context, record);
                case "passport":
                    return CreatePassport(context, record);
                case "driverlicense":
                    return CreateDriverLicense(context, record);
                case "ssncard":
                    return CreateSsn(context, record);
                case "healthinsurance":
                    return CreateHealthInsurance(context, record);
                case "birthcertificate":
                    return CreateBirthCertificate(context, record);
                // For unknown schemas, including card schemas whose card had no number, a URL wins
                // over a host name, and a bare credential is the last resort.
                default:
                    if (!string.IsNullOrEmpty(record.Url))
                    {
                        return CreateWebBrowser(context, record);
                    }
                    if (!string.IsNullOrEmpty(record.HostName))
                    {
                        return CreateHost(context, record);
                    }
                    return CreateCredential(context, record);
            }
        }

        /// <summary>
        /// A null base group is treated as empty. Forward slashes in the folder become backslashes
        /// before combining, so base "Keeper" and folder "Work/Servers" join "Keeper" with
        /// "Work\Servers". An empty folder returns the base group alone.
        /// </summary>
        private static string ComputeGroup(string baseGroup, string folder)
        {
            baseGroup ??= string.Empty;
            if (string.IsNullOrEmpty(folder))
            {
                return baseGroup;
            }

            var trimmed = folder.Replace('/', '\\');
            return FileUtils.Combine(baseGroup, trimmed);
        }

        /// <summary>
        /// Each bank field tries its aliases through Lookup and falls back to an empty string, so
        /// missing values never leave nulls on the entry.
        /// </summary>
        private static Connection CreateBankInfo(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.BankInfo);
            if (entry == null)
            {
                return null;
            }

            entry.Name = record.Title;
            entry.Description = record.Notes ?? string.Empty;
            entry.DataEntry.BankName = Lookup(record, "bankName", "bank_name") ?? string.Empty;
            entry.DataEntry.BankAccountNumber = Lookup(record, "accountNumber", "account_number", "account") ?? string.Empty;
            entry.DataEntry.BankRoutingNumber = Lookup(record, "routingNumber", "routing_number", "routing") ?? string.Empty;
            entry.DataEntry.BankAccountType = Lookup(record, "accountType", "account_type") ?? string.Empty;
            return entry;
        }

        /// <summary>
        /// A birth certificate has no dedicated data entry here, so its details become labeled
        /// lines in a secure note. Lines that have no value are left out.
        /// </summary>
        private static Connection CreateBirthCertificate(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var lines = new List<string>();
            AppendName(lines, record);
            AppendLabeled(lines, "Date of Birth", Lookup(record, "birthDate", "birth_date", "dob", "dateOfBirth"));
            AppendLabeled(lines, "Place of Birth", Lookup(record, "birthPlace", "birth_place", "placeOfBirth"));
            AppendLabeled(lines, "Certificate Number", Lookup(record, "certificateNumber", "certificate_number"));
            AppendLabeled(lines, null, record.Notes);
            return CreateSecureNote(context, record, string.Join(Environment.NewLine, lines));
        }

        /// <summary>
        /// With addressOnly, only the postal fields are filled, which serves the address schema.
        /// The contact schema also fills name, email, phone and company.
        /// </summary>
        private static Connection CreateContact(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record, bool addressOnly)
        {
            var contact = context.CreateConnectionInstance(ConnectionType.Contact);
            if (contact == null)
            {
                return null;
            }

            contact.Name = record.Title;
            contact.Description = record.Notes ?? string.Empty;
            contact.MetaInformation.Address = Lookup(record, "street", "address", "address1") ?? string.Empty;
            contact.MetaInformation.City = Lookup(record, "city") ?? string.Empty;
            contact.MetaInformation.State = Lookup(record, "state", "province") ?? string.Empty;
            contact.MetaInformation.ZipCode = Lookup(record, "zip", "postal", "postalCode") ?? string.Empty;
            contact.MetaInformation.Country = Lookup(record, "country") ?? string.Empty;

            if (!addressOnly)
            {
                contact.MetaInformation.FirstName = Lookup(record, "firstName", "first_name", "name_first") ?? string.Empty;
                contact.MetaInformation.LastName = Lookup(record, "lastName", "last_name", "name_last") ?? string.Empty;
                contact.MetaInformation.Email = Lookup(record, "email", "e-mail") ?? string.Empty;
                contact.MetaInformation.Phone = Lookup(record, "phone", "telephone", "mobile") ?? string.Empty;
                contact.MetaInformation.Company = Lookup(record, "company", "organization") ?? string.Empty;
            }

            return contact;
        }

        /// <summary>
        /// Also used by BuildSimple and as the final fallback, so it must cope with records that
        /// carry nothing but a title. Login and password default to empty strings, and the machine
        /// name is set only when a host exists.
        /// </summary>
        private static Connection CreateCredential(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var credential = context.CreateConnectionInstance(ConnectionType.Credential);
            if (credential == null)
            {
                return null;
            }

            credential.Name = record.Title;
            credential.Description = record.Notes ?? string.Empty;
            credential.Credentials.UserName = record.Login ?? string.Empty;
            credential.Credentials.Password = record.Password ?? string.Empty;
            if (!string.IsNullOrEmpty(record.HostName))
            {
                credential.MetaInformation.MachineName = record.HostName;
            }
            ApplyOtp(credential, record.Totp);
            return credential;
        }

        /// <summary>
        /// Returns null when no card number is found, which lets BuildForSchema fall through to its
        /// switch instead of creating an empty card. Because "number" is a generic key, it matches
        /// only a field named exactly "number".
        /// </summary>
        private static Connection CreateCreditCard(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var number = Lookup(record, "cardNumber", "card_number", "number", "paymentCardNumber");
            if (string.IsNullOrEmpty(number))
            {
                return null;
            }

            var entry = CreateDataEntry(context, DataEntryConnectionType.CreditCard);
            if (entry == null)
            {
                return null;
            }

            var expiration = ParseExpiration(Lookup(record, "expiration", "expirationDate", "cardExpirationDate", "expiry", "paymentCardExpirationDate"));
            entry.Name = record.Title;
            entry.Description = record.Notes ?? string.Empty;
            entry.DataEntry.CreditCardNumber = number;
            entry.DataEntry.CreditCardOwner = Lookup(record, "cardholderName", "cardholder", "name") ?? string.Empty;
            entry.DataEntry.CreditCardSecureCode = Lookup(record, "cvv", "cvc", "securityCode", "cardSecurityCode") ?? string.Empty;
            entry.DataEntry.CreditCardExpirationMonth = expiration.Month;
            entry.DataEntry.CreditCardExpirationYear = expiration.Year;
            return entry;
        }

        /// <summary>
        /// Creates a DataEntry connection and registers exactly one sub-type descriptor on it. The
        /// calling Create* method then fills the DataEntry properties that belong to that sub-type.
        /// A null instance from the context propagates as null.
        /// </summary>
        private static Connection CreateDataEntry(ICsvPasswordImporterExecutionContext context, DataEntryConnectionType dataEntryConnectionType)
        {
            var connection = context.CreateConnectionInstance(ConnectionType.DataEntry);
            if (connection == null)
            {
                return null;
            }

            connection.ConnectionType = ConnectionType.DataEntry;
            connection.DataEntry.ConnectionTypes.Add(new DataEntryConnectionTypeInfo(dataEntryConnectionType, string.Empty));
            return connection;
        }

        /// <summary>
        /// The licence number goes into the wallet field. Holder name, state and notes are joined
        /// as lines into Description, so the notes are not lost.
        /// </summary>
        private static Connection CreateDriverLicense(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.DriverLicense);
            if (entry == null)
            {
                return null;
            }

            var lines = new List<string>();
            AppendName(lines, record);
            AppendLabeled(lines, "State", Lookup(record, "state", "province"));
            AppendLabeled(lines, null, record.Notes);
            entry.Name = record.Title;
            entry.Description = string.Join(Environment.NewLine, lines);
            entry.DataEntry.WalletDriverLicense = Lookup(record, "licenseNumber", "license_number", "number") ?? string.Empty;
            return entry;
        }

        private static Connection CreateHealthInsurance(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.HealthInsurance);
            if (entry == null)
            {
                return null;
            }

            entry.Name = record.Title;
            entry.Description = record.Notes ?? string.Empty;
            entry.DataEntry.InsuranceNumberValue = Lookup(record, "policyNumber", "policy_number") ?? string.Empty;
            entry.DataEntry.InsuranceNameValue = Lookup(record, "provider", "insurer", "company") ?? string.Empty;
            entry.DataEntry.InsurancePolicyHolderName = Lookup(record, "policyHolder", "policy_holder", "name") ?? string.Empty;
            return entry;
        }

        /// <summary>
        /// Used for server and database credential schemas and for unknown schemas that have a host
        /// but no URL. Login and password become the host credentials, and TOTP goes through
        /// ApplyOtp.
        /// </summary>
        private static Connection CreateHost(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var host = context.CreateConnectionInstance(ConnectionType.Host);
            if (host == null)
            {
                return null;
            }

            host.Name = record.Title;
            host.Description = record.Notes ?? string.Empty;
            host.HostDetails.Host = record.HostName ?? string.Empty;
            host.HostUserName = record.Login ?? string.Empty;
            host.HostPassword = record.Password ?? string.Empty;
            ApplyOtp(host, record.Totp);
            return host;
        }

        /// <summary>
        /// The member name is shown with the number in parentheses: name "Ann" and number "123"
        /// give "Ann (123)". With no name the number alone is used, and with neither the field is
        /// empty.
        /// </summary>
        private static Connection CreateMembership(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.Membership);
            if (entry == null)
            {
                return null;
            }

            var number = Lookup(record, "memberNumber", "member_number", "number");
            var memberName = Lookup(record, "memberName", "member_name");
            entry.Name = record.Title;
            entry.Description = record.Notes ?? string.Empty;
            entry.DataEntry.WalletMembership = (!string.IsNullOrEmpty(memberName) ? memberName + " (" + number + ")" : number) ?? string.Empty;
            return entry;
        }

        private static Connection CreatePassport(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.Passport);
            if (entry == null)
            {
                return null;
            }

            entry.Name = record.Title;
            entry.Description = record.Notes ?? string.Empty;
            entry.DataEntry.PassportNumber = Lookup(record, "passportNumber", "passport_number", "number") ?? string.Empty;
            entry.DataEntry.PassportFirstName = Lookup(record, "firstName", "first_name") ?? string.Empty;
            entry.DataEntry.PassportLastName = Lookup(record, "lastName", "last_name") ?? string.Empty;
            entry.DataEntry.PassportCountryCode = Lookup(record, "nationality", "country") ?? string.Empty;
            return entry;
        }

        /// <summary>
        /// The content string is stored as the note's RTF body, and the entry is set to open
        /// embedded. Description is not set here, so callers that need the notes must put them into
        /// the content.
        /// </summary>
        private static Connection CreateSecureNote(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record, string content)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.SecureNote);
            if (entry == null)
            {
                return null;
            }

            entry.Name = record.Title;
            entry.DataEntry.SecureNoteType = SecureNoteType.RTF;
            entry.DataEntry.SecureNoteRtf = content;
            entry.OpenEmbedded = true;
            return entry;
        }

        /// <summary>
        /// The record title doubles as the software name, and "key" only matches a field named
        /// exactly "key" because it is generic.
        /// </summary>
        private static Connection CreateSoftwareLicense(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.SoftwareLicense);
            if (entry == null)
            {
                return null;
            }

            entry.Name = record.Title;
            entry.Description = record.Notes ?? string.Empty;
            entry.DataEntry.Software = record.Title;
            entry.DataEntry.SoftwareSerials = Lookup(record, "licenseKey", "license_key", "key", "serial") ?? string.Empty;
            entry.DataEntry.SoftwareManufacturer = Lookup(record, "publisher", "vendor") ?? string.Empty;
            entry.DataEntry.SoftwareVersion = Lookup(record, "version") ?? string.Empty;
            return entry;
        }

        /// <summary>
        /// Builds a credential that authenticates with a private key held as text, along with
        /// optional public key, login and password. TOTP is not applied on this path.
        /// </summary>
        private static Connection CreateSshKey(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var credential = context.CreateConnectionInstance(ConnectionType.Credential);
            if (credential == null)
            {
                return null;
            }

            credential.Name = record.Title;
            credential.Description = record.Notes ?? string.Empty;
            credential.Credentials.UserName = record.Login ?? string.Empty;
            credential.Credentials.Password = record.Password ?? string.Empty;
            credential.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
            credential.Credentials.PrivateKeyType = PrivateKeyType.Text;
            credential.Credentials.PrivateKeyData = record.PrivateKey ?? string.Empty;
            credential.Credentials.PublicKey = record.PublicKey ?? string.Empty;
            if (!string.IsNullOrEmpty(record.HostName))
            {
                credential.MetaInformation.MachineName = record.HostName;
            }
            return credential;
        }

        /// <summary>
        /// Works like the driver licence entry: name and notes go into Description, and the number
        /// goes into the wallet field.
        /// </summary>
        private static Connection CreateSsn(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.Ssn);
            if (entry == null)
            {
                return null;
            }

            var lines = new List<string>();
            AppendName(lines, record);
            AppendLabeled(lines, null, record.Notes);
            entry.Name = record.Title;
            entry.Description = string.Join(Environment.NewLine, lines);
            entry.DataEntry.WalletSocialSecurityNumber = Lookup(record, "ssn", "socialSecurityNumber", "number") ?? string.Empty;
            return entry;
        }

        /// <summary>
        /// The URL is normalized to carry a scheme. Login, password, host name and TOTP are copied
        /// when present.
        /// </summary>
        private static Connection CreateWebBrowser(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var web = context.CreateConnectionInstance(ConnectionType.WebBrowser);
            if (web == null)
            {
                return null;
            }

            web.Name = record.Title;
            web.Description = record.Notes ?? string.Empty;
            web.WebBrowserUrl = NormalizeUrl(record.Url);
            web.Web.UserName = record.Login ?? string.Empty;
            web.Web.Password = record.Password ?? string.Empty;
            web.OpenEmbedded = true;
            if (!string.IsNullOrEmpty(record.HostName))
            {
                web.MetaInformation.MachineName = record.HostName;
            }
            ApplyOtp(web, record.Totp);
            return web;
        }

        /// <summary>
        /// The network name comes from the dynamic fields, while the password comes from the
        /// record's main password property.
        /// </summary>
        private static Connection CreateWifi(ICsvPasswordImporterExecutionContext context, KeeperImportRecord record)
        {
            var entry = CreateDataEntry(context, DataEntryConnectionType.WifiPassword);
            if (entry == null)
            {
                return null;
            }

            entry.Name = record.Title;
            entry.Description = record.Notes ?? string.Empty;
            entry.DataEntry.WifiNetworkName = Lookup(record, "ssid", "network", "networkName") ?? string.Empty;
            entry.DataEntry.WifiWirelessNetworkPassword = record.Password ?? string.Empty;
            return entry;
        }

        private static string ExtractOtpSecret(string totp)
        {
            if (string.IsNullOrEmpty(totp))
            {
                return string.Empty;
            }

            if (!totp.StartsWith("otpauth://", StringComparison.OrdinalIgnoreCase))
            {
                return totp;
            }

            var queryStart = totp.IndexOf('?');
            if (queryStart == -1)
            {
                return string.Empty;
            }

            var query = totp.AsSpan(queryStart + 1);
            foreach (var segment in query.ToString().Split('&'))
            {
                var eq = segment.IndexOf('=');
                if (eq == -1)
                {
                    continue;
                }

                var key = segment.AsSpan(0, eq);
                if (key.Equals("secret".AsSpan(), StringComparison.OrdinalIgnoreCase))
                {
                    return Uri.UnescapeDataString(segment.AsSpan(eq + 1).ToString());
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Runs two passes and returns the first non-empty value, or null. The first pass tries
        /// exact keys, ignoring case, in candidate order. The second pass looks for each
        /// non-generic candidate as a substring of the field keys, in insertion order. For example,
        /// "ssid" finds a field stored as "wifi_ssid" only in the second pass.
        /// </summary>
        private static string Lookup(KeeperImportRecord record, params string[] candidateKeys)
        {
            foreach (var candidate in candidateKeys)
            {
                if (record.Fields.TryGetValue(candidate, out var value) && !string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }

            // Candidates form the outer loop, so an earlier alias always beats a later one, even
            // when the later one matches a key that was inserted earlier.
            foreach (var candidate in candidateKeys)
            {
                if (GenericLookupKeys.Contains(candidate))
                {
                    continue;
                }

                foreach (var key in record.FieldKeysInOrder)
                {
                    if (key.IndexOf(candidate, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        continue;
                    }

                    if (record.Fields.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value))
                    {
                        return value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Custom fields are applied before cloning, so each copy is made from the fully populated
        /// primary. A record with no groups yields one connection in the base group. Groups "A" and
        /// "B" yield the primary in "A" plus one clone in "B".
        /// </summary>
        private static Connection[] Materialize(Connection primary, KeeperImportRecord record, string baseGroup)
        {
            AffectCustomFields(primary, record.CustomFields);

            var groups = record.Groups.Count > 0 ? record.Groups : new List<string> { string.Empty };
            primary.Group = ComputeGroup(baseGroup, groups[0]);
            var result = new List<Connection> { primary };
            for (var i = 1; i < groups.Count; i++)
            {
                var clone = primary.Clone(false, false);
                clone.Group = ComputeGroup(baseGroup, groups[i]);
                result.Add(clone);
            }

            return result.ToArray();
        }

        private static string NormalizeUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                return "https://" + url;
            }

            return url;
        }

        /// <summary>
        /// Splits on '/' or '-' and takes the first two parts as month and year in that order,
        /// trimmed: "05 / 2027" gives ("05", "2027"). Missing input or a single part gives two
        /// empty strings.
        /// </summary>
        private static (string Month, string Year) ParseExpiration(string expiration)
        {
            if (string.IsNullOrEmpty(expiration))
            {
                return (string.Empty, string.Empty);
            }

            var parts = expiration.Split('/', '-');
            if (parts.Length < 2)
            {
                return (string.Empty, string.Empty);
            }

            return (parts[0].Trim(), parts[1].Trim());
        }
    }
}
