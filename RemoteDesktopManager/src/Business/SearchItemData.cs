/*
 * Holds one condition of an advanced search, persisted through XmlSerializer. Members equal to
 * their DefaultValue are left out of the XML, null dates are skipped through the ShouldSerialize
 * methods, and unknown elements are kept in UnknownProperties. IsIncluded hands the matching to
 * the descriptor registered for SearchItemType.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Core;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class SearchItemData : ISearchData
    {
        /// <summary>
        /// This is resolved on the first IsIncluded call from the SearchItemType at that moment.
        /// Later changes to SearchItemType do not replace it, while a null lookup is retried on
        /// each call.
        /// </summary>
        private SearchDescriptor descriptor;

        /// <summary>
        /// The parameterless constructor is used for deserialization. Engine is get-only, so it
        /// stays null on such instances.
        /// </summary>
        public SearchItemData()
        {
        }

        public SearchItemData(ConnectionEngine engine)
        {
            Engine = engine;
        }

        /// <summary>
        /// The engine whose vault the condition searches; not saved.
        /// </summary>
        [XmlIgnore]
        public ConnectionEngine Engine { get; }

        [DefaultValue(null)]
        public DateTime? BeginDate { get; set; }

        [DefaultValue(false)]
        public bool BoolValue { get; set; }

        [DefaultValue(false)]
        public bool CaseSensitive { get; set; }

        [DefaultValue("")]
        public string CustomFieldTitle { get; set; } = string.Empty;

        [DefaultValue(CustomFields.Custom1)]
        public CustomFields CustomField { get; set; }

        [DefaultValue(DateFilter.Between)]
        public DateFilter DateFilter { get; set; }

        [DefaultValue(null)]
        public DateTime? EndDate { get; set; }

        [DefaultValue(SearchItemLogicalOperator.And)]
        public SearchItemLogicalOperator ExpressionLogicalOperator { get; set; }

        [DefaultValue(SearchItemText.Contains)]
        public SearchItemText ExpressionOption { get; set; }

        [DefaultValue(false)]
        public bool FreeSearch { get; set; }

        [DefaultValue(false)]
        public bool IncludeInherited { get; set; }

        [DefaultValue(SearchItemType.All)]
        public SearchItemType SearchItemType { get; set; }

        [DefaultValue("")]
        public string Value { get; set; } = string.Empty;
        /// <summary>
        /// Collects XML elements with no matching property, so they are written back out again on
        /// the next save.
        /// </summary>
        [XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

        /// <summary>
        /// Returns false when no descriptor exists for the SearchItemType.
        /// </summary>
        public bool IsIncluded(Connection connection)
        {
            if (descriptor == null)
            {
                descriptor = AdvancedSearchManager.GetDescriptor(SearchItemType);
            }

            return descriptor != null && descriptor.IsIncluded(this, connection);
        }

        /// <summary>
        /// XmlSerializer calls these by naming convention; BeginDate and EndDate are written only
        /// when they hold a value.
        /// </summary>
        public bool ShouldSerializeBeginDate()
        {
            return BeginDate.HasValue;
        }

        public bool ShouldSerializeEndDate()
        {
            return EndDate.HasValue;
        }
    }
}
