/*
 * Carries the credentials and region endpoint for an AWS API call; only the session token may be
 * omitted.
 */
namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public sealed class AwsApiCallInfo
    {
        public required string AccessKeyId { get; set; }
        public required Amazon.RegionEndpoint Endpoint { get; set; }
        public required string SecretAccessKey { get; set; }
        public string? SessionToken { get; set; }
    }
}
