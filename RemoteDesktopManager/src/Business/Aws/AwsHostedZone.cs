/*
 * Wraps a Route 53 hosted zone together with its record sets, copying the zone's name, config, ID
 * and record count once at construction. Description, IDDisplay and Type are derived on each read
 * from the stored config and ID.
 */
using System;
using System.Linq;
using Amazon.Route53.Model;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.Aws;

public class AwsHostedZone
{
    public AwsHostedZone(HostedZone zone,
        AwsResourceRecordSet[] resourceRecordSets)
    {
        this.Name = zone.Name;
        this.Config = zone.Config;
        this.ID = zone.Id;
        this.ResourceRecordSetCount = zone.ResourceRecordSetCount;
        this.ResourceRecordSets = resourceRecordSets;
    }

    public HostedZoneConfig Config { get; set; }

    public string Description
    {
        get { return this.Config.Comment; }
    }

    public string ID { get; set; }

    public string IDDisplay
    {
        // Keeps only the text after the last slash, e.g. "/hostedzone/Z1" gives "Z1"; a null ID
        // yields null.
        get { return this.ID?.Split('/').Last(); }
    }

    public string Name { get; set; }

    public long ResourceRecordSetCount { get; set; }

    public AwsResourceRecordSet[] ResourceRecordSets { get; set; }

    public string Type
    {
        get { return this.Config.PrivateZone ? UIResources.lblPrivate : UIResources.lblPublic; }
    }
}
