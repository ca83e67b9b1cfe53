/*
 * Recognizes the columns of a login CSV export from its header text. Alias tables list exact
 * lowercase header names for each field, and the Substr tables hold fragments for fuzzy matching.
 * MapNameToStandardField checks the exact tables in a fixed order and, when allowed, falls back to
 * MapNameSubstringToStandardField. GetMapping uses this with fuzzy matching on to build the base
 * class's CsvImportMapping; exact hits override earlier choices, while fuzzy hits only fill empty
 * fields. GetNewHeader renames headers in place to the standard names, and GenerateMapping builds
 * a separate CsvImportManager mapping list using exact aliases only, with optional Direct entries
 * for the remaining columns.
 */
using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Importers;

/// <summary>
/// Keeps the base defaults for separator, quote character and header, and supplies only the
/// header-to-field mapping.
/// </summary>
public class GenericLoginCsvImporter : CsvPasswordImporter
{
    /// <summary>
    /// Standard field names. MapNameToStandardField returns them, GetMapping uses them as switch
    /// labels, and they are the fallback column names when no header matches, so their values must
    /// stay distinct.
    /// </summary>
    public const string ConnectionSubTypeField = "ConnectionSubType";
    public const string ConnectionTypeNameField = "ConnectionType";
    public const string DescriptionField = "Description";
    public const string DomainField = "Domain";
    public const string GroupField = "Group";
    public const string HostField = "Host";
    public const string NameField = "Name";
    public const string PasswordField = "Password";
    public const string PortField = "Port";
    public const string SubModeField = "SubMode";
    public const string TemplateField = "Template";
    public const string UrlField = "Url";
    public const string UserNameField = "UserName";
    
    /// <summary>
    /// The exact tables are compared with lowercased header text through Contains or IndexOf, so
    /// every entry must be lowercase to ever match.
    /// </summary>
    private static readonly string[] Descriptions =
    {
        "note", "notes", "comment", "comments", "memo", "description", "free form", "freeform", "free text", "freetext",
        "free"
    };

    private static readonly string[] Domains =
    {
        "domain", "webdomain", "credentialdomain"
    };

    private static readonly string[] EntryTypes =
    {
        "entrytype", "connectiontype", "sessiontype"
    };

    private static readonly string[] EntrySubTypes =
    {
        "entrysubtype", "connectionsubtype", "sessionsubtype"
    };

    private static readonly string[] Groups =
    {
        "group", "grp", "section"
    };

    private static readonly string[] Hosts =
    {
        "host", "machine name", "machinename", "computer", "server"
    };

    /// <summary>
    /// Any of these names, such as "account" or "bank", marks the entry's display-name column.
    /// </summary>
    private static readonly string[] Names =
    {
        "title", "system", "account", "entry", "item", "itemname", "item name", "subject", "service", "servicename",
        "service name", "head", "heading", "card", "product", "provider", "bank", "seite", "name", "display name",
        "displayname"
    };

    private static readonly string[] Tags =
    {
        "tags", "keywords"
    };

    /// <summary>
    /// Broad list: "pin", "serial" and "key" all count as password columns for exact matching.
    /// </summary>
    private static readonly string[] Passwords =
    {
        "password", "pass word", "passphrase", "pass phrase", "pass", "code word", "codeword", "secret", "secret word",
        "key",
        "keyword", "key word", "keyphrase", "key phrase", "form_pw", "wppassword", "pin", "pwd", "pw", "pword",
        "serial", "serial#", "webpassword", "credentialpassword"
    };

    /// <summary>
    /// A fragment matches anywhere in the lowercased header. The order of checks in
    /// MapNameSubstringToStandardField decides conflicts: "Account Password" contains "account",
    /// which is tested before "pass", so it maps to Name.
    /// </summary>
    private static readonly string[] SubstrDescriptions = new[] { "note", "comment", "memo", "description", "free" };
    private static readonly string[] SubstrDomains = new[] { "domain" };
    private static readonly string[] SubstrGroups = new[] { "group", "grp", "section" };
    private static readonly string[] SubstrHosts = new[] { "host", "computer", "server", "machine" };
    private static readonly string[] SubstrNames = new[]
    {
        "title", "system", "account", "entry", "item", "subject", "service", "head"
    };

