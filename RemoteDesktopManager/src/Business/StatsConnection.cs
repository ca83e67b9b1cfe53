/*
 * Carries per-entry counts of attachments, private attachments, open to-dos and handbooks. IsEmpty
 * tells whether any of them is positive. HandbookCount tells "never set" apart from zero through a
 * nullable backing field.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.ComponentModel;

    [Serializable]
    public class StatsConnection : BaseConnection
    {
        public StatsConnection()
        {
        }

        [DefaultValue(0)]
        public int AttachmentCount
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int AttachmentPrivateCount
        {
            get;
            set;
        }

        [DefaultValue(0)]
        public int TodoOpenCount
        {
            get;
            set;
        }

        public bool IsEmpty
        {
            get
            {
                // Counts of zero or below all count as nothing. For example, AttachmentCount 2
                // with the rest at 0 gives false, while all zero or negative gives true. An unset
                // HandbookCount reads as 0 here.
                return AttachmentCount <= 0
                    && AttachmentPrivateCount <= 0
                    && TodoOpenCount <= 0
                    && HandbookCount <= 0;
            }
        }

        /// <summary>
        /// Stays null until HandbookCount is assigned. The getter maps null to 0, so
        /// HandbookCountHasValue is what tells unset apart from an explicit zero.
        /// </summary>
        private int? handbookCount;

        [DefaultValue(0)]
        public int HandbookCount
        {
            get => this.handbookCount ?? 0;
            set => this.handbookCount = value;
        }

        /// <summary>True once HandbookCount has been set (fetched), even to zero.</summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool HandbookCountHasValue => this.handbookCount.HasValue;

        public StatsConnection Clone()
        {
            var connection = this.MemberwiseClone() as StatsConnection;
            return connection;
        }
    }
}
