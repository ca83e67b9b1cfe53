/*
 * Wraps the AWS EC2, Route 53, Route 53 Domains and Route 53 Resolver SDK clients behind blocking
 * static calls, and turns EC2 instances into remote desktop connections. Every service call builds
 * a fresh client from an AwsApiCallInfo, waits on the async SDK method with
 * GetAwaiter().GetResult(), and reports a service failure through an out AwsErrorInfo that
 * ManageException fills for the four service exception families, alongside a null or false result
 * where the method returns one. Instance listing runs through GetRunningInstances, which
 * normalises each instance's state code and platform, and then GetRunningInstancesWrapped, which
 * wraps each Instance in an AwsInstance. CreateConnection and QuickConnect take an AwsInstance,
 * pick SSH or RDP from its platform, let the user choose among its non-empty host names and
 * addresses, expand $Property$ tokens in the name through ResolveAWSVariables, and then save or
 * open the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Text.RegularExpressions;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.Route53;
using Amazon.Route53.Model;
using Amazon.Route53Domains;
using Amazon.Route53Domains.Model;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Amazon.Runtime;
using Amazon.Route53Resolver;
using ConnectionType = Daldevel.RemoteDesktopManager.ConnectionType;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public static class AwsManager
    {
        /// <summary>
        /// Instance state codes as small numbers that each fit in one byte, so they line up with
        /// codes after FixInstanceState has masked off everything above the low eight bits.
        /// </summary>
        public enum MyInstanceState
        {
            Pending = 0,
            Running = 16,
            ShuttingDown = 32,
            Terminated = 48,
            Stopping = 64,
            Stopped = 80,
        }

        /// <summary>
        /// Credentials plus region handed to every call in this class. Nothing caches a client:
        /// each method constructs a new SDK client from these three values, so a change here takes
        /// effect on the very next call.
        /// </summary>
        public class AwsApiCallInfo
        {
            public string AccessKeyId { get; set; }

            public RegionEndpoint Endpoint { get; set; }

            public string SecretAccessKey { get; set; }
        }

        /// <summary>
        /// Flattened copy of a failed AWS request, so callers can show or log the error without
        /// depending on the four service-specific exception types that ManageException converts.
        /// </summary>
        public class AwsErrorInfo
        {
            /// <summary>
            /// The four factories differ only in the exception type they accept; each copies the
            /// same five fields, turning the SDK ErrorType enum into its name text so the record
            /// holds only strings and the status code.
            /// </summary>
            public static AwsManager.AwsErrorInfo CreateFromAmazonEC2Exception(AmazonEC2Exception amazonEc2Exception)
            {
                return new AwsManager.AwsErrorInfo()
                {
                    ErrorCode = amazonEc2Exception.ErrorCode,
                    ErrorType = amazonEc2Exception.ErrorType.ToString(),
                    Message = amazonEc2Exception.Message,
                    RequestId = amazonEc2Exception.RequestId,
                    StatusCode = amazonEc2Exception.StatusCode
                };
            }

            public static AwsManager.AwsErrorInfo CreateFromAmazonRoute53DomainsException(AmazonRoute53DomainsException amazonRoute53DomainsException)
            {
                return new AwsManager.AwsErrorInfo()
                {
                    ErrorCode = amazonRoute53DomainsException.ErrorCode,
                    ErrorType = amazonRoute53DomainsException.ErrorType.ToString(),
                    Message = amazonRoute53DomainsException.Message,
                    RequestId = amazonRoute53DomainsException.RequestId,
                    StatusCode = amazonRoute53DomainsException.StatusCode
                };
            }

            public static AwsManager.AwsErrorInfo CreateFromAmazonRoute53Exception(AmazonRoute53Exception amazonRoute53Exception)
            {
                return new AwsManager.AwsErrorInfo()
                {
                    ErrorCode = amazonRoute53Exception.ErrorCode,
                    ErrorType = amazonRoute53Exception.ErrorType.ToString(),
                    Message = amazonRoute53Exception.Message,
                    RequestId = amazonRoute53Exception.RequestId,
                    StatusCode = amazonRoute53Exception.StatusCode
                };
            }

            public static AwsManager.AwsErrorInfo CreateFromAmazonRoute53ResolverException(AmazonRoute53ResolverException amazonRoute53ResolverException)
            {
                return new AwsManager.AwsErrorInfo()
                {
                    ErrorCode = amazonRoute53ResolverException.ErrorCode,
                    ErrorType = amazonRoute53ResolverException.ErrorType.ToString(),
                    Message = amazonRoute53ResolverException.Message,
                    RequestId = amazonRoute53ResolverException.RequestId,
                    StatusCode = amazonRoute53ResolverException.StatusCode
                };
            }

            public string ErrorCode { get; set; }

            public string ErrorType { get; set; }

            public string Message { get; set; }

            public string RequestId { get; set; }

            /// <summary>
            /// HTTP status of the failed response exactly as the SDK exception carried it; it is
            /// copied, not interpreted, by the factories above.
            /// </summary>
            public System.Net.HttpStatusCode StatusCode { get; set; }
        }

        /// <summary>
        /// Shows the quick connect dialog for the instance and the half-built connection;
        /// QuickConnect treats any result other than OK as a cancel and then opens nothing.
        /// </summary>
        private static bool AwsQuickConnect(AwsInstance awsInstance, Connection connection)
        {
            return Kernel.UIService.ShowAwsQuickConnect(awsInstance, connection) == DialogResult.OK;
        }

        /// <summary>
        /// Lets the user pick one host from the candidates built by CreateConnection or
        /// QuickConnect. Only host is assigned from the dialog result; name keeps whatever value
        /// the caller passed in.
        /// </summary>
        private static bool GetAwsConnectionOptions(List<KeyValuePair<AwsHostType, string>> availableTypes, ref string name, ref string host)
        {
            var result = Kernel.UIService.ShowAwsCreateConnectionOptions(availableTypes);

            // Returning false makes both callers return at once, so a cancel creates or opens no
            // connection at all.
            if (result.Canceled)
            {
                return false;
            }

            host = result.SelectedHost;

            return true;
        }

        /// <summary>
        /// Adds outbound rules described by the request. There is no return value: a service
        /// rejection shows up only as a non-null awsErrorInfo, while any other exception is written
        /// to the debug log and leaves awsErrorInfo null, which the caller cannot tell apart from
        /// success.
        /// </summary>
        public static void AuthorizeSecurityGroupEgress(AwsManager.AwsApiCallInfo awsApiCallInfo, AuthorizeSecurityGroupEgressRequest authorizeSecurityGroupEgressRequest, List<IpPermission> ippermissions, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            // Cleared first because an out parameter must be assigned on every path, including the
            // catch blocks that may leave it unset.
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                // Blocks the calling thread until the async SDK call finishes.
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException, which is what lets the typed AmazonEC2Exception catch below
                // match.
                new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).AuthorizeSecurityGroupEgressAsync(authorizeSecurityGroupEgressRequest, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
            }
            catch (AmazonEC2Exception ex)
            {
                // ManageException logs the exception silently and builds the error record; for an
                // AmazonEC2Exception its first type test matches, so it returns true and the
                // record is passed out.
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
            }
            catch (Exception ex)
            {
                // Exceptions outside the EC2 service family reach only the debug log; awsErrorInfo
                // stays null here.
                Managers.LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Same contract as the egress call: no result, service errors in awsErrorInfo, everything
        /// else only logged at debug level.
        /// </summary>
        public static void AuthorizeSecurityGroupIngress(AwsManager.AwsApiCallInfo awsApiCallInfo, AuthorizeSecurityGroupIngressRequest authorizeSecurityGroupIngressRequest, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).AuthorizeSecurityGroupIngressAsync(authorizeSecurityGroupIngressRequest, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Builds a saved connection for an EC2 instance and adds it to the data source. The
        /// protocol and defaults come from Platform, the host from a user choice when several
        /// addresses exist, and the name from NameOrDnsName with $Property$ tokens expanded.
        /// </summary>
        public static void CreateConnection(AwsInstance awsInstance)
        {
            // Protocol by platform: an empty string selects SSH here, null selects SSH with port
            // and user defaults below, "windows" in any letter case keeps RDP, and any other text
            // aborts. For example Platform "Windows" compares equal ignoring case, so RDP is kept.
            ConnectionType connectionType = ConnectionType.RDPConfigured;
            if (awsInstance.Platform == "")
                connectionType = ConnectionType.SecureShell;
            // The instance is created with the type chosen above; the null-platform branch then
            // overrides the type again, because null is not equal to "" and so did not switch to
            // SSH on the line above.
            Connection connectionInstance = Managers.ConnectionManager.CreateConnectionInstance(connectionType, true, true);
            // Null platform gets SSH on port 22 with the user name ec2-user; an empty platform
            // gets SSH but keeps whatever port and user CreateConnectionInstance set.
            if (awsInstance.Platform == null)
            {
                connectionInstance.ConnectionType = ConnectionType.SecureShell;
                connectionInstance.HostPort = 22;
                connectionInstance.HostUserName = "ec2-user";
            }
            else if (awsInstance.Platform != "" && string.Compare(awsInstance.Platform, "windows", StringComparison.OrdinalIgnoreCase) != 0)
            {
                // Reached for any non-empty platform other than windows, for example "linux": the
                // case is logged without a dialog and no connection is created.
                Managers.LogManager.LogSilentError("Received unknown platform from AWS EC2");
                return;
            }
            // Candidate hosts in a fixed order: public DNS name, private DNS name, public IP,
            // private IP. Empty or null values are skipped, so an instance with only a private IP
            // yields a single entry.
            List<KeyValuePair<AwsHostType, string>> availableTypes = new List<KeyValuePair<AwsHostType, string>>();
            if (!string.IsNullOrEmpty(awsInstance.PublicDnsName))
                availableTypes.Add(new KeyValuePair<AwsHostType, string>(AwsHostType.PUBLIC_NAME, awsInstance.PublicDnsName));
            if (!string.IsNullOrEmpty(awsInstance.PrivateDnsName))
                availableTypes.Add(new KeyValuePair<AwsHostType, string>(AwsHostType.PRIVATE_NAME, awsInstance.PrivateDnsName));
            if (!string.IsNullOrEmpty(awsInstance.IpAddress))
                availableTypes.Add(new KeyValuePair<AwsHostType, string>(AwsHostType.PUBLIC_IP, awsInstance.IpAddress));
            if (!string.IsNullOrEmpty(awsInstance.PrivateIpAddress))
                availableTypes.Add(new KeyValuePair<AwsHostType, string>(AwsHostType.PRIVATE_IP, awsInstance.PrivateIpAddress));
            // The default name; it may hold $Property$ tokens that ResolveAWSVariables expands
            // later.
            string name = awsInstance.NameOrDnsName;
            string host = string.Empty;
            // Zero candidates leave host empty and still create the connection; exactly one is
            // taken without asking; two or more open the choice dialog, and a cancel there returns
            // before anything is added.
            if (availableTypes.Count > 0)
            {
                if (availableTypes.Count > 1)
                {
                    if (!AwsManager.GetAwsConnectionOptions(availableTypes, ref name, ref host))
                        return;
                }
                else
                    host = availableTypes[0].Value;
            }
            connectionInstance.Host = host;
            // An empty name falls back to NameOrDnsName unexpanded; otherwise tokens are replaced,
            // e.g. "$PublicDnsName$ (admin)" with PublicDnsName "host-a" becomes "host-a (admin)".
            connectionInstance.Name = string.IsNullOrEmpty(name) ? awsInstance.NameOrDnsName : AwsManager.ResolveAWSVariables(awsInstance, name);
            connectionInstance.OpenEmbedded = true;
            // The connection is complete only at this point; every early return above leaves
            // nothing added.
            Managers.ActionManager.AddConnection(connectionInstance, true, true);
        }

        /// <summary>
        /// Creates an EC2 key pair and writes its private key text to fileName. The service-side
        /// failures and their message come from the overload below; this method adds only the file
        /// step.
        /// </summary>
        public static bool CreateKeyPair(AwsManager.AwsApiCallInfo awsApiCallInfo, string keyName, string fileName, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                // On failure the inner overload has already shown the error message and filled
                // awsErrorInfo, so this method just passes false on.
                if (!AwsManager.CreateKeyPair(awsApiCallInfo, keyName, out string keyMaterial, out awsErrorInfo))
                    return false;
                // StreamWriter(path) creates the file or overwrites an existing one. If writing
                // throws, the catch returns false with awsErrorInfo null and no message, although
                // the key pair has already been created in EC2 by then.
                using (StreamWriter streamWriter = new StreamWriter(fileName))
                {
                    streamWriter.Write(keyMaterial);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Requests a new key pair and returns its private key text in keyMaterial. EC2 hands out
        /// that material only in this response, so a caller that drops it cannot retrieve the key
        /// later.
        /// </summary>
        public static bool CreateKeyPair(AwsManager.AwsApiCallInfo awsApiCallInfo, string keyName, out string keyMaterial, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            // Null until the call succeeds, so every false result comes with null key material.
            keyMaterial = (string)null;
            try
            {
                keyMaterial = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).CreateKeyPairAsync(new CreateKeyPairRequest()
                {
                    KeyName = keyName
                }, new System.Threading.CancellationToken()).GetAwaiter().GetResult().KeyPair.KeyMaterial;
                return true;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                // Unlike the list methods, a failure here also shows a message box, built by
                // formatting the "unable to add" resource with the key label.
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToAddXVerifyRights, (object)UIResources.lblKey), (Exception)null, false, (IWin32Window)null);
                return false;
            }
            catch (Exception ex)
            {
                // Non-service failures show the same message and are logged at debug level, but
                // awsErrorInfo stays null.
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToAddXVerifyRights, (object)UIResources.lblKey), (Exception)null, false, (IWin32Window)null);
                Managers.LogManager.LogDebug(ex);
                return false;
            }
        }

        /// <summary>
        /// Creates a security group in the given VPC and returns its group id; on any failure it
        /// shows an error message and returns null, with awsErrorInfo set only for EC2 service
        /// errors.
        /// </summary>
        public static string CreateSecurityGroup(AwsManager.AwsApiCallInfo awsApiCallInfo, string securityGroupName, string securityGroupDescription, string vpcId, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                return new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).CreateSecurityGroupAsync(new CreateSecurityGroupRequest()
                {
                    GroupName = securityGroupName,
                    Description = securityGroupDescription,
                    VpcId = vpcId
                }, new System.Threading.CancellationToken()).GetAwaiter().GetResult().GroupId;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToAddXVerifyRights, (object)UIResources.lblSecurityGroup), (Exception)null, false, (IWin32Window)null);
                return (string)null;
            }
            catch (Exception ex)
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToAddXVerifyRights, (object)UIResources.lblSecurityGroup), (Exception)null, false, (IWin32Window)null);
                Managers.LogManager.LogDebug(ex);
                return (string)null;
            }
        }

        /// <summary>
        /// Keeps only the low eight bits of the state code, which is where the states listed in
        /// MyInstanceState live. For example a code of 272 (0x110) becomes 272 &amp; 255 = 16,
        /// Running. Instance is a reference type, so the change is made on the object the caller's
        /// list holds.
        /// </summary>
        public static void FixInstanceState(ref Instance instance)
        {
            int stateCode = (int)instance.State.Code;
            instance.State.Code = stateCode & (int)byte.MaxValue;
        }

        /// <summary>
        /// Lists the account's Elastic IP addresses in the client's region. The pattern shared by
        /// the list methods below: a new list on success, possibly empty, and null on any failure,
        /// with awsErrorInfo set only for a service exception.
        /// </summary>
        public static List<Amazon.EC2.Model.Address> GetAdresses(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<Amazon.EC2.Model.Address> addresses = new List<Amazon.EC2.Model.Address>();
            try
            {
                // One request; the elements of that single response are copied into the list
                // created above, which is what the caller receives.
                List<Amazon.EC2.Model.Address> range = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).DescribeAddressesAsync(new DescribeAddressesRequest(), new System.Threading.CancellationToken()).GetAwaiter().GetResult().Addresses;
                addresses.AddRange((IEnumerable<Amazon.EC2.Model.Address>)range);
                return addresses;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<Amazon.EC2.Model.Address>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<Amazon.EC2.Model.Address>)null;
            }
        }

        /// <summary>
        /// Lists images whose owners are in ownerList; the list is passed straight into the
        /// request's Owners filter.
        /// </summary>
        public static List<Amazon.EC2.Model.Image> GetAmi(AwsManager.AwsApiCallInfo awsApiCallInfo, List<string> ownerList, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<Amazon.EC2.Model.Image> amiList = new List<Amazon.EC2.Model.Image>();
            try
            {
                DescribeImagesResponse describeImagesResponse = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).DescribeImagesAsync(new DescribeImagesRequest()
                {
                    Owners = ownerList
                }, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                amiList.AddRange((IEnumerable<Amazon.EC2.Model.Image>)describeImagesResponse.Images);
                return amiList;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<Amazon.EC2.Model.Image>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<Amazon.EC2.Model.Image>)null;
            }
        }

        /// <summary>
        /// Lists Route 53 Resolver endpoints filtered on the DIRECTION field, so direction takes a
        /// value such as "INBOUND" or "OUTBOUND". Resolver service errors are caught and mapped;
        /// other exceptions are only logged.
        /// </summary>
        public static List<Amazon.Route53Resolver.Model.ResolverEndpoint> GetEndpoints(AwsManager.AwsApiCallInfo awsApiCallInfo, string direction, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<Amazon.Route53Resolver.Model.ResolverEndpoint> endpointList = new List<Amazon.Route53Resolver.Model.ResolverEndpoint>();
            try
            {
                Amazon.Route53Resolver.Model.ListResolverEndpointsRequest r53EndpointRequest = new Amazon.Route53Resolver.Model.ListResolverEndpointsRequest();
                // The filter value list is filled through a collection initializer, which adds to
                // the Values list the Filter object creates.
                r53EndpointRequest.Filters.Add(new Amazon.Route53Resolver.Model.Filter() { Name = "DIRECTION", Values = { direction } });
                AmazonRoute53ResolverClient r53EndpointClient = new AmazonRoute53ResolverClient(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                Amazon.Route53Resolver.Model.ListResolverEndpointsResponse r53EndpointResult = r53EndpointClient.ListResolverEndpointsAsync(r53EndpointRequest, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                endpointList.AddRange((IEnumerable<Amazon.Route53Resolver.Model.ResolverEndpoint>)r53EndpointResult.ResolverEndpoints);
                return endpointList;

            }
            catch (AmazonRoute53ResolverException ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<Amazon.Route53Resolver.Model.ResolverEndpoint>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<Amazon.Route53Resolver.Model.ResolverEndpoint>)null;
            }
        }

        /// <summary>
        /// Lists hosted zones from one ListHostedZones request; this is also the first step of the
        /// all-zones GetResourceRecordSets overload.
        /// </summary>
        public static List<HostedZone> GetHostedZones(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<HostedZone> hostedZoneList = new List<HostedZone>();
            try
            {
                ListHostedZonesResponse hostedZonesResponse = new AmazonRoute53Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).ListHostedZonesAsync(new ListHostedZonesRequest(), new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                hostedZoneList.AddRange((IEnumerable<HostedZone>)hostedZonesResponse.HostedZones);
                return hostedZoneList;
            }
            catch (AmazonRoute53Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<HostedZone>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<HostedZone>)null;
            }
        }

        /// <summary>
        /// Returns the status of one instance, taken as the first entry of the response. When the
        /// response has no entries, the index access throws, the general catch logs it, and the
        /// result is null with awsErrorInfo null.
        /// </summary>
        public static InstanceStatus GetInstanceStatus(AwsManager.AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                DescribeInstanceStatusRequest request = new DescribeInstanceStatusRequest();
                // The request carries exactly this one id, so the first entry is this instance's
                // status whenever any entry comes back.
                request.InstanceIds = new List<string> { instanceId };
                return new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).DescribeInstanceStatusAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult().InstanceStatuses[0];
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (InstanceStatus)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (InstanceStatus)null;
            }
        }

        /// <summary>
        /// Lists the key pairs visible to the credentials in the client's region; only their
        /// metadata, since EC2 returns private key material only at creation.
        /// </summary>
        public static List<KeyPairInfo> GetKeyPairs(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<KeyPairInfo> keyPairInfoList = new List<KeyPairInfo>();
            try
            {
                DescribeKeyPairsResponse keyPairsResponse = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).DescribeKeyPairsAsync(new DescribeKeyPairsRequest(), new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                keyPairInfoList.AddRange((IEnumerable<KeyPairInfo>)keyPairsResponse.KeyPairs);
                return keyPairInfoList;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<KeyPairInfo>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<KeyPairInfo>)null;
            }
        }

        /// <summary>
        /// Lists Route 53 Domains operations from one ListOperations request; failures follow the
        /// same null plus awsErrorInfo contract.
        /// </summary>
        public static List<OperationSummary> GetPendingRequests(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<OperationSummary> operationSummaryList = new List<OperationSummary>();
            try
            {
                ListOperationsResponse operationsResponse = new AmazonRoute53DomainsClient(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).ListOperationsAsync(new ListOperationsRequest(), new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                operationSummaryList.AddRange((IEnumerable<OperationSummary>)operationsResponse.Operations);
                return operationSummaryList;
            }
            catch (AmazonRoute53DomainsException ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<OperationSummary>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<OperationSummary>)null;
            }
        }

        /// <summary>
        /// Lists registered domains from one ListDomains request via a Route 53 Domains client
        /// built from the same credentials and endpoint as the other calls.
        /// </summary>
        public static List<DomainSummary> GetRegisteredDomains(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<DomainSummary> domainSummaryList = new List<DomainSummary>();
            try
            {
                AmazonRoute53DomainsClient route53DomainsClient = new AmazonRoute53DomainsClient(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                ListDomainsRequest request = new ListDomainsRequest();
                ListDomainsResponse listDomainsResponse = route53DomainsClient.ListDomainsAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                domainSummaryList.AddRange((IEnumerable<DomainSummary>)listDomainsResponse.Domains);
                return domainSummaryList;
            }
            catch (AmazonRoute53DomainsException ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<DomainSummary>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<DomainSummary>)null;
            }
        }

        /// <summary>
        /// The record sets of every hosted zone of the account; null with the error when a call fails.
        /// </summary>
        public static List<ResourceRecordSet> GetResourceRecordSets(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            // awsErrorInfo is reused by every call in this method, so it ends up holding the error
            // of the call that failed; after a full success it holds the last zone call's null.
            // With no zones the result is an empty list.
            List<HostedZone> hostedZones = AwsManager.GetHostedZones(awsApiCallInfo, out awsErrorInfo);
            if (hostedZones == null)
                return (List<ResourceRecordSet>)null;
            // Records from all zones are appended in the order the zones were listed; no
            // deduplication or sorting happens.
            List<ResourceRecordSet> resourceRecordSetList = new List<ResourceRecordSet>();
            foreach (HostedZone hostedZone in hostedZones)
            {
                // Stops at the first zone whose request fails: for three zones with the second
                // failing, the result is null, the error comes from the second call, the first
                // zone's records are discarded and the third is never requested.
                List<ResourceRecordSet> zoneRecordSets = AwsManager.GetResourceRecordSets(awsApiCallInfo, hostedZone.Id, out awsErrorInfo);
                if (zoneRecordSets == null)
                    return (List<ResourceRecordSet>)null;
                resourceRecordSetList.AddRange((IEnumerable<ResourceRecordSet>)zoneRecordSets);
            }
            return resourceRecordSetList;
        }

        /// <summary>
        /// Lists the record sets of one hosted zone, passing the zone id exactly as ListHostedZones
        /// returned it, with one request per call.
        /// </summary>
        public static List<ResourceRecordSet> GetResourceRecordSets(AwsManager.AwsApiCallInfo awsApiCallInfo, string hostedZoneId, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<ResourceRecordSet> resourceRecordSetList = new List<ResourceRecordSet>();
            try
            {
                AmazonRoute53Client route53Client = new AmazonRoute53Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                ListResourceRecordSetsRequest request = new ListResourceRecordSetsRequest();
                request.HostedZoneId = hostedZoneId;
                ListResourceRecordSetsResponse recordSetsResponse = route53Client.ListResourceRecordSetsAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                resourceRecordSetList.AddRange((IEnumerable<ResourceRecordSet>)recordSetsResponse.ResourceRecordSets);
                return resourceRecordSetList;
            }
            catch (AmazonRoute53Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<ResourceRecordSet>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<ResourceRecordSet>)null;
            }
        }

        /// <summary>
        /// Lists route tables. Unlike most getters here the success return sits after the try
        /// block, which changes only the layout: failures still return null from their catch.
        /// </summary>
        public static List<RouteTable> GetRouteTables(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<RouteTable> routeTableList = new List<RouteTable>();
            try
            {
                DescribeRouteTablesResponse routeTablesResponse = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).DescribeRouteTablesAsync(new DescribeRouteTablesRequest(), new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                routeTableList.AddRange((IEnumerable<RouteTable>)routeTablesResponse.RouteTables);
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<RouteTable>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<RouteTable>)null;
            }
            return routeTableList;
        }

        /// <summary>
        /// Lists Route 53 Resolver rules from one request. Only AmazonRoute53ResolverException
        /// reaches ManageException; any other exception leaves awsErrorInfo null.
        /// </summary>
        public static List<Amazon.Route53Resolver.Model.ResolverRule> GetRules(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<Amazon.Route53Resolver.Model.ResolverRule> rulesList = new List<Amazon.Route53Resolver.Model.ResolverRule>();
            try
            {
                AmazonRoute53ResolverClient Client = new AmazonRoute53ResolverClient(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);

                Amazon.Route53Resolver.Model.ListResolverRulesRequest Request = new Amazon.Route53Resolver.Model.ListResolverRulesRequest();
                Amazon.Route53Resolver.Model.ListResolverRulesResponse routeTablesResponse = Client.ListResolverRulesAsync(Request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();

                rulesList.AddRange((IEnumerable<Amazon.Route53Resolver.Model.ResolverRule>)routeTablesResponse.ResolverRules);
                return rulesList;
            }
            catch (AmazonRoute53ResolverException ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<Amazon.Route53Resolver.Model.ResolverRule>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<Amazon.Route53Resolver.Model.ResolverRule>)null;
            }
            
        }



        /// <summary>
        /// Despite the name, the request has no filter, so every instance the call returns is
        /// included whatever its state; filtering, if wanted, is up to the caller. Each instance is
        /// normalised by FixInstanceState and FixPlatform before the list is returned.
        /// </summary>
        public static List<Instance> GetRunningInstances(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            Managers.LogManager.LogDebug("GetRunningInstances - Enter");
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<Instance> runningInstances = new List<Instance>();
            try 
            { 
                Managers.LogManager.LogDebug("CreateAmazonEC2Client - Before");
                AmazonEC2Client amazonEc2Client = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                Managers.LogManager.LogDebug("CreateAmazonEC2Client - After");

                DescribeInstancesRequest instancesRequest = new DescribeInstancesRequest();

                Managers.LogManager.LogDebug("DescribeInstances - Before");
                DescribeInstancesResponse result = amazonEc2Client.DescribeInstancesAsync(instancesRequest, new System.Threading.CancellationToken()).GetAwaiter().GetResult();

                // A null Reservations collection is treated as a failure and returns null, but
                // awsErrorInfo stays null because no exception occurred.
                if (result.Reservations == null)
                {
                    Managers.LogManager.LogDebug("DescribeInstances - After : got null reservations");
                    return (List<Instance>)null;
                }

                // The count logged here is of reservations, each of which can hold several
                // instances; the following log line gives the instance count.
                Managers.LogManager.LogDebug($"DescribeInstances - After : got {result.Reservations.Count} instances");
                // Flattens every reservation's instances into one list, keeping reservation order
                // and then instance order within each reservation.
                runningInstances.AddRange((IEnumerable<Instance>)result.Reservations.SelectMany<Reservation, global::Amazon.EC2.Model.Instance>((Func<Reservation, IEnumerable<global::Amazon.EC2.Model.Instance>>)(reservation => reservation.Instances)));

                Managers.LogManager.LogDebug($"AddRange affected {runningInstances.Count} instances in the resulting list");

                // The ref arguments refer to the loop's local variable, but both fix-up methods
                // change fields of the Instance object itself, so the instances in
                // runningInstances are updated in place.
                using (List<Instance>.Enumerator enumerator = runningInstances.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Instance runningInstance = enumerator.Current;
                        AwsManager.FixInstanceState(ref runningInstance);
                        AwsManager.FixPlatform(ref runningInstance);
                    }
                }
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                Managers.LogManager.LogDebug("GetRunningInstances - Exit by exception handling block");
                return (List<Instance>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<Instance>)null;
            }
            Managers.LogManager.LogDebug("GetRunningInstances - Exit normally");
            return runningInstances;
        }

        /// <summary>
        /// Same result as GetRunningInstances with each Instance wrapped in an AwsInstance. Null
        /// means failure and passes the inner awsErrorInfo through; an empty list means the call
        /// succeeded with no instances.
        /// </summary>
        public static List<AwsInstance> GetRunningInstancesWrapped(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            Managers.LogManager.LogDebug("GetRunningInstancesWrapped - Enter");
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<AwsInstance> source = new List<AwsInstance>();

            try
            {
                Managers.LogManager.LogDebug("GetRunningInstancesWrapped - about to call GetRunningInstances");

                // awsErrorInfo is handed straight to the inner call, so a service error reported
                // there reaches this method's caller unchanged.
                List < Instance > runningInstances = AwsManager.GetRunningInstances(awsApiCallInfo, out awsErrorInfo);
                
                if (runningInstances == null)
                {
                    Managers.LogManager.LogDebug("GetRunningInstancesWrapped - GetRunningInstances returned null");
                    return (List<AwsInstance>)null;
                }

                // An empty source list is returned as-is rather than null, keeping "nothing found"
                // distinct from "call failed".
                if (runningInstances.Count > 0)
                    source.AddRange(runningInstances.Select<Instance, AwsInstance>((Func<Instance, AwsInstance>)(runningInstance => new AwsInstance(runningInstance))));
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                Managers.LogManager.LogDebug("GetRunningInstancesWrapped - Exit from exception catch");
                return (List<AwsInstance>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<AwsInstance>)null;
            }
            Managers.LogManager.LogDebug("GetRunningInstancesWrapped - Exit normally");
            return source;
        }

        /// <summary>
        /// Lists security groups visible in the region with an unfiltered DescribeSecurityGroups
        /// request; ownerList is not added to the request.
        /// </summary>
        public static List<SecurityGroup> GetSecurityGroups(AwsManager.AwsApiCallInfo awsApiCallInfo, List<string> ownerList, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<SecurityGroup> securityGroupList = new List<SecurityGroup>();
            try
            {
                DescribeSecurityGroupsResponse securityGroupsResponse = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).DescribeSecurityGroupsAsync(new DescribeSecurityGroupsRequest(), new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                securityGroupList.AddRange((IEnumerable<SecurityGroup>)securityGroupsResponse.SecurityGroups);
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<SecurityGroup>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<SecurityGroup>)null;
            }
            return securityGroupList;
        }

        /// <summary>
        /// Lists EBS snapshots owned by the calling account.
        /// </summary>
        public static List<Snapshot> GetSnapshots(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<Snapshot> snapshotList = new List<Snapshot>();
            try
            {
                DescribeSnapshotsRequest request = new DescribeSnapshotsRequest();
                // The "self" owner filter limits results to this account's snapshots; without it
                // the call also lists public snapshots from other accounts.
                request.OwnerIds.Add("self");
                DescribeSnapshotsResponse snapshotsResponse = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).DescribeSnapshotsAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                snapshotList.AddRange((IEnumerable<Snapshot>)snapshotsResponse.Snapshots);
                return snapshotList;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<Snapshot>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<Snapshot>)null;
            }
        }

        /// <summary>
        /// Lists traffic policy summaries from one ListTrafficPolicies request; failures follow the
        /// same null plus awsErrorInfo contract as the other Route 53 getters.
        /// </summary>
        public static List<TrafficPolicySummary> GetTrafficPolicies(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<TrafficPolicySummary> policySummaryList = new List<TrafficPolicySummary>();
            try
            {
                AmazonRoute53Client route53Client = new AmazonRoute53Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                ListTrafficPoliciesRequest request = new ListTrafficPoliciesRequest();
                ListTrafficPoliciesResponse trafficPoliciesResult = route53Client.ListTrafficPoliciesAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                policySummaryList.AddRange((IEnumerable<TrafficPolicySummary>)trafficPoliciesResult.TrafficPolicySummaries);
                return policySummaryList;
            }
            catch (AmazonRoute53Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<TrafficPolicySummary>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<TrafficPolicySummary>)null;
            }
        }

        /// <summary>
        /// Lists traffic policy instances from one ListTrafficPolicyInstances request through a new
        /// Route 53 client.
        /// </summary>
        public static List<TrafficPolicyInstance> GetTrafficPolicyInstances(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<TrafficPolicyInstance> policyInstanceList = new List<TrafficPolicyInstance>();
            try
            {
                AmazonRoute53Client route53Client = new AmazonRoute53Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                ListTrafficPolicyInstancesRequest request = new ListTrafficPolicyInstancesRequest();
                ListTrafficPolicyInstancesResponse policyInstancesResult = route53Client.ListTrafficPolicyInstancesAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                policyInstanceList.AddRange((IEnumerable<TrafficPolicyInstance>)policyInstancesResult.TrafficPolicyInstances);
                return policyInstanceList;
            }
            catch (AmazonRoute53Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<TrafficPolicyInstance>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<TrafficPolicyInstance>)null;
            }
        }

        /// <summary>
        /// Lists EBS volumes in the region from one DescribeVolumes request.
        /// </summary>
        public static List<Volume> GetVolumes(AwsManager.AwsApiCallInfo awsApiCallInfo, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            List<Volume> volumeList = new List<Volume>();
            try
            {
                DescribeVolumesResponse volumesResponse = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).DescribeVolumesAsync(new DescribeVolumesRequest(), new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                volumeList.AddRange((IEnumerable<Volume>)volumesResponse.Volumes);
                return volumeList;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (List<Volume>)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (List<Volume>)null;
            }
        }

        /// <summary>
        /// Runs the caller-built RunInstances request and returns the resulting reservation. A
        /// response without a reservation returns null after a silent log with awsErrorInfo null,
        /// so callers must check the result and not only the error.
        /// </summary>
        public static Reservation LaunchInstance(AwsManager.AwsApiCallInfo awsApiCallInfo, RunInstancesRequest runInstancesRequest, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                AmazonEC2Client amazonEc2Client = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                RunInstancesResponse runInstancesResponse = amazonEc2Client.RunInstancesAsync(runInstancesRequest, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                // These checks only log; in each case the reservation, null or not, is returned
                // below unchanged.
                if (runInstancesResponse.Reservation == null)
                    Managers.LogManager.LogSilentError("AwsManager.LaunchInstance returned RunInstanceResponse with null Reservation");
                else if (runInstancesResponse.Reservation.Instances == null)
                    Managers.LogManager.LogDebug("AwsManager.LaunchInstance RunInstanceResponse contains null Instances");
                else
                    Managers.LogManager.LogDebug($"AwsManager.LaunchInstance RunInstanceResponse.Instances has {runInstancesResponse.Reservation.Instances.Count} instances, reservationID is {runInstancesResponse.Reservation.ReservationId}");
                return runInstancesResponse.Reservation;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return (Reservation)null;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return (Reservation)null;
            }
        }

        /// <summary>
        /// Builds a temporary connection for an instance, fills in credentials from the parent
        /// connection's AWS quick connect settings, and opens it. Nothing is saved:
        /// CreateConnectionDynamicInstance receives the caller's engine, and an SSH dialog cancel
        /// or a host choice cancel opens nothing.
        /// </summary>
        public static void QuickConnect(AwsInstance awsInstance, Connection parentConnection, ConnectionEngine engine)
        {
            ConnectionType connectionType = ConnectionType.SecureShell;
            // A null or empty platform is replaced by an empty string before comparing, so only
            // "windows" in any letter case selects RDP; every other value, "linux" included,
            // selects SSH. This differs from CreateConnection, which rejects unknown platforms.
            if (string.Compare(string.IsNullOrEmpty(awsInstance.Platform) ? string.Empty : awsInstance.Platform, "windows", StringComparison.OrdinalIgnoreCase) == 0)
                connectionType = ConnectionType.RDPConfigured;
            Connection connectionDynamicInstance = Managers.ConnectionManager.CreateConnectionDynamicInstance(connectionType, true, engine);
            // Only SSH gets an explicit port; the RDP connection keeps the port the dynamic
            // instance was created with.
            if (connectionType == ConnectionType.SecureShell)
                connectionDynamicInstance.HostPort = 22;
            // Same candidate order and rules as CreateConnection: public DNS, private DNS, public
            // IP, private IP, empty ones skipped; zero candidates leave host empty.
            List<KeyValuePair<AwsHostType, string>> availableTypes = new List<KeyValuePair<AwsHostType, string>>();
            if (!string.IsNullOrEmpty(awsInstance.PublicDnsName))
                availableTypes.Add(new KeyValuePair<AwsHostType, string>(AwsHostType.PUBLIC_NAME, awsInstance.PublicDnsName));
            if (!string.IsNullOrEmpty(awsInstance.PrivateDnsName))
                availableTypes.Add(new KeyValuePair<AwsHostType, string>(AwsHostType.PRIVATE_NAME, awsInstance.PrivateDnsName));
            if (!string.IsNullOrEmpty(awsInstance.IpAddress))
                availableTypes.Add(new KeyValuePair<AwsHostType, string>(AwsHostType.PUBLIC_IP, awsInstance.IpAddress));
            if (!string.IsNullOrEmpty(awsInstance.PrivateIpAddress))
                availableTypes.Add(new KeyValuePair<AwsHostType, string>(AwsHostType.PRIVATE_IP, awsInstance.PrivateIpAddress));
            string name = awsInstance.NameOrDnsName;
            string host = string.Empty;
            // One candidate is used directly; two or more open the choice dialog, and a cancel
            // returns before any credentials are resolved.
            if (availableTypes.Count > 0)
            {
                if (availableTypes.Count > 1)
                {
                    if (!AwsManager.GetAwsConnectionOptions(availableTypes, ref name, ref host))
                        return;
                }
                else
                {
                    KeyValuePair<AwsHostType, string> keyValuePair = availableTypes[0];
                    host = keyValuePair.Value;
                }
            }
            connectionDynamicInstance.Host = host;
            // An empty name falls back to NameOrDnsName unexpanded; otherwise $Property$ tokens
            // are replaced with the instance's values.
            connectionDynamicInstance.Name = string.IsNullOrEmpty(name) ? awsInstance.NameOrDnsName : AwsManager.ResolveAWSVariables(awsInstance, name);
            switch (connectionType)
            {
                case ConnectionType.RDPConfigured:
                    // Custom usage takes credentials from the parent's quick connect settings; any
                    // other usage resolves the parent's own credential interactively below.
                    if (parentConnection.Aws.QuickConnectCredentialUsage == AwsQuickConnectCredentialUsage.Custom)
                    {
                        // A credential source not listed in this switch leaves the RDP user name
                        // and password unset.
                        switch (parentConnection.Aws.QuickConnectCredentialSource)
                        {
                            // Stored quick connect user name and password are copied as-is.
                            case ToolCredentialSource.Custom:
                                connectionDynamicInstance.HostUserName = parentConnection.Aws.QuickConnectUsername;
                                connectionDynamicInstance.HostPassword = parentConnection.Aws.QuickConnectPassword;
                                break;
                            case ToolCredentialSource.CredentialRepository:
                            {
                                // A blank credential id leaves the RDP credentials unset and the
                                // connection still opens.
                                if (string.IsNullOrWhiteSpace(parentConnection.Aws.QuickConnectCredentialConnectionID))
                                    break;
                                // Looks the credential entry up by id in the engine's default data
                                // source; a hit copies its host user name and password.
                                Connection credentialConnection = engine.DefaultEngine.FindConnection(parentConnection.Aws.QuickConnectCredentialConnectionID);
                                if (credentialConnection == null)
                                {
                                    // A missing entry is resolved only when the id is
                                    // GuidExtensions.EmptyGuidString; any other missing id leaves
                                    // the credentials unset.
                                    if (parentConnection.Aws.QuickConnectCredentialConnectionID == GuidExtensions.EmptyGuidString)
                                    {
                                        // Writes to the parent connection, not the temporary one:
                                        // the parent's CredentialConnectionGroup is replaced by
                                        // the quick connect group before resolving, and stays
                                        // changed afterwards.
                                        parentConnection.CredentialConnectionGroup = parentConnection.Aws.QuickConnectCredentialConnectionGroup;
                                        // Interactive mode allows a prompt during resolution; the
                                        // result's user name and password are read without a null
                                        // check.
                                        global::RemoteDesktopManager.AddOn.CredentialInfo resolvedCredential = Managers.CredentialTypeManager.GetCredentialResolved(parentConnection, parentConnection.Aws.QuickConnectCredentialConnectionID, CredentialRepositoryDestination.Default, CredentialResolveMode.Interactive, null, null, null);
                                        connectionDynamicInstance.HostUserName = resolvedCredential.UserName;
                                        connectionDynamicInstance.HostPassword = resolvedCredential.Password;
                                    }
                                }
                                else
                                {
                                    connectionDynamicInstance.HostUserName = credentialConnection.HostUserName;
                                    connectionDynamicInstance.HostPassword = credentialConnection.HostPassword;
                                }
                                break;
                            }
                            case ToolCredentialSource.MyPersonalCredentials:
                            {
                                // Resolves the user's default personal credentials through the
                                // engine passed to this method.
                                CredentialMyPersonalCredentialResolver personalCredential = Managers.TemplateManager.ResolveMyDefaultCredentials(engine);
                                connectionDynamicInstance.HostUserName = personalCredential.UserName;
                                connectionDynamicInstance.HostPassword = personalCredential.Password;
                                break;
                            }
                            case ToolCredentialSource.MyPrivilegedAccount:
                            {
                                // Resolves the user's privileged account through the same engine
                                // and copies its user name and password.
                                CredentialMyPrivilegedAccountResolver privilegedAccount = Managers.TemplateManager.ResolveMyPrivilegedAccount(engine);
                                connectionDynamicInstance.HostUserName = privilegedAccount.UserName;
                                connectionDynamicInstance.HostPassword = privilegedAccount.Password;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Resolves the parent's default credential with the EmptyGuidString id,
                        // allowing an interactive prompt.
                        global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo = Managers.CredentialTypeManager.GetCredentialResolved(parentConnection, GuidExtensions.EmptyGuidString, CredentialRepositoryDestination.Default, CredentialResolveMode.Interactive, null, null, null);
                        connectionDynamicInstance.HostUserName = credentialInfo.UserName;
                        connectionDynamicInstance.HostPassword = credentialInfo.Password;
                    }
                    break;
                case ConnectionType.SecureShell:
                    // Custom usage configures the SSH key without any dialog; otherwise the quick
                    // connect dialog is shown and a cancel drops the connection.
                    if (parentConnection.Aws.QuickConnectCredentialUsage == AwsQuickConnectCredentialUsage.Custom)
                    {
                        DataPrivateKey dataPrivateKey;
                        // The key comes either from a private key entry referenced by id, or from
                        // the key settings stored on the parent's AWS settings.
                        if (parentConnection.Aws.QuickConnectPrivateKeyType == PrivateKeyType.Repository)
                        {
                            dataPrivateKey = Managers.PrivateKeyManager.ResolvePrivateKey(parentConnection, parentConnection.Aws.QuickConnectPrivateKeyConnectionID);
                        }
                        else
                        {
                            dataPrivateKey = parentConnection.Aws.ToDataPrivateKey();
                        }
                        // A non-empty override user name from the key replaces the terminal user;
                        // otherwise the terminal user is left as created.
                        if (!string.IsNullOrEmpty(dataPrivateKey.PrivateKeyOverrideUsername))
                            connectionDynamicInstance.Terminal.Username = dataPrivateKey.PrivateKeyOverrideUsername;
                        // Attaching the key is the last SSH setup step before the connection is
                        // opened.
                        connectionDynamicInstance.Terminal.SetPrivateKey(dataPrivateKey);
                    }
                    else if (!AwsManager.AwsQuickConnect(awsInstance, connectionDynamicInstance))
                    {
                        // Setting the instance to null marks the cancel; the check below then
                        // returns without opening.
                        connectionDynamicInstance = null;
                    }
                    break;
            }
            if (connectionDynamicInstance == null)
                return;
            // Reached for RDP in every case and for SSH unless the dialog was canceled.
            Managers.ConnectionManager.OpenConnection(connectionDynamicInstance);
        }

        /// <summary>
        /// Reboots one instance. The reboot response carries no instance data, so success is judged
        /// by a non-empty request id in the response metadata.
        /// </summary>
        public static bool RebootInstance(AwsManager.AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                AmazonEC2Client amazonEc2Client = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                RebootInstancesRequest request = new RebootInstancesRequest();
                request.InstanceIds.Add(instanceId);
                return !string.IsNullOrEmpty((string)amazonEc2Client.RebootInstancesAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult().ResponseMetadata.RequestId);
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return false;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces each $Name$ token, letters in any case, with the value of the AwsInstance
        /// string property of that name; a null property value becomes an empty string and unknown
        /// tokens stay as written. value must not be null, because Regex.Replace throws on a null
        /// input.
        /// </summary>
        public static string ResolveAWSVariables(AwsInstance instance, string value)
        {
            string input = value;
            // Only properties whose type is string take part; property names are plain
            // identifiers, so they need no regex escaping inside the pattern.
            foreach (System.Reflection.PropertyInfo propertyInfo in ((IEnumerable<System.Reflection.PropertyInfo>)instance.GetType().GetProperties()).Where<System.Reflection.PropertyInfo>((Func<System.Reflection.PropertyInfo, bool>)(x => typeof(string).IsAssignableFrom(x.PropertyType))))
            {
                string replacement = (string)propertyInfo.GetValue((object)instance) ?? string.Empty;
                // The replacement goes through a match evaluator so the value is inserted
                // literally; a plain replacement string would treat sequences such as "$1" in a
                // property value as substitution syntax. Properties are processed in reflection
                // order, so a value that itself contains a later token is expanded too.
                input = Regex.Replace(input, $"\\${propertyInfo.Name}\\$", match => replacement, RegexOptions.IgnoreCase);
            }
            return input;
        }

        /// <summary>
        /// Removes inbound rules described by the request, with the same reporting as the authorize
        /// calls: service errors in awsErrorInfo, others only in the debug log.
        /// </summary>
        public static void RevokeSecurityGroupIngress(AwsManager.AwsApiCallInfo awsApiCallInfo, RevokeSecurityGroupIngressRequest revokeSecurityGroupIngressRequest, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint).RevokeSecurityGroupIngressAsync(revokeSecurityGroupIngressRequest, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
            }
        }

        /// <summary>
        /// Serializes any object to indented XML text with its declaration, using the serializer
        /// SerializationManager supplies for the object's runtime type. theObject must not be null
        /// because GetType is called on it.
        /// </summary>
        public static string SerializeObjectToString(object theObject)
        {
            XmlSerializer serializer = SerializationManager.GetSerializer(theObject.GetType(), (string)null);
            XmlWriterSettings settings = new XmlWriterSettings();
            // Requests UTF-16 little-endian without a byte order mark.
            settings.Encoding = (Encoding)new UnicodeEncoding(false, false);
            settings.Indent = true;
            settings.OmitXmlDeclaration = false;
            using (StringWriter textWriter = new StringWriter())
            {
                // The XmlWriter must be disposed before the text is read, because disposing it
                // flushes buffered output into the StringWriter; reading earlier could return
                // truncated XML.
                using (XmlWriter xmlWriter = XmlWriter.Create((TextWriter)textWriter, settings))
                    serializer.Serialize(xmlWriter, theObject);
                return ((object)textWriter).ToString();
            }
        }

        /// <summary>
        /// Starts one instance; success means the response lists at least one starting instance. An
        /// empty list is logged silently and returns false with awsErrorInfo null.
        /// </summary>
        public static bool StartInstance(AwsManager.AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                AmazonEC2Client amazonEc2Client = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                StartInstancesRequest request = new StartInstancesRequest();
                request.InstanceIds.Add(instanceId);
                StartInstancesResponse response = amazonEc2Client.StartInstancesAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                if (response.StartingInstances.Count == 0)
                    Managers.LogManager.LogSilentError("AwsManager.StartInstance started 0 instances");
                return response.StartingInstances.Count > 0;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return false;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return false;
            }
        }

        /// <summary>
        /// Stops one instance; success means the response lists at least one stopping instance,
        /// otherwise a silent log and false with awsErrorInfo null.
        /// </summary>
        public static bool StopInstance(AwsManager.AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                AmazonEC2Client amazonEc2Client = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                StopInstancesRequest request = new StopInstancesRequest();
                request.InstanceIds.Add(instanceId);
                StopInstancesResponse response = amazonEc2Client.StopInstancesAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                if (response.StoppingInstances.Count == 0)
                    Managers.LogManager.LogSilentError("AwsManager.StopInstance stopped 0 instances");
                return response.StoppingInstances.Count > 0;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return false;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return false;
            }
        }

        /// <summary>
        /// Terminates one instance; success means the response lists at least one terminating
        /// instance, with the same silent log and false otherwise.
        /// </summary>
        public static bool TerminateInstance(AwsManager.AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            try
            {
                AmazonEC2Client amazonEc2Client = new AmazonEC2Client(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.Endpoint);
                TerminateInstancesRequest request = new TerminateInstancesRequest();
                request.InstanceIds.Add(instanceId);
                TerminateInstancesResponse response = amazonEc2Client.TerminateInstancesAsync(request, new System.Threading.CancellationToken()).GetAwaiter().GetResult();
                if (response.TerminatingInstances.Count == 0)
                    Managers.LogManager.LogSilentError("AwsManager.TerminateInstance terminated 0 instances");
                return response.TerminatingInstances.Count > 0;
            }
            catch (AmazonEC2Exception ex)
            {
                if (AwsManager.ManageException((Exception)ex, out AwsManager.AwsErrorInfo errorInfo))
                    awsErrorInfo = errorInfo;
                return false;
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogDebug(ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces an empty platform value with "linux" on the Instance object itself; Platform is
        /// an SDK constant class, hence the conversion on both sides.
        /// </summary>
        private static void FixPlatform(ref Instance runningInstance)
        {
            if ((ConstantClass)runningInstance.Platform == string.Empty)
                runningInstance.Platform = (PlatformValues)"linux";
        }

        /// <summary>
        /// Logs every exception silently, then maps the four AWS service exception families to an
        /// AwsErrorInfo and returns true; any other exception returns false with a null record.
        /// Each caller catches only its own service type, so the other branches here are not used
        /// by that caller.
        /// </summary>
        private static bool ManageException(Exception exception, out AwsManager.AwsErrorInfo awsErrorInfo)
        {
            awsErrorInfo = (AwsManager.AwsErrorInfo)null;
            // Logging happens before the type tests, so every exception passed in is recorded even
            // when no error record is built.
            Managers.LogManager.LogSilentError(exception);
            if (exception is AmazonEC2Exception amazonEc2Exception)
            {
                awsErrorInfo = AwsManager.AwsErrorInfo.CreateFromAmazonEC2Exception(amazonEc2Exception);
                return true;
            }
            if (exception is AmazonRoute53Exception amazonRoute53Exception)
            {
                awsErrorInfo = AwsManager.AwsErrorInfo.CreateFromAmazonRoute53Exception(amazonRoute53Exception);
                return true;
            }
            if (exception is AmazonRoute53DomainsException route53DomainsException)
            {
                awsErrorInfo = AwsManager.AwsErrorInfo.CreateFromAmazonRoute53DomainsException(route53DomainsException);
                return true;
            }
            if (!(exception is AmazonRoute53ResolverException resolverException))
                return false;
            awsErrorInfo = AwsManager.AwsErrorInfo.CreateFromAmazonRoute53ResolverException(resolverException);
            return true;
        }
    }
}
