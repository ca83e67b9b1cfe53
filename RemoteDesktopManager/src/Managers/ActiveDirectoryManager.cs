/*
 * Gives the rest of the application one static entry point for Active Directory synchronization,
 * with no logic of its own: each method passes its arguments unchanged to the
 * ActiveDirectoryService member of the same purpose and returns that member's result as is. The
 * only extra step is in GetDomainComputers and GetDomainGroups, which take the search scope as
 * object and cast it back before forwarding. ActiveDirectorySearchScopeToSearchScope yields a
 * value of the type those casts expect, so its result can be handed straight to either query.
 */
using System.Security;
using System.Text;
using Core.Objects;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The class holds no fields, so it keeps no state between calls; any connection state, caching
    /// or error behavior comes from ActiveDirectoryService.
    /// </summary>
    internal static class ActiveDirectoryManager
    {
        #region Sync

        /// <summary>
        ///     Convert the Synchronize SearchScope to an IActiveDirectoryService.SearchScope
        /// </summary>
        public static IActiveDirectoryService.SearchScope ActiveDirectorySearchScopeToSearchScope(ActiveDirectorySearchScope syncSearchScope)
        {
            return ActiveDirectoryService.ActiveDirectorySearchScopeToSearchScope(syncSearchScope);
        }

        public static bool Connect(Connection connection)
        {
            return ActiveDirectoryService.Connect(connection);
        }

        /// <summary>
        /// The nullable result is passed through untouched, so a null coming back from the service
        /// reaches the caller and has to be handled there.
        /// </summary>
        public static long? ConvertADSLargeIntegerToLong(object adsLargeInteger)
        {
            return ActiveDirectoryService.ConvertADSLargeIntegerToLong(adsLargeInteger);
        }

        public static string CreateComputersFilter(ActiveDirectoryFilter activeDirectoryFilter)
        {
            return ActiveDirectoryService.CreateComputersFilter(activeDirectoryFilter);
        }

        public static string CreateGroupsFilter(ActiveDirectoryFilter activeDirectoryFilter, bool isContainerSearch)
        {
            return ActiveDirectoryService.CreateGroupsFilter(activeDirectoryFilter, isContainerSearch);
        }

        /// <summary>
        /// The builder goes to the service as the same reference, so anything the service appends
        /// to it is still in the caller's builder after the call returns.
        /// </summary>
        public static string CreateOtherFilter(ActiveDirectoryFilter activeDirectoryFilter, StringBuilder builder)
        {
            return ActiveDirectoryService.CreateOtherFilter(activeDirectoryFilter, builder);
        }

        public static string CreatePrintersFilter(ActiveDirectoryFilter activeDirectoryFilter)
        {
            return ActiveDirectoryService.CreatePrintersFilter(activeDirectoryFilter);
        }

        public static string CreateUsersFilter(ActiveDirectoryFilter activeDirectoryFilter)
        {
            return ActiveDirectoryService.CreateUsersFilter(activeDirectoryFilter);
        }

        /// <summary>
        /// Callers reach ActiveDirectoryService.DomainMachineToLdapDomain through this name, and
        /// all four arguments keep their order.
        /// </summary>
        public static string DomainMachoneToLdapDomain(string domainMachine, bool isLdaps, int ldapsPort, string organizationalUnitContainerDn)
        {
            return ActiveDirectoryService.DomainMachineToLdapDomain(domainMachine, isLdaps, ldapsPort, organizationalUnitContainerDn);
        }

        public static string GetDomainComponent()
        {
            return ActiveDirectoryService.GetDomainComponent();
        }

        public static (ActiveDirectoryComputer[], bool) GetDomainComputers(string ldapHost, ActiveDirectoryFilter filter, object activeDirectorySearchScopeToSearchScope,
            bool collectPasswordLastSetDate, string username, SecureString toSecureString, string syncDescriptionAttributeOverride)
        {
            // The cast unboxes the scope before the service is reached, so a null or a boxed value
            // of an unrelated type throws here rather than inside the query.
            return ActiveDirectoryService.GetDomainComputers(ldapHost, filter, (IActiveDirectoryService.SearchScope)activeDirectorySearchScopeToSearchScope, collectPasswordLastSetDate, username, toSecureString, syncDescriptionAttributeOverride);
        }

        /// <summary>
        /// Unlike GetDomainComputers, the credentials come before the collect flag in this
        /// signature; the order mirrors the service call and must stay aligned when either side
        /// changes.
        /// </summary>
        public static (ActiveDirectoryGroup[], bool) GetDomainGroups(string ldapHost, ActiveDirectoryFilter activeDirectoryFilter, object activeDirectorySearchScopeToSearchScope,
            string username, SecureString toSecureString, bool collectUsersLastSetPasswordDate, string syncDescriptionAttributeOverride)
        {
            return ActiveDirectoryService.GetDomainGroups(ldapHost, activeDirectoryFilter, (IActiveDirectoryService.SearchScope)activeDirectorySearchScopeToSearchScope, username, toSecureString, collectUsersLastSetPasswordDate, syncDescriptionAttributeOverride);
        }

        /// <summary>
        ///     Gets my domain controller.
        /// </summary>
        public static string GetMyDomainController(bool silent = true)
        {
            // The silent default of true is forwarded as is, so callers that omit it get the
            // service's silent behavior.
            return ActiveDirectoryService.GetMyDomainController(silent);
        }

        public static string GetMyDomainOrganizationalUnitDN(string organizationalUnit)
        {
            return ActiveDirectoryService.GetMyDomainOrganizationalUnitDN(organizationalUnit);
        }

        public static string GetSyncConsoleLDAPHost(ActiveDirectoryDomainType syncDomainControllerSelection, string syncHost, bool syncActiveDirectoryIsLdaps, int syncActiveDirectoryLdapsCustomPort, string ou)
        {
            // The five selection and port arguments reach the service in the same order as they
            // arrive here.
            return ActiveDirectoryService.GetSyncConsoleLDAPHost(syncDomainControllerSelection, syncHost, syncActiveDirectoryIsLdaps, syncActiveDirectoryLdapsCustomPort, ou);
        }

        #endregion Sync
    }
}
