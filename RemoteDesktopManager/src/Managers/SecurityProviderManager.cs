using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The security providers a data source can use, looked up by name.
    /// </summary>
    public static class SecurityProviderManager
    {
        private static ISecurityProvider[] providers;

        /// <summary>Set while the data source options are edited.</summary>
        public static bool Disabled { get; set; }

        public static ISecurityProvider[] Providers => providers ??= new ISecurityProvider[]
        {
            NoSecurityProvider.Empty,
            new DefaultSecurityProvider(),
            new BasicSecurityProvider(),
            new SharedPasswordSecurityProvider(),
            new SharedPasswordSecurityProviderLegacy(),
            new CertificateSecurityProvider(),
        };

        /// <summary>A new instance of the named provider (the no-security provider for an unknown name).</summary>
        public static ISecurityProvider CreateSecurityProvider(string securityProviderName) => FindSecurityProvider(securityProviderName, true);

        /// <summary>The named provider, as a copy when clone is set; an empty or unknown name gives the no-security provider.</summary>
        public static ISecurityProvider FindSecurityProvider(string securityProviderName, bool clone)
        {
            var provider = string.IsNullOrEmpty(securityProviderName)
                ? null
                : Providers.FirstOrDefault(p => string.Equals(p.Name, securityProviderName, StringComparison.OrdinalIgnoreCase));
            provider ??= NoSecurityProvider.Empty;
            return clone ? provider.Clone() : provider;
        }
    }
}
