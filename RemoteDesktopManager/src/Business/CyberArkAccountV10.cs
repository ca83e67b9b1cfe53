using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A vault account as the version 10 REST API describes it (Accounts and ExtendedAccounts
    /// endpoints). It remembers the platform properties it was read with, so an update sends only
    /// the changed ones as JSON patch operations.
    /// </summary>
    public class CyberArkAccountV10
    {
        private Dictionary<string, string> originalProperties = new Dictionary<string, string>();

        /// <summary>
        /// The account returned on a failure: its ID is null.
        /// </summary>
        public static CyberArkAccountV10 Empty => new CyberArkAccountV10();

        public bool AccessRestrictedToRemoteMachines { get; set; }
        public string Address { get; set; }
        public (string, string)[] ConnectionComponents { get; set; } = Array.Empty<(string, string)>();
        public string DefaultConnectionComponent { get; set; }
        public string[] DisplayedActions { get; set; } = Array.Empty<string>();
        public string Domain { get; set; }
        public string DomainCustomField { get; set; }
        public string ID { get; set; }
        public bool IsFavorite { get; set; }
        public string LockedBy { get; set; }
        public string LogonDomain { get; set; }
        public string Name { get; set; }
        public string PlatformID { get; set; }
        public Dictionary<string, string> PlatformProperties { get; set; } = new Dictionary<string, string>();
        public string[] RemoteMachines { get; set; } = Array.Empty<string>();
        public string RequestID { get; set; }
        public string SafeName { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// The vault offers Connect among the actions it displays for the account.
        /// </summary>
        public bool CanConnect => DisplayedActions.Contains("Connect", StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads an Accounts response (camel-case names); the domain comes from the LogonDomain
        /// platform property, the custom domain from the property named by domainCustomField.
        /// </summary>
        public static CyberArkAccountV10 FromAccountJson(JObject json, string domainCustomField)
        {
            var account = new CyberArkAccountV10
            {
                ID = Read(json, "id"),
                Name = Read(json, "name"),
                Address = Read(json, "address"),
                Username = Read(json, "userName"),
                PlatformID = Read(json, "platformId"),
                SafeName = Read(json, "safeName"),
                IsFavorite = string.Equals(Read(json, "isFavorite"), "true", StringComparison.OrdinalIgnoreCase)
            };

            if (GetToken(json, "platformAccountProperties") is JObject properties)
            {
                foreach (var property in properties.Properties())
                    account.PlatformProperties[property.Name] = property.Value?.ToString();
            }

            if (GetToken(json, "remoteMachinesAccess") is JObject remote)
            {
                account.RemoteMachines = SplitMachines(Read(remote, "remoteMachines"));
                account.AccessRestrictedToRemoteMachines = string.Equals(Read(remote, "accessRestrictedToRemoteMachines"), "true", StringComparison.OrdinalIgnoreCase);
            }

            account.LogonDomain = account.PlatformProperties.GetValueOrDefault("LogonDomain");
            account.Domain = account.LogonDomain;
            if (!string.IsNullOrEmpty(domainCustomField))
                account.DomainCustomField = account.PlatformProperties.GetValueOrDefault(domainCustomField);

            account.ResetOriginal();
            return account;
        }

        /// <summary>
        /// Reads an ExtendedAccounts response (Pascal-case names, the values either on the object or
        /// under Properties), with the connection components and actions the user may run.
        /// </summary>
        public static CyberArkAccountV10 FromExtendedAccountJson(JObject json, string domainCustomField)
        {
            var properties = GetToken(json, "Properties") as JObject ?? json;
            string Property(string name) => Read(properties, name) ?? Read(json, name);

            var account = new CyberArkAccountV10
            {
                ID = Read(json, "AccountID") ?? Read(json, "ID"),
                Name = Property("Name"),
                Address = Property("Address"),
                Username = Property("UserName"),
                PlatformID = Property("PolicyID") ?? Property("PlatformID"),
                SafeName = Property("Safe") ?? Property("SafeName"),
                LogonDomain = Property("LogonDomain"),
                LockedBy = Read(json, "LockedBy"),
                RequestID = Read(json, "RequestID"),
                IsFavorite = string.Equals(Read(json, "IsFavorite"), "true", StringComparison.OrdinalIgnoreCase),
                RemoteMachines = SplitMachines(Property("RemoteMachines")),
                AccessRestrictedToRemoteMachines = string.Equals(Property("RestrictMachineAccessToList"), "true", StringComparison.OrdinalIgnoreCase)
            };

            account.Domain = account.LogonDomain;
            if (!string.IsNullOrEmpty(domainCustomField))
                account.DomainCustomField = Property(domainCustomField);

            account.ConnectionComponents = json.SelectTokens("$..ConnectionComponents").OfType<JArray>().SelectMany(a => a)
                .Select(c => c is JObject o ? (Read(o, "ID") ?? Read(o, "Name"), Read(o, "DisplayName") ?? Read(o, "Name") ?? Read(o, "ID")) : (c.ToString(), c.ToString()))
                .Where(c => !string.IsNullOrEmpty(c.Item1)).ToArray();
            account.DefaultConnectionComponent = json.SelectTokens("$..DefaultConnectionComponent").FirstOrDefault()?.ToString();
            account.DisplayedActions = json.SelectTokens("$..DisplayedActions").OfType<JArray>().SelectMany(a => a).Select(a => a.ToString()).ToArray();

            account.InjectExtendedProperties(properties);
            account.ResetOriginal();
            return account;
        }

        /// <summary>
        /// A stable entry ID for a vault ID or machine name: the MD5 of its UTF-8 bytes.
        /// </summary>
        public static Guid StringToGuidUsingMD5(string value)
        {
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(value ?? string.Empty)));
        }

        /// <summary>
        /// Takes the extended record's plain values as platform properties (those the account
        /// doesn't hold already), so data kept in custom properties can be read back.
        /// </summary>
        public void InjectExtendedProperties(JObject properties)
        {
            if (properties == null)
                return;

            foreach (var property in properties.Properties().Where(p => p.Value is JValue))
                PlatformProperties.TryAdd(property.Name, property.Value.ToString());

            ResetOriginal();
        }

        /// <summary>
        /// The JSON patch operations (without the enclosing brackets) for the platform properties
        /// added, changed or removed since the account was read or last saved; empty if none.
        /// </summary>
        public string GetModifications()
        {
            var operations = new List<string>();

            foreach (var (key, value) in PlatformProperties)
            {
                if (!originalProperties.TryGetValue(key, out var original))
                    operations.Add(Operation("add", key, value));
                else if (original != value)
                    operations.Add(Operation("replace", key, value));
            }

            operations.AddRange(originalProperties.Keys.Where(k => !PlatformProperties.ContainsKey(k)).Select(k => Operation("remove", k, null)));

            return string.Join(", ", operations);
        }

        /// <summary>
        /// Takes the current platform properties as the saved state.
        /// </summary>
        public void ResetOriginal()
        {
            originalProperties = new Dictionary<string, string>(PlatformProperties);
        }

        /// <summary>
        /// The entry that stands for the account in the vault data source.
        /// </summary>
        public Connection ToConnection()
        {
            return new Connection
            {
                ID = StringToGuidUsingMD5(ID),
                Name = Name,
                ConnectionType = ConnectionType.CyberArk,
                Group = SafeName
            };
        }

        /// <summary>
        /// The Accounts request body that creates the account.
        /// </summary>
        public string ToJson()
        {
            var json = new JObject
            {
                ["name"] = Name,
                ["address"] = Address,
                ["userName"] = Username,
                ["platformId"] = PlatformID,
                ["safeName"] = SafeName,
                ["platformAccountProperties"] = JObject.FromObject(PlatformProperties)
            };

            if (RemoteMachines?.Length > 0)
                json["remoteMachinesAccess"] = new JObject { ["remoteMachines"] = string.Join(";", RemoteMachines), ["accessRestrictedToRemoteMachines"] = AccessRestrictedToRemoteMachines };

            return json.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static string Operation(string op, string key, string value)
        {
            var operation = new JObject { ["op"] = op, ["path"] = $"/platformAccountProperties/{key}" };
            if (value != null)
                operation["value"] = value;
            return operation.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static JToken GetToken(JObject json, string name)
        {
            return json?.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        private static string Read(JObject json, string name)
        {
            var token = GetToken(json, name);
            if (token is JObject valueObject)
                token = GetToken(valueObject, "Value");
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        private static string[] SplitMachines(string machines)
        {
            return string.IsNullOrEmpty(machines) ? Array.Empty<string>() : machines.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }
    }
}
