/*
 * Static write-side helpers that forward to the given HubInstance and return its HubRequestResult,
 * pulling from the HubEntry the arguments the instance methods take separately.
 */
using System;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities;
using Daldevel.Hub.Interoperability.Entities.Entries;
using Daldevel.Hub.Interoperability.Entities.Instances;

namespace Daldevel.Hub.Interoperability.Handler
{
    public static class Importer
    {
        public static HubRequestResult<HubEntry> AddEntry(HubInstance instance, HubEntry hubEntry)
        {
            // The entry's own Documentation is passed as the separate documentation argument, so
            // callers only need to set it on the HubEntry.
            return instance.AddEntry(hubEntry, hubEntry.Documentation);
        }

        public static HubRequestResult<DocumentEntry> GetDocument(HubInstance instance, Guid documentEntryID)
        {
            return instance.GetDocument(documentEntryID);
        }

        public static HubRequestResult<HubEntry> UpdateEntry(HubInstance instance, HubEntry hubEntry, AssetEntry assetEntry)
        {
            // The existing AssetEntry is passed alongside the new values, with the entry's
            // Documentation and a fixed true as the last argument.
            return instance.UpdateEntry(hubEntry, assetEntry, hubEntry.Documentation, true);
        }

        public static HubRequestResult<HubVault> AddVault(HubInstance instance, HubVault hubVault)
        {
            return instance.AddVault(hubVault);
        }

        public static HubRequestResult<HubVault> UpdateVault(HubInstance instance, HubVault hubVault, AssetRepository assetRepository)
        {
            return instance.UpdateVault(hubVault, assetRepository);
        }
    }
}
