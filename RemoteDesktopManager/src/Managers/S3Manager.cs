using System.Collections.Generic;
using System.Linq;
using Amazon;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Amazon S3 helpers over the AWS SDK.
    /// </summary>
    public static partial class S3Manager
    {
        private static readonly Dictionary<AmazonRegionEndpoint, string> SystemNames = new Dictionary<AmazonRegionEndpoint, string>
        {
            [AmazonRegionEndpoint.AsiaPacificTokyo] = "ap-northeast-1",
            [AmazonRegionEndpoint.APNortheast1] = "ap-northeast-1",
            [AmazonRegionEndpoint.AsiaPacificSeoul] = "ap-northeast-2",
            [AmazonRegionEndpoint.APNortheast2] = "ap-northeast-2",
            [AmazonRegionEndpoint.APNortheast3] = "ap-northeast-3",
            [AmazonRegionEndpoint.AsiaPacificMumbai] = "ap-south-1",
            [AmazonRegionEndpoint.APSouth1] = "ap-south-1",
            [AmazonRegionEndpoint.AsiaPacificSingapore] = "ap-southeast-1",
            [AmazonRegionEndpoint.APSoutheast1] = "ap-southeast-1",
            [AmazonRegionEndpoint.AsiaPacificSydney] = "ap-southeast-2",
            [AmazonRegionEndpoint.APSoutheast2] = "ap-southeast-2",
            [AmazonRegionEndpoint.CanadaCentral] = "ca-central-1",
            [AmazonRegionEndpoint.CACentral1] = "ca-central-1",
            [AmazonRegionEndpoint.EUCentralFrankfurt] = "eu-central-1",
            [AmazonRegionEndpoint.EUCentral1] = "eu-central-1",
            [AmazonRegionEndpoint.EUWestIreland] = "eu-west-1",
            [AmazonRegionEndpoint.EUWest1] = "eu-west-1",
            [AmazonRegionEndpoint.EUWestLondon] = "eu-west-2",
            [AmazonRegionEndpoint.EUWest2] = "eu-west-2",
            [AmazonRegionEndpoint.EUWest3] = "eu-west-3",
            [AmazonRegionEndpoint.EUNorth1] = "eu-north-1",
            [AmazonRegionEndpoint.SouthAmericaSaoPaulo] = "sa-east-1",
            [AmazonRegionEndpoint.SAEast1] = "sa-east-1",
            [AmazonRegionEndpoint.USEastOhio] = "us-east-2",
            [AmazonRegionEndpoint.USEast2] = "us-east-2",
            [AmazonRegionEndpoint.USWestNCalifornia] = "us-west-1",
            [AmazonRegionEndpoint.USWest1] = "us-west-1",
            [AmazonRegionEndpoint.USWestOregon] = "us-west-2",
            [AmazonRegionEndpoint.USWest2] = "us-west-2",
            [AmazonRegionEndpoint.ChinaBeijing] = "cn-north-1",
            [AmazonRegionEndpoint.CNNorth1] = "cn-north-1",
            [AmazonRegionEndpoint.CNNorthWest1] = "cn-northwest-1",
            [AmazonRegionEndpoint.USGovCloudWestOregon] = "us-gov-west-1",
            [AmazonRegionEndpoint.USGovCloudWest1] = "us-gov-west-1",
        };

        /// <summary>The SDK's region; US East (N. Virginia) for the default, unknown or unset one.</summary>
        public static RegionEndpoint AmazonRegionEndpointToRegionEndpoint(AmazonRegionEndpoint endpoint)
            => RegionEndpoint.GetBySystemName(SystemNames.TryGetValue(endpoint, out var name) ? name : "us-east-1");

        /// <summary>
        /// The regions a new bucket can be created in: AWS's region names; the other providers have one fixed address
        /// and no regions.
        /// </summary>
        public static string[] GetRegionArray(S3ProviderType providerType)
            => providerType == S3ProviderType.AWS || providerType == S3ProviderType.AmazonAws ? SystemNames.Values.Distinct().ToArray() : new string[0];
    }
}
