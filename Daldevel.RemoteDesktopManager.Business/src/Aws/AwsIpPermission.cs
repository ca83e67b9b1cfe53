/*
 * Turns one EC2 security-group permission rule into four display strings: protocol, IP ranges,
 * ports and referenced group IDs. The parameterless constructor leaves all four empty.
 */
using System.Linq;
using Amazon.EC2.Model;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsIpPermission
    {
        public string IpProtocol { get; set; } = string.Empty;
        public string IpRanges { get; set; } = string.Empty;
        public string Ports { get; set; } = string.Empty;
        public string UserIdGroupPairs { get; set; } = string.Empty;

        public AwsIpPermission()
        {
        }

        public AwsIpPermission(IpPermission permission)
        {
            IpProtocol = permission.IpProtocol;
            // A missing FromPort, or -1, is shown as the localized "all" label. Otherwise both
            // ends are shown, for example "22 - 22" or "1024 - 65535".
            Ports = permission.FromPort.GetValueOrDefault(-1) == -1 ? Properties.UIResources.lblAll : $"{permission.FromPort} - {permission.ToPort}";
            IpRanges = permission.Ipv4Ranges != null ? 
                string.Join(
                    " ", 
                    permission.Ipv4Ranges
                        .Select(range => range.CidrIp)
                        .ToArray()) :
                string.Empty;
            // The referenced security group IDs are joined with spaces.
            UserIdGroupPairs = string.Join(" ", permission.UserIdGroupPairs.Select(pair => pair.GroupId));
        }
    }
}
