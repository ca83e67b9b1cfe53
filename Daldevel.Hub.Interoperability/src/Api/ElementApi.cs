/*
 * Reads and replaces the security settings of a hub element over REST. Both methods build the same
 * route, /hub/v1/elements/{id}/security, with the element's Guid filling the placeholder. They
 * then hand it to the shared RestClient, GET for reading and PUT for writing.
 */
using System;
using System.Globalization;

using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Api
{
    public class ElementApi
    {
        const string RoutePrefix = "/hub/v1/elements/{0}";

        public ElementApi(RestClient restClient)
        {
            RestClient = restClient;
        }

        private RestClient RestClient { get; set; }

        public InfoDataEntity<AssetElementSecurity> GetSecurity(Guid elementID)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/security", elementID);
            return RestClient.GetInfoDataRequest<AssetElementSecurity>(route);
        }

        public InfoDataEntity<AssetElementSecurity> UpdateSecurity(Guid elementID, AssetElementSecurity security)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/security", elementID);
            // The security object is passed to RestClient as given, with no CloneForSerialization
            // step.
            return RestClient.PutRequest<AssetElementSecurity, InfoDataEntity<AssetElementSecurity>>(route, security);
        }

    }
}
