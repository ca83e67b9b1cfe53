/*
 * Wraps an EC2 route table and derives display strings from its associations and tags, keeping the
 * same list instances the SDK object holds. Edge associations have a gateway ID and no subnet ID.
 * Explicit subnet associations have a subnet ID and no gateway ID. An association with both or
 * neither belongs to neither group. Each group has an array form and a display form that collapses
 * several entries into a count.
 */
using Amazon.EC2.Model;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsRouteTable
    {
        public AwsRouteTable(RouteTable routeTable)
        {
            this.Associations = routeTable.Associations;
            this.OwnerId = routeTable.OwnerId;
            this.PropagatingVgws = routeTable.PropagatingVgws;
            this.Routes = routeTable.Routes;
            this.RouteTableId = routeTable.RouteTableId;
            this.Tags = routeTable.Tags;
            this.VpcId = routeTable.VpcId;
        }

        // Summary:
        //     The associations between the route table and one or more subnets or a gateway.
        public List<RouteTableAssociation> Associations { get; set; }

        public string[] EdgeAssociations
        {
            get
            {
                return this.Associations.Where(a => !string.IsNullOrEmpty(a.GatewayId) && string.IsNullOrEmpty(a.SubnetId)).Select(a => a.GatewayId).ToArray();
            }
        }

        public string EdgeAssociationsDisplay
        {
            get
            {
                // Shows nothing for zero gateways and the gateway ID for one. For several it shows
                // a count followed by a lowercase label, so three gateways give 3 and then that
                // label.
                var gateways = this.Associations.Where(a => !string.IsNullOrEmpty(a.GatewayId) && string.IsNullOrEmpty(a.SubnetId)).ToList();
                if (gateways.Count < 1)
                    return string.Empty;
                else if (gateways.Count == 1)
                    return gateways[0].GatewayId ?? string.Empty;
                else
                    return $"{gateways.Count} {Properties.UIResources.lblGatewaysLowercase}";
            }
        }

        public string[] ExplicitSubnetAssociations
        {
            get
            {
                return this.Associations.Where(a => !string.IsNullOrEmpty(a.SubnetId) && string.IsNullOrEmpty(a.GatewayId)).Select(a => a.SubnetId).ToArray();
            }
        }

        public string ExplicitSubnetAssociationsDisplay
        {
            get
            {
                // Follows the same zero, one or many rule as the edge display, counting subnet
                // associations instead.
                var subnets = this.Associations.Where(a => !string.IsNullOrEmpty(a.SubnetId) && string.IsNullOrEmpty(a.GatewayId)).ToList();
                if (subnets.Count < 1)
                    return string.Empty;
                else if (subnets.Count == 1)
                    return subnets[0].SubnetId ?? string.Empty;
                else
                    return $"{subnets.Count} {Properties.UIResources.lblSubnetsLowercase}";
            }
        }

        public string Main
        {
            get
            {
                // A single association flagged as main is enough to mark the whole table as main.
                if (this.Associations.Any(a => a.Main))
                    return Properties.UIResources.lblYes;
                return Properties.UIResources.lblNo;
            }
        }

        public string Name
        {
            get
            {
                // The tag key must match Name exactly, including case. With no such tag the result
                // is null rather than an empty string.
                return this.Tags.FirstOrDefault(t => t.Key == "Name")?.Value;
            }
        }

        // Summary:
        //     The ID of the AWS account that owns the route table.
        public string OwnerId { get; set; }

        // Summary:
        //     Any virtual private gateway (VGW) propagating routes.
        public List<PropagatingVgw> PropagatingVgws { get; set; }

        // Summary:
        //     The routes in the route table.
        public List<Route> Routes { get; set; }

        // Summary:
        //     The ID of the route table.
        public string RouteTableId { get; set; }

        // Summary:
        //     Any tags assigned to the route table.
        public List<Tag> Tags { get; set; }

        // Summary:
        //     The ID of the VPC.
        public string VpcId { get; set; }
    }
}
