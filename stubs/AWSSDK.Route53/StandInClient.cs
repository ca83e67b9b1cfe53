// Stand-in for the base of the AWS service clients that NuGet doesn't serve here (Route 53, Route 53
// Domains, Route 53 Resolver): every call fails with the service's own exception, as not reachable.
using System;
using System.Net;
using System.Threading.Tasks;
using Amazon.Runtime;

namespace Amazon
{
    public abstract class AmazonStandInClient<TException> : IDisposable where TException : AmazonServiceException
    {
        private readonly string _service;
        private readonly RegionEndpoint _region;

        protected AmazonStandInClient(string service, RegionEndpoint region)
        {
            _service = service;
            _region = region;
        }

        protected Task<T> NotReachable<T>()
        {
            var exception = (TException)Activator.CreateInstance(typeof(TException), $"Amazon {_service} ({_region?.SystemName}) is not reachable: this build has no client for it.");
            exception.ErrorType = ErrorType.Unknown;
            exception.StatusCode = HttpStatusCode.ServiceUnavailable;
            return Task.FromException<T>(exception);
        }

        public void Dispose()
        {
        }
    }
}
