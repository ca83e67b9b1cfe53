/*
 * Covers the repository collection route, /hub/v1/repositories. Create POSTs a serialization clone
 * of a new repository, and Get lists repository summaries, both through the shared RestClient.
 */
using System;

using Daldevel.Hub.Interoperability.Common;

namespace Daldevel.Hub.Interoperability.Api
{
    public class RepositoriesApi
    {
        const string RoutePrefix = "/hub/v1/repositories";

        public RepositoriesApi(RestClient restClient)
        {
            RestClient = restClient;
        }

        private RestClient RestClient { get; set; }

        public InfoDataEntity<AssetRepository> Create(AssetRepository repository)
        {
            if (repository is null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            // Reassigning the parameter to the clone leaves the caller's instance untouched; only
            // the clone is posted.
            repository = repository.CloneForSerialization(false);

            var result = RestClient.PostRequest<AssetRepository, InfoDataEntity<AssetRepository>>(RoutePrefix, repository);

            return result;
        }

        public InfoMultipleDataEntity<AssetRepositorySummary> Get()
        {
            var result = RestClient.GetInfoMultipleDataRequest<AssetRepositorySummary>(RoutePrefix);

            return result;
        }


    }
}
