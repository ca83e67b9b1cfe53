/*
 * Flattens an EC2 route-table route into display properties. The constructor copies each SDK field
 * and also stores the gateway and target IDs in a fixed priority order. Target returns the first
 * of these that is non-empty. Destination prefers the IPv4 block over the IPv6 one. Propagated
 * turns the route origin into a localized yes or no.
 */
using System.Linq;
using Amazon.EC2;
using Amazon.EC2.Model;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsRoute
    {
        public AwsRoute(Route route) 
        { 
            CarrierGatewayId = route.CarrierGatewayId;
            CoreNetworkArn = route.CoreNetworkArn;
            DestinationCidrBlock = route.DestinationCidrBlock;
            DestinationIpv6CidrBlock = route.DestinationIpv6CidrBlock;
            DestinationPrefixListId = route.DestinationPrefixListId;
            EgressOnlyInternetGatewayId = route.EgressOnlyInternetGatewayId;
            GatewayId = route.GatewayId;
            InstanceId = route.InstanceId;
            InstanceOwnerId = route.InstanceOwnerId;
            LocalGatewayId = route.LocalGatewayId;
            NatGatewayId = route.NatGatewayId;
            NetworkInterfaceId = route.NetworkInterfaceId;
            Origin = route.Origin;
            State = route.State;
            TransitGatewayId = route.TransitGatewayId;
            VpcPeeringConnectionId = route.VpcPeeringConnectionId;

            // Order matters, because Target takes the first non-empty entry. If a route has both
            // InstanceId and GatewayId, the instance ID is shown. CoreNetworkArn and
            // DestinationPrefixListId are not in this list, so they are never shown as the target.
            PossibleTargets = new [] { route.CarrierGatewayId, route.EgressOnlyInternetGatewayId, route.InstanceId, route.GatewayId, route.LocalGatewayId, route.NatGatewayId, route.NetworkInterfaceId, route.VpcPeeringConnectionId, route.TransitGatewayId };
        }

        public string CarrierGatewayId { get; set; }
        
        public string CoreNetworkArn { get; set; }

        public string Destination
        {
            get
            {
                if (!string.IsNullOrEmpty(DestinationCidrBlock))
                {
                    return DestinationCidrBlock;
                }

                return DestinationIpv6CidrBlock;
            }
        }

        public string DestinationCidrBlock { get; set; }

        public string DestinationIpv6CidrBlock { get; set; }

        public string DestinationPrefixListId { get; set; }

        public string EgressOnlyInternetGatewayId { get; set; }

        public string GatewayId { get; set; }

        public string InstanceId { get; set; }

        public string InstanceOwnerId { get; set; }

        public string LocalGatewayId { get; set; }

        public string NatGatewayId { get; set; }

        public string NetworkInterfaceId { get; set; }

        public RouteOrigin Origin { get; set; }

        public string Propagated
        {
            get
            {
                // The comparison is ordinal and case-sensitive. Only the exact value
                // "EnableVgwRoutePropagation" gives yes; an origin such as "CreateRoute" gives no.
                if (!string.Equals(Origin.Value, "EnableVgwRoutePropagation"))
                {
                    return Properties.UIResources.lblNo;
                }

                return Properties.UIResources.lblYes;
            }
        }

        public RouteState State { get; set; }

        /// <summary>
        /// Returns null when every candidate is empty. For example, a route with only GatewayId set
        /// to "igw-1" gives "igw-1".
        /// </summary>
        public string Target => PossibleTargets.FirstOrDefault(t => !string.IsNullOrEmpty(t));

        public string TransitGatewayId { get; set; }

        public string VpcPeeringConnectionId { get; set; }

        /// <summary>
        /// Set only by the constructor, which fixes the candidate order for Target.
        /// </summary>
        private string[] PossibleTargets { get; set; }
    }
}
