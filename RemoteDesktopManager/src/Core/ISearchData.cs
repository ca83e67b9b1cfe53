/*
 * Describes one search criterion: the text, boolean or date range to match, which item kind and
 * custom field it applies to, how text is compared, and how it combines with other criteria.
 */
using Daldevel.RemoteDesktopManager;
using DateFilter = Daldevel.RemoteDesktopManager.DateFilter;

namespace Core
{
    public interface ISearchData
    {
        DateFilter DateFilter { get; set; }
        SearchItemType SearchItemType { get; set; }
        string Value { get; set; }
        string CustomFieldTitle { get; set; }
        bool BoolValue { get; set; }
        System.DateTime? BeginDate { get; set; }
        System.DateTime? EndDate { get; set; }
        bool FreeSearch { get; set; }
        bool CaseSensitive { get; set; }
        SearchItemText ExpressionOption { get; set; }
        SearchItemLogicalOperator ExpressionLogicalOperator { get; set; }
    }
}
