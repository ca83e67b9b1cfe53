/*
 * Builds import mappings for password CSV files whose layout is not known in advance, by matching
 * each header against fixed keyword lists. GenerateMapping picks, for each import property, the
 * last header that exactly equals one of its keywords, falls back to a default column name, and
 * can turn every other header into a custom key/value mapping. MapNameToStandardField resolves one
 * header to a standard field name, trying exact keywords in a fixed order and then, if allowed,
 * substring keywords; GetNewHeader and GetMapping both build on it. GetMapping prefers exact
 * matches over substring matches and fills any unmatched field with its standard field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class GenericLoginCsvImporter: CsvPasswordImporter
    {
        /// <summary>
        /// Exact keyword lists, all lowercase: a header matches an entry only when its lowercased
        /// text equals it. GenerateMapping and MapNameToStandardField both read these lists, so a
        /// change here affects both.
        /// </summary>
        private static readonly string[] Descriptions = new[]
        {
            "note", "notes", "comment", "comments", "memo", "description", "free form", "freeform", "free text", "freetext", "free"
        };

        private static readonly string[] Domains = new[]
        {
            "domain", "webdomain", "credentialdomain"
        };

        /// <summary>
        /// Read only by GenerateMapping, as are EntryTypes and Tags; MapNameToStandardField has no
        /// result for these.
        /// </summary>
        private static readonly string[] EntrySubTypes = new[]
        {
            "entrysubtype", "connectionsubtype", "sessionsubtype"
        };

        private static readonly string[] EntryTypes = new[]
        {
            "entrytype", "connectiontype", "sessiontype"
        };

        private static readonly string[] Groups = new[]
        {
            "group", "grp", "section", "folder"
        };

        /// <summary>
        /// GenerateMapping joins this list with Urls when choosing the host column, so "website"
        /// can become the host there, while MapNameToStandardField returns Host and Url as separate
        /// results.
        /// </summary>
        private static readonly string[] Hosts = new[]
        {
            "host", "machine name", "machinename", "computer", "server"
        };

        /// <summary>
        /// A header such as "name" is in this list, and the UserNames and Hosts checks in
        /// GenerateMapping also exclude "name" explicitly.
        /// </summary>
        private static readonly string[] Names = new[]
        {
            "title", "system", "account", "entry", "item", "itemname", "item name", "subject", "service", "servicename", "service name", "head", "heading", "card", "product", "provider", "bank", "seite", "name", "display name", "displayname"
        };

        private static readonly string[] Passwords = new[]
        {
            "password", "pass word", "passphrase", "pass phrase", "pass", "code word", "codeword", "secret", "secret word", "key", "keyword", "key word", "keyphrase", "key phrase",
            "form_pw", "wppassword", "pin", "pwd", "pw", "pword", "serial", "serial#", "webpassword", "credentialpassword"
        };

        private static readonly string[] Ports = new[]
        {
            "port"
        };

        /// <summary>
        /// Substring keyword lists for fuzzy matching: a header matches when its lowercased text
        /// contains an entry anywhere, so "Server Password" hits "pass".
        /// MapNameSubstringToStandardField fixes the order in which the lists are tried.
        /// </summary>
        private static readonly string[] SubstrDescriptions = { "note", "comment", "memo", "description", "free" };
        private static readonly string[] SubstrDomains = { "domain" };
        private static readonly string[] SubstrGroups = { "group", "grp", "section" };
        private static readonly string[] SubstrHosts = { "host", "computer", "server", "machine" };
        private static readonly string[] SubstrNames = { "title", "system", "account", "entry", "item", "subject", "service", "head" };
        private static readonly string[] SubstrPasswords = { "pass", "code", "secret", "key", "pw", "pin" };
        private static readonly string[] SubstrPorts = { "port" };
        private static readonly string[] SubstrUrls = { "url", "link", "address", "hyper ref", "href", "web", "site" };
        private static readonly string[] SubstrUserNames = { "user", "login", "mail" };

        private static readonly string[] Tags = new[]
        {
            "tags", "keywords"
        };

        private static readonly string[] Urls = new[]
        {
            "url", "hyper link", "hyperlink", "link", "address", "hyper ref", "href", "web", "website", "web site", "site", "ort"
        };

        private static readonly string[] UserNames = new[]
        {
            "user", "user name", "username", "email", "e-mail", "userid", "user id", "login", "logon", "form_loginname", "wpname", "mail", "loginid", "login id", "nom",
            "webusername", "credentialusername"
        };

        /// <summary>
        /// Standard field names: MapNameToStandardField returns them, GetMapping switches on them
        /// and uses them as defaults, and GenerateMapping uses several of them as defaults.
        /// </summary>
        public const string ConnectionSubTypeField = "ConnectionSubType";
        public const string ConnectionTypeNameField = "ConnectionType";
        public const string DescriptionField = "Description";
        public const string DomainField = "Domain";
        public const string GroupField = "Group";
        public const string HostField = "Host";
        public const string NameField = "Name";
        public const string OtpSecretField = "OTPSecret";
        public const string PasswordField = "Password";
        public const string PortField = "Port";
        public const string TemplateField = "Template";
        public const string UrlField = "Url";
        public const string UserNameField = "UserName";

        public GenericLoginCsvImporter(ICsvPasswordImporterExecutionContext context): base(context)
        {            
        }
        

        /// <summary>
        /// Builds the mapping list from a header row. Returns an empty array for null headers;
        /// otherwise returns 23 mappings in a fixed order, one per import property. Each names
        /// either the last header that exactly matched that property's keywords or a default name.
        /// When generateDirectMapping is true, custom key/value mappings follow. Example:
        /// ["Title","Login","Pass","Notes","Extra"] maps name to "Title", user name to "Login",
        /// password to "Pass" and description to "Notes", and with direct mapping "Extra" becomes
        /// CustomKV.
        /// </summary>
        public static Business.CsvImportMapping[] GenerateMapping(string[] headers, bool generateDirectMapping) {

            var csvMappings = new List<Business.CsvImportMapping>();

            // Each variable starts as the column name used when no header matches, and is replaced
            // by the matching header in its original spelling.
            string desc = DescriptionField;
            string group = GroupField;
            string name = NameField;
            // Some defaults are literals that differ from the constants, e.g. "Username" here
            // versus UserNameField "UserName".
            string username = "Username";
            string domain = DomainField;
            string password = PasswordField;
            string host = HostField;
            string port = PortField;
            string entryType = "EntryType";
            string entrySubType = "EntrySubType";
            string tags = "Keywords";
            // The custom fields and the template are never compared with headers, so they always
            // keep these names.
            string customField1 = "customfield1";
            string customField2 = "customfield2";
            string customField3 = "customfield3";
            string customField4 = "customfield4";
            string customField5 = "customfield5";
            string customField6 = "customfield6";
            string customField7 = "customfield7";
            string customField8 = "customfield8";
            string customField9 = "customfield9";
            string customField10 = "customfield10";
            string template = TemplateField;
            string otpSecret = OtpSecretField;

            // Hosts first, then Urls, in one array used only for the host check below.
            var allowedHosts = new string[Hosts.Length + Urls.Length];
            System.Array.Copy(Hosts, allowedHosts, Hosts.Length);
            System.Array.Copy(Urls, 0, allowedHosts, Hosts.Length, Urls.Length);

            // Checked after allowedHosts is built but before any mapping is added, so null headers
            // give no mappings at all.
            if (headers == null) {
                return csvMappings.ToArray();
            }

            // Blank headers are skipped. Every header is tested against every list with no break,
            // so when two headers match one list the later one wins: "Notes" then "Comment" leaves
            // desc as "Comment".
            foreach (var name1 in headers.Where(x => !string.IsNullOrWhiteSpace(x))) {
                // Only this lowercased copy is compared; the stored value is name1 with its case
                // intact, which the ordinal comparison in the direct-mapping pass relies on.
                var strFind = name1.ToLower();

                // As in MapNameToStandardField, a header matches only when it equals a keyword,
                // ignoring case.
                desc = Descriptions.Contains(strFind) ? name1 : desc;
                group = Groups.Contains(strFind) ? name1 : group;
                name = Names.Contains(strFind) ? name1 : name;
                // A plain Name column is never taken as the user name.
                username = UserNames.Contains(strFind)
                    && !name1.Equals("name", StringComparison.OrdinalIgnoreCase) ? name1 : username;
                domain = Domains.Contains(strFind) ? name1 : domain;
                password = Passwords.Contains(strFind) ? name1 : password;
                // Both host and URL keywords select the host column, so a "url" header ends up as
                // the host.
                host = allowedHosts.Contains(strFind)
                    && !name1.Equals("name", StringComparison.OrdinalIgnoreCase) ? name1 : host;
                port = Ports.Contains(strFind) ? name1 : port;
                entryType = EntryTypes.Contains(strFind) ? name1 : entryType;
                entrySubType = EntrySubTypes.Contains(strFind) ? name1 : entrySubType;
                tags = Tags.Contains(strFind) ? name1 : tags;
                // No keyword list here: only a header equal to "otpsecret" in any case is taken.
                otpSecret = strFind == OtpSecretField.ToLowerInvariant() ? name1 : otpSecret;
            }

            // This order of 23 entries does not depend on the headers.
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.ConnectionName, MappingField = name });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.Group, MappingField = group });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.Description, MappingField = desc });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.Username, MappingField = username });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.Domain, MappingField = domain });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.Password, MappingField = password });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.Host, MappingField = host });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.Port, MappingField = port });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.ConnectionType, MappingField = entryType });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.ConnectionSubType, MappingField = entrySubType });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.Tags, MappingField = tags });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField1, MappingField = customField1 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField2, MappingField = customField2 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField3, MappingField = customField3 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField4, MappingField = customField4 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField5, MappingField = customField5 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField6, MappingField = customField6 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField7, MappingField = customField7 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField8, MappingField = customField8 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField9, MappingField = customField9 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.CustomField10, MappingField = customField10 });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.DataEntryTemplate, MappingField = template });
            csvMappings.Add(new Business.CsvImportMapping { ImportProperty = ImportProperty.DataEntryInformation, MappingField = otpSecret });

            if (generateDirectMapping) {
                // Holds the final value of every field, defaults included, so a header that equals
                // a default such as "customfield1" or "Template" counts as mapped even though no
                // keyword matched it.
                string[] mappedKeys = { desc, group, name, username, domain, password, host, port, entryType, entrySubType,
                        tags, customField1, customField2, customField3, customField4, customField5, customField6,
                        customField7, customField8, customField9, customField10, template, otpSecret };

                // Unlike the loop above, this pass keeps blank and null headers and compares
                // ordinally with case. So "template" in lowercase does not match the default
                // "Template" and becomes CustomKV. An unmatched header that appears twice gives
                // two CustomKV entries, while a header matched above is excluded because its exact
                // text was stored.
                foreach (var mk in headers.Where(h => !mappedKeys.Contains(h))) {
                    csvMappings.Add(new Business.CsvImportMapping {
                        ImportProperty = ImportProperty.CustomKV,
                        MappingField = mk
                    });
                }
            }

            return csvMappings.ToArray();
        }

        /// <summary>
        /// Rewrites csvHeader in place and returns the same array: each header with a standard
        /// match is replaced by that field name and others keep their text. E.g. ["Login","Foo"]
        /// becomes ["UserName","Foo"], and with allowFuzzy "Admin Password" becomes "Password".
        /// </summary>
        public static string[] GetNewHeader(string[] csvHeader, bool allowFuzzy)
        {
            for (var i = 0; i < csvHeader.Length; i++)
            {
                var mapping = MapNameToStandardField(csvHeader[i], allowFuzzy, out _);

                if (!string.IsNullOrEmpty(mapping))
                {
                    csvHeader[i] = mapping;
                }                
            }

            return csvHeader;
        }       

        /// <summary>
        /// Resolves one header to a standard field name, or returns an empty string for null, empty
        /// or unmatched input. Exact lists are tried in the order below and the first hit wins;
        /// isFuzzyMatch is true only when the result came from the substring pass. Only the nine
        /// field names tested here can come back, so tag, entry-type and OTP headers give an empty
        /// result.
        /// </summary>
        public static string MapNameToStandardField(string strName, bool allowFuzzy, out bool isFuzzyMatch) {

            isFuzzyMatch = false;

            if (string.IsNullOrEmpty(strName)) {
                return string.Empty;
            }

            // Lowercasing makes every check case-insensitive; strName itself is not changed.
            var strLower = strName.ToLower();

            if (Array.IndexOf(Groups, strLower) >= 0) {
                return GenericLoginCsvImporter.GroupField;
            }

            if (Array.IndexOf(Names, strLower) >= 0) {
                return GenericLoginCsvImporter.NameField;
            }

            if (Array.IndexOf(UserNames, strLower) >= 0) {
                return GenericLoginCsvImporter.UserNameField;
            }

            if (Array.IndexOf(Passwords, strLower) >= 0) {
                return GenericLoginCsvImporter.PasswordField;
            }

            if (Array.IndexOf(Urls, strLower) >= 0) {
                return GenericLoginCsvImporter.UrlField;
            }

            if (Array.IndexOf(Descriptions, strLower) >= 0) {
                return GenericLoginCsvImporter.DescriptionField;
            }

            if (Array.IndexOf(Hosts, strLower) >= 0) {
                return GenericLoginCsvImporter.HostField;
            }

            if (Array.IndexOf(Ports, strLower) >= 0) {
                return GenericLoginCsvImporter.PortField;
            }

            if (Array.IndexOf(Domains, strLower) >= 0) {
                return GenericLoginCsvImporter.DomainField;
            }

            // Reached only after all exact lists miss, so an exact keyword always beats a
            // substring one. E.g. "Site Address" matches no exact entry, falls through to the
            // substring pass, and comes back as Url through "address".
            if (allowFuzzy) {
                // Try fuzzy matching
                var fuzzyMatch = MapNameSubstringToStandardField(strName);
                if (!string.IsNullOrEmpty(fuzzyMatch)) {
                    isFuzzyMatch = true;
                    return fuzzyMatch;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Chooses one header per field with fuzzy matching enabled: an exact match replaces
        /// whatever was chosen before, and a substring match is taken only while the field is still
        /// empty. For both ["Admin Password","Password"] and ["Password","Admin Password"] the
        /// password column is "Password"; for ["Admin Password","Old Password"] it stays "Admin
        /// Password". Host results have no case in the switch, so no host column is picked.
        /// </summary>
        protected override CsvImportMapping GetMapping(string[] csvHeader)
        {
            var mappingGroup = string.Empty;
            var mappingName = string.Empty;
            var mappingUrl = string.Empty;
            var mappingUserName = string.Empty;
            var mappingDomain = string.Empty;
            var mappingPassword = string.Empty;
            var mappingDesc = string.Empty;
            var mappingPort = string.Empty;

            if (csvHeader != null) {
                foreach (var strIdentifiedHeader in csvHeader) {                    
                    // Null or empty header cells come back as an empty field and are skipped
                    // below.
                    var strField = MapNameToStandardField(strIdentifiedHeader, true, out var isFuzzyMatch);

                    if (!string.IsNullOrEmpty(strField)) {
                        switch (strField) {
                            case GenericLoginCsvImporter.GroupField:
                                mappingGroup = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(mappingGroup, strIdentifiedHeader, isFuzzyMatch);
                                break;
                            case GenericLoginCsvImporter.NameField:
                                mappingName = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(mappingName, strIdentifiedHeader, isFuzzyMatch);
                                break;
                            case GenericLoginCsvImporter.UrlField:
                                mappingUrl = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(mappingUrl, strIdentifiedHeader, isFuzzyMatch);
                                break;
                            case GenericLoginCsvImporter.UserNameField:
                                mappingUserName = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(mappingUserName, strIdentifiedHeader, isFuzzyMatch);
                                break;
                            case GenericLoginCsvImporter.DomainField:
                                mappingDomain = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(mappingDomain, strIdentifiedHeader, isFuzzyMatch);
                                break;
                            case GenericLoginCsvImporter.PasswordField:
                                mappingPassword = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(mappingPassword, strIdentifiedHeader, isFuzzyMatch);
                                break;
                            case GenericLoginCsvImporter.DescriptionField:
                                mappingDesc = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(mappingDesc, strIdentifiedHeader, isFuzzyMatch);
                                break;
                            case GenericLoginCsvImporter.PortField:
                                mappingPort = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(mappingPort, strIdentifiedHeader, isFuzzyMatch);
                                break;
                        }
                    }
                }
            }

            // Create defaults if no match is found
            if (string.IsNullOrEmpty(mappingGroup))
            {
                mappingGroup = GenericLoginCsvImporter.GroupField;
            }

            if (string.IsNullOrEmpty(mappingName))
            {
                mappingName = GenericLoginCsvImporter.NameField;
            }

            if (string.IsNullOrEmpty(mappingUrl))
            {
                mappingUrl = GenericLoginCsvImporter.UrlField;
            }

            if (string.IsNullOrEmpty(mappingUserName))
            {
                mappingUserName = GenericLoginCsvImporter.UserNameField;
            }

            if (string.IsNullOrEmpty(mappingDomain))
            {
                mappingDomain = GenericLoginCsvImporter.DomainField;
            }

            if (string.IsNullOrEmpty(mappingPassword))
            {
                mappingPassword = GenericLoginCsvImporter.PasswordField;
            }

            if (string.IsNullOrEmpty(mappingDesc))
            {
                mappingDesc = GenericLoginCsvImporter.DescriptionField;
            }

            if (string.IsNullOrEmpty(mappingPort))
            {
                mappingPort = GenericLoginCsvImporter.PortField;
            }

            // A field left empty falls back to its standard name, so a file without a port column
            // maps port to "Port". The eight values are passed in the order group, name, url, user
            // name, domain, password, description, port.
            return new CsvImportMapping(mappingGroup, mappingName, mappingUrl, mappingUserName, mappingDomain, 
                    mappingPassword, mappingDesc, mappingPort);
        }

        /// <summary>
        /// Returns header when the match was exact. For a fuzzy match it returns header only if
        /// groupField is empty, and otherwise keeps groupField. GetMapping passes in, as
        /// groupField, the current value of whichever field it is filling.
        /// </summary>
        private static string AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(string groupField, string header, bool isFuzzyMatch)
        {
            if (!isFuzzyMatch)
            {
                return header;
            }

            if (string.IsNullOrEmpty(groupField))
            {
                return header;
            }

            return groupField;
        }

        /// <summary>
        /// Returns the first field whose substring list has an entry contained in the lowercased
        /// header, or empty if none. The lists are tried in this order: groups, names, passwords,
        /// user names, URLs, descriptions, hosts, domains, ports. The order settles overlaps: "User
        /// Account" yields Name through "account" before "user" is tested, and "Web Login" yields
        /// UserName before "web" is tested.
        /// </summary>
        private static string MapNameSubstringToStandardField(string strName) {
            if (strName == null) {
                return string.Empty;
            }

            var strLower = strName.ToLower();

            foreach (var substr in SubstrGroups) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.GroupField;
                }
            }

            foreach (var substr in SubstrNames) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.NameField;
                }
            }

            foreach (var substr in SubstrPasswords) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.PasswordField;
                }
            }

            foreach (var substr in SubstrUserNames) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.UserNameField;
                }
            }

            foreach (var substr in SubstrUrls) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.UrlField;
                }
            }

            foreach (var substr in SubstrDescriptions) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.DescriptionField;
                }
            }

            foreach (var substr in SubstrHosts) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.HostField;
                }
            }

            foreach (var substr in SubstrDomains) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.DomainField;
                }
            }

            foreach (var substr in SubstrPorts) {
                if (strLower.Contains(substr)) {
                    return GenericLoginCsvImporter.PortField;
                }
            }

            return string.Empty;
        }
    }
}
