namespace Daldevel.Server.ApiWrapper.Models.Reports
{
    /// <summary>
    /// The query of one page of activity logs (written from the shared activity log view, which
    /// builds it from its filter): page, page size, date filter, day bounds, message types and vaults.
    /// </summary>
    public class ActivityLogQueryParameters
    {
        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public int DateFilter { get; set; }

        public string FromDate { get; set; }

        public string ToDate { get; set; }

        public int[] MessageTypes { get; set; }

        public string[] VaultIds { get; set; }
    }
}
