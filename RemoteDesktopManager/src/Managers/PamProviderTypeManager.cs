/*
 * Keeps the process-wide list of PAM provider type descriptors and sends per-connection work such
 * as reading or setting host credentials to the matching descriptor. The list always starts with
 * the built-in Azure AD descriptor and gains one Any Identity descriptor per template fetched from
 * the current data source on reload. Reads take a locked snapshot, and a reload clears and refills
 * the list inside the same lock, so a reader never sees it half built. When a connection's type
 * has no descriptor, EnsureTypeDescriptorsAreLoaded triggers a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;
using Daldevel.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.Server.Models.Shared.Pam;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PamProviderTypeManager
    {

        /// <summary>
        /// Guarded by locking on itself; Descriptors and ReloadDescriptor take that lock, while the
        /// static constructor fills the list once before any other member can run.
        /// </summary>
        static List<PamProviderTypeDescriptor> descriptors = new List<PamProviderTypeDescriptor>();

        static PamProviderTypeManager()
        {
            Load();
        }

        private static void Load()
        {
            descriptors.Add(new AzureADPamProviderTypeDescriptor());
        }

        public static PamProviderTypeDescriptor[] Descriptors
        {
            get
            {
                lock (descriptors)
                    return descriptors.ToArray();
            }
        }

        public static void EnsureTypeDescriptorsAreLoaded(Connection connection)
        {
            PamProviderTypeDescriptor descriptor = Find(connection);
            // Reloads only when no descriptor matches, so connections of known types cost no
            // data-source call.
            if (descriptor == null)
                ReloadDescriptors();
        }

        public static PamProviderTypeDescriptor Find(PamConnectionType connectionType, string connectionSubType, string providerTemplateID)
        {
            // A template ID that parses as a GUID selects an Any Identity descriptor with the same
            // type, sub type and template; otherwise the first descriptor of the type is used,
            // e.g. a null ID with type AzureAD yields the built-in Azure AD descriptor.
            if (Guid.TryParse(providerTemplateID, out Guid idGuid))
                return Descriptors.Where(x => x.ConnectionType == connectionType).OfType<AnyIdentityPamProviderTypeDescriptor>().Where(x => StringEquals(connectionSubType, x.SubType) && x.PamProviderTemplate.Id == idGuid).FirstOrDefault();
            return Descriptors.Where(x => x.ConnectionType == connectionType).FirstOrDefault();
        }

        public static PamProviderTypeDescriptor Find(Connection connection)
        {
            return Find(connection.PAMProvider.PamType, connection.PAMProvider.ConnectionSubType, connection.PAMProvider.AnyIdentityTemplateID);
        }

        public static AnyIdentityPamProviderTypeDescriptor[] GetAnyIdentityPamProviderDescriptors()
        {
            return Descriptors.OfType<AnyIdentityPamProviderTypeDescriptor>().ToArray();
        }

        public static string GetHostPassword(Connection connection)
        {
            // Null when no descriptor matches the connection.
            return Find(connection)?.GetHostPassword(connection);
        }

        public static string GetHostUserName(Connection connection)
        {
            return Find(connection)?.GetHostUserName(connection);
        }

        public static bool PrepareCredentials(Connection connection, CredentialRepositoryDestination destination, string privateVaultSearchString = null, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Auto, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null, CredentialsResult credentialsResult = null)
        {
            if(ConnectionDefinitionManager.IsPamProviderType(connection, false)) {
                // The clone keeps the PAM provider values from before credential resolution, so
                // the client ID can be taken back from it afterwards.
                Connection connectionClone = connection.Clone(true, false); 
                CredentialTypeManager.PrepareCredentials(connection, connection.PAMProvider.CredentialConnectionID, default(CredentialRepositoryDestination), string.Empty, CredentialResolveMode.Auto, resolveParameters, null, null);
                // back up dynamic client id if pam type is provided
                if (connection.PAMProvider.PamType == PamConnectionType.AzureAD)
                    connection.PAMProvider.ClientID = connectionClone.PAMProvider.ClientID;
            }
            return false;
        }
        public static void ReloadDescriptor(PamProviderTemplateSummary[] pamProviderTemplates)
        {
            lock (descriptors)
            {
                // Clearing and Load run inside the lock, so the Azure AD descriptor is back before
                // any reader can take a snapshot.
                descriptors.Clear();
                Load();
                foreach (PamProviderTemplateSummary pamProviderTemplate in pamProviderTemplates)
                {
                    descriptors.Add(new AnyIdentityPamProviderTypeDescriptor(pamProviderTemplate));
                }
            }
        }

        /// <summary>
        /// This method only reload available PAM from dynamic Identity since we can't production change since PAM type is an Int32
        /// </summary>
        public static void ReloadDescriptors()
        {
            ReloadDescriptor(EngineCurrencyManager.CurrentUIEngine.DataSource.PamAnyIdentityTemplate.IsSupported 
                ? EngineCurrencyManager.CurrentUIEngine.DataSource.PamAnyIdentityTemplate.GetPamAnyIdentityTemplates() 
                : Array.Empty<PamProviderTemplateSummary>()); //Must load pam
            // Must follow the rebuild above so that PamTypeManager gets the new Any Identity
            // descriptors rather than the old ones.
            PamTypeManager.ReloadDescriptor(GetAnyIdentityPamProviderDescriptors());
        }

        public static bool SetHostPassword(Connection connection, string password)
        {
            // False when no descriptor matches the connection.
            return Find(connection)?.SetHostPassword(connection, password) ?? false;
        }

        public static void SetHostUserName(Connection connection, string userName)
        {
            Find(connection)?.SetHostUserName(connection, userName);
        }

        internal static bool StringEquals(string value1, string value2)
        {
            // Null and empty count as equal, and the comparison ignores case ordinally.
            return StringUtils.NullToEmpty(value1).Equals(StringUtils.NullToEmpty(value2), StringComparison.OrdinalIgnoreCase);
        }
    }
}
