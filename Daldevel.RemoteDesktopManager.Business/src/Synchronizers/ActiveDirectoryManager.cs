using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

/// <summary>
/// Active Directory helper over <see cref="DirectoryEntry"/> / <see cref="DirectorySearcher"/>. Relies on the host via
/// <see cref="IActiveDirectoryManagerExecutionContext"/> for error display, logging, online checks
/// and SSL validation.
/// </summary>
public class ActiveDirectoryManager
{
    /// <summary>Bit for disabled accounts in <c>userAccountControl</c>.</summary>
    private const uint ACCOUNT_DISABLED = 2;

    /// <summary>HRESULT when DS reports bad administrator credentials on the LDAP bind path used by this helper.</summary>
    private const int ADMIN_LOGIN_INCORRECT = unchecked((int)0x8007052E);

    /// <summary>
    /// Host callbacks set once by the constructor and used by every instance method for messages,
    /// silent logging and debug-level checks; nothing here checks it for null.
    /// </summary>
    private readonly IActiveDirectoryManagerExecutionContext context;

    /// <summary>Substring in LDAP error tail used to detect password-policy failures during SetPassword.</summary>
    private const string PASSWORD_POLICY = "0x800708C5";

    /// <summary>Creates a manager bound to an execution context supplied by the application process.</summary>
    /// <param name="context">Host callbacks (UI, logging, SSL hooks).</param>
    public ActiveDirectoryManager(IActiveDirectoryManagerExecutionContext context)
    {
        // Stored as given; no null check is made here.
        this.context = context;
    }

    /// <summary>
    /// Only OneLevel maps to OneLevel; every other value of the enum becomes Subtree, so a
    /// whole-subtree search is the fallback.
    /// </summary>
    public static SearchScope ActiveDirectorySearchScopeToSearchScope(ActiveDirectorySearchScope activeDirectorySearchScope)
    {
        return activeDirectorySearchScope == ActiveDirectorySearchScope.OneLevel ? SearchScope.OneLevel : SearchScope.Subtree;
    }