    private static readonly string[] SubstrPasswords = new[]
    {
        "pass", "code", "secret", "key", "pw", "pin"
    };

    private static readonly string[] SubstrUrls = new[]
    {
        "url", "link", "address", "hyper ref", "href", "web", "site"
    };

    private static readonly string[] SubstrUserNames = new[]
    {
        "user", "login", "mail"
    };

    /// <summary>
    /// Used both for URL matching and, merged with Hosts, for the host column in GenerateMapping.
    /// </summary>
    private static readonly string[] Urls =
    {
        "url", "hyper link", "hyperlink", "link", "address", "hyper ref", "href", "web", "website", "web site", "site",
        "ort"
    };

    private static readonly string[] UserNames =
    {
        "user", "user name", "username", "email", "e-mail", "userid", "user id", "login", "logon", "form_loginname",
        "wpname", "mail", "loginid", "login id", "nom", "webusername", "credentialusername"
    };

    /// <summary>
    /// Matches headers against the exact tables only, with no fuzzy step. It always returns 21
    /// mappings in a fixed order, from Description through Template, each holding either the
    /// matched header or a default name. Direct mappings for the leftover columns follow when
    /// requested.
    /// </summary>
    public static Managers.CsvImportManager.CsvImportMapping[] GenerateMapping(string[] headers,
        bool generateDirectMapping)
    {
        var mappings = new System.Collections.Generic.List<Managers.CsvImportManager.CsvImportMapping>();

        string desc = DescriptionField;
        string group = GroupField;
        string name = NameField;
        string username = "Username";
        string domain = DomainField;
        string password = PasswordField;
        string host = HostField;
        string entryType = "EntryType";
        string entrySubType = "EntrySubType";
        string tags = "Keywords";
        // The custom fields and the template are never matched against headers; they keep these
        // fixed names, which also keeps equal headers out of the Direct list.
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
        // Hosts followed by Urls; a header from either list becomes the host and cannot become the
        // user name or the password.
        var hostAndUrls = new string[Hosts.Length + Urls.Length];
        Array.Copy(Hosts, hostAndUrls, Hosts.Length);
        Array.Copy(Urls, 0, hostAndUrls, Hosts.Length, Urls.Length);
        // Blank and whitespace-only headers are ignored here.
        foreach (var header in headers.Where(x => !string.IsNullOrWhiteSpace(x)))
        {
            string strFind = header.ToLower();
            // A header matches only when it equals an alias, ignoring case. When several headers
            // match, the last one wins.
            desc = Descriptions.Contains(strFind) ? header : desc;
            group = Groups.Contains(strFind) ? header : group;
            name = Names.Contains(strFind) ? header : name;
            // A plain Name column is never taken as the user name.
            username = UserNames.Contains(strFind) && header.ToLower() != "name" &&
                       !hostAndUrls.Contains(strFind) ? header : username;
            domain = Domains.Contains(strFind) ? header : domain;
            password = Passwords.Contains(strFind) && !hostAndUrls.Contains(strFind) ? header : password;
            // Nor is it taken as the host.
            host = hostAndUrls.Contains(strFind) && header.ToLower() != "name" ? header : host;
            entryType = EntryTypes.Contains(strFind) ? header : entryType;
            entrySubType = EntrySubTypes.Contains(strFind) ? header : entrySubType;
            tags = Tags.Contains(strFind) ? header : tags;
        }

        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.Description, MappingField = desc });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.Group, MappingField = group });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.Name, MappingField = name });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.UserName, MappingField = username });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.Domain, MappingField = domain });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.Password, MappingField = password });
        // The URL property is fed from the host variable, which covers both host and URL aliases.
        // Example: headers "Server" then "URL" leave host set to "URL", the later one.
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.Url, MappingField = host });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.ConnectionType, MappingField = entryType });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.ConnectionSubType, MappingField = entrySubType });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.Tags, MappingField = tags });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField1, MappingField = customField1 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField2, MappingField = customField2 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField3, MappingField = customField3 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField4, MappingField = customField4 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField5, MappingField = customField5 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField6, MappingField = customField6 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField7, MappingField = customField7 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField8, MappingField = customField8 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField9, MappingField = customField9 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.CustomField10, MappingField = customField10 });
        mappings.Add(new Managers.CsvImportManager.CsvImportMapping
            { ImportProperty = ImportProperty.Template, MappingField = template });

        // A header becomes Direct only when it differs, case-sensitively, from every chosen or
        // default field name; a header spelled exactly "Description" is therefore never Direct,
        // even when it matched nothing.
        if (generateDirectMapping)
        {
            foreach (var defaultHeader in headers.Where(h => h != desc && h != group && h != name && h != username &&
                                                             h != domain && h != password && h != host &&
                                                             h != entryType
                                                             && h != entrySubType && h != tags &&
                                                             h != customField1 && h != customField2 &&
                                                             h != customField3 && h != customField4 &&
                                                             h != customField5
                                                             && h != customField6 && h != customField7 &&
                                                             h != customField8 && h != customField9 &&
                                                             h != customField10 && h != template))
            {
                mappings.Add(new Managers.CsvImportManager.CsvImportMapping()
                    { ImportProperty = ImportProperty.Direct, MappingField = defaultHeader });
            }
        }

        return mappings.ToArray();
    }

    /// <summary>
    /// Overwrites entries of the array passed in and returns that same array; headers that match
    /// nothing keep their text, and the fuzzy flag is discarded.
    /// </summary>
    public static string[] GetNewHeader(string[] csvHeader, bool allowFuzzy)
    {
        /*
         * This does exact matching first, then undertakes fuzzy matching.
         */
        for (var i = 0; i < csvHeader.Length; i++)
        {
            var description = MapNameToStandardField(csvHeader[i], allowFuzzy, out var isFuzzyMatch);
            if (!string.IsNullOrEmpty(description))
            {
                csvHeader[i] = description;
            }
        }

        return csvHeader;
    }

    /// <summary>
    /// Exact match on field names, then fuzzy matching when allowed.
    /// </summary>
    public static string MapNameToStandardField(string strName, bool allowFuzzy, out bool isFuzzyMatch)
    {
        // Set first so the out value is defined on every return path.
        isFuzzyMatch = false;

        if (string.IsNullOrEmpty(strName))
        {
            return string.Empty;
        }

        // The exact tables are tried in the order Groups, Names, UserNames, Passwords, Urls,
        // Descriptions, Hosts, Domains, and the first table that contains the name decides.
        var strNameLower = strName.ToLower();
        if (Array.IndexOf(Groups, strNameLower) >= 0)
        {
            return GroupField;
        }

        if (Array.IndexOf(Names, strNameLower) >= 0)
        {
            return NameField;
        }

        if (Array.IndexOf(UserNames, strNameLower) >= 0)
        {
            return UserNameField;
        }

        if (Array.IndexOf(Passwords, strNameLower) >= 0)
        {
            return PasswordField;
        }

        if (Array.IndexOf(Urls, strNameLower) >= 0)
        {
            return UrlField;
        }

        if (Array.IndexOf(Descriptions, strNameLower) >= 0)
        {
            return DescriptionField;
        }

        // GetMapping treats HostField like UrlField, so a header that maps to Host sets the URL
        // field.
        if (Array.IndexOf(Hosts, strNameLower) >= 0)
        {
            return HostField;
        }

        if (Array.IndexOf(Domains, strNameLower) >= 0)
        {
            return DomainField;
        }

        // The flag is set only when the substring pass finds a field, which tells GetMapping to
        // treat this hit as weaker than an exact one.
        if (allowFuzzy)
        {
            var fieldRes = MapNameSubstringToStandardField(strName);
            if (!string.IsNullOrEmpty(fieldRes))
            {
                isFuzzyMatch = true;
                return fieldRes;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Example header ["Site", "Web Password", "Password"]: "Site" matches Urls exactly; "Web
    /// Password" is not in Passwords, but the "pass" fragment makes it a fuzzy password match that
    /// fills the still-empty field; the exact "Password" then replaces it. Host and Url share one
    /// slot.
    /// </summary>
    protected override CsvImportMapping GetMapping(string[] csvHeader)
    {
        var groupField = string.Empty;
        var nameField = string.Empty;
        var urlField = string.Empty;
        var userNameField = string.Empty;
        var domainField = string.Empty;
        var passwordField = string.Empty;
        var descriptionField = string.Empty;

        foreach (string s in csvHeader)
        {
            var field = MapNameToStandardField(s, true, out var isFuzzyMatch);
            if (!string.IsNullOrEmpty(field))
            {
                switch (field)
                {
                    case GroupField:
                        groupField = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(groupField, s, isFuzzyMatch);
                        break;
                    case NameField:
                        nameField = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(nameField, s, isFuzzyMatch);
                        break;
                    case UrlField:
                    case HostField:
                        urlField = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(urlField, s, isFuzzyMatch);
                        break;
                    case UserNameField:
                        userNameField = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(userNameField, s, isFuzzyMatch);
                        break;
                    case DomainField:
                        domainField = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(domainField, s, isFuzzyMatch);
                        break;
                    case PasswordField:
                        passwordField = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(passwordField, s, isFuzzyMatch);
                        break;
                    case DescriptionField:
                        descriptionField = AssignHeaderIfNotFuzzyOrByFuzzyIfEmpty(descriptionField, s, isFuzzyMatch);
                        break;
                }
            }
        }

        // Fields that no column matched fall back to the standard name, so GetData looks for a
        // column literally named, for example, "Group" and yields an empty value if none exists.
        // This method never returns null.
        if (string.IsNullOrEmpty(groupField))
        {
            groupField = GroupField;
        }

        if (string.IsNullOrEmpty(nameField))
        {
            nameField = NameField;
        }

        if (string.IsNullOrEmpty(urlField))
        {
            urlField = UrlField;
        }

        if (string.IsNullOrEmpty(userNameField))
        {
            userNameField = UserNameField;
        }

        if (string.IsNullOrEmpty(domainField))
        {
            domainField = DomainField;
        }

        if (string.IsNullOrEmpty(passwordField))
        {
            passwordField = PasswordField;
        }

        if (string.IsNullOrEmpty(descriptionField))
        {
            descriptionField = DescriptionField;
        }

        // Arguments follow the seven-parameter constructor order: group, name, url, user name,
        // domain, password, description.
        return new CsvImportMapping(groupField, nameField, urlField, userNameField, domainField, passwordField,
            descriptionField);
    }

    /// <summary>
    /// When the header is found by fuzzy algorithm, give the previous value if found. If none previously found, take
    /// it.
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
    /// Inexact, fuzzy matching on field names.
    /// </summary>
    private static string MapNameSubstringToStandardField(string strName)
    {
        // Callers already reject empty names, but the null guard keeps this method usable on its
        // own.
        if (strName == null)
        {
            return string.Empty;
        }

        var strNameLower = strName.ToLower();

        foreach (var subStr in SubstrGroups)
        {
            if (strNameLower.Contains(subStr))
            {
                return GroupField;
            }
        }

        foreach (var subStr in SubstrNames)
        {
            if (strNameLower.Contains(subStr))
            {
                return NameField;
            }
        }


        foreach (var subStr in SubstrPasswords)
        {
            if (strNameLower.Contains(subStr))
            {
                return PasswordField;
            }
        }

        foreach (var subStr in SubstrUserNames)
        {
            if (strNameLower.Contains(subStr))
            {
                return UserNameField;
            }
        }

        foreach (var subStr in SubstrUrls)
        {
            if (strNameLower.Contains(subStr))
            {
                return UrlField;
            }
        }

        foreach (var subStr in SubstrDescriptions)
        {
            if (strNameLower.Contains(subStr))
            {
                return DescriptionField;
            }
        }

        foreach (var subStr in SubstrHosts)
        {
            if (strNameLower.Contains(subStr))
            {
                return HostField;
            }
        }

        foreach (var subStr in SubstrDomains)
        {
            if (strNameLower.Contains(subStr))
            {
                return DomainField;
            }
        }

        // No fragment found: the caller gets an empty string and leaves isFuzzyMatch false.
        return string.Empty;
    }
}
