/*
 * Describes a user's subscription to one kind of event, with flags for which changes it covers and
 * an optional filter. The filter is kept as serialized text in Filter and exposed as a typed
 * object through FilterConfig, whose concrete type depends on EventSubscriptionType.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Entities.Database.SubscriptionFilter;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SubscriptionEntity : ICloneable
    {
        public SubscriptionEntity()
        {
            Filter = string.Empty;
            ID = Guid.NewGuid();
        }

        /// <summary>
        /// Left out of JSON by this attribute and out of XML by ShouldSerializeFilter returning
        /// false.
        /// </summary>
        [JsonIgnore]
        [DefaultValue("")]
        public string Filter { get; set; }

        public Guid? FilterID { get; set; }

        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsActive { get; set; }

        [DefaultValue(false)]
        public bool IsAdd { get; set; }

        [DefaultValue(false)]
        public bool IsDelete { get; set; }

        [DefaultValue(false)]
        public bool IsEdit { get; set; }

        public Guid UserID { get; set; }

        public EventSubscriptionType EventSubscriptionType { get; set; }

        [XmlIgnore]
        public ISubscriptionFilter FilterConfig
        {
            // Deserializes Filter on every read and never stores the result, so edits to the
            // returned object persist only when it is assigned back; event types other than the
            // three listed yield null.
            get
            {
                switch (this.EventSubscriptionType)
                {
                    case EventSubscriptionType.ConnectionOpened:
                    case EventSubscriptionType.Connection:
                        return Filter.Deserialize<EntityFilter>();
                    case EventSubscriptionType.EntryExpiring:
                        return Filter.Deserialize<ExpiringNotificationFilter>();
                    default:
                        return null;
                }
            }
            set
            {
                Filter = value.Serialize();
            }
        }

        [DefaultValue(SaveMode.None)]
        public SaveMode SaveMode { get; set; }

        /// <summary>
        /// Shallow copy; every member is a string or a value type, so the clone shares no mutable
        /// state with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public bool ShouldSerializeFilter()
        {
            return false;
        }
    }
}
