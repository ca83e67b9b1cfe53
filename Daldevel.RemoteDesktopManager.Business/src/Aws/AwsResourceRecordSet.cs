/*
 * Converts a Route 53 record set into fields for display. The constructor copies the routing
 * fields and replaces an unset Weight or MultiValueAnswer with 0 or false. RoutingPolicy and
 * Differentiator test the same fields in the same order: geolocation, then region, then a positive
 * weight, then failover. Because of that shared order, the differentiator always belongs to the
 * policy that is shown. A multivalue or simple record has no differentiator and gives an empty
 * string.
 */
using System.Linq;
using Amazon.Route53;
using Amazon.Route53.Model;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsResourceRecordSet
    {
        public AwsResourceRecordSet(ResourceRecordSet resourceRecordSet)
        {
            Name = resourceRecordSet.Name;
            Type = resourceRecordSet.Type;
            Failover = resourceRecordSet.Failover;
            Region = resourceRecordSet.Region;
            Weight = resourceRecordSet.Weight.GetValueOrDefault();
            MultiValueAnswer = resourceRecordSet.MultiValueAnswer.GetValueOrDefault();
            GeoLocation = resourceRecordSet.GeoLocation;
            Value = string.Join("    ", resourceRecordSet.ResourceRecords.Select(r => r.Value));
        }

        public string Differentiator
        {
            get
            {
                if (GeoLocation != null)
                {
                    return GeoLocation.ContinentCode;
                }
                else if (Region != null)
                {
                    return Region.Value;
                }
                else if (Weight > 0)
                {
                    return Weight.ToString();
                }
                else if (Failover != null)
                {
                    return Failover.Value;
                }

                return string.Empty;
            }
        }

        public ResourceRecordSetFailover Failover { get; set; }

        public GeoLocation GeoLocation { get; set; }

        public bool MultiValueAnswer { get; set; }

        public string Name { get; set; }

        public ResourceRecordSetRegion Region { get; set; }

        /// <summary>
        /// The first matching field decides the label. If both GeoLocation and Region are set, for
        /// example, the record is labelled geolocation. Keep this order in step with
        /// Differentiator.
        /// </summary>
        public string RoutingPolicy
        {
            get
            {
                if (GeoLocation != null)
                {
                    return Properties.UIResources.lblGeolocation;
                }
                else if (Region != null)
                {
                    return Properties.UIResources.lblLatency;
                }
                else if (Weight > 0)
                {
                    return Properties.UIResources.lblWeighted;
                }
                else if (Failover != null)
                {
                    return Properties.UIResources.lblFailoverAws;
                }
                else if (MultiValueAnswer)
                {
                    return Properties.UIResources.lblMultivalueAnswer;
                }

                // Reached when no routing field is set, so the record is labelled simple.
                return Properties.UIResources.lblSimple;
            }
        }

        public string Type { get; set; }

        public string Value { get; set; }

        public long Weight { get; set; }
    }
}
