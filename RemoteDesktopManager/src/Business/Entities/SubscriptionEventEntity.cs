/*
 * Plain data record for one event raised for a subscription, with a processed flag and optional
 * history and item references; it has no behavior of its own.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class SubscriptionEventEntity
    {
        public SubscriptionEventEntity()
        {}

        public DateTime Date { get; set; }

        [DefaultValue(false)]
        public bool EventProcessed { get; set; }

        /// <summary>
        /// Nullable, so an event can exist without a history entry.
        /// </summary>
        public int? HistoryID { get; set; }

        [DefaultValue(0)]
        public int ID { get; set; }

        public Guid? ItemID { get; set; }

        public Guid SubscriptionID { get; set; }

        public string SubscriptionType { get; set; }

        #region Helpers
        public string Email { get; set; }

        public string Name { get; set; }

        #endregion
    }
}
