using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The PAM account kinds: the built-in ones, then one per AnyIdentity provider template (see PamProviderTypeManager).
    /// </summary>
    public static class PamTypeManager
    {
        /// <summary>
        /// Shared by every caller; a reload clears and refills it in place.
        /// </summary>
        private static readonly List<PamTypeDescriptor> descriptors = new List<PamTypeDescriptor>();

        static PamTypeManager()
        {
            Load();
        }

        /// <summary>
        /// Returns a copy, so callers can enumerate it while a reload changes the list.
        /// </summary>
        public static PamTypeDescriptor[] Descriptors
        {
            get
            {
                lock (descriptors)
                    return descriptors.ToArray();
            }
        }

        /// <summary>
        /// The ID of a PAM kind: the entry type, the PAM type, the subtype and the provider template, e.g.
        /// "PAMAnyIdentity" followed by the template's ID.
        /// </summary>
        public static string GetTypeID(ConnectionType connectionType, PamConnectionType pamConnectionType, string connectionSubType, string anyIdentityTemplateID)
        {
            return $"{connectionType}{pamConnectionType}{connectionSubType}{anyIdentityTemplateID}";
        }

        /// <summary>
        /// Puts the built-in kinds back, then adds one kind per AnyIdentity provider.
        /// </summary>
        public static void ReloadDescriptor(AnyIdentityPamProviderTypeDescriptor[] anyIdentityPamProviderDescriptors)
        {
            lock (descriptors)
            {
                descriptors.Clear();
                Load();
                foreach (var anyIdentityPamProviderDescriptor in anyIdentityPamProviderDescriptors)
                {
                    descriptors.Add(new AnyIdentityPamDescriptor(anyIdentityPamProviderDescriptor));
                }
            }
        }

        private static void Load()
        {
            descriptors.Add(new AzureADUserPamDescriptor());
            descriptors.Add(new CertificatePamDescriptor());
            descriptors.Add(new CiscoHostPamDescriptor());
            descriptors.Add(new DomainAdminPamDescriptor());
            descriptors.Add(new DomainUserPamDescriptor());
            descriptors.Add(new GroupPamDescriptor());
            descriptors.Add(new LocalUserPamDescriptor());
            descriptors.Add(new MySqlUserPamDescriptor());
            descriptors.Add(new OracleUserPamDescriptor());
            descriptors.Add(new SqlServerPamDescriptor());
            descriptors.Add(new StandalonePamDescriptor());
            descriptors.Add(new WindowsLocalAccountPamDescriptor());
        }
    }
}
