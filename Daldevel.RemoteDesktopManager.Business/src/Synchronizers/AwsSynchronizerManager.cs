/*
 * Wraps AWS EC2, Route 53, Route 53 Domains and Route 53 Resolver SDK calls in synchronous
 * methods. Each one builds credentials from an AwsApiCallInfo, creates a fresh service client for
 * its endpoint, blocks on one async request and copies the result into a new list or value. Each
 * method that calls a service directly reports failure the same way: a service exception of the
 * caught type goes through ManageException, which logs it and maps it into the out AwsErrorInfo;
 * any other exception is only logged at debug level. The method then returns null, false or
 * nothing. Instance listings pass through FixInstanceState and FixPlatform before they are
 * returned or wrapped in AwsInstance objects. The only shared state is the execution context used
 * for logging and user messages, plus a process-wide SDK setting applied in the constructor.
 */
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.Runtime;
using Amazon.Route53;
using Amazon.Route53.Model;
using Amazon.Route53Domains;
using Amazon.Route53Domains.Model;
using Amazon.Route53Resolver;
using Amazon.Route53Resolver.Model;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

using Filter = Amazon.EC2.Model.Filter;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

/// <summary>
/// Holds no per-call state: credentials and endpoint arrive with every call, so one manager can
/// serve calls for different accounts or endpoints in turn.
/// </summary>
public class AwsSynchronizerManager
{
    /// <summary>
    /// Supplies debug logging, silent error logging and user-facing error messages; it is the only
    /// instance field.
    /// </summary>
    private readonly IAwsSynchronizerManagerExecutionContext context;

    public AwsSynchronizerManager(IAwsSynchronizerManagerExecutionContext context)
    {
        // This process-wide SDK setting makes model collection properties start as empty
        // collections rather than null. The request code below relies on it when it calls Add on
        // Filters, Values and OwnerIds without creating those lists first. It is set again each
        // time a manager is constructed.
        AWSConfigs.InitializeCollections = true;
        this.context = context;
    }

    /// <summary>
    /// A non-empty SessionToken marks temporary credentials, so the key, secret and token are all
    /// sent. A null or empty token takes the basic path with only the key and secret.
    /// </summary>
    private static AWSCredentials GetCredentials(AwsApiCallInfo awsApiCallInfo)
    {
        if (!string.IsNullOrEmpty(awsApiCallInfo.SessionToken))
            return new SessionAWSCredentials(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey, awsApiCallInfo.SessionToken);
        return new BasicAWSCredentials(awsApiCallInfo.AccessKeyId, awsApiCallInfo.SecretAccessKey);
    }

    /// <summary>
    /// Keeps only the low byte of the instance state code so that callers see just the lower 8
    /// bits. A state without a code is left untouched. The change is made on the Instance object
    /// itself, so every reference to that object sees it.
    /// </summary>
    public static void FixInstanceState(ref Instance instance)
    {
        if (!instance.State.Code.HasValue)
            return;
        // The unchecked cast first drops any bits above 16, then the mask keeps 8: a code of 272
        // becomes 272 & 255 = 16, and a negative code of -1 becomes 65535 and then 255.
        ushort state = unchecked((ushort)instance.State.Code.Value);
        instance.State.Code = state & 255;
    }

    /// <summary>
    /// Expands $Property$ tokens in value with the current values of the instance's public string
    /// properties, matched case-insensitively. A null property value expands to empty text, and
    /// tokens that match no property stay as written. For a string property Foo holding "web",
    /// "$FOO$-1" becomes "web-1".
    /// </summary>
    public static string ResolveAWSVariables(AwsInstance instance, string value)
    {
        string returnValue = value;
        // Properties are visited in reflection order, and each pass works on the previous pass's
        // output. A substituted value that itself contains a token for a property visited later is
        // therefore expanded as well.
        foreach (var propertyInfo in instance.GetType().GetProperties().Where(x => typeof(string).IsAssignableFrom(x.PropertyType)))
        {
            string propertyValue = (string)propertyInfo.GetValue(instance) ?? string.Empty;
            // The replacement is given as a match evaluator so that characters such as $ in the
            // property value are inserted literally instead of being read as substitution syntax.
            // The property name goes into the pattern unescaped, which works because C#
            // identifiers contain no regex metacharacters.
            returnValue = Regex.Replace(returnValue, $"\\${propertyInfo.Name}\\$", match => propertyValue, RegexOptions.IgnoreCase);
        }
        return returnValue;
    }

