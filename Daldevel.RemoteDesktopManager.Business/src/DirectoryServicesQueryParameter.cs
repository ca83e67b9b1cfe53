/*
 * Carries the settings and credentials for a directory query: domain, controller, containers,
 * LDAPS options and two credential pairs. The Resolved properties pick the administration pair
 * whenever an administration username is set, and the account pair otherwise. The Clear methods
 * reset one pair each, and clearing the administration pair makes resolution fall back to the
 * account pair.
 */
using Daldevel.Utils;
using System.DirectoryServices.AccountManagement;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class DirectoryServicesQueryParameter
{
    public SecureString AccountPassword { get; set; }
    public string AccountUsername { get; set; }
    public string AccountUserNameInUpn { get; set; } = string.Empty;
    public string AuthenticationDomain { get; set; } = string.Empty;
    public SecureString AdministrationPassword { get; set; }
    /// <summary>
    /// Converted to a plain string on each read; null when no administration password is set.
    /// </summary>
    public string AdministrationUnsafePassword => AdministrationPassword != null ? AdministrationPassword.FromSecureString() : null;
    public string AdministrationUsername { get; set; }
    public List<string> AllContainers { get; set; }
    public bool BrowseDomainByDefault { get; set; }
    public string Container { get; set; }
    public ContextType ContextType { get; set; }
    public string DomainControllerName { get; set; } = string.Empty;
    public string DomainName { get; set; } = string.Empty;
    /// <summary>
    /// Only a non-empty DomainName counts; the other settings do not affect this flag.
    /// </summary>
    public bool Initialized => !string.IsNullOrEmpty(DomainName);
    public int LDAPSCustomPort { get; set; }
    public bool LDAPSEnable { get; set; }
    /// <summary>
    /// Chosen by username only. With an administration username but no administration password,
    /// this returns null rather than the account password.
    /// </summary>
    public SecureString ResolvedPassword => !string.IsNullOrEmpty(AdministrationUsername) ? AdministrationPassword : AccountPassword;
    public string ResolvedUnsafePassword => ResolvedPassword != null ? ResolvedPassword.FromSecureString() : null;
    /// <summary>
    /// The null-coalescing applies only to the account branch: no administration username and a
    /// null account username give an empty string.
    /// </summary>
    public string ResolvedUsername => !string.IsNullOrEmpty(AdministrationUsername) ? AdministrationUsername : AccountUsername ?? string.Empty;
    public string[] TrustedDomains { get; set; }
    public bool UseAdministrationCredentials => !string.IsNullOrEmpty(AdministrationUsername);

    public void ClearAdministrationCredentials()
    {
        AdministrationUsername = null;
        AdministrationPassword = null;
    }

    public void ClearCredentials()
    {
        AccountUsername = null;
        AccountPassword = null;
    }

    public DirectoryServicesQueryParameter Clone()
    {
        // Shallow copy, so the container list, the trusted domains array and the SecureString
        // objects are shared with the original.
        return (DirectoryServicesQueryParameter)MemberwiseClone();
    }
}
