/*
 * Wraps a Route 53 hosted zone together with record sets that have already been converted, for
 * display. The constructor copies the name, ID, config and record-set count from the SDK object.
 * Description, IDDisplay and Type are worked out on every read from the stored Config and ID.
 */
using System;
using System.Linq;
using Amazon.Route53.Model;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsHostedZone
    {
        public AwsHostedZone(HostedZone zone, AwsResourceRecordSet[] resourceRecordSets)
        {
            Name = zone.Name;
            Config = zone.Config;
            ID = zone.Id;
            // An unset count becomes 0, so this is not an exact count of ResourceRecordSets.
            ResourceRecordSetCount = zone.ResourceRecordSetCount.GetValueOrDefault();
            ResourceRecordSets = resourceRecordSets;
        }

        public HostedZoneConfig Config { get; set; }

        public string Description { get { return Config.Comment; } }

        public string ID { get; set; }

        /// <summary>
        /// Keeps only the text after the last slash. For example, "/hostedzone/Z123" gives "Z123".
        /// An ID with no slash is returned whole, and a null ID gives null.
        /// </summary>
        public string IDDisplay { get { return ID?.Split('/').Last(); } }

        public string Name { get; set; }

        public long ResourceRecordSetCount { get; set; }

        public AwsResourceRecordSet[] ResourceRecordSets { get; set; }

        public string Type
        {
            get
            {
                // An unset PrivateZone flag is read as false, so the zone is labelled public.
                if (Config.PrivateZone.GetValueOrDefault())
                {
                    return Properties.UIResources.lblPrivate;
                }

                return Properties.UIResources.lblPublic;
            }
        }
    }
}
