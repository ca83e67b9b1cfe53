/*
 * Holds a string value, which Json.NET serializes as "value", together with a save flag.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class ConnectionParameter
    {
        public bool ShouldSave { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
