/*
 * Holds the group names a subscription is filtered by and converts itself to and from XML through
 * SerializationManager.
 */
using Daldevel.RemoteDesktopManager.Business.Entities.Database.SubscriptionFilter;
using Daldevel.Utils;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SubscriptionEntityFilter
    {
        public SubscriptionEntityFilter()
        {
        }

        /// <summary>
        /// This is null by default, which matches the DefaultValue attribute.
        /// </summary>
        [DefaultValue(null)]
        public string[] GroupNames { get; set; }

        public static SubscriptionEntityFilter FromXml(string xml)
        {
            return Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromString<SubscriptionEntityFilter>(xml, true);
        }

        /// <summary>
        /// Produces the string that FromXml reads back.
        /// </summary>
        public string ToXml()
        {
            return Daldevel.RemoteDesktopManager.Managers.SerializationManager.SaveObjectToString(this);
        }
    }
}
