using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What the embedded S3 explorer asks of S3Manager (written from its calls): the client for an entry or a
    /// region, the regions by name, bucket creation and the messages of the service's errors.
    /// </summary>
    internal static class S3ManagerExplorer
    {
        extension(S3Manager)
        {
            /// <summary>The SDK's region of an S3 region; US East (N. Virginia) for none.</summary>
            public static RegionEndpoint GetRegionEndpointFromS3Region(S3Region region)
                => RegionEndpoint.GetBySystemName(string.IsNullOrEmpty(region?.Value) ? "us-east-1" : region.Value);

            /// <summary>The S3 region named (a name GetRegionArray gives); US East for none or another provider's.</summary>
            public static S3Region GetAwsRegionFromEndpoint(string region, S3ProviderType providerType)
                => S3Region.FindValue((providerType == S3ProviderType.AWS || providerType == S3ProviderType.AmazonAws) && !string.IsNullOrEmpty(region) ? region : "us-east-1");

            public static IAmazonS3 GetS3Client(string accessKeyId, string secretAccessKey, RegionEndpoint regionEndpoint)
                => new AmazonS3Client(accessKeyId, secretAccessKey, regionEndpoint);

            /// <summary>
            /// The client for the entry's provider, as the S3 data source makes it: AWS in the region given, the
            /// other providers at their address (the entry's service address for a custom one).
            /// </summary>
            public static IAmazonS3 GetS3Client(S3Connection connection, RegionEndpoint regionEndpoint)
            {
                var config = new AmazonS3Config { ForcePathStyle = connection.ForcePathStyle };
                switch (connection.S3Provider)
                {
                    case S3ProviderType.GreenQloud:
                        config.ServiceURL = "https://s.greenqloud.com";
                        break;
                    case S3ProviderType.HostEurope:
                        config.ServiceURL = "https://cs.hosteurope.de";
                        break;
                    case S3ProviderType.CreditCloud:
                        config.ServiceURL = connection.ServiceURL;
                        break;
                    default:
                        config.RegionEndpoint = regionEndpoint;
                        break;
                }

                return new AmazonS3Client(connection.AccessKeyId, connection.SecretAccessKeyID, config);
            }

            /// <summary>Creates the bucket (in the region named, on AWS); the service's refusal is shown.</summary>
            public static void CreateBucket(S3Connection connection, IAmazonS3 client, string name, string region)
            {
                try
                {
                    var request = new PutBucketRequest { BucketName = name };
                    if ((connection.S3Provider == S3ProviderType.AWS || connection.S3Provider == S3ProviderType.AmazonAws) && !string.IsNullOrEmpty(region))
                    {
                        request.BucketRegionName = region;
                    }

                    client.PutBucketAsync(request).Wait();
                }
                catch (System.AggregateException ex) when (ex.InnerException is AmazonS3Exception s3Exception)
                {
                    S3Manager.ManageAmazonS3Exception(s3Exception, "Create Bucket");
                }
            }

            /// <summary>
            /// Shows the message of the service's error, as the S3 data source does for the codes it knows; any
            /// other error is logged with the action that met it. True when the error was a known one.
            /// </summary>
            public static bool ManageAmazonS3Exception(AmazonS3Exception exception, string action)
            {
                switch (exception?.ErrorCode)
                {
                    case "InvalidAccessKeyId":
                    case "InvalidSecurity":
                    case "SignatureDoesNotMatch":
                        UIManager.ShowErrorMessage(MsgResources.PleaseCheckTheProvidedAWSCredentials);
                        return true;
                    case "NoSuchBucket":
                        UIManager.ShowErrorMessage(MsgResources.S3BucketNotFound);
                        return true;
                    case "InvalidBucketName":
                        UIManager.ShowErrorMessage(MsgResources.S3InvalidBucketName);
                        return true;
                    default:
                        LogManager.LogError(action + ": " + exception?.Message);
                        return false;
                }
            }
        }
    }
}
