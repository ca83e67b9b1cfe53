/*
 * Describes one criterion of a multi-vault search: the field, item type, value or date range to
 * match, how the text is compared, and how it combines with the other criteria.
 */
using System;

// ReSharper disable once CheckNamespace

namespace Daldevel.RemoteDesktopManager.Business
{
    public class MultiVaultSearchItemData : Core.ISearchData
    {
        /// <summary>
        /// Defaults give a case-insensitive Contains match joined with And, a last-week date filter
        /// and no item type; BeginDate, EndDate, BoolValue and IncludeInherited keep their null or
        /// false defaults.
        /// </summary>
        public MultiVaultSearchItemData()
        {
            CustomField = CustomFields.CustomField1;
            CustomFieldTitle = string.Empty;
            DateFilter = DateFilter.LastWeek;
            CaseSensitive = false;
            FreeSearch = false;
            ExpressionOption = SearchItemText.Contains;
            ExpressionLogicalOperator = SearchItemLogicalOperator.And;
            SearchItemType = SearchItemType.None;
            Value = string.Empty;
        }

        public DateTime? BeginDate { get; set; }

        public bool BoolValue { get; set; }

        public bool CaseSensitive { get; set; }

        public CustomFields CustomField { get; set; }

        public string CustomFieldTitle { get; set; }

        public DateFilter DateFilter { get; set; }

        public DateTime? EndDate { get; set; }

        public SearchItemLogicalOperator ExpressionLogicalOperator { get; set; }

        public SearchItemText ExpressionOption { get; set; }

        public bool FreeSearch { get; set; }

        public bool IncludeInherited { get; set; }

        public SearchItemType SearchItemType { get; set; }

        public string Value { get; set; }
    }
}
