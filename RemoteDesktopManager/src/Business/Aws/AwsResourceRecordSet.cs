/*
 * Flattens a Route 53 resource record set into plain properties for display, copying its routing
 * fields and joining its record values into one string. RoutingPolicy and Differentiator check the
 * fields in the same order: geolocation, region, positive weight, then failover. Because of that
 * shared order, the policy label and the value that tells records apart come from the same field.
 */
using Amazon.Route53;
using Amazon.Route53.Model;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsResourceRecordSet
    {
        public AwsResourceRecordSet(ResourceRecordSet resourceRecordSet)
        {
            this.Name = resourceRecordSet.Name;
            this.Type = resourceRecordSet.Type;
            this.Failover = resourceRecordSet.Failover;
            this.Region = resourceRecordSet.Region;
            this.Weight = resourceRecordSet.Weight;
            this.MultiValueAnswer = resourceRecordSet.MultiValueAnswer;
            this.GeoLocation = resourceRecordSet.GeoLocation;
            // All record values go into one string separated by four spaces, and an empty record
            // list gives an empty string.
            this.Value = string.Join("    ", from r in resourceRecordSet.ResourceRecords select r.Value);
        }

        public string Differentiator
        {
            get
            {
                // A continent code wins over any country. Otherwise a subdivision is shown after
                // its country with a hyphen, so country US with subdivision WA gives US-WA;
                // without a subdivision, the result is just the country code.
                if (this.GeoLocation != null)
                    return this.GeoLocation.ContinentCode
                        ?? (this.GeoLocation.SubdivisionCode != null
                            ? this.GeoLocation.CountryCode + "-" + this.GeoLocation.SubdivisionCode
                            : this.GeoLocation.CountryCode);
                if (this.Region != null)
                    return this.Region.Value;
                // Only a weight above zero counts as weighted routing, so a weight of 0 falls
                // through to the failover check and then to an empty string.
                if (this.Weight > 0)
                    return this.Weight.ToString();
                if (this.Failover != null)
                    return this.Failover.Value;
                return string.Empty;
            }
        }

        public ResourceRecordSetFailover Failover { get; set; }

        public GeoLocation GeoLocation { get; set; }

        public bool MultiValueAnswer { get; set; }

        public string Name { get; set; }

        public ResourceRecordSetRegion Region { get; set; }

        public string RoutingPolicy
        {
            get
            {
                if (this.GeoLocation != null)
                    return Properties.UIResources.lblGeolocation;
                else if (this.Region != null)
                    return Properties.UIResources.lblLatency;
                else if (this.Weight > 0)
                    return Properties.UIResources.lblWeighted;
                else if (this.Failover != null)
                    return Properties.UIResources.lblFailoverAws;
                else if (this.MultiValueAnswer)
                    return Properties.UIResources.lblMultivalueAnswer;
                else
                    return Properties.UIResources.lblSimple;
            }
        }

        public string Type { get; set; }

        public string Value { get; set; }

        public long Weight { get; set; }
    }
}
