/*
 * Handles a single repository under /hub/v1/repositories/{id}: read, update, delete, and reading
 * or replacing its security settings at the /security sub-path. Every method formats the route
 * with the invariant culture and forwards it to the matching RestClient verb. The result wrapper
 * is returned unchanged.
 */
using System;
using System.Globalization;

using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Api
{
    
    public class RepositoryApi
    {
        const string RoutePrefix = "/hub/v1/repositories/{0}";
        
        public RepositoryApi(RestClient restClient)
        {
            RestClient = restClient;
        }

        private RestClient RestClient { get; set; }

        public InfoDataEntity<AssetRepository> Get(Guid repositoryID)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix, repositoryID);

            var getResult = RestClient.GetInfoDataRequest<AssetRepository>(route);

            return getResult;
        }

        public InfoDataEntity<AssetRepository> Update(AssetRepository assetRepositoryUpdated)
        {
            if (assetRepositoryUpdated is null)
            {
                throw new ArgumentNullException("vault");
            }

            // The target route comes from the object's own ID, and the object itself is sent as
            // passed, with no CloneForSerialization step.
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix, assetRepositoryUpdated.ID);

            var putResult = RestClient.PutRequest<AssetRepository, InfoDataEntity<AssetRepository>>(route, assetRepositoryUpdated);

            return putResult;

        }

        /// <summary>
        /// Shares its route with Get and Update; only the HTTP verb differs.
        /// </summary>
        public DeleteInfoEntity Delete(Guid repositoryID)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix, repositoryID);
            var deleteResult = RestClient.DeleteRequest(route);

            return deleteResult;
        }

        public InfoDataEntity<AssetRepositorySecurity> GetSecurity(Guid repositoryID)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/security", repositoryID);

            var getResult = RestClient.GetInfoDataRequest<AssetRepositorySecurity>(route);

            return getResult;
        }

        /// <summary>
        /// PUTs to the same sub-path that GetSecurity reads, so a read-modify-write of security
        /// uses one route.
        /// </summary>
        public InfoDataEntity<AssetRepositorySecurity> UpdateSecurity(Guid repositoryID, AssetRepositorySecurity security)
        {
            var route = string.Format(CultureInfo.InvariantCulture, RoutePrefix + "/security", repositoryID);

            var putResult = RestClient.PutRequest<AssetRepositorySecurity, InfoDataEntity<AssetRepositorySecurity>>(route, security);

            return putResult;
        }
    }
}
