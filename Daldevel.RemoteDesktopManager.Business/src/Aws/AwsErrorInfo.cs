/*
 * Flattens AWS SDK exceptions from four services (EC2, Route 53, Route 53 Domains and Route 53
 * Resolver) into one plain carrier of HTTP status, error code, error type, message and request ID.
 * Each static factory takes one service's exception type and copies the same five values. The
 * SDK's error-type enum is stored as its name string. Code that receives an AwsErrorInfo therefore
 * handles a single shape, whichever of the four clients raised the error.
 */
using System.Net;
using Amazon.EC2;
using Amazon.Route53;
using Amazon.Route53Domains;
using Amazon.Route53Resolver;
using Amazon.Runtime;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsErrorInfo
    {
        public HttpStatusCode StatusCode { get; set; }
        /// <summary>
        /// The string defaults only hold when an instance is built with the parameterless
        /// initializer. Each factory overwrites all five properties with whatever the exception
        /// carries.
        /// </summary>
        public string ErrorCode { get; set; } = string.Empty;
        /// <summary>
        /// Holds the enum name produced by ToString, such as "Sender" or "Receiver", rather than
        /// the enum value itself.
        /// </summary>
        public string ErrorType { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public string RequestId { get; set; } = string.Empty;

        /// <summary>
        /// All four factories follow one pattern. To support another AWS service, add a factory
        /// that copies the same five members from that service's exception type.
        /// </summary>
        public static AwsErrorInfo CreateFromAmazonEC2Exception(AmazonEC2Exception amazonEc2Exception)
        {
            return new AwsErrorInfo()
            {
                ErrorCode = amazonEc2Exception.ErrorCode,
                ErrorType = amazonEc2Exception.ErrorType.ToString(),
                Message = amazonEc2Exception.Message,
                RequestId = amazonEc2Exception.RequestId,
                StatusCode = amazonEc2Exception.StatusCode
            };
        }

        public static AwsErrorInfo CreateFromAmazonRoute53DomainsException(AmazonRoute53DomainsException amazonRoute53DomainsException)
        {
            return new AwsErrorInfo()
            {
                ErrorCode = amazonRoute53DomainsException.ErrorCode,
                ErrorType = amazonRoute53DomainsException.ErrorType.ToString(),
                Message = amazonRoute53DomainsException.Message,
                RequestId = amazonRoute53DomainsException.RequestId,
                StatusCode = amazonRoute53DomainsException.StatusCode
            };
        }

        public static AwsErrorInfo CreateFromAmazonRoute53Exception(AmazonRoute53Exception amazonRoute53Exception)
        {
            return new AwsErrorInfo()
            {
                ErrorCode = amazonRoute53Exception.ErrorCode,
                ErrorType = amazonRoute53Exception.ErrorType.ToString(),
                Message = amazonRoute53Exception.Message,
                RequestId = amazonRoute53Exception.RequestId,
                StatusCode = amazonRoute53Exception.StatusCode
            };
        }

        public static AwsErrorInfo CreateFromAmazonRoute53ResolverException(AmazonRoute53ResolverException amazonRoute53ResolverException)
        {
            return new AwsErrorInfo()
            {
                ErrorCode = amazonRoute53ResolverException.ErrorCode,
                ErrorType = amazonRoute53ResolverException.ErrorType.ToString(),
                Message = amazonRoute53ResolverException.Message,
                RequestId = amazonRoute53ResolverException.RequestId,
                StatusCode = amazonRoute53ResolverException.StatusCode
            };
        }
    }
}
