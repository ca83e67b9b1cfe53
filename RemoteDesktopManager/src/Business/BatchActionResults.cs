/*
 * Accumulates batch results in insertion order and keeps a running count per status, updated only
 * through Add. Results returns a new array each time, so callers cannot change the stored list.
 */
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BatchActionResults
    {
        private int errorCount;
        private int skipCount;
        private int successCount;

        private readonly List<BatchActionResult> results = new List<BatchActionResult>();

        public int ErrorCount => errorCount;

        public BatchActionParameter Parameter { get; set; }

        public int ResultCount => results.Count;

        public BatchActionResult[] Results => results.ToArray();

        public int SkipCount => skipCount;

        public int SuccessCount => successCount;

        public void Add(BatchActionResult result)
        {
            // A status other than these three is still stored and counted in ResultCount, but in
            // none of the counters. For example, adding one Success and one Skipped gives
            // ResultCount 2, SuccessCount 1, SkipCount 1 and ErrorCount 0.
            switch (result.Status)
            {
                case BatchActionResultStatus.Skipped:
                    skipCount++;
                    break;
                case BatchActionResultStatus.Success:
                    successCount++;
                    break;
                case BatchActionResultStatus.Error:
                    errorCount++;
                    break;
            }

            results.Add(result);
        }
    }
}
