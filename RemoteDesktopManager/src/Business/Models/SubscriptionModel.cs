/*
 * Converts a subscription between its stored entity form and this model. Both directions copy the
 * same nine scalar properties one to one. Only FilterConfig changes shape: it goes from the
 * entity's filter object to a JObject and back, through a JsonSerializer built from the caller's
 * settings. On the way back to an entity the filter survives only for connection event types, so a
 * round trip can drop it.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Models
{
    [SharedModel]
    public class SubscriptionModel
    {
        public SubscriptionModel()
        {

        }

        public EventSubscriptionType EventSubscriptionType { get; set; }

        public JObject FilterConfig { get; set; }

        public Guid? FilterID { get; set; }

        public Guid ID { get; set; }

        /// <summary>
        /// DefaultValue only describes the default to serializers and designers. It does not set
        /// the property, which starts false as any bool does.
        /// </summary>
        [DefaultValue(false)]
        public bool IsActive { get; set; }

        [DefaultValue(false)]
        public bool IsAdd { get; set; }

        [DefaultValue(false)]
        public bool IsDelete { get; set; }

        [DefaultValue(false)]
        public bool IsEdit { get; set; }

        [DefaultValue(SaveMode.None)]
        public SaveMode SaveMode { get; set; }

        public Guid UserID { get; set; }

        /// <summary>
        /// A null entity throws on the first property read. A null FilterConfig leaves the model's
        /// FilterConfig null.
        /// </summary>
        public static SubscriptionModel FromEntity(SubscriptionEntity entity, JsonSerializerSettings serializerSettings)
        {
            SubscriptionModel subscriptionModel = new SubscriptionModel()
            {
                EventSubscriptionType = entity.EventSubscriptionType,
                FilterID = entity.FilterID,
                ID = entity.ID,
                IsActive = entity.IsActive,
                IsAdd = entity.IsAdd,
                IsEdit = entity.IsEdit,
                IsDelete = entity.IsDelete,
                SaveMode = entity.SaveMode,
                UserID = entity.UserID
            };

            if (entity.FilterConfig != null)
            {
                JsonSerializer serializer = JsonSerializer.Create(serializerSettings);
                // JObject.FromObject needs the filter to serialize as a JSON object; a filter that
                // serializes to an array or a plain value throws.
                subscriptionModel.FilterConfig = JObject.FromObject(entity.FilterConfig, serializer);
            }

            return subscriptionModel;
        }

        public static SubscriptionEntity ToEntity(SubscriptionModel model, JsonSerializerSettings serializerSettings)
        {
            SubscriptionEntity subscriptionEntity = new SubscriptionEntity()
            {
                EventSubscriptionType = model.EventSubscriptionType,
                FilterID = model.FilterID,
                ID = model.ID,
                IsActive = model.IsActive,
                IsAdd = model.IsAdd,
                IsEdit = model.IsEdit,
                IsDelete = model.IsDelete,
                SaveMode = model.SaveMode,
                UserID = model.UserID
            };

            if (model.FilterConfig != null)
            {
                JsonSerializer serializer = JsonSerializer.Create(serializerSettings);

                // Only Connection and ConnectionOpened read the JObject back as an EntityFilter.
                // Any other event type drops a present filter, and a new filtered type needs its
                // own case here.
                switch (model.EventSubscriptionType)
                {
                    case EventSubscriptionType.Connection:
                    case EventSubscriptionType.ConnectionOpened:
                        subscriptionEntity.FilterConfig = ((JToken)model.FilterConfig).ToObject<Entities.Database.SubscriptionFilter.EntityFilter>(serializer);
                        break;
                    default:
                        subscriptionEntity.FilterConfig = null;
                        break;
                }
            }

            return subscriptionEntity;
        }
    }
}
