// Stand-in for AWSSDK.Route53Domains (not served by NuGet): the client and the objects the core and the
// front end read. Amazon's service can't be reached from here: every call fails as not reachable.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Route53Domains.Model;
using Amazon.Runtime;

namespace Amazon.Route53Domains
{
    public class AmazonRoute53DomainsClient : AmazonStandInClient<AmazonRoute53DomainsException>
    {
        public AmazonRoute53DomainsClient(AWSCredentials credentials, RegionEndpoint region) : base("Route 53 Domains", region)
        {
        }

        public AmazonRoute53DomainsClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region) : base("Route 53 Domains", region)
        {
        }

        public Task<ListDomainsResponse> ListDomainsAsync(ListDomainsRequest request, CancellationToken cancellationToken = default) => NotReachable<ListDomainsResponse>();

        public Task<ListOperationsResponse> ListOperationsAsync(ListOperationsRequest request, CancellationToken cancellationToken = default) => NotReachable<ListOperationsResponse>();
    }

    public class AmazonRoute53DomainsException : AmazonServiceException
    {
        public AmazonRoute53DomainsException(string message) : base(message)
        {
        }
    }
}

namespace Amazon.Route53Domains.Model
{
    public class DomainSummary
    {
        public string DomainName { get; set; }

        public bool? AutoRenew { get; set; }

        public bool? TransferLock { get; set; }

        public DateTime? Expiry { get; set; }
    }

    public class OperationSummary
    {
        public string OperationId { get; set; }

        public string Status { get; set; }

        public DateTime? SubmittedDate { get; set; }
    }

    public class ListDomainsRequest
    {
    }

    public class ListDomainsResponse
    {
        public List<DomainSummary> Domains { get; set; } = new List<DomainSummary>();
    }

    public class ListOperationsRequest
    {
    }

    public class ListOperationsResponse
    {
        public List<OperationSummary> Operations { get; set; } = new List<OperationSummary>();
    }
}
