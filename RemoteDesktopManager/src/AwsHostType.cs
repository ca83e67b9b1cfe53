using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.S3;
using Amazon.S3.Model;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Defines the host type to use for a specific connection
    /// </summary>
    public enum AwsHostType
    {
        /// <summary>
        /// Which address of an instance the connection uses.
        /// </summary>
        PublicDNS,
        PrivateDNS,
        PublicIP,
        PrivateIP,
        PUBLIC_NAME,
        PRIVATE_NAME,
        PUBLIC_IP,
        PRIVATE_IP,
    }
}
