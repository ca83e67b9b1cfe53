// Stand-in for AWSSDK.Route53 (not served by NuGet): the Route 53 client and the model objects the core
// and the front end read. Built on the served AWSSDK.Core (credentials, regions, service exceptions).
// Amazon's service can't be reached from here: every call fails as not reachable.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Route53.Model;
using Amazon.Runtime;

namespace Amazon.Route53
{
    public class AmazonRoute53Client : AmazonStandInClient<AmazonRoute53Exception>
    {
        public AmazonRoute53Client(AWSCredentials credentials, RegionEndpoint region) : base("Route 53", region)
        {
        }

        public AmazonRoute53Client(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region) : base("Route 53", region)
        {
        }

        public Task<ListHostedZonesResponse> ListHostedZonesAsync(ListHostedZonesRequest request, CancellationToken cancellationToken = default) => NotReachable<ListHostedZonesResponse>();

        public Task<ListResourceRecordSetsResponse> ListResourceRecordSetsAsync(ListResourceRecordSetsRequest request, CancellationToken cancellationToken = default) => NotReachable<ListResourceRecordSetsResponse>();

        public Task<ListTrafficPoliciesResponse> ListTrafficPoliciesAsync(ListTrafficPoliciesRequest request, CancellationToken cancellationToken = default) => NotReachable<ListTrafficPoliciesResponse>();

        public Task<ListTrafficPolicyInstancesResponse> ListTrafficPolicyInstancesAsync(ListTrafficPolicyInstancesRequest request, CancellationToken cancellationToken = default) => NotReachable<ListTrafficPolicyInstancesResponse>();
    }

    public class AmazonRoute53Exception : AmazonServiceException
    {
        public AmazonRoute53Exception(string message) : base(message)
        {
        }
    }

    public class RRType : ConstantClass
    {
        public RRType(string value) : base(value)
        {
        }
    }

    public class ResourceRecordSetFailover : ConstantClass
    {
        public ResourceRecordSetFailover(string value) : base(value)
        {
        }
    }

    public class ResourceRecordSetRegion : ConstantClass
    {
        public ResourceRecordSetRegion(string value) : base(value)
        {
        }
    }
}

namespace Amazon.Route53.Model
{
    public class HostedZone
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public HostedZoneConfig Config { get; set; }

        public long? ResourceRecordSetCount { get; set; }
    }

    public class HostedZoneConfig
    {
        public string Comment { get; set; }

        public bool? PrivateZone { get; set; }
    }

    public class ResourceRecordSet
    {
        public string Name { get; set; }

        public RRType Type { get; set; }

        public long? TTL { get; set; }

        public long? Weight { get; set; }

        public bool? MultiValueAnswer { get; set; }

        public ResourceRecordSetFailover Failover { get; set; }

        public ResourceRecordSetRegion Region { get; set; }

        public GeoLocation GeoLocation { get; set; }

        public List<ResourceRecord> ResourceRecords { get; set; } = new List<ResourceRecord>();
    }

    public class ResourceRecord
    {
        public string Value { get; set; }
    }

    public class GeoLocation
    {
        public string ContinentCode { get; set; }
    }

    public class TrafficPolicySummary
    {
        public string Name { get; set; }

        public int? TrafficPolicyCount { get; set; }
    }

    public class TrafficPolicyInstance
    {
        public string Name { get; set; }

        public string State { get; set; }

        public string TrafficPolicyId { get; set; }

        public RRType TrafficPolicyType { get; set; }

        public int? TrafficPolicyVersion { get; set; }

        public long? TTL { get; set; }
    }

    public class ListHostedZonesRequest
    {
    }

    public class ListHostedZonesResponse
    {
        public List<HostedZone> HostedZones { get; set; } = new List<HostedZone>();
    }

    public class ListResourceRecordSetsRequest
    {
        public string HostedZoneId { get; set; }
    }

    public class ListResourceRecordSetsResponse
    {
        public List<ResourceRecordSet> ResourceRecordSets { get; set; } = new List<ResourceRecordSet>();
    }

    public class ListTrafficPoliciesRequest
    {
    }

    public class ListTrafficPoliciesResponse
    {
        public List<TrafficPolicySummary> TrafficPolicySummaries { get; set; } = new List<TrafficPolicySummary>();
    }

    public class ListTrafficPolicyInstancesRequest
    {
    }

    public class ListTrafficPolicyInstancesResponse
    {
        public List<TrafficPolicyInstance> TrafficPolicyInstances { get; set; } = new List<TrafficPolicyInstance>();
    }
}
