/*
 * Static read-side helpers that forward each call to the given HubInstance and return its
 * HubRequestResult unchanged, with no checks or handling of their own.
 */
using System;
using Daldevel.Hub.Interoperability.Entities;
using Daldevel.Hub.Interoperability.Entities.Entries;
using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.Hub.Interoperability.Handler
{
    public static class Exporter
    {
        public static HubRequestResult<HubEntry> GetEntry(HubInstance instance, Guid hubEntryID, string output = null, bool getPassword = false)
        {
            // getPassword defaults to false and is passed through as is.
            return instance.GetEntry(hubEntryID, getPassword);
        }

        /// <summary>
        /// A null instance fails with NullReferenceException at the forwarded call, as in every
        /// method here.
        /// </summary>
        public static HubRequestResult<HubVault[]> GetVaults(HubInstance instance, string output = null)
        {
            return instance.GetVaults();
        }

        public static HubRequestResult<HubVault> GetVault(HubInstance instance, Guid vaultID, string output = null)
        {
            return instance.GetVault(vaultID);
        }

        public static HubRequestResult<HubVault> AddVault(HubInstance instance, HubVault vault, string output = null)
        {
            return instance.AddVault(vault);
        }

        public static HubRequestResult<bool> DeleteVault(HubInstance instance, Guid vaultID, string output = null)
        {
            return instance.DeleteVault(vaultID);
        }
    }
}
