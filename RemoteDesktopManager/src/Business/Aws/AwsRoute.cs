/*
 * Copies an EC2 route into settable properties and derives display values from them: the
 * destination, whether the route was propagated, and a single target. The target is picked from a
 * snapshot of the gateway, instance, interface and peering IDs taken in the constructor. Target
 * therefore reflects the route as it was passed in, not later changes to those ID properties.
 */
using Amazon.EC2;
using Amazon.EC2.Model;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsRoute
    {
        public AwsRoute(Route route)
        {
            this.CarrierGatewayId = route.CarrierGatewayId;
            this.CoreNetworkArn = route.CoreNetworkArn;
            this.DestinationCidrBlock = route.DestinationCidrBlock;
            this.DestinationIpv6CidrBlock = route.DestinationIpv6CidrBlock;
            this.DestinationPrefixListId = route.DestinationPrefixListId;
            this.EgressOnlyInternetGatewayId = route.EgressOnlyInternetGatewayId;
            this.GatewayId = route.GatewayId;
            this.InstanceId = route.InstanceId;
            this.InstanceOwnerId = route.InstanceOwnerId;
            this.LocalGatewayId = route.LocalGatewayId;
            this.NatGatewayId = route.NatGatewayId;
            this.NetworkInterfaceId = route.NetworkInterfaceId;
            this.Origin = route.Origin;
            this.State = route.State;
            this.TransitGatewayId = route.TransitGatewayId;
            this.VpcPeeringConnectionId = route.VpcPeeringConnectionId;

            // The order here sets the priority for Target, where the first non-empty ID wins. A
            // route with both an instance ID and a gateway ID reports the instance ID, because
            // instance comes before gateway in this list.
            this.PossibleTargets = new string[] { route.CarrierGatewayId,
                route.EgressOnlyInternetGatewayId,
                route.InstanceId,
                route.GatewayId,
                route.LocalGatewayId,
                route.NatGatewayId,
                route.NetworkInterfaceId,
                route.VpcPeeringConnectionId,
                route.TransitGatewayId
            };
        }

        public string CarrierGatewayId { get; set; }

        public string CoreNetworkArn { get; set; }

        public string Destination
        {
            get
            {
                // The IPv4 block is preferred, and the IPv6 block is returned only when the IPv4
                // one is null or empty; it may itself be null. A prefix-list destination is not
                // considered here.
                if (!string.IsNullOrEmpty(this.DestinationCidrBlock))
                    return this.DestinationCidrBlock;

                return this.DestinationIpv6CidrBlock;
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
                // Reports yes only when the origin value is exactly EnableVgwRoutePropagation, and
                // any other origin gives no.
                if (this.Origin.Value == "EnableVgwRoutePropagation")
                    return Properties.UIResources.lblYes;
                return Properties.UIResources.lblNo;
            }
        }

        public RouteState State { get; set; }

        public string Target
        {
            get
            {
                // Returns null when every captured ID is null or empty.
                return this.PossibleTargets.FirstOrDefault(t => !string.IsNullOrEmpty(t));
            }
        }

        public string TransitGatewayId { get; set; }

        public string VpcPeeringConnectionId { get; set; }

        private string[] PossibleTargets { get; set; }
    }
}
