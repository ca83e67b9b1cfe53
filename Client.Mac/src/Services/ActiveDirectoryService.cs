using System;
using System.Net.Security;
using System.Security;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using DirectoryManager = Daldevel.RemoteDesktopManager.Business.Synchronizers.ActiveDirectoryManager;

// In the macOS namespace, not in Services, beside the other Kernel services of this program (its Kernel property
// has the same name).
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The Active Directory lookups the sync makes (its filters, the domain controller and the organizational unit of
    /// the machine's own domain), over the synchronizers' ActiveDirectoryManager (the core's 014 helper), whose
    /// errors this service logs and shows. The directory's own searches run over the LDAP client (the sync's).
    /// </summary>
    public class ActiveDirectoryService : IActiveDirectoryService, Business.Synchronizers.IActiveDirectoryManagerExecutionContext
    {
        private readonly DirectoryManager manager;

        public ActiveDirectoryService()
        {
            manager = new DirectoryManager(this);
        }

        public string ServiceName => "ActiveDirectoryService";

        public string CreateComputersFilter(ActiveDirectoryFilter activeDirectoryFilter) => DirectoryManager.CreateComputersFilter(activeDirectoryFilter);

        public string CreateGroupsFilter(ActiveDirectoryFilter activeDirectoryFilter, bool isContainerSearch) => DirectoryManager.CreateGroupsFilter(activeDirectoryFilter, isContainerSearch);

        public string CreateOtherFilter(ActiveDirectoryFilter activeDirectoryFilter, StringBuilder builder) => DirectoryManager.CreateOtherFilter(activeDirectoryFilter, builder);

        public string CreatePrintersFilter(ActiveDirectoryFilter activeDirectoryFilter) => DirectoryManager.CreatePrintersFilter(activeDirectoryFilter);

        public string CreateUsersFilter(ActiveDirectoryFilter activeDirectoryFilter) => DirectoryManager.CreateUsersFilter(activeDirectoryFilter);

        public string DomainMachineToLdapDomain(string domainMachine, bool isLDAPS, int ldapsPort, string organizationalUnitContainerDn = "")
            => DirectoryManager.DomainMachineToLdapDomain(domainMachine, isLDAPS, ldapsPort, organizationalUnitContainerDn);

        public long? ConvertADSLargeIntegerToLong(object adsLargeInteger) => DirectoryManager.ConvertADSLargeIntegerToLong(adsLargeInteger);

        public string GetDomainComponent() => DirectoryManager.GetDomainComponent();

        public string GetMyDomainOrganizationalUnitDN(string organizationalUnit) => DirectoryManager.GetMyDomainOrganizationalUnitDN(organizationalUnit);

        /// <summary>
        /// The machine's domain controller; empty when none is found (the error shown unless silent).
        /// </summary>
        public string GetMyDomainController(bool silent = true) => manager.GetMyDomainController(silent);

        public IActiveDirectoryService.SearchScope ActiveDirectorySearchScopeToSearchScope(ActiveDirectorySearchScope activeDirectorySearchScope)
            => DirectoryManager.ActiveDirectorySearchScopeToSearchScope(activeDirectorySearchScope) == System.DirectoryServices.SearchScope.OneLevel
                ? IActiveDirectoryService.SearchScope.OneLevel : IActiveDirectoryService.SearchScope.Subtree;

        /// <summary>
        /// No caller in this version (the sync connects and searches over the LDAP client itself).
        /// </summary>
        public bool Connect(Connection connection) => throw new NotSupportedException();

        /// <summary>
        /// See Connect.
        /// </summary>
        public (ActiveDirectoryComputer[] computers, bool oldVersion) GetDomainComputers(string ldapDomain, ActiveDirectoryFilter activeDirectoryFilter = null, IActiveDirectoryService.SearchScope searchScope = IActiveDirectoryService.SearchScope.Subtree,
            bool resolveIPAddress = false, string adminUsername = "", SecureString adminPassword = null, string descriptionAttributeOverride = "") => throw new NotSupportedException();

        /// <summary>
        /// See Connect.
        /// </summary>
        public (ActiveDirectoryGroup[] groups, bool oldVersion) GetDomainGroups(string domainMachine, ActiveDirectoryFilter activeDirectoryFilter = null, IActiveDirectoryService.SearchScope searchScope = IActiveDirectoryService.SearchScope.Subtree,
            string adminUsername = "", SecureString adminPassword = null, bool isContainerSearch = false, string descriptionAttributeOverride = "") => throw new NotSupportedException();

        /// <summary>
        /// See Connect.
        /// </summary>
        public string GetSyncConsoleLDAPHost(ActiveDirectoryDomainType domainType, string ldapDomain, bool isLDAPS, int customPort, string organizationalUnit) => throw new NotSupportedException();

        #region The manager's execution context

        void Business.Synchronizers.IActiveDirectoryManagerExecutionContext.LogSilentError(Exception exception) => LogManager.LogSilentError(exception, false);

        void Business.Synchronizers.IActiveDirectoryManagerExecutionContext.ShowErrorMessage(string message) => Kernel.UIService.ShowErrorMessage(message);

        void Business.Synchronizers.IActiveDirectoryManagerExecutionContext.LogDebug(string message) => LogManager.LogDebug(message);

        void Business.Synchronizers.IActiveDirectoryManagerExecutionContext.LogDebug(Exception exception) => LogManager.LogDebug(exception);

        void Business.Synchronizers.IActiveDirectoryManagerExecutionContext.LogError(Exception exception) => LogManager.LogError(exception);

        bool Business.Synchronizers.IActiveDirectoryManagerExecutionContext.IsOnline(IsOnlineParameter parameter) => PingManager.IsOnline(parameter);

        /// <summary>
        /// Not reached by the manager's members this service calls.
        /// </summary>
        bool Business.Synchronizers.IActiveDirectoryManagerExecutionContext.IsDebugLevel(DebugLevel debugLevel) => throw new NotSupportedException();

        /// <summary>
        /// Not reached by the manager's members this service calls.
        /// </summary>
        RemoteCertificateValidationCallback Business.Synchronizers.IActiveDirectoryManagerExecutionContext.GetSslCertificateCallback() => throw new NotSupportedException();

        #endregion
    }
}
