// Stand-in for Daldevel.Az (the maker's Azure library, not published): the Azure clouds an entry can
// sign in to, by their Azure CLI names, each with its sign-in authority and Resource Manager address.
using System;
using System.Linq;

namespace Daldevel.Az
{
    public sealed class Cloud
    {
        private static readonly Cloud[] Clouds =
        {
            new Cloud("AzureCloud", "https://login.microsoftonline.com/", "https://management.azure.com/"),
            new Cloud("AzureChinaCloud", "https://login.chinacloudapi.cn/", "https://management.chinacloudapi.cn/"),
            new Cloud("AzureUSGovernment", "https://login.microsoftonline.us/", "https://management.usgovcloudapi.net/"),
            new Cloud("AzureGermanCloud", "https://login.microsoftonline.de/", "https://management.microsoftazure.de/"),
        };

        private Cloud(string name, string authorityHost, string resourceManagerUrl)
        {
            Name = name;
            AuthorityHost = new Uri(authorityHost);
            ResourceManagerUrl = new Uri(resourceManagerUrl);
        }

        public Uri AuthorityHost { get; }

        public string Name { get; }

        public Uri ResourceManagerUrl { get; }

        /// <summary>
        /// The cloud of that name, ignoring case; null for an unknown name.
        /// </summary>
        public static Cloud GetCloud(string name) => Clouds.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The public Azure cloud.
        /// </summary>
        public static Cloud GetDefaultCloud() => Clouds[0];
    }
}
