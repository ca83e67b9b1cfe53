/*
 * Wraps the entry endpoints of the hub REST API: delete, read, document download, credential
 * resolution and update. Each method formats the entry's Guid into /hub/v1/entries/{id} and
 * appends a sub-path. Where arguments are taken, it also appends a query string from
 * QueryArguments.ToQueryString. It then delegates to the shared RestClient and returns that
 * wrapper unchanged.
 */
using System;
using System.Globalization;

using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Api
{

    public class EntryApi
    {
        const string RoutePrefix = "/hub/v1/entries/{0}";

        public EntryApi(RestClient restClient)
        {
            RestClient = restClient;
        }

        private RestClient RestClient { get; set; }


        public DeleteInfoEntity Delete(Guid entryID)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix, entryID);
            return RestClient.DeleteRequest(route);
        }


        public InfoDataEntity<AssetEntry> Get(Guid entryID, GetEntryQueryArguments args = default)
        {
            var queryString = QueryArguments.ToQueryString(args);
            // The query string is joined to the pattern before formatting, so it lands after /rdm,
            // giving /hub/v1/entries/{guid}/rdm followed by whatever ToQueryString returns.
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/rdm" + queryString, entryID);
            var readResult = RestClient.GetInfoDataRequest<AssetEntry>(route);

            return readResult;
        }

        public InfoDataEntity<AssetDocument> DownloadDocument(Guid entryID)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/document-content", entryID);
            // Uses GetData rather than GetInfoDataRequest, so document content takes a different
            // RestClient path than the JSON reads.
            var readResult = RestClient.GetData<AssetDocument>(route);

            return readResult;
        }

        public InfoDataEntity<AssetCredentialsResolved> ResolveCredentials(Guid entryID)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/credentials-result", entryID);
            var readResult = RestClient.GetInfoDataRequest<AssetCredentialsResolved>(route);

            return readResult;
        }

        internal InfoDataEntity<AssetEntry> Update(AssetEntry assetEntryUpdated, UpdateEntryQueryArguments updateEntryQueryArguments)
        {
            if (assetEntryUpdated is null)
            {
                throw new ArgumentNullException("entry");
            }

            var queryString = QueryArguments.ToQueryString(updateEntryQueryArguments);

            // The route comes from the entry's own ID rather than a separate argument.
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + queryString, assetEntryUpdated.ID);

            // The clone, not the caller's instance, is what RestClient serializes and sends.
            var clone = assetEntryUpdated.CloneForSerialization(false);

            var result = RestClient.PutRequest<AssetEntry, InfoDataEntity<AssetEntry>>(route, clone);

            return result;
        }
    }
}
