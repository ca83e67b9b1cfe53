/*
 * Updates a handbook page by PUT to /hub/v1/handbook-pages/{id}, sending a serialization clone of
 * the page.
 */
using System;
using System.Globalization;

using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Api
{
    public class HandbookPageApi
    {
        const string RoutePrefix = "/hub/v1/handbook-pages/{0}";
        public HandbookPageApi(RestClient restClient)
        {
            RestClient = restClient;
        }

        private RestClient RestClient { get; set; }

        public InfoDataEntity<AssetHandbookPage> Update(AssetHandbookPage page)
        {
            if (page is null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            // The ID is read before the parameter is replaced by its clone. Reassigning page only
            // changes the local variable, so the caller's object stays as passed.
            var pageID = page.ID;
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix, pageID);

            page = page.CloneForSerialization(true);

            var result = RestClient.PutRequest<AssetHandbookPage, InfoDataEntity<AssetHandbookPage>>(route, page);

            return result;
        }
    }
}
