using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Reads and writes objects as JSON (the Hub and the data sources store settings, logs and
    /// entries in this form).
    /// </summary>
    public static class JsonManager
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new StoredMembersResolver()
        };

        /// <summary>
        /// Leaves out a computed text or value (a read-only property that isn't an auto-property, such as an entry's
        /// labels): it can't be read back, and an entry's may need what isn't loaded. An object or a collection is kept,
        /// as it is filled in place when read.
        /// </summary>
        private sealed class StoredMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (!property.Writable && member is PropertyInfo info && (info.PropertyType == typeof(string) || info.PropertyType.IsValueType)
                    && info.DeclaringType.GetField($"<{info.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) == null)
                {
                    property.ShouldSerialize = _ => false;
                }

                return property;
            }
        }

        public static T LoadObjectFromString<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        public static string SaveObjectToString(object value, Formatting formatting = Formatting.Indented)
        {
            return JsonConvert.SerializeObject(value, formatting, settings);
        }

        /// <summary>
        /// Parses a JSON object; false when the text is empty or not a JSON object.
        /// </summary>
        public static bool TryParse(string json, out JObject value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }

            try
            {
                value = JObject.Parse(json);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
