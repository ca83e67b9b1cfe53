using System.Text.Json.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.NetBox
{
    /// <summary>One page of a NetBox list endpoint: its items and the URL of the next page (null on the last).</summary>
    public class ApiResult<T>
    {
        public int Count { get; set; }
        public string? Next { get; set; }
        public List<T> Results { get; set; } = [];
    }

    /// <summary>A brief reference NetBox nests in another object (region, role, cluster, location, rack...).</summary>
    public class NestedObject
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string? Description { get; set; }
        public NestedObject? Parent { get; set; }
    }

    public class StatusObject
    {
        public string Value { get; set; } = string.Empty;
        public string Label { get; set; } = string.Empty;
    }

    public class Site
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string? Description { get; set; }
        public NestedObject? Region { get; set; }
    }

    public class Tag
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }

    public class DeviceType
    {
        public int Id { get; set; }
        public string? Model { get; set; }
        public NestedObject? Manufacturer { get; set; }
    }
}