    /// <summary>
    /// Sends the prepared egress request unchanged. With no return value, awsErrorInfo is the only
    /// failure signal, and it is set only for EC2 service errors.
    /// </summary>
    public void AuthorizeSecurityGroupEgress(AwsApiCallInfo awsApiCallInfo, AuthorizeSecurityGroupEgressRequest authorizeSecurityGroupEgressRequest, List<IpPermission> ippermissions, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        try
        {
            // A new client is built on every call from the caller's credentials and endpoint, so
            // nothing about a connection is kept between calls.
            var client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            // GetAwaiter().GetResult() blocks the calling thread until the request finishes. It
            // rethrows the original service exception rather than an AggregateException, which is
            // what lets the typed catch below match it.
            client.AuthorizeSecurityGroupEgressAsync(authorizeSecurityGroupEgressRequest).GetAwaiter().GetResult();
        }
        catch (AmazonEC2Exception exception)
        {
            // ManageException logs the exception silently and returns true with the mapped error
            // for the service exception types it recognizes.
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
        }
        catch (Exception ex)
        {
            // Non-service failures are written to the debug log only and leave awsErrorInfo null,
            // the same as after a successful call.
            context.LogDebug(ex);
        }
    }

    /// <summary>
    /// Same flow as the egress method, applied to an ingress request.
    /// </summary>
    public void AuthorizeSecurityGroupIngress(AwsApiCallInfo awsApiCallInfo, AuthorizeSecurityGroupIngressRequest authorizeSecurityGroupIngressRequest, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        try
        {
            var client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            client.AuthorizeSecurityGroupIngressAsync(authorizeSecurityGroupIngressRequest).GetAwaiter().GetResult();
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
        }
    }

