/*
 * Wraps an EC2 route table for display. The constructor stores the SDK's list references as they
 * are. Every association-based property filters Associations again on each read. A gateway
 * association has a gateway ID and no subnet ID, and a subnet association is the reverse. An
 * association with both IDs, or with neither, is counted in neither group. Main, Name and the two
 * Display properties turn these filters into short strings.
 */
using System.Collections.Generic;
using System.Linq;
using Amazon.EC2.Model;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsRouteTable
    {
        public AwsRouteTable(RouteTable routeTable) 
        { 
            Associations = routeTable.Associations;
            OwnerId = routeTable.OwnerId;
            PropagatingVgws = routeTable.PropagatingVgws;
            Routes = routeTable.Routes;
            RouteTableId = routeTable.RouteTableId;
            Tags = routeTable.Tags;
            VpcId = routeTable.VpcId;
        }

        public List<RouteTableAssociation> Associations { get; set; }

        /// <summary>
        /// Returns the IDs of gateway associations, using the same filter as
        /// EdgeAssociationsDisplay.
        /// </summary>
        public string[] EdgeAssociations => 
            Associations
                .Where(a => !string.IsNullOrEmpty(a.GatewayId) && string.IsNullOrEmpty(a.SubnetId))
                .Select(a => a.GatewayId)
                .ToArray();

        public string EdgeAssociationsDisplay
        {
            get
            {
                var gatewayAssociations = Associations
                    .Where(a => !string.IsNullOrEmpty(a.GatewayId) && string.IsNullOrEmpty(a.SubnetId))
                    .ToList();

                // Zero matches give an empty string and exactly one match gives its gateway ID.
                // Three matches, for example, give "3" followed by the localized gateways label.
                if (gatewayAssociations.Count < 1)
                {
                    return string.Empty;
                }

                if (gatewayAssociations.Count == 1)
                {
                    return gatewayAssociations[0].GatewayId ?? "";
                }

                return $"{gatewayAssociations.Count} {Properties.UIResources.lblGateways}";
            }
        }

        /// <summary>
        /// Returns the IDs of subnet associations, using the same filter as
        /// ExplicitSubnetAssociationsDisplay.
        /// </summary>
        public string[] ExplicitSubnetAssociations =>
            Associations
                .Where(a => !string.IsNullOrEmpty(a.SubnetId) && string.IsNullOrEmpty(a.GatewayId))
                .Select(a => a.SubnetId)
                .ToArray();

        public string ExplicitSubnetAssociationsDisplay
        {
            get
            {
                var subnetAssociations = Associations
                    .Where(a => !string.IsNullOrEmpty(a.SubnetId) && string.IsNullOrEmpty(a.GatewayId))
                    .ToList();

                // Works the same way as the gateway version. Zero matches give empty, one gives
                // the subnet ID, and two give "2" with the localized subnets label.
                if (subnetAssociations.Count < 1)
                {
                    return string.Empty;
                }

                if (subnetAssociations.Count == 1)
                {
                    return subnetAssociations[0].SubnetId ?? "";
                }

                return $"{subnetAssociations.Count} {Properties.UIResources.lblSubnetsLowercase}";
            }
        }

        public string Main
        {
            get
            {
                // Gives yes when any association is flagged main. An unset flag counts as not
                // main.
                if (!Associations.Any(a => a.Main.HasValue && a.Main.Value))
                {
                    return Properties.UIResources.lblNo;
                }

                return Properties.UIResources.lblYes;
            }
        }

        /// <summary>
        /// Takes the first tag keyed "Name", so duplicate keys do not throw. A table with no such
        /// tag gets an empty name.
        /// </summary>
        public string Name => Tags.FirstOrDefault(t => t.Key == "Name")?.Value ?? string.Empty;

        public string OwnerId { get; set; }

        public List<PropagatingVgw> PropagatingVgws { get; set; }

        public List<Route> Routes { get; set; }

        public string RouteTableId { get; set; }

        public List<Tag> Tags { get; set; }

        public string VpcId { get; set; }
    }
}
