/*
 * Holds a device record read from JSON with System.Text.Json, mapping snake_case keys through
 * JsonPropertyName attributes. Properties without the attribute depend on the serializer options'
 * naming policy or case handling.
 */
using System.Text.Json.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.NetBox
{
    public class Device
    {
        [JsonPropertyName("asset_tag")] public string? AssetTag { get; set; }
        [JsonPropertyName("cluster")] public NestedObject? Cluster { get; set; }
        [JsonPropertyName("custom_fields")] public Dictionary<string, object?>? CustomFields { get; set; }
        public string? Description { get; set; }
        [JsonPropertyName("device_role")] public NestedObject? DeviceRole { get; set; }
        [JsonPropertyName("device_type")] public DeviceType? DeviceType { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Excluded from JSON, so it stays false after deserialization unless calling code sets it.
        /// </summary>
        [JsonIgnore] public bool IsVirtualMachine { get; set; }
        public NestedObject? Location { get; set; }
        public string Name { get; set; } = string.Empty;
        [JsonPropertyName("primary_ip")] public IPAddress? PrimaryIp { get; set; }
        [JsonPropertyName("primary_ip4")] public IPAddress? PrimaryIp4 { get; set; }
        [JsonPropertyName("primary_ip6")] public IPAddress? PrimaryIp6 { get; set; }
        public NestedObject? Rack { get; set; }
        [JsonPropertyName("tags")] public List<Tag>? RawTags { get; set; }
        [JsonPropertyName("role")] public NestedObject? Role { get; set; }
        /// <summary>
        /// Computed on every access from RawTags, keeping only each tag's name. It is null when
        /// RawTags is null, and it is ignored so JSON never gets a second tags key.
        /// </summary>
        [JsonIgnore] public List<string>? Tags => RawTags?.ConvertAll(t => t.Name);
        public string? Serial { get; set; }
        public Site? Site { get; set; }
        public string? Url { get; set; }
    }
}