    /// <summary>
    /// Creates the key pair through the other overload and, only when that succeeds, writes the
    /// returned private key text to fileName, replacing any existing file. Service errors reach the
    /// caller through awsErrorInfo from the inner call. A failure while writing the file returns
    /// false without logging and leaves awsErrorInfo as the inner call set it.
    /// </summary>
    public bool CreateKeyPair(AwsApiCallInfo awsApiCallInfo, string keyName, string fileName, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        try
        {
            // The inner overload assigns this method's awsErrorInfo directly. It also shows its
            // own error message, so nothing more is shown here when it returns false.
            if (CreateKeyPair(awsApiCallInfo, keyName, out string key, out awsErrorInfo))
            {
                using (var outfile = new StreamWriter(fileName))
                {
                    outfile.Write(key);
                    // Returning inside the using block still disposes the writer, which flushes
                    // the key to the file before true reaches the caller.
                    return true;
                }
            }
            
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Asks EC2 to create a named key pair and returns its private key through keyMaterial. EC2
    /// hands out that material only in this response, so the caller must keep it. Unlike the
    /// listing methods, both failure paths here also show an error message to the user.
    /// </summary>
    public bool CreateKeyPair(AwsApiCallInfo awsApiCallInfo, string keyName, out string keyMaterial, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        keyMaterial = null;

        try
        {
            AmazonEC2Client client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            CreateKeyPairRequest createKeyPairRequest = new CreateKeyPairRequest() { KeyName = keyName };
            CreateKeyPairResponse response = client.CreateKeyPairAsync(createKeyPairRequest).GetAwaiter().GetResult();

            // keyMaterial stays null on every failure path because it is assigned only after the
            // request has succeeded.
            keyMaterial = response.KeyPair.KeyMaterial;

            return true;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }

            // The message names the key resource and is shown whether or not the exception was
            // mapped into an AwsErrorInfo.
            context.ShowErrorMessage(string.Format(MsgResources.UnableToAddXVerifyRights, UIResources.lblKey));

            return false;
        }
        catch (Exception ex)
        {
            context.ShowErrorMessage(string.Format(MsgResources.UnableToAddXVerifyRights, UIResources.lblKey));
            context.LogDebug(ex);
            return false;
        }
    }

    /// <summary>
    /// Creates a security group in the given VPC and returns the new GroupId. On any failure it
    /// shows an error message naming the security group resource and returns null.
    /// </summary>
    public string CreateSecurityGroup(AwsApiCallInfo awsApiCallInfo, string securityGroupName, string securityGroupDescription, string vpcId, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        try
        {
            AmazonEC2Client client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            CreateSecurityGroupRequest createSecurityGroupRequest = new CreateSecurityGroupRequest() { GroupName = securityGroupName, Description = securityGroupDescription, VpcId = vpcId };
            
            // Only the GroupId is kept from the response; the rest of the response is discarded.
            return client.CreateSecurityGroupAsync(createSecurityGroupRequest).GetAwaiter().GetResult().GroupId;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }

            context.ShowErrorMessage(string.Format(MsgResources.UnableToAddXVerifyRights, UIResources.lblSecurityGroup));

            return null;
        }
        catch (Exception ex)
        {
            context.ShowErrorMessage(string.Format(MsgResources.UnableToAddXVerifyRights, UIResources.lblSecurityGroup));
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists the Elastic IP addresses that the credentials can see at the call's endpoint. Like the
    /// other listing methods, it makes a single request and copies that response's items into a new
    /// list. An account with none gives an empty list, while null means the call failed.
    /// </summary>
    public List<Address> GetAdresses(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var addresses = new List<Address>();

        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var describeAddressesRequest = new DescribeAddressesRequest();
            var describeAddressResponse = amazonEC2Client.DescribeAddressesAsync(describeAddressesRequest).GetAwaiter().GetResult();
            addresses.AddRange(describeAddressResponse.Addresses);
            return addresses;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }

            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists images whose owners match ownerList, which is sent unchanged as the request's Owners
    /// value. An empty list means no images matched; null means failure.
    /// </summary>
    public List<Amazon.EC2.Model.Image> GetAmi(AwsApiCallInfo awsApiCallInfo, List<string> ownerList, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var imageList = new List<Amazon.EC2.Model.Image>();
        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var describeImagesRequest = new DescribeImagesRequest { Owners = ownerList };
            var describeImagesResponse = amazonEC2Client.DescribeImagesAsync(describeImagesRequest).GetAwaiter().GetResult();
            imageList.AddRange(describeImagesResponse.Images);
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }

        // The list is returned after the try block so that both catch blocks can return null
        // instead.
        return imageList;
    }

    /// <summary>
    /// Lists Route 53 Resolver endpoints whose direction equals the given value, using the
    /// service-side DIRECTION filter rather than filtering locally.
    /// </summary>
    public List<ResolverEndpoint> GetEndpoints(AwsApiCallInfo awsApiCallInfo, string direction, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        List<ResolverEndpoint> resolverEndpointList = new List<ResolverEndpoint>();
        try
        {
            AmazonRoute53ResolverClient route53ResolverClient = new AmazonRoute53ResolverClient(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            ListResolverEndpointsRequest listResolverEndpointRequest = new ListResolverEndpointsRequest();
            // The filter's Values list already exists because of the collection setting in the
            // constructor. The direction string is added as the only value the filter matches.
            var filter = new Amazon.Route53Resolver.Model.Filter() { Name = "DIRECTION" };
            filter.Values.Add(direction);
            listResolverEndpointRequest.Filters.Add(filter);
            var listResolverEndpointResponse = route53ResolverClient.ListResolverEndpointsAsync(listResolverEndpointRequest).GetAwaiter().GetResult();
            resolverEndpointList.AddRange(listResolverEndpointResponse.ResolverEndpoints);
            return resolverEndpointList;
        }
        catch (AmazonRoute53ResolverException exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists Route 53 hosted zones with one unfiltered request; Route 53 service errors are mapped,
    /// and anything else is only logged.
    /// </summary>
    public List<HostedZone> GetHostedZones(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        List<HostedZone> hostedZoneList = new List<HostedZone>();
        try
        {
            AmazonRoute53Client route53Client = new AmazonRoute53Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            ListHostedZonesRequest listHostedZonesRequest = new ListHostedZonesRequest();
            var listHostedZonesResponse = route53Client.ListHostedZonesAsync(listHostedZonesRequest).GetAwaiter().GetResult();
            hostedZoneList.AddRange(listHostedZonesResponse.HostedZones);
            return hostedZoneList;
        }
        catch (AmazonRoute53Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Returns the first status entry for one instance. DescribeInstanceStatus reports only running
    /// instances unless IncludeAllInstances is set, which it is not here. If the response holds no
    /// entry, indexing element 0 throws ArgumentOutOfRangeException. The general catch logs that
    /// exception at debug level and returns null with awsErrorInfo left null.
    /// </summary>
    public InstanceStatus GetInstanceStatus(AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        try
        {
            AmazonEC2Client amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            DescribeInstanceStatusRequest describeInstanceStatusRequest = new DescribeInstanceStatusRequest { InstanceIds = new List<string> { instanceId } };
            var describeInstanceStatusResponse = amazonEC2Client.DescribeInstanceStatusAsync(describeInstanceStatusRequest).GetAwaiter().GetResult();
            return describeInstanceStatusResponse.InstanceStatuses[0];
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }

            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists key pair metadata such as names and fingerprints; this call returns no private key
    /// material.
    /// </summary>
    public List<KeyPairInfo> GetKeyPairs(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var keyPairList = new List<KeyPairInfo>();

        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var describeKeyPairsRequest = new DescribeKeyPairsRequest();
            var describeKeyPairsResponse = amazonEC2Client.DescribeKeyPairsAsync(describeKeyPairsRequest).GetAwaiter().GetResult();
            keyPairList.AddRange(describeKeyPairsResponse.KeyPairs);
            return keyPairList;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists Route 53 Domains operations with one request that sets no status or date filter. Every
    /// operation in that single response is returned.
    /// </summary>
    public List<OperationSummary> GetPendingRequests(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var pendingRequests = new List<OperationSummary>();

        try
        {
            var route53DomainsClient = new AmazonRoute53DomainsClient(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var listByService = new ListOperationsRequest();
            var listOperationResponse = route53DomainsClient.ListOperationsAsync(listByService).GetAwaiter().GetResult();
            pendingRequests.AddRange(listOperationResponse.Operations);
            return pendingRequests;
        }
        catch (AmazonRoute53DomainsException exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists the domains registered through Route 53 Domains in one request. Domains service errors
    /// are mapped to awsErrorInfo.
    /// </summary>
    public List<DomainSummary> GetRegisteredDomains(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        List<DomainSummary> retVal = new List<DomainSummary>();

        try
        {
            var route53DomainsClient = new AmazonRoute53DomainsClient(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var listDomainsRequest = new ListDomainsRequest();
            var listDomainsResponse = route53DomainsClient.ListDomainsAsync(listDomainsRequest).GetAwaiter().GetResult();
            retVal.AddRange(listDomainsResponse.Domains);
            return retVal;
        }
        catch (AmazonRoute53DomainsException exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists the record sets of one hosted zone. An unknown or empty hostedZoneId fails at the
    /// service, which leads to the mapped-error path and a null result.
    /// </summary>
    public List<ResourceRecordSet> GetResourceRecordSets(AwsApiCallInfo awsApiCallInfo, string hostedZoneId, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var resourceRecordSetsList = new List<ResourceRecordSet>();
        try
        {
            var route53Client = new AmazonRoute53Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var listResourceRecordSetsRequest = new ListResourceRecordSetsRequest { HostedZoneId = hostedZoneId };
            var listResourceRecordSetsResponse = route53Client.ListResourceRecordSetsAsync(listResourceRecordSetsRequest).GetAwaiter().GetResult();
            resourceRecordSetsList.AddRange(listResourceRecordSetsResponse.ResourceRecordSets);
            return resourceRecordSetsList;
        }
        catch (AmazonRoute53Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists every route table visible at the endpoint with one unfiltered request.
    /// </summary>
    public List<RouteTable> GetRouteTables(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var routeTableList = new List<RouteTable>();

        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var describeRouteTablesRequest = new DescribeRouteTablesRequest();
            var describeRouteTablesResponse = amazonEC2Client.DescribeRouteTablesAsync(describeRouteTablesRequest).GetAwaiter().GetResult();
            routeTableList.AddRange(describeRouteTablesResponse.RouteTables);
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
        
        return routeTableList;
    }

    /// <summary>
    /// Lists Route 53 Resolver rules with one unfiltered request.
    /// </summary>
    public List<ResolverRule> GetRules(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        List<ResolverRule> retVal = new List<ResolverRule>();
        try
        {
            AmazonRoute53ResolverClient route53ResolverClient = new AmazonRoute53ResolverClient(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            ListResolverRulesRequest listResolverRulesRequest = new ListResolverRulesRequest();
            var listResolverRuleResponse = route53ResolverClient.ListResolverRulesAsync(listResolverRulesRequest).GetAwaiter().GetResult();
            retVal.AddRange(listResolverRuleResponse.ResolverRules);
            return retVal;
        }
        catch (AmazonRoute53ResolverException exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Flattens every reservation's instances into one list, then normalizes each instance's state
    /// code and platform in place. The request sets no filter, so it does not restrict the result
    /// to running instances. Null is returned both on failure and when the response has no
    /// reservation collection. Only a service exception sets awsErrorInfo.
    /// </summary>
    public List<Instance> GetRunningInstances(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        context.LogDebug("GetRunningInstances - Enter");
        awsErrorInfo = null;
        var runningInstanceList = new List<Instance>();

        try
        {
            context.LogDebug("CreateAmazonEC2Client - Before");
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            context.LogDebug("CreateAmazonEC2Client - After");
            var describeInstanceRequest = new DescribeInstancesRequest();
            context.LogDebug("DescribeInstances - Before");
            var describeInstanceResponse = amazonEC2Client.DescribeInstancesAsync(describeInstanceRequest).GetAwaiter().GetResult();

            if (describeInstanceResponse.Reservations == null)
            {
                context.LogDebug("DescribeInstances - After : got null reservations");
                return null;
            }
            context.LogDebug($"DescribeInstances - After : got {describeInstanceResponse.Reservations.Count} instances");
            // SelectMany keeps the reservation order and the instance order within each
            // reservation.
            runningInstanceList.AddRange(describeInstanceResponse.Reservations.SelectMany(reservation => reservation.Instances));
            context.LogDebug($"AddRange affected {runningInstanceList.Count} instances in the resulting list");

            foreach (var runningInstance in runningInstanceList)
            {
                // A foreach iteration variable cannot be passed by ref, so the reference is copied
                // to a local. Both point at the same Instance object, so the state and platform
                // changes still reach the entry in the list.
                Instance instance = runningInstance;
                FixInstanceState(ref instance);
                FixPlatform(ref instance);
            }
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            context.LogDebug("GetRunningInstances - Exit by exception handling block");
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
        context.LogDebug("GetRunningInstances - Exit normally");

        return runningInstanceList;
    }

    /// <summary>
    /// Wraps each instance from GetRunningInstances in an AwsInstance. GetRunningInstances handles
    /// its own exceptions, so exceptions that reach the catch blocks here come from this method's
    /// own steps, such as building the wrappers.
    /// </summary>
    public List<AwsInstance> GetRunningInstancesWrapped(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        context.LogDebug("GetRunningInstancesWrapped - Enter");
        awsErrorInfo = null;
        var retVal = new List<AwsInstance>();

        try
        {
            context.LogDebug("GetRunningInstancesWrapped - about to call GetRunningInstances");
            // awsErrorInfo is overwritten with the inner result, so a mapped service error from
            // GetRunningInstances reaches the caller together with the null return.
            var instances = GetRunningInstances(awsApiCallInfo, out awsErrorInfo);

            if (instances == null)
            {
                context.LogDebug("GetRunningInstancesWrapped - GetRunningInstances returned null");
                return null;
            }
            // An empty instance list gives an empty, non-null result, which callers can tell apart
            // from the null failure result.
            if(instances.Count > 0)
                retVal.AddRange(instances.Select(runningInstance => new AwsInstance(runningInstance)));
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            context.LogDebug("GetRunningInstancesWrapped - Exit from exception catch");
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
        context.LogDebug("GetRunningInstancesWrapped - Exit normally");

        return retVal;
    }

    /// <summary>
    /// Lists security groups with one request that carries no filter or owner restriction.
    /// </summary>
    public List<SecurityGroup> GetSecurityGroups(AwsApiCallInfo awsApiCallInfo, List<string> ownerList, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var securityGroupList = new List<SecurityGroup>();

        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var describeSecurityGroupRequest = new DescribeSecurityGroupsRequest();
            var describeSecurityGroupResponse = amazonEC2Client.DescribeSecurityGroupsAsync(describeSecurityGroupRequest).GetAwaiter().GetResult();
            securityGroupList.AddRange(describeSecurityGroupResponse.SecurityGroups);
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
        
        return securityGroupList;
    }

    public List<Snapshot> GetSnapshots(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var snapshotList = new List<Snapshot>();

        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var describeVolumesRequest = new DescribeSnapshotsRequest();
            // The owner value "self" limits the result to snapshots owned by the calling account;
            // without it, public and shared snapshots would be listed as well.
            describeVolumesRequest.OwnerIds.Add("self");
            var describeVolumesResponse = amazonEC2Client.DescribeSnapshotsAsync(describeVolumesRequest).GetAwaiter().GetResult();
            snapshotList.AddRange(describeVolumesResponse.Snapshots);
            return snapshotList;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists the traffic policy summaries of the account through the Route 53 client.
    /// </summary>
    public List<TrafficPolicySummary> GetTrafficPolicies(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var trafficPolicySummaryList = new List<TrafficPolicySummary>();

        try
        {
            var route53Client = new AmazonRoute53Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var listTrafficPoliciesRequest = new ListTrafficPoliciesRequest();
            var listTrafficPoliciesResponse = route53Client.ListTrafficPoliciesAsync(listTrafficPoliciesRequest).GetAwaiter().GetResult();
            trafficPolicySummaryList.AddRange(listTrafficPoliciesResponse.TrafficPolicySummaries);
            return trafficPolicySummaryList;
        }
        catch (AmazonRoute53Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists traffic policy instances with one request; Route 53 service errors are mapped to
    /// awsErrorInfo.
    /// </summary>
    public List<TrafficPolicyInstance> GetTrafficPolicyInstances(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        List<TrafficPolicyInstance> trafficPolicyInstanceList = new List<TrafficPolicyInstance>();
        
        try
        {
            AmazonRoute53Client route53Client = new AmazonRoute53Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            ListTrafficPolicyInstancesRequest listTrafficPolicyInstancesRequest = new ListTrafficPolicyInstancesRequest();
            var listTrafficPolicyInstancesResponse = route53Client.ListTrafficPolicyInstancesAsync(listTrafficPolicyInstancesRequest).GetAwaiter().GetResult();
            trafficPolicyInstanceList.AddRange(listTrafficPolicyInstancesResponse.TrafficPolicyInstances);
            return trafficPolicyInstanceList;
        }
        catch (AmazonRoute53Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Lists EBS volumes visible at the endpoint with one unfiltered request.
    /// </summary>
    public List<Volume> GetVolumes(AwsApiCallInfo awsApiCallInfo, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        var volumeList = new List<Volume>();

        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var describeVolumesRequest = new DescribeVolumesRequest();
            var describeVolumesResponse = amazonEC2Client.DescribeVolumesAsync(describeVolumesRequest).GetAwaiter().GetResult();
            volumeList.AddRange(describeVolumesResponse.Volumes);
            return volumeList;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Runs the prepared request and returns the reservation whose Instances hold the newly
    /// launched instances. A successful response with a null Reservation returns null just as a
    /// failure does. In that case awsErrorInfo stays null and a silent error is logged instead.
    /// </summary>
    public Reservation LaunchInstance(AwsApiCallInfo awsApiCallInfo, RunInstancesRequest runInstancesRequest, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        
        try
        {
            var client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            RunInstancesResponse response = client.RunInstancesAsync(runInstancesRequest).GetAwaiter().GetResult();
            
            // log debug info on the return value
            if (response.Reservation == null)
            {
                context.LogSilentError("AwsManager.LaunchInstance returned RunInstanceResponse with null Reservation");
            }
            else
            {
                if (response.Reservation.Instances == null)
                    context.LogDebug("AwsManager.LaunchInstance RunInstanceResponse contains null Instances");
                else
                    context.LogDebug($"AwsManager.LaunchInstance RunInstanceResponse.Instances has {response.Reservation.Instances.Count} instances, reservationID is {response.Reservation.ReservationId}");
            }
            // The Instances list may still be null or empty here; callers must check it before
            // reading instance IDs.
            return response.Reservation;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return null;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return null;
        }
    }

    /// <summary>
    /// Requests a reboot of a single instance. The reboot response carries no instance list, so
    /// success is judged by the response metadata holding a request ID.
    /// </summary>
    public bool RebootInstance(AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        
        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var stopRequest = new RebootInstancesRequest { InstanceIds = new List<string> { instanceId } };
            var stopResponse = amazonEC2Client.RebootInstancesAsync(stopRequest).GetAwaiter().GetResult();
            return !string.IsNullOrEmpty(stopResponse.ResponseMetadata.RequestId);
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return false;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return false;
        }
    }

    /// <summary>
    /// Same flow as the authorize methods, but it removes the ingress rules described in the
    /// request. Non-service failures leave awsErrorInfo null.
    /// </summary>
    public void RevokeSecurityGroupIngress(AwsApiCallInfo awsApiCallInfo, RevokeSecurityGroupIngressRequest revokeSecurityGroupIngressRequest, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        try
        {
            var client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            client.RevokeSecurityGroupIngressAsync(revokeSecurityGroupIngressRequest).GetAwaiter().GetResult();
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
        }
    }

    /// <summary>
    /// Serializes any object to indented XML text with a declaration, using the serializer that
    /// SerializationManager returns for the object's runtime type. There is no catch here, so a
    /// null object or a serialization failure throws to the caller.
    /// </summary>
    public string SerializeObjectToString(object theObject)
    {
        var ser = SerializationManager.GetSerializer(theObject.GetType(), null);

        var xws = new XmlWriterSettings();
        // The two false arguments select little-endian UTF-16 with no byte order mark.
        xws.Encoding = new UnicodeEncoding(false, false);
        xws.Indent = true;
        xws.OmitXmlDeclaration = false;

        using (var sw = new StringWriter())
        {
            // The XmlWriter is disposed before sw.ToString() runs, so its buffered output is
            // flushed into the StringWriter; reading earlier could return incomplete XML.
            using (var xwr = XmlWriter.Create(sw, xws))
            {
                ser.Serialize(xwr, theObject);
            }

            return sw.ToString();
        }
    }

    /// <summary>
    /// Asks EC2 to start one instance and returns true when the response lists at least one
    /// starting instance. An empty list is logged as a silent error and returns false with
    /// awsErrorInfo null.
    /// </summary>
    public bool StartInstance(AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;

        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var startRequest = new StartInstancesRequest { InstanceIds = new List<string> { instanceId } };
            var startResponse = amazonEC2Client.StartInstancesAsync(startRequest).GetAwaiter().GetResult();
            if (startResponse.StartingInstances.Count == 0)
            {
                context.LogSilentError("AwsManager.StartInstance started 0 instances");
            }
            return startResponse.StartingInstances.Count > 0;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return false;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return false;
        }
    }

    /// <summary>
    /// Same contract as StartInstance, for stopping: true only when the response lists at least one
    /// stopping instance.
    /// </summary>
    public bool StopInstance(AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        
        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var stopRequest = new StopInstancesRequest { InstanceIds = new List<string> { instanceId } };
            var stopResponse = amazonEC2Client.StopInstancesAsync(stopRequest).GetAwaiter().GetResult();
            if (stopResponse.StoppingInstances.Count == 0)
            {
                context.LogSilentError("AwsManager.StopInstance stopped 0 instances");
            }
            return stopResponse.StoppingInstances.Count > 0;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return false;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return false;
        }
    }

    /// <summary>
    /// Same contract as StartInstance, for termination: true only when the response lists at least
    /// one terminating instance. Termination cannot be undone, so callers should confirm the
    /// instance ID first.
    /// </summary>
    public bool TerminateInstance(AwsApiCallInfo awsApiCallInfo, string instanceId, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        
        try
        {
            var amazonEC2Client = new AmazonEC2Client(GetCredentials(awsApiCallInfo), awsApiCallInfo.Endpoint);
            var terminateRequest = new TerminateInstancesRequest { InstanceIds = new List<string> { instanceId } };
            var terminateResponse = amazonEC2Client.TerminateInstancesAsync(terminateRequest).GetAwaiter().GetResult();
            if (terminateResponse.TerminatingInstances.Count == 0)
            {
                context.LogSilentError("AwsManager.TerminateInstance terminated 0 instances");
            }
            return terminateResponse.TerminatingInstances.Count > 0;
        }
        catch (AmazonEC2Exception exception)
        {
            if (ManageException(exception, out var error))
            {
                awsErrorInfo = error;
            }
            return false;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            return false;
        }
    }

    /// <summary>
    /// Replaces only a Platform equal to the empty string with "linux"; any other value is kept.
    /// EC2 sets this field for Windows instances and leaves it empty otherwise.
    /// </summary>
    private void FixPlatform(ref Instance runningInstance)
    {
        if (runningInstance.Platform == "")
            runningInstance.Platform = "linux";
    }

    /// <summary>
    /// Logs every exception it receives as a silent error, then maps the four AWS service exception
    /// types to AwsErrorInfo through their matching factory methods. Any other type returns false
    /// with awsErrorInfo null, which callers treat as nothing to report. The four types do not
    /// derive from one another, so the order of the checks does not change the result.
    /// </summary>
    private bool ManageException(Exception exception, out AwsErrorInfo awsErrorInfo)
    {
        awsErrorInfo = null;
        context.LogSilentError(exception);

        if (exception is AmazonEC2Exception eC2)
        {
            awsErrorInfo = AwsErrorInfo.CreateFromAmazonEC2Exception(eC2);
            return true;
        }
        
        if (exception is AmazonRoute53Exception rt53)
        {
            awsErrorInfo = AwsErrorInfo.CreateFromAmazonRoute53Exception(rt53);
            return true;
        }
        
        if (exception is AmazonRoute53DomainsException rtd53)
        {
            awsErrorInfo = AwsErrorInfo.CreateFromAmazonRoute53DomainsException(rtd53);
            return true;
        }
        
        if (exception is AmazonRoute53ResolverException rts53)
        {
            awsErrorInfo = AwsErrorInfo.CreateFromAmazonRoute53ResolverException(rts53);
            return true;
        }
        
        return false;
    }
}
