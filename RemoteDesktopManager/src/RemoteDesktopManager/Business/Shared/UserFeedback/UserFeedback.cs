using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RemoteDesktopManager.Business.Shared.UserFeedback
{
    /// <summary>
    /// The feedback prompts file downloaded by UserFeedbackManager.
    /// </summary>
    public class UserFeedback
    {
        [XmlArrayItem("FeedbackEntity")]
        public List<FeedbackEntity> FeedbackEntities { get; set; } = new List<FeedbackEntity>();
    }

    /// <summary>
    /// One feedback prompt: what it asks (Type, Message), where it leads (Data), for which platform and
    /// from which version, until its expiration date.
    /// </summary>
    public class FeedbackEntity
    {
        public enum Platforms
        {
            Other,
            All,
            RemoteDesktopManager,
        }

        public string ID { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
        public string Data { get; set; }
        public string MinVersion { get; set; } = "0.0";
        public string Platform { get; set; }
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// A platform name this version doesn't know counts as Other.
        /// </summary>
        [XmlIgnore]
        public Platforms PlatformValue => Enum.TryParse(this.Platform, true, out Platforms value) ? value : Platforms.Other;

        [XmlIgnore]
        public bool IsExpired => this.ExpirationDate != null && this.ExpirationDate.Value < DateTime.Now;
    }
}