    /// <returns>Combined <c>HighPart</c> / <c>LowPart</c> value, or <see langword="null"/> on failure.</returns>
    public static long? ConvertADSLargeIntegerToLong(object? adsLargeInteger)
    {
        // A missing attribute value gives null rather than zero, so callers can tell "absent" from
        // a stored 0.
        if (adsLargeInteger == null)
        {
            return null;
        }

        // Any failure to read or cast the two parts also yields null, so this method never throws.
        try
        {
            // The parts are read by late-bound reflection with GetProperty, so any object exposing
            // int HighPart and LowPart properties works; a missing property or a non-int value
            // throws and lands in the catch.
            var highPart = (int)adsLargeInteger.GetType().InvokeMember("HighPart", System.Reflection.BindingFlags.GetProperty, null, adsLargeInteger, null)!;
            var lowPart = (int)adsLargeInteger.GetType().InvokeMember("LowPart", System.Reflection.BindingFlags.GetProperty, null, adsLargeInteger, null)!;

            // The high word is shifted by 2^32 and the low word is cast to uint so its sign bit is
            // not subtracted; for example HighPart 1 and LowPart -1 give 4294967296 + 4294967295 =
            // 8589934591, and HighPart -1 with LowPart -1 gives -1.
            return highPart * 4294967296L + (uint)lowPart;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>Builds an LDAP filter for computer objects (LDAP-Query may override).</summary>
    public static string CreateComputersFilter(ActiveDirectoryFilter? activeDirectoryFilter)
    {
        // In LdapQuery mode the caller's OtherFilter is returned verbatim, with no object-class
        // restriction and no wrapping.
        if (activeDirectoryFilter is { FilterMode: ActiveDirectoryFilterMode.LdapQuery })
        {
            return activeDirectoryFilter.OtherFilter!;
        }

        // The base clause is closed; it only becomes an AND expression when a server restriction
        // or an extra filter is added.
        var stringBuilder = new StringBuilder("(objectClass=Computer)");

        // Only direct callers reach this; GetDomainComputers replaces a null filter with a default
        // ActiveDirectoryFilter first.
        if (activeDirectoryFilter == null)
        {
            return stringBuilder.ToString();
        }

        if (activeDirectoryFilter.ComputerType == ActiveDirectoryComputerType.Server)
        {
            // Index 1 of "(objectClass=Computer)" is 'o', so the "(&" prefix is always inserted
            // here; the check keeps the prefix from being doubled.
            if (stringBuilder[1] != '&')
            {
                stringBuilder.Insert(0, "(&");
            }

            // The AND group is left open here; CreateOtherFilter closes it because the text then
            // contains "(&", giving "(&(objectClass=Computer)(operatingSystem=*server*))" when no
            // extra filter is set.
            stringBuilder.Append("(operatingSystem=*server*)");
        }

        return CreateOtherFilter(activeDirectoryFilter, stringBuilder);
    }

    /// <summary>Builds an LDAP filter for groups or container-style listings.</summary>
    public static string CreateGroupsFilter(ActiveDirectoryFilter? activeDirectoryFilter, bool isContainerSearch)
    {
        // Same LdapQuery short-circuit as the other Create*Filter methods, so raw queries skip the
        // group or container clause.
        if (activeDirectoryFilter is { FilterMode: ActiveDirectoryFilterMode.LdapQuery })
        {
            return activeDirectoryFilter.OtherFilter!;
        }

        // The container form is an OR clause, so index 1 is '|' and an extra filter later wraps it
        // as "(&(|...)(extra))".
        var stringBuilder = isContainerSearch
            ? new StringBuilder("(|(objectClass=organizationalUnit)(objectClass=group)(objectClass=Container))")
            : new StringBuilder("(objectClass=Group)");

        // With no filter object the base clause is returned as is, already balanced.
        if (activeDirectoryFilter == null)
        {
            return stringBuilder.ToString();
        }

        // The builder may be open or closed on entry; CreateOtherFilter adds a closing parenthesis
        // only when the text contains "(&".
        return CreateOtherFilter(activeDirectoryFilter, stringBuilder);
    }

    /// <summary>Combines <paramref name="builder"/> from <see cref="CreateGroupsFilter"/> / <see cref="CreateComputersFilter"/>.</summary>
    public static string CreateOtherFilter(ActiveDirectoryFilter? activeDirectoryFilter, StringBuilder? builder)
    {
        // Repeated here because this method is public and may be called directly with an LdapQuery
        // filter.
        if (activeDirectoryFilter is { FilterMode: ActiveDirectoryFilterMode.LdapQuery })
        {
            return activeDirectoryFilter.OtherFilter!;
        }

        // A null builder starts empty, so the result is just the extra filter, or an empty string
        // when there is none.
        builder ??= new StringBuilder();

        // Returns the builder unchanged, so an open "(&" from CreateUsersFilter would stay
        // unclosed on this path; CreateUsersFilter closes it itself before reaching here.
        if (activeDirectoryFilter == null)
        {
            return builder.ToString();
        }

        // An empty or whitespace OtherFilter adds nothing, but the "(&" closing step below still
        // runs.
        if (!string.IsNullOrWhiteSpace(activeDirectoryFilter.OtherFilter))
        {
            // When the builder does not already start with "(&" it is turned into an AND group,
            // e.g. "(objectClass=Group)" becomes "(&(objectClass=Group)"; an empty builder gets no
            // prefix.
            if (builder.Length > 0 && builder[1] != '&')
            {
                builder.Insert(0, "(&");
            }

            // Trim()[0] has a character to read, because IsNullOrWhiteSpace above rejects an
            // all-whitespace OtherFilter.
            if (activeDirectoryFilter.OtherFilter!.Trim()[0] == '(')
            {
                // A filter already in parentheses is appended after trimming, e.g. " (cn=srv*) "
                // becomes "(cn=srv*)".
                builder.Append(activeDirectoryFilter.OtherFilter.Trim());
            }
            else
            {
                // A bare expression is wrapped, e.g. "cn=srv*" becomes "(cn=srv*)".
                builder.Append("(" + activeDirectoryFilter.OtherFilter.Trim() + ")");
            }
        }

        // Closes the AND group opened by this method, by CreateComputersFilter or by
        // CreateUsersFilter; e.g. users plus "cn=a*" ends as
        // "(&(objectClass=user)(objectCategory=person)(cn=a*))".
        if (builder.ToString().Contains("(&"))
        {
            builder.Append(')');
        }

        return builder.ToString();
    }

    /// <summary>Builds an LDAP filter for print queue objects.</summary>
    public static string CreatePrintersFilter(ActiveDirectoryFilter? activeDirectoryFilter)
    {
        // Raw LDAP queries bypass the printQueue restriction entirely.
        if (activeDirectoryFilter is { FilterMode: ActiveDirectoryFilterMode.LdapQuery })
        {
            return activeDirectoryFilter.OtherFilter!;
        }

        // A closed base clause; CreateOtherFilter wraps it in "(&" only when an extra filter is
        // present.
        var stringBuilder = new StringBuilder("(objectClass=printQueue)");

        if (activeDirectoryFilter == null)
        {
            return stringBuilder.ToString();
        }

        // For example OtherFilter "location=B*" gives "(&(objectClass=printQueue)(location=B*))".
        return CreateOtherFilter(activeDirectoryFilter, stringBuilder);
    }

    /// <summary>Builds an LDAP filter for user accounts (person category).</summary>
    public static string CreateUsersFilter(ActiveDirectoryFilter? activeDirectoryFilter)
    {
        // Raw LDAP queries bypass the user and person restriction entirely.
        if (activeDirectoryFilter is { FilterMode: ActiveDirectoryFilterMode.LdapQuery })
        {
            return activeDirectoryFilter.OtherFilter!;
        }

        // Deliberately left open: the closing parenthesis is appended either just below or by
        // CreateOtherFilter, which sees the "(&" and closes it after any extra clause.
        var stringBuilder = new StringBuilder("(&(objectClass=user)(objectCategory=person)");

        if (activeDirectoryFilter == null)
        {
            // Closes the AND group, giving "(&(objectClass=user)(objectCategory=person))".
            stringBuilder.Append(')');
            return stringBuilder.ToString();
        }

        // CreateOtherFilter does not insert another "(&" because index 1 is already '&'.
        return CreateOtherFilter(activeDirectoryFilter, stringBuilder);
    }

    /// <summary>Converts a domain machine name to an <c>LDAP://</c> path. <paramref name="ldapsPort"/> ≤ 0 implies standard LDAPS 636.</summary>
    public static string DomainMachineToLdapDomain(string domainMachine, bool isLDAPS, int ldapsPort, string organizationalUnitContainerDn = "")
    {
        // An empty machine name yields an empty path, which the Get* search methods treat as
        // "nothing to search".
        if (string.IsNullOrEmpty(domainMachine))
        {
            return string.Empty;
        }

        // Only the LDAP scheme is produced; the LDAPS choice is expressed by the port alone.
        var ldapDomain = "LDAP://" + domainMachine;

        if (isLDAPS)
        {
            ldapDomain = ldapsPort > 0 ? ldapDomain + ":" + ldapsPort : ldapDomain + ":636";
        }

        if (!string.IsNullOrEmpty(organizationalUnitContainerDn))
        {
            ldapDomain += "/" + organizationalUnitContainerDn;
        }

        return ldapDomain;
    }

    /// <summary>Root naming context via <c>RootDSE</c>.</summary>
    public static string GetDomainComponent()
    {
        using DirectoryEntry myLdapConnection = new DirectoryEntry("LDAP://RootDSE");
        // RootDSE is bound with the process's own credentials and default server; a missing
        // defaultNamingContext gives an empty string.
        return myLdapConnection.Properties["defaultNamingContext"].Value?.ToString() ?? string.Empty;
    }

    /// <summary>Organizational unit DN completed with the default naming context when it lacks domain components.</summary>
    public static string GetMyDomainOrganizationalUnitDN(string organizationalUnit)
    {
        // An empty OU yields an empty DN, so the domain root is searched by the path builders.
        if (string.IsNullOrEmpty(organizationalUnit))
        {
            return string.Empty;
        }

        // Any "DC=" part, in any letter case, is taken as a complete DN and left untouched.
        if (organizationalUnit.Contains("DC=", StringComparison.OrdinalIgnoreCase))
        {
            return organizationalUnit;
        }

        // For example "OU=Servers" becomes "OU=Servers,DC=corp,DC=local"; if the naming context
        // cannot be read the result ends in a trailing comma.
        return organizationalUnit + "," + GetDomainComponent();
    }

    /// <summary>Best-effort read of <c>msDS-User-Account-Control-Computed</c> LOCKOUT bit.</summary>
    public static bool IsLocked(DirectoryEntry directoryEntry)
    {
        // A null entry is reported as not locked rather than throwing.
        if (directoryEntry == null)
        {
            return false;
        }

        try
        {
            // A constructed attribute like this one is only returned when requested by name, hence
            // the RefreshCache call for exactly this property before reading it.
            const string propertyName = "msDS-User-Account-Control-Computed";
            directoryEntry.RefreshCache(new[] { propertyName });
            var prop = directoryEntry.Properties[propertyName];
            // Bit 16 is tested; the value must be boxed as int, so any other type reads as not
            // locked.
            if (prop.Value is int number && (number & 16) == 16)
            {
                return true;
            }

            return false;
        }
        catch
        {
            // Any read or bind failure reads as not locked, so an unreachable server never reports
            // a lockout.
            return false;
        }
    }

    /// <summary>Strips <c>DOMAIN\\</c> or <c>user@domain</c> prefixes/suffixes while preserving bare login names.</summary>
    public static string TrimDomain(string userName)
    {
        // Null and empty input are returned unchanged.
        if (string.IsNullOrEmpty(userName))
        {
            return userName;
        }

        char[] antislash = { '\\', '@' };

        // Names with neither separator, such as "alice", are returned untouched.
        var index = userName.IndexOfAny(antislash);
        if (index < 0)
        {
            return userName;
        }

        // The backslash form is checked first, so "DOM\alice@x" gives "alice@x"; "DOM\alice" gives
        // "alice".
        index = userName.IndexOf('\\');
        if (index > -1)
        {
            return userName.Substring(index + 1);
        }

        index = userName.IndexOf('@');

        if (index > -1)
        {
            return userName.Substring(0, index);
        }

        return userName;
    }

    /// <summary>
    /// Missing user, path or credential returns false without showing any message.
    /// </summary>
    public bool ChangePasswordAtNextLogonStatus(string usernameToForce, bool mustChangePassword, string ldapDomain, bool isLDAPS, ActiveDirectoryCredential credential)
    {
        if (string.IsNullOrEmpty(usernameToForce) || string.IsNullOrEmpty(ldapDomain) || credential == null)
        {
            return false;
        }

        // Forwards the credential's SecureString; the private overload locates the user and writes
        // pwdLastSet.
        return ChangePasswordAtNextLogonStatus(usernameToForce, mustChangePassword, ldapDomain, isLDAPS, credential.LoginName, credential.Password);
    }

    /// <summary>Deletes an AD object subtree using its <see cref="ActiveDirectoryObject.Entry"/>.</summary>
    public bool DeleteObject(ActiveDirectoryObject obj)
    {
        // A null object returns false; obj.Entry itself is used as given.
        if (obj == null)
        {
            return false;
        }

        try
        {
            // DeleteTree removes the entry together with all of its child objects in one
            // operation.
            obj.Entry.DeleteTree();
            return true;
        }
        catch (DirectoryServicesCOMException comEx)
        {
            // Bad administrator credentials are shown with a dedicated message and are not logged.
            if (comEx.ErrorCode == ADMIN_LOGIN_INCORRECT)
            {
                context.ShowErrorMessage(Properties.MsgResources.TheUsernameOrPasswordOfTheAdministratorIsIncorrect);

                return false;
            }

            // Other directory errors are shown and logged; exceptions of any other type are not
            // caught here and reach the caller.
            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }

        return false;
    }

    public bool DisableUser(string usernameToDisable, string ldapDomain, bool isLDAPS, ActiveDirectoryCredential credential)
    {
        if (string.IsNullOrEmpty(usernameToDisable) || string.IsNullOrEmpty(ldapDomain) || credential == null)
        {
            return false;
        }

        return DisableUser(usernameToDisable, ldapDomain, isLDAPS, credential.LoginName, credential.Password);
    }

    public bool EnableUser(string usernameToEnable, string ldapDomain, bool isLDAPS, ActiveDirectoryCredential credential)
    {
        if (string.IsNullOrEmpty(usernameToEnable) || string.IsNullOrEmpty(ldapDomain) || credential == null)
        {
            return false;
        }

        return EnableUser(usernameToEnable, ldapDomain, isLDAPS, credential.LoginName, credential.Password);
    }

    /// <summary>
    /// Returns an empty string for a null connection or any connection that is not an Active
    /// Directory console.
    /// </summary>
    public string GetADConsoleLDAPHost(Connection? connection)
    {
        if (connection == null || connection.ConnectionType != ConnectionType.ActiveDirectoryConsole)
        {
            return string.Empty;
        }

        // MyDomain returns Host as stored, without adding a scheme or port; MachineDomain builds a
        // path from Host; Auto locates a controller, showing errors because silent is false, and
        // completes the OU with the default naming context.
        return connection.ActiveDirectoryConsole.DomainControllerSelection switch
        {
            ActiveDirectoryDomainType.MachineDomain => DomainMachineToLdapDomain(connection.ActiveDirectoryConsole.Host, connection.ActiveDirectoryConsole.IsLDAPS, connection.ActiveDirectoryConsole.LDAPSCustomPort, connection.ActiveDirectoryConsole.OrganisationalUnit),
            ActiveDirectoryDomainType.MyDomain => connection.ActiveDirectoryConsole.Host,
            ActiveDirectoryDomainType.Auto => DomainMachineToLdapDomain(GetMyDomainController(false), connection.ActiveDirectoryConsole.IsLDAPS, connection.ActiveDirectoryConsole.LDAPSCustomPort,
                GetMyDomainOrganizationalUnitDN(connection.ActiveDirectoryConsole.OrganisationalUnit)),
            _ => string.Empty
        };
    }

    /// <summary>Computer objects under <paramref name="ldapDomain"/>.</summary>
    public (ActiveDirectoryComputer[], bool) GetDomainComputers(string ldapDomain, ActiveDirectoryFilter? activeDirectoryFilter = null, SearchScope searchScope = SearchScope.Subtree, bool resolveIPAddress = false, string adminUsername = "", SecureString? adminPassword = null, AuthenticationTypes authenticationTypes = AuthenticationTypes.Secure, string descriptionAttributeOverride = "")
    {
        // An empty path counts as success with no results, unlike a bind failure, which reports
        // false.
        if (string.IsNullOrEmpty(ldapDomain))
        {
            return (Array.Empty<ActiveDirectoryComputer>(), true);
        }

        // A default filter object is used, so the filter text depends on that object's default
        // mode and fields.
        activeDirectoryFilter ??= new ActiveDirectoryFilter();

        var listComputer = new List<ActiveDirectoryComputer>();

        var filter = CreateComputersFilter(activeDirectoryFilter);

        // Debug logging records the user name but not the password.
        if (context.IsDebugLevel(DebugLevel.Connection))
        {
            context.LogDebug($"GetDomainComputers: ldapDomain = {ldapDomain}");
            context.LogDebug($"GetDomainComputers: username = {adminUsername}");
            context.LogDebug($"GetDomainComputers: filter = {filter}");
            context.LogDebug($"GetDomainComputers: search scope = {searchScope}");
            context.LogDebug($"GetDomainComputers: authentication type = {authenticationTypes}");
        }

        // CreateSearcher performs the bind; it reports false only when binding throws.
        var (ds, result) = CreateSearcher(ldapDomain, adminUsername, adminPassword, authenticationTypes);

        if (!result)
        {
            // A failed bind is returned as failure with an empty array so callers can tell it from
            // an empty domain.
            return ([], false);
        }

        // Disposing the searcher also disposes the root entry through the Disposed handler set in
        // CreateSearcher.
        using (ds)
        {
            // The private overload sets filter, paging and scope on this searcher and wraps each
            // hit as an ActiveDirectoryComputer.
            var (computers, computerResult) = GetDomainComputers(ds!, filter, searchScope, resolveIPAddress, descriptionAttributeOverride);

            if (!computerResult)
            {
                // Search errors were already shown or logged inside the private overload.
                return ([], false);
            }

            listComputer.AddRange(computers);

            if (context.IsDebugLevel(DebugLevel.Connection))
            {
                context.LogDebug($"GetDomainComputers: {listComputer.Count} computers found");
            }

            return (listComputer.ToArray(), true);
        }
    }

    /// <summary>Group or OU objects matching the optional object filter.</summary>
    public (ActiveDirectoryGroup[], bool) GetDomainGroups(string domainMachine, ActiveDirectoryFilter? activeDirectoryFilter = null, SearchScope searchScope = SearchScope.Subtree, string adminUsername = "", SecureString? adminPassword = null,
        AuthenticationTypes authenticationTypes = AuthenticationTypes.Secure, bool isContainerSearch = false, string descriptionAttributeOverride = "")
    {
        // An empty path counts as success with no results.
        if (string.IsNullOrEmpty(domainMachine))
        {
            return ([], true);
        }

        activeDirectoryFilter ??= new ActiveDirectoryFilter();

        // isContainerSearch switches the base clause from groups only to OUs, groups and
        // containers.
        var filter = CreateGroupsFilter(activeDirectoryFilter, isContainerSearch);

        if (context.IsDebugLevel(DebugLevel.Connection))
        {
            context.LogDebug($"GetDomainGroups: ldapDomain = {domainMachine}");
            context.LogDebug($"GetDomainGroups: username = {adminUsername}");
            context.LogDebug($"GetDomainGroups: filter = {filter}");
            context.LogDebug($"GetDomainGroups: search scope = {searchScope}");
            context.LogDebug($"GetDomainGroups: authentication Type = {authenticationTypes}");
        }

        var listGroup = new List<ActiveDirectoryGroup>();

        try
        {
            // domainMachine is used directly as the LDAP path of the search root.
            var (ds, result) = CreateSearcher(domainMachine, adminUsername, adminPassword, authenticationTypes);

            if (!result)
            {
                return ([], false);
            }

            using (ds)
            {
                // A true result comes with a searcher, so this check only guards against null.
                if (ds == null)
                {
                    return ([], true);
                }
                
                ds.Filter = filter;
                // A non-zero PageSize turns on paged search, so result sets beyond the server's
                // per-query limit are still fetched in pages of up to 10,000.
                ds.PageSize = 10_000;
                // Results are not kept in the searcher's cache, since each result is read once in
                // order.
                ds.CacheResults = false;
                ds.SearchScope = searchScope;
                ds.Asynchronous = true;

                using (var sresult = ds.FindAll())
                {
                    if (context.IsDebugLevel(DebugLevel.Connection))
                    {
                        context.LogDebug($"GetDomainGroups: DirectorySearcher result = {sresult.Count}");
                    }

                    for (var i = 0; i < sresult.Count; i++)
                    {
                        // Each hit is bound to its own DirectoryEntry; unlike GetDomainObjects,
                        // one failing item here aborts the whole search.
                        var node = sresult[i].Path.Split(',');
                        var directoryEntry = sresult[i].GetDirectoryEntry();
                        if (node.Length == 0)
                        {
                            continue;
                        }
                        
                        // The description override is passed to each group wrapper, together with
                        // the host's error logger.
                        var newOne = new ActiveDirectoryGroup(directoryEntry, descriptionAttributeOverride, context.LogError);
                        listGroup.Add(newOne);
                    }
                }
            }
        }
        catch (COMException comEx)
        {
            // COM errors, including DirectoryServicesCOMException, are shown and logged and
            // reported as failure with an empty array.
            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
            return ([], false);
        }
        catch (Exception ex)
        {
            // Other exceptions are logged silently and also reported as failure.
            context.LogSilentError(ex);
            return ([], false);
        }

        if (context.IsDebugLevel(DebugLevel.Connection))
        {
            context.LogDebug($"GetDomainGroups: {listGroup.Count} groups found");
        }

        return (listGroup.ToArray(), true);
    }

    /// <summary>Mixed objects (computer, user, group, printer) from one LDAP sweep.</summary>
    public ActiveDirectoryObject[] GetDomainObjects(string ldapDomain, string filter, DirectoryEntry? searchRoot, string? sortName = null, SortDirection sortDirection = SortDirection.Ascending, int sizeLimit = 10_000, SearchScope searchScope = SearchScope.Subtree,
        string[]? attributes = null, string adminUsername = "", SecureString? adminPassword = null, AuthenticationTypes authenticationTypes = AuthenticationTypes.Secure)
    {
        // An empty path returns an empty array; this method has no success flag, so failure and
        // "no results" look alike.
        if (string.IsNullOrEmpty(ldapDomain))
        {
            return Array.Empty<ActiveDirectoryObject>();
        }

        var listObject = new List<ActiveDirectoryObject>();

        try
        {
            // The bind flag is discarded; a failed bind gives a null searcher and an empty array.
            using var ds = CreateSearcher(ldapDomain, adminUsername, adminPassword, authenticationTypes).Searcher;
            if (ds == null)
            {
                return Array.Empty<ActiveDirectoryObject>();
            }

            // A caller-supplied root replaces the bound one; it is not disposed here, while the
            // entry bound by CreateSearcher is still released with the searcher.
            if (searchRoot != null)
            {
                ds.SearchRoot = searchRoot;
            }
            
            // The filter is used verbatim; no Create*Filter method is applied.
            ds.Filter = filter;
            // SizeLimit rather than PageSize caps the total number of returned objects, 10,000 by
            // default.
            ds.SizeLimit = sizeLimit;
            ds.CacheResults = false;
            ds.SearchScope = searchScope;
            ds.Asynchronous = true;

            if (attributes != null)
            {
                // Limits the attributes returned in search results to the given names.
                foreach (var attr in attributes)
                {
                    ds.PropertiesToLoad.Add(attr);
                }
            }

            if (sortName != null)
            {
                // A server-side sort is requested only when a property name is given.
                ds.Sort = new SortOption
                {
                    PropertyName = sortName,
                    Direction = sortDirection
                };
            }

            using var sresult = ds.FindAll();
            if (context.IsDebugLevel(DebugLevel.Connection))
            {
                context.LogDebug($"GetDomainObjects: DirectorySearcher result = {sresult.Count}");
            }

            // Each hit is handled in its own try, so one unreadable entry is logged and skipped
            // while the rest are still returned.
            for (var i = 0; i < sresult.Count; i++)
            {
                try
                {
                    var node = sresult[i].Path.Split(',');
                    var directoryEntry = sresult[i].GetDirectoryEntry();
                    if (node.Length == 0)
                    {
                        continue;
                    }

                    // The schema class is compared exactly and case-sensitively; unmatched classes
                    // become a plain ActiveDirectoryObject.
                    if (directoryEntry.SchemaClassName == "computer")
                    {
                        // Computers here get neither a description override nor IP resolution.
                        listObject.Add(new ActiveDirectoryComputer(context.LogError, directoryEntry));
                    }
                    else if (directoryEntry.SchemaClassName == "user")
                    {
                        // Users get IsLocked and ConvertADSLargeIntegerToLong as delegates for
                        // reading lockout state and large-integer attributes.
                        listObject.Add(new ActiveDirectoryUser(directoryEntry, IsLocked, ConvertADSLargeIntegerToLong, context.LogError));
                    }
                    else if (directoryEntry.SchemaClassName == "group")
                    {
                        listObject.Add(new ActiveDirectoryGroup(directoryEntry, string.Empty, context.LogError));
                    }
                    else if (directoryEntry.SchemaClassName == "printQueue")
                    {
                        listObject.Add(new ActiveDirectoryPrinter(directoryEntry, context.LogError));
                    }
                    else
                    {
                        listObject.Add(new ActiveDirectoryObject(directoryEntry, context.LogError));
                    }
                }
                catch (Exception ex)
                {
                    context.LogSilentError(ex);
                }
            }
        }
        catch (COMException comEx)
        {
            // A search-level COM error is shown and logged; whatever objects were collected before
            // it are still returned.
            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }
        catch (Exception ex)
        {
            context.LogSilentError(ex);
        }

        if (context.IsDebugLevel(DebugLevel.Connection))
        {
            context.LogDebug($"GetDomainObjects: {listObject.Count} objects found");
        }

        return listObject.ToArray();
    }

    public ActiveDirectoryPrinter[] GetDomainPrinters(string ldapDomain, ActiveDirectoryFilter? activeDirectoryFilter = null, SearchScope searchScope = SearchScope.Subtree, string adminUsername = "", SecureString? adminPassword = null,
        AuthenticationTypes authenticationTypes = AuthenticationTypes.Secure)
    {
        // An empty path returns an empty array; no failure flag exists for this method.
        if (string.IsNullOrEmpty(ldapDomain))
        {
            return Array.Empty<ActiveDirectoryPrinter>();
        }

        // A default filter object keeps the printQueue base clause in place.
        activeDirectoryFilter ??= new ActiveDirectoryFilter();

        var filter = CreatePrintersFilter(activeDirectoryFilter);

        if (context.IsDebugLevel(DebugLevel.Connection))
        {
            context.LogDebug($"GetDomainPrinters: ldapDomain = {ldapDomain}");
            context.LogDebug($"GetDomainPrinters: username = {adminUsername}");
            context.LogDebug($"GetDomainPrinters: filter = {filter}");
            context.LogDebug($"GetDomainPrinters: search scope = {searchScope}");
            context.LogDebug($"GetDomainPrinters: authentication type = {authenticationTypes}");
        }

        var listPrinter = new List<ActiveDirectoryPrinter>();

        try
        {
            // The bind flag is discarded; a failed bind surfaces as the null searcher checked
            // below.
            using (var ds = CreateSearcher(ldapDomain, adminUsername, adminPassword, authenticationTypes).Searcher)
            {
                if (ds == null)
                {
                    return Array.Empty<ActiveDirectoryPrinter>();
                }
                
                ds.Filter = filter;
                // Paged search, as for groups, so large result sets arrive in pages of up to
                // 10,000.
                ds.PageSize = 10_000;
                ds.CacheResults = false;
                ds.SearchScope = searchScope;
                ds.Asynchronous = true;

                using (var sresult = ds.FindAll())
                {
                    if (context.IsDebugLevel(DebugLevel.Connection))
                    {
                        context.LogDebug($"GetDomainPrinters: DirectorySearcher result = {sresult.Count}");
                    }

                    for (var i = 0; i < sresult.Count; i++)
                    {
                        // As in GetDomainGroups, there is no per-item try, so one failing item
                        // ends the loop.
                        var node = sresult[i].Path.Split(',');
                        var directoryEntry = sresult[i].GetDirectoryEntry();
                        if (node.Length == 0)
                        {
                            continue;
                        }

                        var newOne = new ActiveDirectoryPrinter(directoryEntry, context.LogError);
                        listPrinter.Add(newOne);
                    }
                }
            }
        }
        catch (COMException comEx)
        {
            // Unlike users and groups, COM errors here are only logged silently and no message is
            // shown.
            context.LogSilentError(comEx);
        }
        catch (Exception ex)
        {
            context.LogSilentError(ex);
        }

        if (context.IsDebugLevel(DebugLevel.Connection))
        {
            context.LogDebug($"GetDomainPrinters: {listPrinter.Count} printers found");
        }

        // Returns whatever was collected, possibly a partial list after an error.
        return listPrinter.ToArray();
    }

    /// <summary>User objects matching the object filter.</summary>
    public ActiveDirectoryUser[] GetDomainUsers(string ldapDomain, ActiveDirectoryFilter? activeDirectoryFilter = null, SearchScope searchScope = SearchScope.Subtree, string adminUsername = "", SecureString? adminPassword = null, AuthenticationTypes authenticationTypes = AuthenticationTypes.Secure)
    {
        // An empty path returns an empty array; failure and "no users" are indistinguishable to
        // callers.
        if (string.IsNullOrEmpty(ldapDomain))
        {
            return Array.Empty<ActiveDirectoryUser>();
        }

        // A default filter object yields the closed user and person filter from CreateUsersFilter.
        activeDirectoryFilter ??= new ActiveDirectoryFilter();

        var filter = CreateUsersFilter(activeDirectoryFilter);

        if (context.IsDebugLevel(DebugLevel.Connection))
        {
            context.LogDebug($"GetDomainUsers: ldapDomain = {ldapDomain}");
            context.LogDebug($"GetDomainUsers: username = {adminUsername}");
            context.LogDebug($"GetDomainUsers: filter = {filter}");
            context.LogDebug($"GetDomainUsers: search scope = {searchScope}");
            context.LogDebug($"GetDomainUsers: authentication type = {authenticationTypes}");
        }

        var listUser = new List<ActiveDirectoryUser>();

        try
        {
            // The bind flag is discarded; a failed bind shows up as a null searcher.
            using (var ds = CreateSearcher(ldapDomain, adminUsername, adminPassword, authenticationTypes).Searcher)
            {
                if (ds == null)
                {
                    return Array.Empty<ActiveDirectoryUser>();
                }
                
                ds.Filter = filter;
                // Paged search, pages of up to 10,000.
                ds.PageSize = 10_000;
                ds.CacheResults = false;
                ds.SearchScope = searchScope;
                ds.Asynchronous = true;

                using (var sresult = ds.FindAll())
                {
                    if (context.IsDebugLevel(DebugLevel.Connection))
                    {
                        context.LogDebug($"GetDomainUsers: DirectorySearcher result = {sresult.Count}");
                    }

                    for (var i = 0; i < sresult.Count; i++)
                    {
                        // Per-item try: a user entry that fails to bind or wrap is logged and
                        // skipped.
                        try
                        {
                            var node = sresult[i].Path.Split(',');
                            var directoryEntry = sresult[i].GetDirectoryEntry();
                            if (node.Length == 0)
                            {
                                continue;
                            }

                            {
                                // The user wrapper gets IsLocked and ConvertADSLargeIntegerToLong
                                // as delegates.
                                var newOne = new ActiveDirectoryUser(directoryEntry, IsLocked, ConvertADSLargeIntegerToLong, context.LogError);
                                listUser.Add(newOne);
                            }
                        }
                        catch (Exception ex)
                        {
                            context.LogSilentError(ex);
                        }
                    }
                }
            }
        }
        catch (COMException comEx)
        {
            // A COM error is shown and logged; users collected before it are still returned.
            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }
        catch (Exception ex)
        {
            context.LogSilentError(ex);
        }

        if (context.IsDebugLevel(DebugLevel.Connection))
        {
            context.LogDebug($"GetDomainUsers: {listUser.Count} users found");
        }

        // Possibly a partial list after an error.
        return listUser.ToArray();
    }

    /// <summary>
    /// Takes the password as a plain string, unlike the other methods, which take SecureString.
    /// </summary>
    public List<Forest> GetForest(string domainName, string username, string unsafePassword)
    {
        var listObject = new List<Forest>();
        try
        {
            // The rootDSE of the named domain supplies the configuration naming context under
            // which the Partitions container lives.
            using var entry = new DirectoryEntry($"LDAP://{domainName}/rootDSE", username, unsafePassword);
            var configurationNamingContext = entry.Properties["configurationNamingContext"].Value?.ToString();

            // Binds to CN=Partitions in that configuration context with the same credentials.
            using var ldapConnection = new DirectoryEntry($"LDAP://{domainName}/CN=Partitions,{configurationNamingContext}", username, unsafePassword);
            // One-level search for crossRef objects whose systemFlags attribute equals exactly 3;
            // this is an equality match, not a bit test.
            using var ds = new DirectorySearcher(ldapConnection)
            { SearchScope = SearchScope.OneLevel, Filter = "(&(objectClass=crossRef)(systemFlags=3))" };

            // Only the two attributes read below are requested.
            ds.PropertiesToLoad.Add("netBiosName");
            ds.PropertiesToLoad.Add("dnsRoot");

            using var results = ds.FindAll();
            foreach (SearchResult sr in results)
            {
                var forest = new ActiveDirectoryManager.Forest();
                // Only the first value of each attribute is kept; a result lacking either
                // attribute throws here and ends the loop.
                forest.NetBiosName = sr.Properties["netBiosName"][0].ToString() ?? string.Empty;
                forest.DnsRoot = sr.Properties["dnsRoot"][0].ToString() ?? string.Empty;
                listObject.Add(forest);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged through LogError, not silently, and the entries gathered so far
            // are returned.
            context.LogError(ex);
        }

        return listObject;
    }

    /// <summary>
    /// Tries three sources in order and returns the first controller name found; silent only
    /// controls whether the last failure is also shown to the user.
    /// </summary>
    public string GetMyDomainController(bool silent = true)
    {
        try
        {
            // Within the first two blocks the local variable context is a DirectoryContext and
            // shadows the host context field.
            var userDnsDomain = Environment.GetEnvironmentVariable("USERDNSDOMAIN");

            if (!string.IsNullOrEmpty(userDnsDomain))
            {
                var context = new DirectoryContext(DirectoryContextType.Domain, userDnsDomain);
                var domain = Domain.GetDomain(context);
                // FindDomainController picks one controller of the domain named by USERDNSDOMAIN.
                return domain.FindDomainController().Name;
            }
        }
        catch (Exception)
        {
            // ignored
        }

        try
        {
            // Fallback: the USERDOMAIN name is tried when the DNS domain variable is unset or
            // lookup failed; failures here are also ignored.
            var userDomain = Environment.GetEnvironmentVariable("USERDOMAIN");

            if (!string.IsNullOrEmpty(userDomain))
            {
                var context = new DirectoryContext(DirectoryContextType.Domain, userDomain);
                var domain = Domain.GetDomain(context);
                return domain.FindDomainController().Name;
            }
        }
        catch (Exception)
        {
            // ignored
        }

        try
        {
            // Last resort: the domain the computer itself is joined to.
            var domain = Domain.GetComputerDomain();
            var name = string.Empty;
            foreach (DomainController controller in domain.DomainControllers)
            {
                // The loop keeps overwriting name, so the last controller enumerated is returned;
                // no controllers gives an empty string.
                name = controller.Name;
            }

            return name;
        }
        catch (Exception ex)
        {
            // Here context refers to the host field again; only this third failure is logged.
            context.LogSilentError(ex);

            if (!silent)
            {
                context.ShowErrorMessage(ex.Message);
            }
        }

        return string.Empty;
    }

    /// <summary>Certificate validation delegate supplied by the host.</summary>
    public RemoteCertificateValidationCallback GetSslCertificateCallback()
    {
        // Passes through to the host; nothing in this class calls it.
        return context.GetSslCertificateCallback();
    }

    public string GetSyncConsoleLDAPHost(ActiveDirectoryDomainType domainType, string ldapDomain, bool isLDAPS, int customPort, string organizationalUnit)
    {
        // Same mapping as GetADConsoleLDAPHost, but taken from parameters: MyDomain returns
        // ldapDomain unchanged, and Auto shows lookup errors because silent is false.
        return domainType switch
        {
            ActiveDirectoryDomainType.MyDomain => ldapDomain,
            ActiveDirectoryDomainType.MachineDomain => DomainMachineToLdapDomain(ldapDomain, isLDAPS, customPort, organizationalUnit),
            ActiveDirectoryDomainType.Auto => DomainMachineToLdapDomain(GetMyDomainController(false), isLDAPS, customPort, GetMyDomainOrganizationalUnitDN(organizationalUnit)),
            _ => string.Empty
        };
    }

    /// <summary>Host-defined online probe.</summary>
    public bool IsOnline(IsOnlineParameter parameter)
    {
        // Delegated entirely to the host.
        return context.IsOnline(parameter);
    }

    public bool ResetPassword(string usernameToReset, SecureString newPassword, string ldapDomain, bool isLDAPS, ActiveDirectoryCredential credential)
    {
        // Unlike the other wrappers, ldapDomain is not checked here; it is passed to GetUser as
        // given.
        if (string.IsNullOrEmpty(usernameToReset) || (newPassword == null) || credential == null)
        {
            return false;
        }

        return ResetPassword(usernameToReset, newPassword, ldapDomain, isLDAPS, credential.LoginName, credential.Password);
    }

    public bool UnlockUser(string usernameToUnlock, string ldapDomain, bool isLDAPS, ActiveDirectoryCredential credential)
    {
        // Missing user, path or credential returns false without showing any message.
        if (string.IsNullOrEmpty(usernameToUnlock) || string.IsNullOrEmpty(ldapDomain) || credential == null)
        {
            return false;
        }

        return UnlockUser(usernameToUnlock, ldapDomain, isLDAPS, credential.LoginName, credential.Password);
    }

    /// <summary>Binds with the supplied credentials to validate an administrative principal.</summary>
    public bool ValidateLogin(string ldapDomain, ActiveDirectoryCredential credential)
    {
        // A null credential or empty path fails without any message.
        if (credential == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(ldapDomain))
        {
            return false;
        }

        var validateLogin = false;

        try
        {
            // The password is turned into a plain string only for the DirectoryEntry constructor.
            using var tempRoot = new DirectoryEntry(ldapDomain, credential.LoginName, StringUtils.FromSecureString(credential.Password));
            // A DirectoryEntry binds lazily, so reading NativeObject is what forces the bind with
            // these credentials.
            var domainObject = tempRoot.NativeObject;
            if (domainObject != null)
            {
                validateLogin = true;
            }
        }
        catch (DirectoryServicesCOMException ex)
        {
            // Directory errors are logged and shown; validateLogin stays false, so the method
            // returns false.
            context.LogSilentError(ex);
            context.ShowErrorMessage(ex.Message);
        }
        catch (Exception ex)
        {
            // Other errors are logged silently with no message shown.
            context.LogSilentError(ex);

            return false;
        }

        return validateLogin;
    }

    /// <summary>Validates connectivity, binding with the supplied credentials when both are given.</summary>
    public bool ValidConnection(string ldapDomain, bool isLDAPS, string username = "", SecureString? password = null)
    {
        try
        {
            DirectoryEntry entry;

            // Credentials are used only when both a name and password are given; otherwise the
            // bind uses the process's own credentials.
            if (!string.IsNullOrEmpty(username) && password != null)
            {
                // isLDAPS chooses SSL or Secure authentication only in this credentialed branch;
                // the anonymous-credential branch uses the default.
                entry = new DirectoryEntry(ldapDomain, username, StringUtils.FromSecureString(password), isLDAPS ? AuthenticationTypes.SecureSocketsLayer : AuthenticationTypes.Secure);
            }
            else
            {
                entry = new DirectoryEntry(ldapDomain);
            }

            using (entry)
            {
                // ReSharper disable once UnusedVariable
                var _ = entry.NativeObject;
                return true;
            }
        }
        catch (Exception ex)
        {
            // The failure is logged at debug level and shown with a "connection failed" prefix.
            context.LogDebug(ex);
            context.ShowErrorMessage(Properties.MsgResources.ConnectionFailed + "\r\n" + ex.Message);
        }

        return false;
    }

    private bool ChangePasswordAtNextLogonStatus(string usernameToForce, bool mustChangePassword, string ldapDomain, bool isLDAPS, string adminUserName, SecureString? adminPassword)
    {
        try
        {
            // GetUser shows and logs its own directory errors and then returns null, so a null
            // here means either "not found" or "already reported".
            var userDirectoryEntry = GetUser(usernameToForce, ldapDomain, isLDAPS, adminUserName, adminPassword);
            if (userDirectoryEntry == null)
            {
                return false;
            }

            if (mustChangePassword)
            {
                // Writing 0 to pwdLastSet makes the account require a password change at next
                // logon.
                userDirectoryEntry.Properties["pwdLastSet"][0] = 0;
            }
            else
            {
                // Writing -1 makes the directory set pwdLastSet to the current time, which clears
                // that requirement.
                userDirectoryEntry.Properties["pwdLastSet"][0] = -1;
            }

            // Nothing reaches the directory until CommitChanges; Close then releases the entry
            // returned by GetUser.
            userDirectoryEntry.CommitChanges();
            userDirectoryEntry.Close();
            return true;
        }
        catch (DirectoryServicesCOMException comEx)
        {
            // Bad administrator credentials get a dedicated message and no log entry; other
            // exceptions types reach the caller.
            if (comEx.ErrorCode == ADMIN_LOGIN_INCORRECT)
            {
                context.ShowErrorMessage(Properties.MsgResources.TheUsernameOrPasswordOfTheAdministratorIsIncorrect);
                return false;
            }

            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }

        return false;
    }

    /// <summary>Searcher factory: binds with the supplied credentials when both are given, otherwise with the default ones.</summary>
    private (DirectorySearcher? Searcher, bool Result) CreateSearcher(string ldapDomain, string username = "", SecureString? password = null, AuthenticationTypes authenticationTypes = AuthenticationTypes.Secure)
    {
        // An empty path gives a searcher with no explicit root, which searches the default domain,
        // and is reported as success.
        if (string.IsNullOrEmpty(ldapDomain))
        {
            return (new DirectorySearcher(), true);
        }

        DirectoryEntry? ldapConnection;

        // Credentials are used only when both are present; otherwise the entry binds with the
        // process's own credentials.
        if (!string.IsNullOrEmpty(username) && password != null)
        {
            ldapConnection = new DirectoryEntry(ldapDomain, username, StringUtils.FromSecureString(password), authenticationTypes);
        }
        else
        {
            ldapConnection = new DirectoryEntry(ldapDomain);
        }

        try
        {
            // Reading NativeObject forces the bind so a bad path or bad credentials fail here
            // rather than at FindAll; a null native object drops the root and the searcher uses
            // its default root.
            if (ldapConnection.NativeObject == null)
            {
                ldapConnection.Close();
                ldapConnection = null;
            }
        }
        catch (Exception ex)
        {
            // A bind failure is logged silently, the entry is disposed and (null, false) tells
            // callers not to search.
            context.LogSilentError(ex);
            ldapConnection?.Dispose();
            return (null, false);
        }

        // The searcher takes the bound entry, or null, as its search root.
        var searcher = new DirectorySearcher(ldapConnection);
        // A supplied root entry is not owned by the searcher, so it is released with it.
        searcher.Disposed += (_, _) => ldapConnection?.Dispose();
        // The caller owns the searcher and must dispose it to release the root entry as well.
        return (searcher, true);
    }

    private bool DisableUser(string usernameToDisable, string ldapDomain, bool isLDAPS, string adminUserName, SecureString? adminPassword)
    {
        try
        {
            // GetUser reports its own directory errors and returns null, so a null here returns
            // false with no further message.
            var userDirectoryEntry = GetUser(usernameToDisable, ldapDomain, isLDAPS, adminUserName, adminPassword);
            if (userDirectoryEntry == null)
            {
                return false;
            }

            // userAccountControl holds account flag bits; ACCOUNT_DISABLED is bit 2.
            var status = userDirectoryEntry.Properties["userAccountControl"].Value;
            if (status != null)
            {
                var statusNumber = (int)status;
                // Sets the disabled bit and keeps all others, e.g. 512 becomes 514; a value that
                // is already disabled stays the same.
                userDirectoryEntry.Properties["userAccountControl"].Value = statusNumber | (int)ACCOUNT_DISABLED;
            }

            // A missing userAccountControl value still commits with no change and returns true.
            userDirectoryEntry.CommitChanges();
            userDirectoryEntry.Close();
            return true;
        }
        catch (DirectoryServicesCOMException comEx)
        {
            // Bad administrator credentials get a dedicated message; other directory errors are
            // shown and logged.
            if (comEx.ErrorCode == ADMIN_LOGIN_INCORRECT)
            {
                context.ShowErrorMessage(Properties.MsgResources.TheUsernameOrPasswordOfTheAdministratorIsIncorrect);
                return false;
            }

            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }

        return false;
    }

    private bool EnableUser(string usernameToEnable, string ldapDomain, bool isLDAPS, string adminUserName, SecureString? adminPassword)
    {
        try
        {
            // Located with administrator credentials, as in DisableUser.
            var userDirectoryEntry = GetUser(usernameToEnable, ldapDomain, isLDAPS, adminUserName, adminPassword);
            if (userDirectoryEntry == null)
            {
                return false;
            }

            var status = userDirectoryEntry.Properties["userAccountControl"].Value;
            if (status != null)
            {
                var statusNumber = (int)status;
                // Clears only the disabled bit, e.g. 514 becomes 512; an already enabled value is
                // unchanged.
                userDirectoryEntry.Properties["userAccountControl"].Value = statusNumber & ~(int)ACCOUNT_DISABLED;
            }

            // As in DisableUser, a missing flag value still commits and reports success.
            userDirectoryEntry.CommitChanges();
            userDirectoryEntry.Close();
            return true;
        }
        catch (DirectoryServicesCOMException comEx)
        {
            // Bad administrator credentials get a dedicated message; other directory errors are
            // shown and logged.
            if (comEx.ErrorCode == ADMIN_LOGIN_INCORRECT)
            {
                context.ShowErrorMessage(Properties.MsgResources.TheUsernameOrPasswordOfTheAdministratorIsIncorrect);
                return false;
            }

            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }

        return false;
    }

    /// <summary>
    /// Configures and runs the searcher supplied by the public overload; that overload owns and
    /// disposes it.
    /// </summary>
    private (ActiveDirectoryComputer[], bool) GetDomainComputers(DirectorySearcher directorySearcher, string filter, SearchScope searchScope, bool resolveIPAddress = false, string descriptionAttributeOverride = "")
    {
        var listComputer = new List<ActiveDirectoryComputer>();

        try
        {
            // A null searcher counts as success with no results.
            if (directorySearcher == null)
            {
                return (listComputer.ToArray(), true);
            }

            directorySearcher.Filter = filter;
            // Paged search, pages of up to 10,000, results not cached.
            directorySearcher.PageSize = 10_000;
            directorySearcher.CacheResults = false;
            directorySearcher.SearchScope = searchScope;
            directorySearcher.Asynchronous = true;

            using (var sresult = directorySearcher.FindAll())
            {
                if (context.IsDebugLevel(DebugLevel.Connection))
                {
                    context.LogDebug($"GetDomainComputers: DirectorySearcher result = {sresult.Count}");
                }

                for (var i = 0; i < sresult.Count; i++)
                {
                    // No per-item try: one failing computer entry ends the loop and the whole call
                    // reports failure.
                    var node = sresult[i].Path.Split(',');
                    var directoryEntry = sresult[i].GetDirectoryEntry();
                    if (node.Length == 0)
                    {
                        continue;
                    }

                    // The description override and the IP-resolution flag are passed through to
                    // each computer wrapper.
                    var newOne = new ActiveDirectoryComputer(context.LogError, directoryEntry, descriptionAttributeOverride, resolveIPAddress);
                    listComputer.Add(newOne);
                }
            }
        }
        catch (COMException comEx)
        {
            // COM errors are shown and logged and turned into ([], false).
            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
            return ([], false);
        }
        catch (Exception ex)
        {
            context.LogSilentError(ex);
            return ([], false);
        }

        return (listComputer.ToArray(), true);
    }

    /// <summary>
    /// Returns a bound entry for the account, or null when it is not found or the search fails.
    /// </summary>
    private DirectoryEntry? GetUser(string username, string ldapDomain, bool isLDAPS, string adminUserName, SecureString? adminPassword)
    {
        try
        {
            // The search root binds with administrator credentials, using SSL when isLDAPS is set
            // and Secure otherwise.
            using var directoryEntry = new DirectoryEntry(ldapDomain, adminUserName, StringUtils.FromSecureString(adminPassword), isLDAPS ? AuthenticationTypes.SecureSocketsLayer : AuthenticationTypes.Secure);
            // The account name is escaped so characters such as '*' or ')' match literally and
            // cannot widen or alter the SAMAccountName filter.
            using var ds = new DirectorySearcher(directoryEntry, "(SAMAccountName=" + EscapeLdapFilterValue(username) + ")");
            // FindOne takes the first match; the returned entry is a separate object, so disposing
            // the root entry and searcher here does not dispose it, and callers close it after
            // committing.
            var searchUsers = ds.FindOne()?.GetDirectoryEntry();
            return searchUsers;
        }
        catch (DirectoryServicesCOMException comEx)
        {
            // Bad administrator credentials get a dedicated message; other directory errors are
            // shown and logged, and other exception types reach the caller.
            if (comEx.ErrorCode == ADMIN_LOGIN_INCORRECT)
            {
                context.ShowErrorMessage(Properties.MsgResources.TheUsernameOrPasswordOfTheAdministratorIsIncorrect);
                return null;
            }

            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }

        return null;
    }

    /// <summary>Escapes the characters that carry meaning in an LDAP search filter value.</summary>
    private static string EscapeLdapFilterValue(string value)
    {
        // Null and empty values are returned as given.
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        var builder = new StringBuilder(value.Length);

        foreach (var c in value)
        {
            // Each special filter character becomes a backslash and two hex digits, e.g. "a*b(c)"
            // becomes "a\2ab\28c\29"; the backslash itself is escaped too, so an existing
            // backslash cannot start an escape sequence.
            switch (c)
            {
                case '\\':
                    builder.Append("\\5c");
                    break;
                case '*':
                    builder.Append("\\2a");
                    break;
                case '(':
                    builder.Append("\\28");
                    break;
                case ')':
                    builder.Append("\\29");
                    break;
                case '\0':
                    builder.Append("\\00");
                    break;
                default:
                    builder.Append(c);
                    break;
            }
        }

        return builder.ToString();
    }

    /// <summary><see cref="DirectoryEntry.Invoke"/> <c>SetPassword</c> plus <c>lockOutTime</c> clearing.</summary>
    private bool ResetPassword(string usernameToReset, SecureString newPassword, string ldapDomain, bool isLDAPS, string adminUserName, SecureString? adminPassword)
    {
        try
        {
            try
            {
                // GetUser reports its own directory errors, so a null here returns false with no
                // further message.
                var userDirectoryEntry = GetUser(usernameToReset, ldapDomain, isLDAPS, adminUserName, adminPassword);
                if (userDirectoryEntry == null)
                {
                    return false;
                }

                // SetPassword is invoked on the underlying directory object as an administrative
                // reset, so the old password is not needed.
                userDirectoryEntry.Invoke("SetPassword", StringUtils.FromSecureString(newPassword));
                // Clearing LockOutTime also unlocks the account, so a reset user can sign in
                // straight away.
                userDirectoryEntry.Properties["LockOutTime"].Value = 0; //unlock account
                userDirectoryEntry.CommitChanges();
                userDirectoryEntry.Close();
            }
            catch (Exception exchange)
            {
                // Invoke wraps directory errors, so the password-policy code is looked for in the
                // inner exception's message.
                if (exchange.InnerException != null && exchange.InnerException.Message.Contains(PASSWORD_POLICY))
                {
                    context.ShowErrorMessage(Properties.MsgResources.ThePasswordDoesNotMeetThePasswordPolicyRequirements);
                }

                // The generic message is shown as well, so a policy failure shows two messages in
                // turn before returning false.
                context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + exchange.Message);
                context.LogSilentError(exchange);
                return false;
            }

            return true;
        }
        catch (DirectoryServicesCOMException comEx)
        {
            if (comEx.ErrorCode == ADMIN_LOGIN_INCORRECT)
            {
                context.ShowErrorMessage(Properties.MsgResources.TheUsernameOrPasswordOfTheAdministratorIsIncorrect);
                return false;
            }

            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }

        return false;
    }

    private bool UnlockUser(string usernameToUnlock, string ldapDomain, bool isLDAPS, string adminUserName, SecureString? adminPassword)
    {
        try
        {
            // GetUser reports its own directory errors, so a null here returns false with no
            // further message.
            var userDirectoryEntry = GetUser(usernameToUnlock, ldapDomain, isLDAPS, adminUserName, adminPassword);
            if (userDirectoryEntry == null)
            {
                return false;
            }

            // Writing 0 to LockOutTime clears the lockout; CommitChanges sends it and Close
            // releases the entry.
            userDirectoryEntry.Properties["LockOutTime"].Value = 0; //unlock account
            userDirectoryEntry.CommitChanges();
            userDirectoryEntry.Close();
            return true;
        }
        catch (DirectoryServicesCOMException comEx)
        {
            // Bad administrator credentials get a dedicated message; other directory errors are
            // shown and logged.
            if (comEx.ErrorCode == ADMIN_LOGIN_INCORRECT)
            {
                context.ShowErrorMessage(Properties.MsgResources.TheUsernameOrPasswordOfTheAdministratorIsIncorrect);
                return false;
            }

            context.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorOccured + "\r\n" + comEx.Message);
            context.LogSilentError(comEx);
        }

        return false;
    }

    /// <summary>
    /// Administrator login passed to the public account-operation wrappers; LoginName defaults to
    /// an empty string and Password may be null.
    /// </summary>
    public sealed class ActiveDirectoryCredential
    {
        public SecureString? Password { get; set; }

        public string LoginName { get; set; } = string.Empty;
    }

    /// <summary>
    /// One domain partition read by GetForest, holding the first netBiosName and dnsRoot values of
    /// its crossRef entry.
    /// </summary>
    public sealed class Forest
    {
        public string? DnsRoot { get; set; }

        public string? NetBiosName { get; set; }
    }
}
