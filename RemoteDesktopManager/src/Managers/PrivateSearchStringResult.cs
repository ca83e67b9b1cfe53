using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The private vault entries whose name matched a search, exact matches before partial ones.
    /// </summary>
    public class PrivateSearchStringResult
    {
        private readonly List<(string ConnectionID, PrivateSearchStringResultType TypeResult)> results;

        public PrivateSearchStringResult(List<(string ConnectionID, PrivateSearchStringResultType TypeResult)> results)
        {
            this.results = results ?? new List<(string ConnectionID, PrivateSearchStringResultType TypeResult)>();
        }

        /// <summary>
        /// The one exact match; else, among the exact matches or (without any) the partial ones, the only
        /// candidate, or the one the user picks when several remain and allowPrompt is set (the first
        /// without it). Empty when nothing matched, null when the user cancels the pick.
        /// </summary>
        public string GetConnectionID(bool allowPrompt = true, bool promptFromPrivateVault = false, bool isPrivateVaultSearch = false)
        {
            var exact = results.Where(r => r.TypeResult == PrivateSearchStringResultType.ExactMatch).Select(r => r.ConnectionID).Distinct().ToArray();
            var candidates = exact.Length > 0 ? exact : results.Select(r => r.ConnectionID).Distinct().ToArray();
            if (candidates.Length == 0)
            {
                return string.Empty;
            }

            if (candidates.Length == 1 || !allowPrompt)
            {
                return candidates[0];
            }

            var engine = EngineCurrencyManager.PrivateVaultEngine;
            Connection[] connections = candidates.Select(id => engine?.FindConnection(id)).Where(c => c != null).ToArray();
            var selected = Kernel.UIService.ShowSelectCredentialsFromList(connections, null, promptFromPrivateVault, isPrivateVaultSearch);
            return selected?.IDString;
        }
    }
}
