/*
 * Declares the AWS field choices, numbered implicitly in listing order from Default at 0 to
 * PublicDnsName at 26.
 */
using Amazon;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public enum AwsFieldImportSettings
    {
        Default,
        InstanceName,
        InstanceId,
        Platform,
        Type,
        State,
        GroupId,
        KeyName,
        DnsName,
        PrivateDnsName,
        IPAddress,
        PrivateIPAddress,
        Tags,
        Custom,
        Name,
        Id,
        OperatingSystem,
        InstanceType,
        AwsGroups,
        KeyPair,
        PublicDns,
        PrivateDns,
        PublicIp,
        PrivateIp,
        CustomField,
        StateName,
        PublicDnsName,
        /// <summary>
        /// IpAddress and PrivateIpAddress are aliases holding 10 and 11, the values of IPAddress
        /// and PrivateIPAddress, so they add no new values.
        /// </summary>
        IpAddress = IPAddress,
        PrivateIpAddress = PrivateIPAddress,
    }
}
