using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The steps of a clean-up run, with the number that succeeded and the number that didn't.
    /// </summary>
    public class CleanUpResults
    {
        public List<CleanUpResult> Results { get; } = new List<CleanUpResult>();

        public int SuccessCount => Results.Count(r => r.Status == CleanUpResultStatus.Successful);

        public int ErrorCount => Results.Count(r => r.Status != CleanUpResultStatus.Successful);
    }
}
