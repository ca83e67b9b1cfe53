// Stand-in for AWSSDK.Route53Resolver (not served by NuGet): the client and the objects the core and
// the front end read. Amazon's service can't be reached from here: every call fails as not reachable.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Route53Resolver.Model;
using Amazon.Runtime;

namespace Amazon.Route53Resolver
{
    public class AmazonRoute53ResolverClient : AmazonStandInClient<AmazonRoute53ResolverException>
    {
        public AmazonRoute53ResolverClient(AWSCredentials credentials, RegionEndpoint region) : base("Route 53 Resolver", region)
        {
        }

        public AmazonRoute53ResolverClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region) : base("Route 53 Resolver", region)
        {
        }

        public Task<ListResolverEndpointsResponse> ListResolverEndpointsAsync(ListResolverEndpointsRequest request, CancellationToken cancellationToken = default) => NotReachable<ListResolverEndpointsResponse>();

        public Task<ListResolverRulesResponse> ListResolverRulesAsync(ListResolverRulesRequest request, CancellationToken cancellationToken = default) => NotReachable<ListResolverRulesResponse>();
    }

    public class AmazonRoute53ResolverException : AmazonServiceException
    {
        public AmazonRoute53ResolverException(string message) : base(message)
        {
        }
    }
}

namespace Amazon.Route53Resolver.Model
{
    public class Filter
    {
        public string Name { get; set; }

        public List<string> Values { get; set; } = new List<string>();
    }

    public class ResolverEndpoint
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public string HostVPCId { get; set; }

        public int? IpAddressCount { get; set; }
    }

    public class ResolverRule
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public string DomainName { get; set; }

        public string OwnerId { get; set; }

        public string ResolverEndpointId { get; set; }

        public string RuleType { get; set; }

        public string ShareStatus { get; set; }

        public List<TargetAddress> TargetIps { get; set; } = new List<TargetAddress>();
    }

    public class TargetAddress
    {
    }

    public class ListResolverEndpointsRequest
    {
        public List<Filter> Filters { get; set; } = new List<Filter>();
    }

    public class ListResolverEndpointsResponse
    {
        public List<ResolverEndpoint> ResolverEndpoints { get; set; } = new List<ResolverEndpoint>();
    }

    public class ListResolverRulesRequest
    {
    }

    public class ListResolverRulesResponse
    {
        public List<ResolverRule> ResolverRules { get; set; } = new List<ResolverRule>();
    }
}
