/*
 * Holds the values parsed from one Keeper entry until KeeperConnectionBuilder turns them into
 * connections. Arbitrary fields sit in a case-insensitive dictionary, and FieldKeysInOrder keeps
 * their insertion order for substring lookups. Custom fields are kept as a list and are also
 * registered as lookup fields.
 */
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    public sealed class KeeperImportRecord
    {
        public List<KeeperCustomField> CustomFields { get; } = new();

        public Dictionary<string, string> Fields { get; } = new(StringComparer.OrdinalIgnoreCase);

        public string HostName { get; set; }

        public List<string> FieldKeysInOrder { get; } = new();

        public List<string> Groups { get; } = new();

        public string Login { get; set; }

        public string Notes { get; set; }

        public string Password { get; set; }

        public string PrivateKey { get; set; }

        public string PublicKey { get; set; }

        public string Schema { get; set; } = string.Empty;

        public string Totp { get; set; }

        /// <summary>
        /// Used as the connection name, so an entry without a title still gets a non-empty name.
        /// </summary>
        public string Title { get; set; } = "Unnamed";

        public string Url { get; set; }

        /// <summary>
        /// Keeps the field for the custom field slots and also makes its title searchable by
        /// Lookup.
        /// </summary>
        public void AddCustomField(string title, string value, bool hidden)
        {
            CustomFields.Add(new KeeperCustomField(title, value, hidden));
            AddLookup(title, value);
        }

        /// <summary>
        /// Ignores empty keys and values, and the first value stored for a key wins, ignoring case.
        /// Because FieldKeysInOrder grows only together with Fields, the two always hold the same
        /// keys, with no duplicates.
        /// </summary>
        public void AddLookup(string key, string value)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                return;
            }

            if (!Fields.ContainsKey(key))
            {
                Fields[key] = value;
                FieldKeysInOrder.Add(key);
            }
        }
    }

    public sealed class KeeperCustomField
    {
        public KeeperCustomField(string title, string value, bool hidden)
        {
            Title = title;
            Value = value;
            Hidden = hidden;
        }

        public bool Hidden { get; }

        public string Title { get; }

        public string Value { get; }
    }
}
