/*
 * Holds Keeper SDK login configuration (users, servers, last login and last server) in a form the
 * XML serializer can write. The interface-typed Servers and Users views are backed by lists that
 * are excluded from XML. ServersArray and UsersArray copy those lists out as arrays and append
 * into them on load.
 */
using KeeperSecurity.Sdk;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class KeeperJsonUserConfiguration : IUserConfiguration, IUserCredentials
    {
        public string Password { get; set; }

        public string TwoFactorToken { get; set; }

        public string Username { get; set; }
    }

    public class KeeperJsonServerConfiguration : IServerConfiguration
    {
        private string deviceIdBase64;

        /// <summary>
        /// Kept as a Base64url string in a private field and decoded on every read.
        /// </summary>
        public byte[] DeviceId
        {
            get => CryptoUtils.Base64UrlDecode(deviceIdBase64);
            set => deviceIdBase64 = CryptoUtils.Base64UrlEncode(value);
        }

        public string Server { get; set; }

        public int ServerKeyId { get; set; }
    }

    public class KeeperJsonConfiguration : IConfiguration
    {
        public KeeperJsonConfiguration()
        {
        }

        public string LastLogin { get; set; }

        public string LastServer { get; set; }

        [XmlIgnore]
        internal List<KeeperJsonServerConfiguration> ServersList;

        public IEnumerable<IServerConfiguration> Servers => ServersList;

        public KeeperJsonServerConfiguration[] ServersArray
        {
            get
            {
                // Returns an empty array when ServersList is null; every stored item is already a
                // KeeperJsonServerConfiguration, so the as cast keeps each entry.
                var list = new List<KeeperJsonServerConfiguration>();
                foreach (var item in Servers ?? Enumerable.Empty<IServerConfiguration>())
                {
                    list.Add(item as KeeperJsonServerConfiguration);
                }

                return list.ToArray();
            }

            set
            {
                // The setter appends rather than replaces, so assigning twice doubles the entries;
                // value must not be null.
                if (ServersList == null)
                {
                    ServersList = new List<KeeperJsonServerConfiguration>();
                }

                foreach (var item in value)
                {
                    ServersList.Add(item);
                }
            }
        }

        [XmlIgnore]
        public List<KeeperJsonUserConfiguration> UsersList { get; set; }

        public IEnumerable<IUserConfiguration> Users => UsersList;

        public KeeperJsonUserConfiguration[] UsersArray
        {
            get
            {
                var list = new List<KeeperJsonUserConfiguration>();
                foreach (var item in Users ?? Enumerable.Empty<IUserConfiguration>())
                {
                    list.Add(item as KeeperJsonUserConfiguration);
                }

                return list.ToArray();
            }

            set
            {
                // Same append-only rule as ServersArray: entries accumulate onto any existing
                // UsersList.
                if (UsersList == null)
                {
                    UsersList = new List<KeeperJsonUserConfiguration>();
                }

                foreach (var item in value)
                {
                    UsersList.Add(item);
                }
            }
        }
    }
}
