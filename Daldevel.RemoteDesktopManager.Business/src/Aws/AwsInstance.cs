/*
 * Presents an EC2 instance as properties ready for display. The constructor works out Name,
 * GroupId and StateName once and keeps their values. Every other property reads through to the
 * wrapped SDK instance each time it is accessed. NameOrDnsName and Tags build their strings on
 * each read from these values.
 */
using System;
using System.Linq;
using System.Text;
using Amazon.EC2.Model;

namespace Daldevel.RemoteDesktopManager.Business.Aws
{
    public class AwsInstance
    {
        private readonly Instance wrappedInstance;

        public AwsInstance(Instance wrappedInstance)
        {
            // Rejects null at once, so every later property can dereference the wrapped instance
            // without a check.
            this.wrappedInstance = wrappedInstance ?? throw new ArgumentNullException();

            // When no tag has the key "Name", Name becomes empty. When more than one tag has that
            // key, SingleOrDefault throws an InvalidOperationException.
            Tag nameTag = this.wrappedInstance.Tags.SingleOrDefault(tag => tag.Key == "Name");
            Name = nameTag == null ? string.Empty : nameTag.Value;
            // Joins the security group IDs with single spaces, for example "sg-1 sg-2". With no
            // groups the result is an empty string.
            GroupId = string.Join(" ", this.wrappedInstance.SecurityGroups.Select(groupIdentifier => groupIdentifier.GroupId).ToArray());
            StateName = this.wrappedInstance.State.Name;
        }

        public string GroupId { get; }

        public string InstanceId => wrappedInstance.InstanceId;

        public string InstanceType => wrappedInstance.InstanceType;

        public string IpAddress => wrappedInstance.PublicIpAddress;

        public string KeyName => wrappedInstance.KeyName;

        public string Name { get; }

        /// <summary>
        /// Picks the first non-empty value in this order: the Name tag, then the public DNS name,
        /// then the private DNS name. An instance with no name tag and no public DNS shows its
        /// private DNS name, which may itself be empty.
        /// </summary>
        public string NameOrDnsName
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    return Name;
                }
                else if (!string.IsNullOrEmpty(PublicDnsName))
                {
                    return PublicDnsName;
                }

                return PrivateDnsName;
            }
        }

        public string Platform => wrappedInstance.Platform;

        public string PrivateDnsName => wrappedInstance.PrivateDnsName;

        public string PrivateIpAddress => wrappedInstance.PrivateIpAddress;

        public string PublicDnsName => wrappedInstance.PublicDnsName;

        public InstanceState State => wrappedInstance.State;

        public string StateName { get; }

        /// <summary>
        /// Builds "Key=Value" pairs separated by ", ", for example "Name=web, Env=prod". An
        /// instance with no tags gives an empty string.
        /// </summary>
        public string Tags
        {
            get
            {
                StringBuilder result = new StringBuilder();
                foreach (Tag tag in wrappedInstance.Tags)
                {
                    // The separator is added only once something has already been written, so the
                    // result has no leading comma.
                    if (result.Length > 0)
                    {
                        result.Append(", ");
                    }

                    result.AppendFormat("{0}={1}", tag.Key, tag.Value);
                }

                return result.ToString();
            }
        }
    }
}
