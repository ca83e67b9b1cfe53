/*
 * Turns an exported JSON vault into Connection objects. ImportContent resets the counters and
 * parses the text. It then finds the record array and builds two lookup tables from the whole
 * document: folder uid to path, and record uid to record. Each object record goes through
 * ParseRecord, which normalizes top-level keys and 'custom_fields' entries into a
 * KeeperImportRecord, and then through KeeperConnectionBuilder.BuildAll, which may yield several
 * connections or none. A failing record is counted and logged and the loop moves on; a read or
 * parse failure of the whole input shows an error and returns an empty array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Daldevel.RemoteDesktopManager.Properties;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Importers
{
    /// <summary>
    /// Imports Keeper Security exported JSON (My Vault > ... > Export > Unencrypted JSON).
    ///
    /// The export is either a bare JSON array of records or a document with a top-level "records" array
    /// plus optional "shared_folders" and "folders" arrays describing the folder tree.
    ///
    /// Each record contains a "$type" discriminator that informs about its category
    /// (login, encryptedNotes, bankCard, databaseCredentials, sshKeys, serverCredentials, ...)
    /// and additional data under "custom_fields" keyed by type tokens ("oneTimeCode", "keyPair",
    /// "host", "address", ...).
    /// </summary>
    public sealed class KeeperJsonImporter
    {
        /// <summary>
        /// The context is used for silent logging and user-facing error messages, and is handed to
        /// KeeperConnectionBuilder.BuildAll for every record.
        /// </summary>
        public KeeperJsonImporter(ICsvPasswordImporterExecutionContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Number of records whose parsing or building threw during the last ImportContent call.
        /// </summary>
        public int ErrorCount { get; private set; }

        /// <summary>
        /// Counts built connections, not records, so a record that yields two connections adds 2.
        /// </summary>
        public int ParseCount { get; private set; }

        /// <summary>
        /// Counts array items that are not JSON objects plus records for which the builder returned
        /// no connection.
        /// </summary>
        public int SkipCount { get; private set; }

        public Connection[] Import(string fileName, string? baseGroup)
        {
            try
            {
                // An exception from reading the file, or any exception escaping ImportContent, is
                // logged and reported here. When the read fails, ImportContent never runs, so the
                // counters keep the values from the previous call.
                return ImportContent(File.ReadAllText(fileName), baseGroup);
            }
            catch (Exception exception)
            {
                context.LogSilentError(exception);
                context.ShowErrorMessage(MsgResources.UnableToLoadTheData);
                return [];
            }
        }

        public Connection[] ImportContent(string jsonContent, string? baseGroup)
        {
            // Reset on every call so that repeated imports on the same instance report per-call
            // figures.
            ErrorCount = 0;
            ParseCount = 0;
            SkipCount = 0;

            JToken root;

            try
            {
                // Accepts either an array or an object root; malformed JSON lands in the catch
                // below.
                root = JToken.Parse(jsonContent);
            }
            catch (Exception exception)
            {
                context.LogSilentError(exception);
                context.ShowErrorMessage(MsgResources.UnableToLoadTheData);
                return [];
            }

            var records = ExtractRecords(root);

            // Valid JSON with neither a root array nor a "records" array returns empty without any
            // message, and the counters stay at zero.
            if (records is null)
            {
                return [];
            }

            // Both maps are built from the full document before the loop, because a record can
            // point at folders or at other records (address references) that appear later in the
            // array.
            var folderMap = BuildFolderMap(root);
            var recordsByUid = BuildRecordsByUid(records);
            var connections = new List<Connection>();

            foreach (var item in records)
            {
                // Non-object items such as strings or nulls count as skips, not errors.
                if (item is not JObject record)
                {
                    SkipCount++;
                    continue;
                }

                try
                {
                    var importRecord = ParseRecord(record, folderMap, recordsByUid);
                    var built = KeeperConnectionBuilder.BuildAll(context, importRecord, baseGroup);

                    if (built.Length == 0)
                    {
                        SkipCount++;
                        continue;
                    }

                    connections.AddRange(built);
                    ParseCount += built.Length;
                }
                catch (Exception exception)
                {
                    ErrorCount++;
                    context.LogSilentError(exception);
                    // Scalar returns null for a missing or empty title, so the log line falls back
                    // to "Unnamed".
                    context.LogSilentError("Keeper JSON import error on record: " + (Scalar(record["title"]) ?? "Unnamed"));
                }
            }

            return [.. connections];
        }

        /// <summary>
        /// Keeper's shared_folders/folders arrays describe the raw folder tree.
        /// We build a uid -> path map to attach groups to each connection.
        /// </summary>
        private static Dictionary<string, string> BuildFolderMap(JToken root)
        {
            // Folder uids are matched case-insensitively when records look them up.
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (root is not JObject container)
            {
                return map;
            }

            // "shared_folders" is scanned first, and existing keys are never overwritten, so a uid
            // present in both arrays keeps its shared folder path.
            string[] standardKeys = ["shared_folders", "folders"];

            foreach (var key in standardKeys)
            {
                if (container[key] is not JArray folders)
                {
                    continue;
                }

                foreach (var item in folders)
                {
                    if (item is not JObject folder)
                    {
                        continue;
                    }

                    // Fallback chains: the uid comes from uid or folder_uid, and the path from
                    // path, then name, then folder. For example,
                    // {"folder_uid":"A1","name":"Servers"} maps A1 to "Servers".
                    var uid = Scalar(folder["uid"]) ?? Scalar(folder["folder_uid"]);
                    var path = Scalar(folder["path"]) ?? Scalar(folder["name"]) ?? Scalar(folder["folder"]);

                    // Entries missing a uid or a path are ignored; for duplicate uids the first
                    // entry wins.
                    if (!string.IsNullOrEmpty(uid)
                        && !string.IsNullOrEmpty(path)
                        && !map.ContainsKey(uid!))
                    {
                        map[uid!] = path!;
                    }
                }
            }

            return map;
        }

        private static Dictionary<string, JObject> BuildRecordsByUid(JArray records)
        {
            var map = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in records)
            {
                if (item is not JObject record)
                {
                    continue;
                }

                var uid = Scalar(record["uid"]);

                // Records without a uid are not indexed, so they can never be the target of an
                // address reference; for duplicate uids the first record is kept.
                if (!string.IsNullOrEmpty(uid) && !map.ContainsKey(uid!))
                {
                    map[uid!] = record;
                }
            }

            return map;
        }

        private static bool ContainsPrivateKey(JToken? value)
        {
            // ToString renders objects and arrays as JSON text, so the marker matches anywhere
            // inside nested values too.
            return value is not null && value.ToString().Contains("PRIVATE KEY", StringComparison.Ordinal);
        }

        /// <summary>
        /// Keeper exports can arrive either as a bare JSON array or wrapped inside
        /// an object under the 'records' top-level key.
        /// </summary>
        private static JArray? ExtractRecords(JToken root)
        {
            if (root is JArray asArray)
            {
                return asArray;
            }

            if (root is JObject asObject && asObject["records"] is JArray records)
            {
                return records;
            }

            // Null tells ImportContent there is nothing to import.
            return null;
        }

        private static JObject? FindAddressObject(string? targetUid, Dictionary<string, JObject> recordsByUid)
        {
            // Looks up the referenced record, then returns the value of its first custom field
            // whose type token is "address" and whose value is a JSON object.
            if (string.IsNullOrEmpty(targetUid) || !recordsByUid.TryGetValue(targetUid!, out var sourceRecord))
            {
                return null;
            }

            foreach (var (key, value) in GetCustomFieldEntries(sourceRecord))
            {
                // Going through ParseFieldKey means "$address", "$address:Home" and
                // "$address:Home:1" all qualify.
                var (typeToken, _) = ParseFieldKey(key);

                if (typeToken.Equals("address", StringComparison.OrdinalIgnoreCase)
                    && value is JObject address)
                {
                    return address;
                }
            }

            return null;
        }

        /// <summary>
        /// Best-effort rendering of any Keeper field value into plain text so
        /// that fields without a dedicated mapping still end up visible as
        /// custom fields in the imported connection.
        /// </summary>
        private static string? FlattenKeeperValue(string typeToken, JToken? value)
        {
            if (value is null)
            {
                return null;
            }

            // Objects are delegated so that known shapes such as name and address get a tailored
            // rendering.
            if (value is JObject valueObject)
            {
                return FlattenObjectValue(typeToken, valueObject);
            }

            // Each element is flattened recursively and empty results are dropped. For example,
            // ["a", "", "b"] becomes "a, b", and an array with no usable element yields null.
            if (value is JArray valueArray)
            {
                var parts = new List<string>();

                foreach (var item in valueArray)
                {
                    var rendered = FlattenKeeperValue(typeToken, item);

                    if (!string.IsNullOrEmpty(rendered))
                    {
                        parts.Add(rendered!);
                    }
                }

                return parts.Count > 0 ? string.Join(", ", parts) : null;
            }

            var text = value.ToString();

            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // Date fields holding an integer are treated as Unix milliseconds, converted to local
            // time and written month/day/year. For example, 86400000 gives 01/02/1970 on a machine
            // at UTC. Non-numeric date text falls through unchanged.
            if (typeToken.Equals("date", StringComparison.OrdinalIgnoreCase)
                && long.TryParse(text, out var epochMs))
            {
                var local = DateTimeOffset.FromUnixTimeMilliseconds(epochMs).LocalDateTime;
                return $"{local.Month:D2}/{local.Day:D2}/{local.Year:D4}";
            }

            return text;
        }

        /// <summary>
        /// Renders a Keeper structured object (e.g. {first, middle, last} or
        /// {street1, street2, city, state, zip, country}) as a compact string.
        /// </summary>
        private static string? FlattenObjectValue(string typeToken, JObject valueObject)
        {
            // Wrapper keys take priority and are flattened recursively with the same type token,
            // so {"value":["x"]} renders as "x".
            var directValue = valueObject["value"] ?? valueObject["text"] ?? valueObject["string"];

            if (directValue is not null)
            {
                return FlattenKeeperValue(typeToken, directValue);
            }

            if (typeToken.Equals("name", StringComparison.OrdinalIgnoreCase))
            {
                // Parts are taken in the order first, last, middle: {first:"Ann", middle:"B",
                // last:"Lee"} gives "Ann Lee B".
                return JoinNonEmpty(" ",
                    Scalar(valueObject["first"]),
                    Scalar(valueObject["last"]),
                    Scalar(valueObject["middle"]));
            }

            if (typeToken.Equals("address", StringComparison.OrdinalIgnoreCase))
            {
                // State and zip form a single region piece. For example, {street1:"1 Main",
                // city:"Town", state:"ST", zip:"100"} gives "1 Main | Town | ST 100".
                var region = JoinNonEmpty(" ", Scalar(valueObject["state"]), Scalar(valueObject["zip"]));

                return JoinNonEmpty(" | ",
                    Scalar(valueObject["street1"]),
                    Scalar(valueObject["street2"]),
                    Scalar(valueObject["city"]),
                    region,
                    Scalar(valueObject["country"]));
            }

            // Any other object joins its property values with spaces in property order. Nested
            // objects contribute nothing, because Scalar returns null for them, and nested arrays
            // contribute only their first element.
            var pieces = new List<string>();

            foreach (var kvp in valueObject)
            {
                var piece = Scalar(kvp.Value);

                if (!string.IsNullOrEmpty(piece))
                {
                    pieces.Add(piece!);
                }
            }

            return pieces.Count > 0 ? string.Join(" ", pieces) : null;
        }

        private static List<(string Key, JToken Value)> GetCustomFieldEntries(JObject record)
        {
            var entries = new List<(string Key, JToken Value)>();

            // A missing or non-object "custom_fields" yields an empty list; otherwise property
            // order is preserved.
            if (record["custom_fields"] is JObject custom)
            {
                foreach (var property in custom)
                {
                    entries.Add((property.Key, property.Value!));
                }
            }

            return entries;
        }

        private static List<string> GetRecordFolders(JObject record, Dictionary<string, string> folderMap)
        {
            var results = new List<string>();

            if (record["folders"] is not JArray folderLinks)
            {
                return results;
            }

            // Each folder link resolves to a path; duplicates are dropped while keeping first-seen
            // order.
            foreach (var item in folderLinks)
            {
                if (item is not JObject link)
                {
                    continue;
                }

                var path = ResolveFolderPath(link, folderMap);

                if (!string.IsNullOrEmpty(path) && !results.Contains(path!))
                {
                    results.Add(path!);
                }
            }

            return results;
        }

        private static bool IsAllDigits(string value)
        {
            // An empty string is rejected, so a trailing empty segment in "$text:Label:" is kept
            // as part of the label rather than treated as an index. char.IsDigit accepts any
            // Unicode decimal digit, not only ASCII.
            if (value.Length == 0)
            {
                return false;
            }

            foreach (var current in value)
            {
                if (!char.IsDigit(current))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsStructuredSchema(string schemaLower)
        {
            // Expects a lowercased schema. For these schemas, object-valued custom fields only
            // feed lookups and are not also added as flattened custom fields.
            if (schemaLower.Contains("card", StringComparison.Ordinal)
                || schemaLower.Contains("payment", StringComparison.Ordinal))
            {
                return true;
            }

            return schemaLower is
                "address"
                or "contact"
                or "ssncard"
                or "bankaccount"
                or "wificredentials"
                or "softwarelicense"
                or "healthinsurance"
                or "membership"
                or "passport"
                or "driverlicense"
                or "birthcertificate";
        }

        private static string? JoinNonEmpty(string separator, params string?[] values)
        {
            var parts = new List<string>();

            foreach (var current in values)
            {
                if (!string.IsNullOrEmpty(current))
                {
                    parts.Add(current!);
                }
            }

            // Returns null rather than an empty string when every value is null or empty.
            return parts.Count > 0 ? string.Join(separator, parts) : null;
        }

        /// <summary>
        /// Parses Keeper's "$[typeToken]:[optionalFieldLabel]:[optionalIndex]" format.
        /// Examples:
        ///   "$text:Some Label:2" -> ("text", "Some Label")
        ///   "$keyPair:0"          -> ("keyPair", "")
        ///   "$databaseType"       -> ("databaseType", "")
        /// </summary>
        private static (string TypeToken, string Label) ParseFieldKey(string key)
        {
            if (!key.StartsWith('$'))
            {
                // Keys without the '$' prefix are treated as text fields whose label is the whole
                // key.
                return ("text", key);
            }

            var parts = key[1..].Split(':');
            var typeToken = parts[0];

            // A trailing all-digit segment is dropped as an index only when there is more than one
            // segment. Inner colons are rejoined, so "$text:a:b:3" gives ("text", "a:b"), while
            // "$5" gives ("5", "").
            var trimEnd = parts.Length > 1 && IsAllDigits(parts[^1]) ? parts.Length - 1 : parts.Length;

            var label = trimEnd > 1
                ? string.Join(":", parts[1..trimEnd])
                : string.Empty;

            return (typeToken, label);
        }

        /// <summary>
        /// Normalizes Keeper's additional fields, users can rename fields to match their
        /// own records (so label can be anything as long as their this section is still stored to 'custom_fields'
        /// in an expected format)
        ///
        /// We'll normalize these fields keys
        /// </summary>
        private static KeeperImportRecord ParseRecord(
            JObject record,
            Dictionary<string, string> folderMap,
            Dictionary<string, JObject> recordsByUid)
        {
            // Each property falls back to an alternate top-level key. Schema defaults to an empty
            // string so that ToLowerInvariant below never sees null.
            var result = new KeeperImportRecord
            {
                Login = Scalar(record["login"]) ?? Scalar(record["username"]),
                Password = Scalar(record["password"]),
                Url = Scalar(record["login_url"]) ?? Scalar(record["url"]),
                Notes = Scalar(record["notes"]),
                Totp = Scalar(record["totp"]),
                Schema = Scalar(record["$type"]) ?? Scalar(record["type"]) ?? string.Empty
            };

            var title = Scalar(record["title"]);
            // Title is assigned only when non-empty; otherwise the record keeps whatever Title it
            // was created with.
            if (!string.IsNullOrEmpty(title))
            {
                result.Title = title;
            }

            result.Groups.AddRange(GetRecordFolders(record, folderMap));

            // Payment card values stored as top-level keys become lookups before the custom fields
            // are scanned.
            result.AddLookup("cardNumber", Scalar(record["paymentCardNumber"]) ?? Scalar(record["cardNumber"]));
            result.AddLookup("cardholderName", Scalar(record["cardholderName"]));
            result.AddLookup("cvv", Scalar(record["cardSecurityCode"]));
            result.AddLookup("expiration", Scalar(record["paymentCardExpirationDate"]));

            var schemaLower = result.Schema.ToLowerInvariant();
            var isStructuredSchema = IsStructuredSchema(schemaLower);
            // These collect the first value seen (via ??=) and are applied after the loop, so
            // later duplicate fields never override earlier ones.
            string? privateKey = null;
            string? publicKey = null;
            string? serverFieldHost = null;
            string? encryptedNotesFallback = null;

            foreach (var (key, value) in GetCustomFieldEntries(record))
            {
                var (typeToken, label) = ParseFieldKey(key);

                if (typeToken.Equals("oneTimeCode", StringComparison.OrdinalIgnoreCase))
                {
                    // The one-time code only fills Totp when the top-level "totp" key was absent.
                    result.Totp ??= Scalar(value);
                    continue;
                }

                // A key pair never becomes a custom field. An object supplies both keys, while a
                // plain value is accepted as the private key only if it contains the PEM marker.
                if (typeToken.Equals("keyPair", StringComparison.OrdinalIgnoreCase))
                {
                    if (value is JObject keyPair)
                    {
                        privateKey ??= Scalar(keyPair["privateKey"]);
                        publicKey ??= Scalar(keyPair["publicKey"]);
                    }
                    else if (ContainsPrivateKey(value))
                    {
                        privateKey ??= value?.ToString();
                    }

                    continue;
                }

                // Matching also by label catches a renamed or text field labelled "Hostname or IP
                // Address" (case-insensitive). Object values read hostName or hostname.
                if (typeToken.Equals("host", StringComparison.OrdinalIgnoreCase)
                    || label.Equals(KeeperDefaultLabels["host"], StringComparison.OrdinalIgnoreCase))
                {
                    serverFieldHost ??= value is JObject hostObject
                        ? Scalar(hostObject["hostName"]) ?? Scalar(hostObject["hostname"])
                        : Scalar(value);

                    continue;
                }

                // This tests the raw key, not the type token, so in encryptedNotes records any key
                // containing "note" (for example "$note" or "$text:Notes") feeds the notes
                // fallback instead of the custom fields.
                if (schemaLower == "encryptednotes" && key.Contains("note", StringComparison.OrdinalIgnoreCase))
                {
                    encryptedNotesFallback ??= Scalar(value);
                    continue;
                }

                // Multi-line text holding a PEM marker is diverted to the private key and is not
                // shown as a custom field.
                if (typeToken.Equals("multiline", StringComparison.OrdinalIgnoreCase) && ContainsPrivateKey(value))
                {
                    privateKey ??= value?.ToString();
                    continue;
                }

                if (value is JObject valueObject)
                {
                    // Each direct scalar property is copied to the lookups under its own key
                    // before the type-specific lookups are added.
                    foreach (var objectEntry in valueObject)
                    {
                        if (objectEntry.Value is JValue)
                        {
                            result.AddLookup(objectEntry.Key, objectEntry.Value!.ToString());
                        }
                    }

                    PopulateLookupFromObject(typeToken, valueObject, result);

                    if (isStructuredSchema)
                    {
                        continue;
                    }
                }

                // Reached for scalars, arrays and objects of non-structured schemas.
                var genericValue = FlattenKeeperValue(typeToken, value);

                if (!string.IsNullOrEmpty(genericValue))
                {
                    // The label is the explicit one or a default; only fields of type "secret"
                    // pass true as the third argument.
                    result.AddCustomField(ResolveFieldLabel(typeToken, label), genericValue!, typeToken.Equals("secret", StringComparison.OrdinalIgnoreCase));
                }
            }

            // References run after the custom fields, so their address lookups and fields are
            // added after those from the record itself.
            ResolveReferences(record, recordsByUid, isStructuredSchema, result);

            // Assigned unconditionally, so these become null when no matching field was found.
            result.HostName = serverFieldHost;
            result.PrivateKey = privateKey;
            result.PublicKey = publicKey;

            // Backup note channel for encryptedNotes where the note text
            // is stored under a typed field instead of the plain 'notes' key.
            if (schemaLower == "encryptednotes" && string.IsNullOrEmpty(result.Notes))
            {
                result.Notes = encryptedNotesFallback;
            }

            return result;
        }

        private static void PopulateLookupFromObject(string typeToken, JObject valueObject, KeeperImportRecord result)
        {
            // Address objects yield separate lookups, with street1 and street2 joined by a space.
            // Name objects yield first and last names only, phone objects yield the number, and
            // any other type adds nothing.
            if (typeToken.Equals("address", StringComparison.OrdinalIgnoreCase))
            {
                var street = JoinNonEmpty(" ", Scalar(valueObject["street1"]), Scalar(valueObject["street2"]));

                result.AddLookup("street", street);
                result.AddLookup("city", Scalar(valueObject["city"]));
                result.AddLookup("state", Scalar(valueObject["state"]));
                result.AddLookup("zip", Scalar(valueObject["zip"]));
                result.AddLookup("country", Scalar(valueObject["country"]));

                return;
            }

            if (typeToken.Equals("name", StringComparison.OrdinalIgnoreCase))
            {
                result.AddLookup("firstName", Scalar(valueObject["first"]));
                result.AddLookup("lastName", Scalar(valueObject["last"]));

                return;
            }

            if (typeToken.Equals("phone", StringComparison.OrdinalIgnoreCase))
            {
                result.AddLookup("phone", Scalar(valueObject["number"]));
            }
        }

        private static string ResolveFieldLabel(string typeToken, string label)
        {
            // An explicit label wins. Otherwise the default label is used, or the raw token when
            // there is none: ("email", "") gives "Email", and ("pinCode", "") gives "pinCode".
            if (!string.IsNullOrEmpty(label))
            {
                return label;
            }

            return KeeperDefaultLabels.TryGetValue(typeToken, out var defaultLabel) ? defaultLabel : typeToken;
        }

        private static string? ResolveFolderPath(JObject folder, Dictionary<string, string> folderMap)
        {
            // A link's folder_uid is resolved through the folder map first; otherwise the link's
            // own folder or shared_folder name is used as the path.
            var folderUid = Scalar(folder["folder_uid"]);

            if (!string.IsNullOrEmpty(folderUid) && folderMap.TryGetValue(folderUid!, out var path))
            {
                return path;
            }

            return Scalar(folder["folder"]) ?? Scalar(folder["shared_folder"]);
        }

        private static void ResolveReferences(
            JObject record,
            Dictionary<string, JObject> recordsByUid,
            bool isStructured,
            KeeperImportRecord result)
        {
            if (record["references"] is not JObject references)
            {
                return;
            }

            foreach (var referenceEntry in references)
            {
                var (typeToken, _) = ParseFieldKey(referenceEntry.Key);

                // Only "addressRef" entries whose value is an array of record uids are handled;
                // other reference kinds are ignored.
                if (typeToken.Equals("addressRef", StringComparison.OrdinalIgnoreCase)
                    && referenceEntry.Value is JArray refIds)
                {
                    foreach (var refId in refIds)
                    {
                        var resolved = FindAddressObject(Scalar(refId), recordsByUid);

                        if (resolved is null)
                        {
                            continue;
                        }

                        // Lookups are filled for every resolved address. For non-structured
                        // schemas, each address is also added as its own "Address" custom field,
                        // so two references give two fields.
                        PopulateLookupFromObject("address", resolved, result);

                        if (isStructured)
                        {
                            continue;
                        }

                        var addressText = FlattenKeeperValue("address", resolved);

                        if (!string.IsNullOrEmpty(addressText))
                        {
                            result.AddCustomField(KeeperDefaultLabels["address"], addressText!, false);
                        }
                    }
                }
            }
        }

        private static string? Scalar(JToken? token)
        {
            // Objects and JSON null give null, and arrays reduce to their first element. Because
            // the first element decides, ["", "x"] also gives null.
            var raw = token switch
            {
                null => null,
                JObject => null,
                JArray array => array.Count > 0 ? Scalar(array[0]) : null,
                { Type: JTokenType.Null or JTokenType.Undefined } => null,
                _ => token.ToString()
            };

            // Empty strings are normalized to null so callers can chain fallbacks with ??.
            return string.IsNullOrEmpty(raw) ? null : raw;
        }

        private readonly ICsvPasswordImporterExecutionContext context;

        /// <summary>
        /// Default labels are used for fields with no label. The "host" entry also identifies host
        /// fields by label, and "address" labels fields built from referenced addresses.
        /// </summary>
        private static readonly Dictionary<string, string> KeeperDefaultLabels = new(StringComparer.OrdinalIgnoreCase)
        {
            ["text"] = "Text",
            ["secret"] = "Secret",
            ["url"] = "Website Address",
            ["multiline"] = "Multi-line Text",
            ["date"] = "Date",
            ["email"] = "Email",
            ["name"] = "Name",
            ["address"] = "Address",
            ["phone"] = "Phone",
            ["host"] = "Hostname or IP Address"
        };
    }
}
