using System.Net.Sockets;
using System.Security;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Services;

/// <summary>
/// Contract for directory lookups: building LDAP paths, composing search filters and listing domain
/// computers and groups.
/// </summary>
public interface IActiveDirectoryService : IService
{
    /// <summary>
    /// Entries are directory object class names. As an interface static, one shared array serves
    /// every implementation.
    /// </summary>
    public static readonly string[] containers = [

        // This list is the default list of container for RSAT program in Windows
        // https://support.microsoft.com/en-us/help/3038393/new-active-directory-containers-in-windows-10-build-1511

        "container",
        "builtinDomain",
        "organizationalUnit",
        "lostAndFound",
        "msEXCHSystemObjectsContainer",
        "nTFRSSettings",
        "msDS-QuotaContainer",
        "rpcContainer",
        "msDS-PasswordSettingsContainer",
        "dfsConfiguration",
        "fileLinkTracking",
        "domainPolicy",
        "classStore"
    ];

    /// <summary>
    /// These three values match the standard LDAP search scopes.
    /// ActiveDirectorySearchScopeToSearchScope maps the application's own scope setting onto them.
    /// </summary>
    public enum SearchScope
    {
        /// <summary>
        /// Limits the search to the base object. The resulting object can be 0 or 1.
        /// </summary>
        Base,
        /// <summary>
        /// The search applies to the immediate children of a base object, excluding the base object.
        /// </summary>
        OneLevel,
        /// <summary>
        /// The search applies to the base object and all the child objects. The child objects can be at any depth below the base object in the Active Directory tree.
        /// </summary>
        Subtree,
    }

    /// <summary>
    /// The OU container DN is optional and defaults to empty.
    /// </summary>
    string DomainMachineToLdapDomain(string domainMachine, bool isLDAPS, int ldapsPort, string organizationalUnitContainerDn = "");
    bool Connect(Connection connection);
    SearchScope ActiveDirectorySearchScopeToSearchScope(global::Daldevel.RemoteDesktopManager.ActiveDirectorySearchScope activeDirectorySearchScope);
    /// <summary>
    /// The result is nullable, so callers must handle null separately from a real zero.
    /// </summary>
    long? ConvertADSLargeIntegerToLong(object adsLargeInteger);
    string CreateComputersFilter(ActiveDirectoryFilter activeDirectoryFilter);

    /// <summary>
    /// isContainerSearch lets group searches be composed differently when a container is searched.
    /// </summary>
    string CreateGroupsFilter(ActiveDirectoryFilter activeDirectoryFilter, bool isContainerSearch);
    /// <summary>
    /// The caller passes the StringBuilder, so the filter text is built in a buffer the caller
    /// owns.
    /// </summary>
    string CreateOtherFilter(ActiveDirectoryFilter activeDirectoryFilter, StringBuilder builder);

    string CreatePrintersFilter(ActiveDirectoryFilter activeDirectoryFilter);

    string CreateUsersFilter(ActiveDirectoryFilter activeDirectoryFilter);

    string GetDomainComponent();

    (ActiveDirectoryComputer[] computers, bool oldVersion) GetDomainComputers(string ldapDomain, ActiveDirectoryFilter activeDirectoryFilter = null, SearchScope searchScope = SearchScope.Subtree, bool resolveIPAddress = false, string adminUsername = "",
        SecureString adminPassword = null, string descriptionAttributeOverride = "");

    (ActiveDirectoryGroup[] groups, bool oldVersion) GetDomainGroups(string domainMachine, ActiveDirectoryFilter activeDirectoryFilter = null, SearchScope searchScope = SearchScope.Subtree, string adminUsername = "",
        SecureString adminPassword = null, bool isContainerSearch = false, string descriptionAttributeOverride = "");

    /// <summary>
    /// Defaults to silent lookup.
    /// </summary>
    string GetMyDomainController(bool silent = true);

    string GetMyDomainOrganizationalUnitDN(string organizationalUnit);

    string GetSyncConsoleLDAPHost(ActiveDirectoryDomainType domainType, string ldapDomain, bool isLDAPS, int customPort, string organizationalUnit);
}
