using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.Entities.Database.SubscriptionFilter
{
    /// <summary>
    /// Stores a subscription's filter as JSON text in the subscription's Filter, and reads it back.
    /// </summary>
    public static class SubscriptionFilterSerializer
    {
        public static string Serialize(this ISubscriptionFilter filter) => filter == null ? null : JsonConvert.SerializeObject(filter);

        /// <summary>The filter held in the text, or null when there is none.</summary>
        public static T Deserialize<T>(this string text) where T : class, ISubscriptionFilter =>
            string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<T>(text);
    }
}
